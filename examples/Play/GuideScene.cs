// The tutorial scene's own parts: Guide with its six tasks and overlays, and the Tutorial with its chapters and steps.
using System.Linq;
using UnityEngine;

namespace Play
{
    public static partial class Scenes
    {
        partial class GameScene
        {
            // The block-placing task shows its Target on the ground where the player is to build: that is the cube selector.
            // The tutorial's places lie on the flat ground of Data/GuideWorld.bytes (32x32 cells from the origin, top at y 2),
            // where Guide puts the player (0, 4, 0).
            public void AddGuide()
            {
                // Tutorial overlays go under a Guide node in the UI and the Guide component under
                // the scene root; each task gets the overlays and game objects it works with.
                var ui = Obj(_ui, "Guide");
                var guide = Add<Guide>(_root, "Guide");
                // The joystick, jump and building buttons start hidden; the Move task holds the
                // joystick and jump button, and the FastBuilding task the building button.
                _joystick.gameObject.SetActive(false);
                _jump.gameObject.SetActive(false);
                _buildingButton.gameObject.SetActive(false);
                guide.LookAround = new Guide.LookAroundTask { Main = Tip(ui, "LookTip"), Camera = _camera };
                // JumpMain is a second overlay of the same task, made like Main and hidden until
                // shown.
                guide.Move = new Guide.MoveTask
                {
                    Main = Tip(ui, "MoveTip"), JumpMain = Tip(ui, "JumpTip"), Player = _player, JumpButton = _jump,
                    Joystick = _joystick.gameObject, Hand = Sprite(ui, "MoveHand", "hand").gameObject
                };
                guide.PlaceRemoveBlock = new Guide.PlaceRemoveBlockTask
                {
                    World = _world, Place = Tip(ui, "PlaceTip"), Remove = Tip(ui, "RemoveTip"), Camera = _camera, Player = _player,
                    Target = _selector.gameObject
                };
                // The three building tasks each get their own marker (Circle1 to Circle3) and a
                // Position inside the 32x32 ground: (6,3,12) for the tree, (14,3,12) for the well
                // and (8,4,24) for the workshop.
                guide.FinishBuild = new Guide.FinishBuildingTask
                {
                    Main = Tip(ui, "FinishTip"), Manager = _buildings, Player = _player, Camera = _camera,
                    Circle = Mark<SphereCollider>("Circle1"), Building = "Tree", FinishView = _finishView, Position = new Vector3(6, 3, 12)
                };
                // This tip's label lies at Sprite/Label rather than the default Icon/Sprite/Label,
                // so the path is passed.
                var fastTip = Tip(ui, "FastBuildTip", "Sprite/Label");
                // The ClickBlack button is handed the guide it works on.
                Button<ClickBlack>(fastTip.transform, "").guide = guide;
                var quick = Tip(ui, "QuickTip");
                // FastTap and BlackBg are built under the quick tip, so in Unity they are only
                // active in the hierarchy while that tip is active.
                guide.QuickFinish = new Guide.QuickFinishTask
                {
                    Main = quick, Manager = _buildings, Player = _player, Camera = _camera,
                    Circle = Mark<SphereCollider>("Circle2"), Building = "Well", BuildingState = _state.gameObject,
                    FastBuildTip = fastTip, FastBuildBtn = _quickFinish.gameObject, FastTap = Tip(quick.transform, "FastTap", "Sprite/Label"),
                    BlackBg = Sprite(quick.transform, "BlackBg").gameObject, Position = new Vector3(14, 3, 12)
                };
                var fast = Tip(ui, "FastTip");
                // Text is the first UILabel under the fast tip, inactive ones included, and
                // indexing [0] throws if there is none; the map needs a child named BuildBar, or
                // Find returns null and .gameObject throws.
                guide.FastBuilding = new Guide.FastBuildingTask
                {
                    Main = fast, Manager = _buildings, Player = _player, Camera = _camera, Circle = Mark<SphereCollider>("Circle3"),
                    BuildingButton = _buildingButton.gameObject, BuildingPanel = _buildingPanel.gameObject, BuildingMap = _map.gameObject,
                    FastBuild = _fastBuild, Text = fast.GetComponentsInChildren<UILabel>(true)[0], Building = "WorkShop",
                    Hand = Sprite(ui, "MoveBuildHand", "hand").gameObject, Target = _map.displayer.Center,
                    BuildBar = _map.transform.Find("BuildBar").gameObject, BuildHand = Sprite(ui, "BuildHand", "hand").gameObject,
                    Position = new Vector3(8, 4, 24)
                };
                guide.LoadingPanel = Obj(ui, "LoadingPanel", false).gameObject;
                guide.Bar = Bar(guide.LoadingPanel.transform, "Bar");
                // Both Skip and the finish panel's button call guide.PlayGame, so skipping and
                // finishing end in the same method.
                guide.Skip = Button(ui, "Skip", "", guide.PlayGame).gameObject;
                var final = At(ui, "FinishPanel");
                Label(final, "Label");
                Button(final, "Sprite", "", guide.PlayGame);
                // The finish panel is hidden once its label and button are built, and the guide
                // keeps it as Final.
                final.gameObject.SetActive(false);
                guide.Final = final.gameObject;
            }

            public void AddTutorial()
            {
                // Steps that need fields set are made first and passed into the chapters below;
                // the others are made inline.
                var tutorial = Add<Tutorial>(_ui, "Tutorial");
                var t = tutorial.transform;
                tutorial.BackupObjects = new GameObject[0];
                var open = Step<OpenBuildingPanel>(t, "打开建筑清单");
                open.Panel = _buildingPanel.gameObject;
                var select = Step<SelectBuilding>(t, "选择车间");
                select.UnlockLimit = true;
                var place = Step<QuickPlace>(t, "快速建造车间");
                place.BuildingButton = _buildingButton.gameObject;
                var put = Step<ClickToPut>(t, "点击方块建造一棵树");
                put.BuildingName = "Tree";
                put.BuildingPosition = new Vector3(24, 0, 12);
                put.PlayerPosition = new Vector3(22, 4, 8);
                var bag = Step<ShowBag>(t, "背包");
                bag.Label = bag.GetComponentsInChildren<UILabel>(true)[0];
                // steps holds the Mark of every ItemFilter under the bag, inactive ones included,
                // in hierarchy order.
                bag.steps = _bag.GetComponentsInChildren<ItemFilter>(true).Select(f => f.Mark).ToArray();
                bag.texts = new[] { "方块", "更多方块", "动物", "植物" };
                // Basics gets five steps and Building six, in the order listed.
                tutorial.Chapters = new[]
                {
                    Chapter(t, "Basics", Step<DragCamera>(t, "滑动屏幕转动视角"), Step<ShowJoystick>(t, "拖动操纵杆移动"), Step<Jump>(t, "点击按钮跳跃"),
                        Step<PlaceBlock>(t, "放置一个方块"), Step<DeleteBlock>(t, "按住移除方块")),
                    Chapter(t, "Building", open, select, place, put, Step<UseQuickBuild>(t, "快速完成建筑"), bag)
                };
            }

            static TutorialChapter Chapter(Transform parent, string name, params TutorialStep[] steps)
            {
                // The chapter object is named Chapter-Basics or Chapter-Building, and its Title
                // label, showing the same name, becomes AlwaysShow.
                var chapter = Add<TutorialChapter>(parent, "Chapter-" + name);
                chapter.Steps = steps;
                chapter.AlwaysShow = Label(chapter.transform, "Title", name).gameObject;
                return chapter;
            }

            // A step's overlay: it waits for a click (its name without "Step-" is its class), hidden until played.
            static T Step<T>(Transform parent, string text) where T : TutorialStep
            {
                var step = Button<T>(parent, "Step-" + typeof(T).Name, text);
                // One empty array serves both fields; being empty, sharing it has no effect.
                step.HideObjects = step.ShowObjects = new GameObject[0];
                step.gameObject.SetActive(false);
                return step;
            }

            // A tutorial overlay with its text label at path, hidden until its task shows it.
            static GameObject Tip(Transform parent, string name, string path = "Icon/Sprite/Label")
            {
                var tip = Obj(parent, name);
                Label(tip, path);
                // Hiding comes after the label is set up, so the label exists before any task
                // first shows the tip.
                tip.gameObject.SetActive(false);
                return tip.gameObject;
            }

            // A marker in the world that input rays pass through.
            GameObject Mark<T>(string name) where T : Collider
            {
                // The marker is created under the scene root rather than the UI, and is hidden
                // like the tips.
                var mark = Obj(_root, name);
                mark.gameObject.layer = IgnoreRaycast;
                mark.gameObject.AddComponent<T>();
                Renderer(mark);
                mark.gameObject.SetActive(false);
                return mark.gameObject;
            }
        }
    }
}
