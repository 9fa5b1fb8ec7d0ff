// Stand-in for the Unity engine (UnityEngine): Host, the frame driver the host program calls in place of the engine's player loop
// (not a Unity API): frames, message calls by reflection, end-of-frame destroys, scene builders for Application.LoadLevel, quit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public const float DeltaTime = 1f / 30f;

        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<Object> Doomed = new List<Object>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Queue<Action> input = new Queue<Action>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static bool inFrame, quitPending;
        static string pendingLevel;
        static AsyncOperation pendingOp;

        // True once Application.Quit (or Host.Quit) has run.
        public static bool HasQuit { get; private set; }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        // A new GameObject standing for a prefab asset: inactive, kept across level loads, but Instantiate gives active clones.
        // Parent its children to it before adding their components.
        public static GameObject Prefab(string name)
        {
            return new GameObject(name) { activeSelfFlag = false, prefab = true };
        }

        // One frame: Start, FixedUpdate, trigger messages, the host's input (what it enables starts, but gets Update the next frame), Update, coroutines, LateUpdate, end-of-frame coroutines, destroys, a requested level load or quit.
        public static void Frame()
        {
            Time.Advance();
            inFrame = true;
            RunStarts();
            // Exactly one FixedUpdate runs per frame here, unlike Unity, where the number of fixed
            // steps in a frame follows the elapsed time and Time.fixedDeltaTime and can be zero or
            // several.
            Run("FixedUpdate");
            Physics.SendTriggers();
            Resume(Coroutine.Phase.Fixed);
            RunStarts();
            var updating = Behaviours.Where(b => b.started && b.onEnableCalled).ToArray();
            while (input.Count > 0) input.Dequeue()();
            RunStarts();
            Run("Update", updating);
            Resume(Coroutine.Phase.Update);
            Run("LateUpdate");
            Resume(Coroutine.Phase.EndOfFrame);
            inFrame = false;
            FlushDestroys();
            if (pendingLevel != null)
            {
                var level = pendingLevel;
                pendingLevel = null;
                LoadNow(level, pendingOp);
            }
            if (quitPending) Quit();
            Objects.RemoveAll(o => o.destroyed);
            Behaviours.RemoveAll(b => b.destroyed);
            Coroutines.RemoveAll(c => c.done);
            // PlayerPrefs are written out at the end of every frame here, unlike Unity, which by
            // default writes them to disk only on quit or when PlayerPrefs.Save is called.
            PlayerPrefs.Save();
        }

        // The host's input for the next frame, handled in its Update phase, as NGUI's UICamera.Update does.
        public static void Input(Action handle)
        {
            input.Enqueue(handle);
        }

        // Destroys every object (no OnApplicationQuit) and forgets time, scenes and the log callback, so a test starts clean.
        public static void Reset()
        {
            DestroyAll();
            Objects.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            scenes.Clear();
            input.Clear();
            pendingLevel = null;
            pendingOp = null;
            quitPending = HasQuit = false;
            Time.Reset();
            Application.loadedLevelName = "";
            Application.logCallback = null;
        }

        // Sends OnApplicationQuit, saves PlayerPrefs and destroys everything; called inside a frame it happens at the frame's end.
        public static void Quit()
        {
            if (inFrame)
            {
                quitPending = true;
                return;
            }
            quitPending = false;
            foreach (var b in Behaviours.ToArray())
            {
                if (!b.destroyed && b.awoken && b.go.activeInHierarchy) Call(b, "OnApplicationQuit");
            }
            HasQuit = true;
            DestroyAll();
            PlayerPrefs.Save();
        }

        internal static bool LoadLevel(string name, AsyncOperation op)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError(string.Format("Level '{0}' couldn't be loaded because it has not been registered.", name));
                return false;
            }
            if (!inFrame)
            {
                LoadNow(name, op);
                return true;
            }
            pendingLevel = name;
            pendingOp = op;
            return true;
        }

        static void LoadNow(string name, AsyncOperation op)
        {
            foreach (var go in Objects.ToArray())
            {
                if (go.keep && !go.destroyed && (object)go.transform.parentT != null && !go.transform.root.go.keep) go.transform.parent = null;
            }
            foreach (var go in Objects.ToArray())
            {
                if (!go.destroyed && (object)go.transform.parentT == null && !go.keep && !go.prefab) DestroyNow(go);
            }
            FlushDestroys();
            Time.LevelLoaded();
            Application.loadedLevelName = name;
            scenes[name]();
            if (op == null) return;
            op.progress = 1;
            op.isDone = true;
        }

        static void DestroyAll()
        {
            foreach (var go in Objects.ToArray())
            {
                if ((object)go.transform.parentT == null) DestroyNow(go);
            }
            FlushDestroys();
        }

        static void RunStarts()
        {
            foreach (var b in Behaviours.ToArray())
            {
                if (b.started || !b.onEnableCalled || b.destroyed) continue;
                b.started = true;
                var routine = Call(b, "Start") as IEnumerator;
                if (routine != null) b.StartCoroutine(routine);
            }
        }

        static void Run(string message, MonoBehaviour[] among = null)
        {
            foreach (var b in among ?? Behaviours.ToArray())
            {
                if (b.started && b.onEnableCalled && !b.destroyed) Call(b, message);
            }
        }

        static void Resume(Coroutine.Phase phase)
        {
            foreach (var c in Coroutines.ToArray())
            {
                if (!c.done && c.Ready(phase)) c.Step();
            }
        }

        // Awake when the object is first active, then OnEnable/OnDisable to match enabled && activeInHierarchy.
        internal static void Refresh(MonoBehaviour b)
        {
            if (b.destroyed) return;
            if (!b.awoken && b.go.activeInHierarchy)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            bool on = b.awoken && b.enabledFlag && b.go.activeInHierarchy && !b.destroyed;
            if (on == b.onEnableCalled) return;
            b.onEnableCalled = on;
            Call(b, on ? "OnEnable" : "OnDisable");
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeInHierarchy) return;
            foreach (var b in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (!go.activeInHierarchy) return;
                Refresh(b);
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (child.go.activeSelfFlag) Activate(child.go);
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var b in go.components.OfType<MonoBehaviour>().ToArray())
            {
                b.StopAllCoroutines();
                Refresh(b);
            }
            foreach (var child in go.transform.children.ToArray()) Deactivate(child.go);
        }

        internal static void FlushDestroys()
        {
            while (Doomed.Count > 0)
            {
                var list = Doomed.ToArray();
                Doomed.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }

        static void DestroyNow(Object o)
        {
            // Destroying a Transform is silently ignored here, unlike Unity, which logs an error
            // and leaves the GameObject alone.
            if (o.destroyed || o is Transform) return;
            var go = o as GameObject;
            if (go != null)
            {
                bool active = go.activeInHierarchy;
                go.dying = true;
                if (active) Deactivate(go);
                DestroyTree(go);
                if ((object)go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
                return;
            }
            var b = o as MonoBehaviour;
            if (b != null)
            {
                b.StopAllCoroutines();
                b.enabledFlag = false;
                Refresh(b);
                if (b.awoken) Call(b, "OnDestroy");
            }
            var c = o as Component;
            if (c != null) c.go.components.Remove(c);
            o.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform.children.ToArray()) DestroyTree(child.go);
            foreach (var c in go.components.ToArray())
            {
                var b = c as MonoBehaviour;
                if (b != null)
                {
                    b.StopAllCoroutines();
                    if (b.awoken) Call(b, "OnDestroy");
                }
                c.destroyed = true;
            }
            go.destroyed = true;
        }

        // The most derived method of that name (any access level, at most one parameter) below MonoBehaviour, or null.
        internal static MethodInfo FindMethod(Type type, string name)
        {
            Dictionary<string, MethodInfo> byName;
            if (!methods.TryGetValue(type, out byName)) methods[type] = byName = new Dictionary<string, MethodInfo>();
            MethodInfo m;
            if (byName.TryGetValue(name, out m)) return m;
            for (var t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length <= 1)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            }
            return byName[name] = m;
        }

        // Calls a message on a behaviour if it has it; an exception is logged, as Unity does, and the frame goes on.
        internal static object Call(MonoBehaviour b, string name, object arg = null)
        {
            var m = FindMethod(b.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }
    }
}
