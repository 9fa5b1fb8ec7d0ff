// The host's part of the Unity editor: the scenes, prefabs and inspector values of the game, built in code from the
// components in src/ and the data files in Data/ (Application.streamingAssetsPath), registered for Application.LoadLevel.
// Tests call these builders, so that they run the game as the program joins it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using UnityEngine;

namespace Play
{
    public static partial class Scenes
    {
        // The tutorial scene: src/ names no scene for Guide, which loads "game" when done.
        public const string Tutorial = "guide";
        /// <summary>
        /// Unity's built-in UI layer; Obj copies a parent's layer, so every object made under the
        /// UI root lands on it.
        /// </summary>
        const int UiLayer = 5;

        /// <summary>
        /// These names are what Application.LoadLevel is given: the title loads "loading" or the
        /// tutorial, and Loading goes on to "game".
        /// </summary>
        public static void Register()
        {
            Host.RegisterScene("welcome", Welcome);
            Host.RegisterScene("loading", Loading);
            Host.RegisterScene("game", Game);
            Host.RegisterScene(Tutorial, Guide);
        }

        public static void Game()
        {
            new GameScene(false).Wake();
        }

        public static void Guide()
        {
            // Wake comes last, so the guide and tutorial parts are in place when the scene wakes.
            var scene = new GameScene(true);
            scene.AddGuide();
            scene.AddTutorial();
            scene.Wake();
        }

        // The title screen: start the game (through the loading scene), play the tutorial, or quit; GpuTest rates the device.
        public static void Welcome()
        {
            var root = Root("Welcome");
            var ui = Ui(root);
            Label(ui, "Title", "像素世界");
            Load(ui, "Start", "开始游戏", "loading");
            Load(ui, "Tutorial", "新手教程", Tutorial);
            Button(ui, "Exit", "退出").gameObject.AddComponent<ClickToExit>();
            var test = Add<GpuTest>(root, "GpuTest");
            // The decoder sits on the same object as GpuTest.
            test.Decoder = test.gameObject.AddComponent<WebpDecoder>();
            test.Text = Label(ui, "Quality");
            test.GPUTest = Material();
            // Activated only once every field is set, so the components wake with their references
            // filled.
            root.gameObject.SetActive(true);
        }

        public static void Loading()
        {
            var root = Root("Loading");
            Label(Ui(root), "Label", "加载中...");
            // The loading screen always goes on to the game scene.
            root.gameObject.AddComponent<Loading>().Level = "game";
            root.gameObject.SetActive(true);
        }

        static void Load(Transform parent, string name, string text, string scene)
        {
            var load = Button(parent, name, text).gameObject.AddComponent<LoadScene>();
            load.Scene = scene;
            // The click needs the LoadScene instance, so it is wired after the component is added
            // rather than passed to Button.
            load.GetComponent<UIButton>().onClick.Add(new EventDelegate(load.Load));
        }

        // A scene's root, inactive while it is built: Unity wakes a scene's objects only once all are in place.
        static Transform Root(string name)
        {
            var go = new GameObject(name);
            // Returned inactive; each builder activates its root as its last step.
            go.SetActive(false);
            return go.transform;
        }

        // The NGUI root with its camera, far from the world so that world rays never meet a widget.
        static Transform Ui(Transform root)
        {
            var ui = Obj(root, "UI");
            ui.gameObject.layer = UiLayer;
            // The UI root sits 10000 units above the world.
            ui.position = new Vector3(0, 10000, 0);
            var camera = Add<Camera>(ui, "Camera");
            camera.orthographic = true;
            // Half the screen height makes one world unit one pixel: a 1080-pixel screen gives a
            // size of 540.
            camera.orthographicSize = Screen.height / 2f;
            // Behind the widgets at z 0, looking along +z at them.
            camera.transform.localPosition = new Vector3(0, 0, -100);
            camera.gameObject.AddComponent<UICamera>();
            return ui;
        }

        static Transform Obj(Transform parent, string name, bool active = true)
        {
            var go = new GameObject(name);
            // Children take the parent's layer, so a whole UI subtree stays on UiLayer.
            go.layer = parent.gameObject.layer;
            go.transform.parent = parent;
            go.transform.localPosition = Vector3.zero;
            go.SetActive(active);
            return go.transform;
        }

        static T Add<T>(Transform parent, string name, bool active = true) where T : Component
        {
            return Obj(parent, name, active).gameObject.AddComponent<T>();
        }

        static T Get<T>(Transform t) where T : Component
        {
            var c = t.GetComponent<T>();
            // Reuses a component already on the object, so calling a builder twice on one path
            // never adds a second one.
            return c != null ? c : t.gameObject.AddComponent<T>();
        }

        // The object at a path of names below parent ("Dialog/Main/OK"; "": parent itself), made where missing.
        static Transform At(Transform parent, string path)
        {
            // Empty entries are dropped, so "" and doubled slashes add no level; each name is
            // looked up among direct children only.
            foreach (var name in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var child = parent.Find(name);
                // An existing child of that name is reused, so later calls can add to objects made
                // earlier.
                parent = child != null ? child : Obj(parent, name);
            }
            return parent;
        }

        static UILabel Label(Transform parent, string path, string text = "")
        {
            var label = Get<UILabel>(At(parent, path));
            label.text = text;
            return label;
        }

        static UISprite Sprite(Transform parent, string path, string sprite = null)
        {
            var s = Get<UISprite>(At(parent, path));
            s.spriteName = sprite;
            return s;
        }

        // A widget NGUI can press: a collider, a UIButton, a "Label" child when it has a text, and what it runs on click.
        static UIButton Button(Transform parent, string path, string text = null, EventDelegate.Callback click = null)
        {
            var t = At(parent, path);
            // NGUI's UICamera finds widgets through colliders, so a button needs one.
            Get<BoxCollider>(t);
            var button = Get<UIButton>(t);
            if (text != null)
            {
                // The text goes on a child named "Label" under the button.
                Label(t, "Label", text);
            }
            if (click != null)
            {
                button.onClick.Add(new EventDelegate(click));
            }
            return button;
        }

        static T Button<T>(Transform parent, string path, string text = null) where T : Component
        {
            return Get<T>(Button(parent, path, text).transform);
        }

        static UIButton Close(Transform parent, GameObject target, string path = "Close")
        {
            var button = Button(parent, path, "关闭");
            Get<CloseButton>(button.transform).Parent = target;
            return button;
        }

        static ShowButton Show(Transform parent, string path, string text, GameObject target)
        {
            var show = Button<ShowButton>(parent, path, text);
            show.Object = target;
            return show;
        }

        static UIProgressBar Bar(Transform parent, string path)
        {
            var bar = Get<UIProgressBar>(At(parent, path));
            bar.foregroundWidget = Sprite(bar.transform, "Foreground");
            return bar;
        }

        // A bar the player sets by pressing or dragging on it: NGUI's slider with its collider.
        static UIProgressBar Slider(Transform parent, string path)
        {
            // The slider and its collider go on the same object that Bar then fills, since At
            // returns the object made here.
            Get<UISlider>(Get<BoxCollider>(At(parent, path)).transform);
            return Bar(parent, path);
        }

        // A panel woken once at start by the UI root's ActiveAllPreload (so that its Awake and Start register), then hidden.
        static T Preload<T>(T c) where T : Component
        {
            // The PreLoadUI marker is added before the panel is hidden.
            Get<PreLoadUI>(c.transform);
            c.gameObject.SetActive(false);
            return c;
        }

        static TextAsset Text(string file)
        {
            // The asset is named after the file without folder or extension: "Items/a.txt" gives
            // "a".
            return new TextAsset(File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, file))) { name = Path.GetFileNameWithoutExtension(file) };
        }

        // The item strings of a list file, as BagGrid holds them.
        static string[] Items(string name)
        {
            // A null separator splits on any whitespace, and empty entries from runs of spaces or
            // line breaks are dropped.
            return Text("Items/" + name + ".txt").text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        }

        // The rows of a CSV file in Data/ as objects whose public fields are named by its header (the inspector's lists).
        static List<T> Table<T>(string file)
        {
            var list = new List<T>();
            UnityUtils.ReadCsv(Text(file), (names, cells) =>
            {
                // A type without a parameterless constructor is made uninitialized, so its field
                // initializers don't run and fields missing from the header keep their default.
                var row = typeof(T).GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance<T>() : (T)FormatterServices.GetUninitializedObject(typeof(T));
                for (var i = 0; i < names.Length; i++)
                {
                    // Each header name must match a public instance field of T exactly, or this
                    // row throws.
                    var field = typeof(T).GetField(names[i]);
                    // Enums are parsed by member name; other values use the invariant culture, so
                    // "1.5" reads the same under any device locale.
                    field.SetValue(row, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, cells[i]) : Convert.ChangeType(cells[i], field.FieldType, System.Globalization.CultureInfo.InvariantCulture));
                }
                list.Add(row);
            });
            return list;
        }

        static AudioClip Clip(string name)
        {
            return new AudioClip { name = name };
        }

        static AnimationClip Anim(string name)
        {
            return new AnimationClip { name = name, length = 1f };
        }
    }
}
