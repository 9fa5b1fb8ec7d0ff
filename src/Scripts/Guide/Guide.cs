/*
 * Runs a scripted tutorial made of six GuideTask steps played one after another, and then loads
 * the "game" scene. Start switches several static game toggles into a restricted tutorial mode and
 * hands the tasks to PlayTasks. PlayTasks starts each task and polls its State until it reaches
 * Finished. Each task shows its UI hints and then runs a coroutine on a borrowed MonoBehaviour
 * (the camera or the player). That coroutine waits for camera movement, player movement or game
 * events, then calls Finish. When all tasks are done, ShowFinal swaps the Skip button for the
 * final panel, and PlayGame restores the toggles and starts the async scene load.
 */
using System.Collections;
using UnityEngine;

using Voxel.Module;
using Voxel.Module.Building;
using Voxel.Math;
using Voxel.World;

public class Guide : Libs.YcBehaviour {

    /// <summary>
    /// Base lifecycle for a tutorial step: Stop, then Playing, then Finished, with no way back, so
    /// each instance can be played only once. PlayTasks relies on State reaching Finished to move
    /// on to the next step.
    /// </summary>
    public class GuideTask {
        public enum TaskState {
            Stop,
            Playing,
            Finished
        }

        public TaskState State = TaskState.Stop;
        /// <summary>
        /// Throws when called in any state other than Stop, so a second Play on the same task
        /// fails. Overrides call base.Play first so the state check happens before any UI is shown.
        /// </summary>
        public virtual void Play() {
            if (State != TaskState.Stop) {
                throw new System.Exception();
            } else {
                State = TaskState.Playing;
            }
        }

        /// <summary>
        /// Throws unless the task is Playing. An override that does its cleanup before calling
        /// base.Finish will still have run that cleanup when the exception is thrown.
        /// </summary>
        public virtual void Finish() {
            if (State != TaskState.Playing) {
                throw new System.Exception();
            } else {
                State = TaskState.Finished;
            }
        }
    }

    /// <summary>
    /// Name of the tutorial step currently in progress; each task coroutine overwrites it, and some
    /// tasks overwrite it more than once.
    /// </summary>
    public static string stepName;

    /// <summary>
    /// Completes once the camera's x and y values have changed by more than Goal in total.
    /// </summary>
    [System.Serializable]
    public class LookAroundTask : GuideTask {
        public GameObject Main;
        public PersonCamera Camera;
        public float Goal = 50;

        /// <summary>
        /// Accumulates the absolute change on each axis separately, so turning left and then right
        /// adds up instead of cancelling out.
        /// </summary>
        Vector2 _total;
        Vector2 _last;
        public override void Play() {
            base.Play();
            Debug.Log("dev--Guide--LookAround--Play");

            stepName = "LookAround";
            Main.SetActiveRecursively(true);
            Main.transform.Find("Icon/Sprite/Label").GetComponent<UILabel>().text = "[FF9900]滑动[-] 来控制相机";

            _last = new Vector2(Camera.x, Camera.y);

            // GuideTask is not a MonoBehaviour, so the coroutine runs on the camera component and
            // lives only as long as that component keeps running coroutines.
            Camera.StartCoroutine(CheckCameraDistance());
        }

        /// <summary>
        /// Checks once per frame. Example: with Goal 50, totals of x=30 and y=40 give a magnitude
        /// of exactly 50, which does not pass; a little more movement on either axis finishes the
        /// task.
        /// </summary>
        IEnumerator CheckCameraDistance() {
            while (true) {
                _total.x += Mathf.Abs(Camera.x - _last.x);
                _total.y += Mathf.Abs(Camera.y - _last.y);
                _last = new Vector2(Camera.x, Camera.y);

                if (_total.magnitude > Goal) {
                    Finish();
                    yield break;
                } else {
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        /// <summary>
        /// Hides the hint before the base state check runs.
        /// </summary>
        public override void Finish() {
            Main.SetActiveRecursively(false);
            base.Finish();
        }
    }
    public LookAroundTask LookAround;

    /// <summary>
    /// Two phases: the player first walks more than Goal units on the ground plane, then must press
    /// the jump button once.
    /// </summary>
    [System.Serializable]
    public class MoveTask : GuideTask {
        public GameObject Main;
        public GameObject JumpMain;

        public Player Player;
        public JumpButton JumpButton;
        public GameObject Joystick;
        public GameObject Hand;
        public float Goal = 20;

        Vector2 _last;
        Vector2 _total;

        bool jump = false;
        /// <summary>
        /// Uses position x and z as the 2D vector, so vertical movement is never counted toward the
        /// distance.
        /// </summary>
        IEnumerator CheckMoveDist() {
            stepName = "Move";
            while (true) {
                _total.x += Mathf.Abs(Player.transform.position.x - _last.x);
                _total.y += Mathf.Abs(Player.transform.position.z - _last.y);
                _last = new Vector2(Player.transform.position.x, Player.transform.position.z);

                // The hand hint is hidden after about 2 units of travel but the task keeps
                // running; this check repeats every frame without harm.
                if (_total.magnitude > 2) {
                    Hand.SetActiveRecursively(false);
                }

                if (_total.magnitude > Goal) {
                    Main.SetActiveRecursively(false);
                    stepName = "Jump";
                    JumpMain.SetActiveRecursively(true);
                    JumpButton.gameObject.SetActiveRecursively(true);

                    // The handler removes itself in OnJump, so only the first click after this
                    // point sets the flag.
                    JumpButton.OnClickAction += OnJump;
                    while (!jump){
                        yield return new WaitForEndOfFrame();
                    }

                    JumpMain.SetActiveRecursively(false);

                    // Gives the jump time to play out before Finish hides the joystick and jump
                    // button.
                    yield return new WaitForSeconds(1.2f);
                    Finish();
                    yield break;
                } else {
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        /// <summary>
        /// Sets the flag that the polling loop in CheckMoveDist waits on, and detaches so later
        /// clicks do not reach this task.
        /// </summary>
        void OnJump() {
            jump = true;
            JumpButton.OnClickAction -= OnJump;
        }

        public override void Play() {
            base.Play();
            Debug.Log("dev--Guide--MoveTask--Play");

            Main.SetActiveRecursively(true);
            Joystick.SetActiveRecursively(true);

            JumpMain.transform.Find("Icon/Sprite/Label").GetComponent<UILabel>().text = "[FF9900]点击[-]按钮跳跃";
            Main.transform.Find("Icon/Sprite/Label").GetComponent<UILabel>().text = "[FF9900]拖动[-] 操纵杆移动";

            // Seeds the last position so that the first frame adds zero distance, not the distance
            // from the origin.
            _last = new Vector2(Player.transform.position.x, Player.transform.position.z);
            Player.StartCoroutine(CheckMoveDist());
        }

        public override void Finish() {
            Joystick.SetActiveRecursively(false);
            JumpButton.gameObject.SetActiveRecursively(false);
            base.Finish();
        }
    }
    public MoveTask Move;

    /// <summary>
    /// Has the player place a block at a marked cell, then remove a block, while the camera keeps
    /// looking at the marker.
    /// </summary>
    [System.Serializable]
    public class PlaceRemoveBlockTask : GuideTask {
        public UnityWorld World;
        public GameObject Place;
        public GameObject Remove;

        public PersonCamera Camera;
        public Player Player;
        public GameObject Target;

        /// <summary>
        /// Added to the player's world cell, with y fixed at 2.5, to choose where the target marker
        /// sits.
        /// </summary>
        public Vector3 Offset = new Vector3(2.5f, 0.0f, 0.5f);

        bool _added;
        bool _removed;

        public override void Play() {
            base.Play();
            Debug.Log("dev--Guide--PlaceRemoveBlockTask--Play");

            Place.transform.Find("Icon/Sprite/Label").GetComponent<UILabel>().text = "[FF9900]创建[-] 一个木块在这里";
            Remove.transform.Find("Icon/Sprite/Label").GetComponent<UILabel>().text = "[FF9900]按住[-] 移除木块";

            // Subscribes to a static event on CubeSelector, so any block added anywhere counts as
            // the placement.
            CubeSelector.BlockAdded += OnBlockAdded;

            Camera.StartCoroutine(CheckPlaceAndRemove());
        }

        /// <summary>
        /// Switches the selector from click-to-place to hold-to-remove for the second phase, and
        /// detaches after the first block.
        /// </summary>
        void OnBlockAdded() {
            _added = true;
            CubeSelector.EnableClick = false;
            CubeSelector.EnableHold = true;
            CubeSelector.BlockAdded -= OnBlockAdded;
        }

        IEnumerator CheckPlaceAndRemove() {
            stepName = "PlaceBlock";
            Target.SetActiveRecursively(true);
            CubeSelector.EnableClick = true;
            Place.SetActiveRecursively(true);

            // The player is moved to a fixed spot, and one frame passes so the new position is in
            // place before it is turned into world coordinates.
            Player.transform.position = new Vector3(0, 4, 0);
            yield return new WaitForEndOfFrame();

            var p = GameUtils.ObjectToWorld(Player.transform.position);
            // Example: if the player's cell is (3, 4, 7), the marker is built from (3, 2.5, 7) +
            // (2.5, 0, 0.5) = (5.5, 2.5, 7.5) and then converted with ToWorldPosition.
            Target.GetComponent<CubeSelector>().Position = (new Vector3(p.x, 2.5f, p.z) + Offset).ToWorldPosition();

            while (true) {
                Camera.LookAt(Target.GetComponent<Collider>().bounds.center);
                if (!_added) {
                    yield return new WaitForEndOfFrame();
                } else {
                    break;
                }
            }

            Place.SetActiveRecursively(false);
            stepName = "RemoveBlock";
            Remove.SetActiveRecursively(true);
            // Moves the marker up by one Vector3i.Up step for the removal phase.
            Target.GetComponent<CubeSelector>().Position += Vector3i.Up;
            // The handler ignores its arguments, so removing any block in World completes this
            // phase.
            World.OnBlockRemoved += OnBlockRemoved;
            while (true) {
                Camera.LookAt(Target.GetComponent<Collider>().bounds.center);
                if (!_removed) {
                    yield return new WaitForEndOfFrame();
                } else {
                    break;
                }
            }

            Remove.SetActiveRecursively(false);
            Finish();
        }

        void OnBlockRemoved(UnityWorld w, UnityWorld.BlockEvent e) {
            _removed = true;
            World.OnBlockRemoved -= OnBlockRemoved;
        }

        /// <summary>
        /// Turns the CubeSelector click and hold modes back off and releases the fixed position
        /// that Start set.
        /// </summary>
        public override void Finish() {
            Target.SetActiveRecursively(false);
            CubeSelector.FixedPosition = false;
            CubeSelector.EnableClick = false;
            CubeSelector.EnableHold = false;
            base.Finish();
        }
    }
    public PlaceRemoveBlockTask PlaceRemoveBlock;

    /// <summary>
    /// Places a named building at Position, leads the player to it, and finishes only after the
    /// building completes and its finish view is closed.
    /// </summary>
    [System.Serializable]
    public class FinishBuildingTask : GuideTask {
        public GameObject Main;
        public BuildingManager Manager;

        public Player Player;
        public PersonCamera Camera;

        public GameObject Circle;
        public string Building;

        public BuildingFinishView FinishView;

        public float Radius = 4;
        public Vector3 Position = new Vector3(-5, 3, -5);

        bool _finished;

        public override void Play() {
            base.Play();
            Main.SetActiveRecursively(true);
            Debug.Log("dev--Guide--FinishBuildingTask--Play");

            Main.transform.Find("Icon/Sprite/Label").GetComponent<UILabel>().text = "[FF9900]点击[-]创建一棵树";

            var pp = GameUtils.ObjectToWorld(Position);
            // List.Find returns null when no entry has this name, so Building must match an entry
            // in the repertory before info.Size is read.
            BuildingInfo info = Manager.Repertory.Buildings.Find(delegate(BuildingInfo candidate) {
                return candidate.BuildingName == Building;
            });

            var instance = Manager.Add(pp, pp + info.Size, 0, info, false);
            Player.StartCoroutine(CheckFinish(instance));

            // The circle is centred on the building's footprint at a fixed height of 3, and its
            // trigger radius comes from Radius.
            Circle.transform.position = new Vector3(instance.Bounds.center.x, 3, instance.Bounds.center.z);
            Circle.GetComponent<SphereCollider>().radius = Radius;
        }

        IEnumerator CheckFinish(BuildingInstance instance) {
            stepName = "FinishBuilding";
            // Subscribed inside the coroutine, so the finish event is only listened for once this
            // coroutine starts.
            Manager.OnFinish += OnBuildingFinish;
            Circle.SetActiveRecursively(true);

            yield return new WaitForSeconds(0.2f);
            Player.MoveToBuilidng(instance, 4);

            while (true) {
                Camera.LookAt(instance.Bounds.center);

                if (!_finished) {
                    yield return new WaitForEndOfFrame();
                } else {
                    break;
                }
            }

            Circle.SetActiveRecursively(false);
            Main.SetActiveRecursively(false);

            // The task ends through OnViewClose when the finish view hides; the two-second wait
            // only ends this coroutine and does not call Finish.
            FinishView.OnHide += OnViewClose;
            yield return new WaitForSeconds(2);
        }

        /// <summary>
        /// Detaches before finishing, so the view hiding again later does not call Finish a second
        /// time.
        /// </summary>
        void OnViewClose(YcPanel ycPanel) {
            FinishView.OnHide -= OnViewClose;
            Finish();
        }

        void OnBuildingFinish(BuildingInstance buildingInstance) {
            _finished = true;
            Manager.OnFinish -= OnBuildingFinish;
        }

        public override void Finish() {
            base.Finish();
        }
    }
    public FinishBuildingTask FinishBuild;

    /// <summary>
    /// Repeats the building step with the building set to Free, and points the player at the
    /// fast-build button to complete it at once.
    /// </summary>
    [System.Serializable]
    public class QuickFinishTask : GuideTask {
        public GameObject Main;
        public BuildingManager Manager;

        public Player Player;
        public PersonCamera Camera;

        public GameObject Circle;
        public string Building;

        public GameObject BuildingState;
        public GameObject FastBuildTip;
        public GameObject FastBuildBtn;
        public GameObject FastTap;
        public GameObject BlackBg;

        public float Radius = 4;
        public Vector3 Position = new Vector3(-5, 3, -5);

        bool _finished;

        public override void Play() {
            base.Play();

            var pp = GameUtils.ObjectToWorld(Position);
            BuildingInfo info = Manager.Repertory.Buildings.Find(delegate(BuildingInfo candidate) {
                return candidate.BuildingName == Building;
            });

            var instance = Manager.Add(pp, pp + info.Size, 0, info, false);
            Player.StartCoroutine(CheckFinish(instance));

            Circle.transform.position = new Vector3(instance.Bounds.center.x, 3, instance.Bounds.center.z);
            Circle.GetComponent<SphereCollider>().radius = Radius;
            // Set after Add returns, on the instance being tracked by CheckFinish.
            instance.Free = true;

            Debug.Log("dev--Guide--QuickFinishTask--Play");

            FastBuildTip.transform.Find("Sprite/Label").GetComponent<UILabel>().text = "现在尝试使用[FF9900]快速建造[-]";
            FastTap.transform.Find("Sprite/Label").GetComponent<UILabel>().text = "[FF9900]点击[-]立即完成该建筑";
        }

        /// <summary>
        /// Public flag that can end the intro tip early; otherwise the tip stays up for two
        /// seconds.
        /// </summary>
        public bool hideTip = false;
        IEnumerator CheckFinish(BuildingInstance instance) {
            stepName = "QuickFinish";
            Manager.OnFinish += OnBuildingFinish;
            // Pins the state display to this instance; it is set back to null once the building is
            // finished.
            BuildingState.GetComponent<BuildingStateDisplay>().Lock = instance;
            BuildingBlock.EnableBuild = false;

            Circle.SetActiveRecursively(true);

            yield return new WaitForSeconds(0.2f);

            Main.SetActiveRecursively(true);
            Player.MoveToBuilidng(instance);
            FastBuildTip.SetActiveRecursively(true);

            FastBuildBtn.SetActiveRecursively(false);
            FastTap.SetActiveRecursively(false);
            BlackBg.SetActiveRecursively(false);

            // Uses real time, so a changed Time.timeScale does not stretch the wait. Example:
            // start at 10.0, and the loop exits once the real time passes 12.0, or sooner if
            // hideTip becomes true.
            float start = Time.realtimeSinceStartup;
            while (!hideTip && Time.realtimeSinceStartup - start < 2) {
                yield return null;
            }

            FastBuildTip.SetActiveRecursively(false);

            FastBuildBtn.SetActiveRecursively(true);
            // Logs the labels under the button only after it has been activated, since the search
            // finds active labels only.
            Guide._Instance.OnShowText(FastBuildBtn.transform);
            FastTap.SetActiveRecursively(true);
            BlackBg.SetActiveRecursively(true);
            BuildingState.SetActiveRecursively(true);
            Guide._Instance.OnShowText(BuildingState.transform);

            while (true) {
                Camera.LookAt(instance.Bounds.center);

                if (!_finished) {
                    yield return new WaitForEndOfFrame();
                } else {
                    break;
                }
            }

            Circle.SetActiveRecursively(false);
            Main.SetActiveRecursively(false);

            // Releases the display lock before hiding it, so the display no longer follows this
            // instance.
            BuildingState.GetComponent<BuildingStateDisplay>().Lock = null;
            BuildingState.SetActiveRecursively(false);

            yield return new WaitForSeconds(2);
            Finish();
        }

        void OnBuildingFinish(BuildingInstance buildingInstance) {
            _finished = true;
            Manager.OnFinish -= OnBuildingFinish;
        }

        public override void Finish() {
            base.Finish();
        }
    }
    public QuickFinishTask QuickFinish;

    /// <summary>
    /// Serialized field of the nested type declared just below it.
    /// </summary>
    public FastBuildingTask FastBuilding;
    /// <summary>
    /// Walks the player through opening the building list, choosing the allowed building, dragging
    /// it into place and building it at once with the free fast-build button.
    /// </summary>
    [System.Serializable]
    public class FastBuildingTask : GuideTask {
        public GameObject Main;
        public BuildingManager Manager;

        public Player Player;
        public PersonCamera Camera;

        public GameObject Circle;

        public GameObject BuildingButton;
        public GameObject BuildingPanel;
        public GameObject BuildingMap;
        public FastBuildButton FastBuild;
        public UILabel Text;
        public string Building;
        public string SelectBuilding;
        public string QuickBuild;

        public GameObject Hand;
        public Transform Target;

        Vector2 _last;
        Vector2 _total;

        public GameObject BuildBar;
        public GameObject BuildHand;

        public string MoveBuild;

        BuildingInstance _instance;

        public float Radius = 4;
        public Vector3 Position = new Vector3(-5, 3, -5);

        bool _finished;

        public override void Play() {
            base.Play();
            Debug.Log("dev--Guide--FastBuildingTask--Play");

            Main.SetActiveRecursively(true);
            BuildingButton.SetActiveRecursively(true);
            Main.transform.Find("Icon/Sprite/Label").GetComponent<UILabel>().text = "打开建筑清单";
            Hand.SetActiveRecursively(false);

            Player.StartCoroutine(CheckFinish());
        }

        IEnumerator CheckFinish() {
            stepName = "FastBuilding-Select";
            Player.transform.position = Position;
            // Installs a static filter so that only the building named Building is offered;
            // PlayGame resets it to null.
            BuildingManager.Limit = Limit;
            // Captures the instance when construction starts, so later steps can move the player
            // to it and watch its bounds.
            Manager.OnStart += OnBuildingStart;

            BuildingBlock.EnableBuild = false;

            while (true) {
                // Polls the panel's active flag every frame, because no event is used for the list
                // opening.
                if (!BuildingPanel.active) {
                    yield return new WaitForEndOfFrame();
                } else {
                    Text.text = SelectBuilding;
                    Text.text = "[FF9900]选择[-]现在要构建的车间";
                    break;
                }
            }

            Manager.OnFinish += OnBuildingFinish;
            Circle.SetActiveRecursively(true);

            while (true) {
                if (!BuildingMap.active) {
                    yield return new WaitForEndOfFrame();
                } else {
                    stepName = "FastBuilding-Move";
                    break;
                }
            }

            BuildBar.SetActiveRecursively(false);
            BuildHand.SetActiveRecursively(false);

            yield return new WaitForSeconds(0.5f);

            // Seeds the drag tracking from the target's current spot after the half-second settle
            // wait.
            _last.x = Target.position.x;
            _last.y = Target.position.z;

            Hand.SetActiveRecursively(true);
            Text.text = MoveBuild;
            Text.text = "[FF9900]拖动[-]并选择一个位置";

            while (true) {
                _total.x += Mathf.Abs(Target.position.x - _last.x);
                _total.y += Mathf.Abs(Target.position.z - _last.y);
                _last = new Vector2(Target.position.x, Target.position.z);

                // Needs more than 4 units of summed x and z movement. Example: dragging 3 along x
                // and then 3 along z gives a magnitude of about 4.24, which moves on to the build
                // phase.
                if (_total.magnitude > 4) {
                    break;
                } else {
                    yield return null;
                }
            }

            Hand.SetActiveRecursively(false);

            stepName = "FastBuilding-Build";

            BuildBar.SetActiveRecursively(true);
            BuildHand.SetActiveRecursively(true);

            // Makes fast building free only for this step; it is set back to false once the
            // building finishes.
            FastBuild.Free = true;
            Text.text = QuickBuild;
            Text.text = "立即建立";

            while (true) {
                // Waits for OnBuildingStart to supply the instance, because the player picks where
                // it is built.
                if (_instance == null) {
                    yield return new WaitForEndOfFrame();
                } else {
                    Player.MoveToBuilidng(_instance);
                    break;
                }
            }

            while (true) {
                Camera.LookAt(_instance.Bounds.center);

                if (!_finished) {
                    yield return new WaitForEndOfFrame();
                } else {
                    break;
                }
            }

            Circle.SetActiveRecursively(false);
            Main.SetActiveRecursively(false);

            FastBuild.Free = false;

            yield return new WaitForSeconds(2);
            Finish();
        }

        /// <summary>
        /// Filter used through BuildingManager.Limit; it accepts only an exact name match.
        /// </summary>
        bool Limit(BuildingInfo info) {
            return info.BuildingName == Building;
        }

        void OnBuildingStart(BuildingInstance buildingInstance) {
            _instance = buildingInstance;
        }

        /// <summary>
        /// Detaches both handlers when the first building finishes, so later buildings do not
        /// change this task's state.
        /// </summary>
        void OnBuildingFinish(BuildingInstance buildingInstance) {
            _finished = true;
            Manager.OnFinish -= OnBuildingFinish;
            Manager.OnStart -= OnBuildingStart;
        }

        public override void Finish() {
            BuildingButton.SetActiveRecursively(false);
            base.Finish();
        }
    }

    /// <summary>
    /// _skip stays true unless ShowFinal ran, so leaving early through PlayGame logs the skip event
    /// as well as the completion event.
    /// </summary>
    IEnumerator Loading() {
        if (_skip) {
            Platform.LogOnce("Tutorial_Skip");
        }
        Platform.LogOnce("Tutorial_Complete");

        _op = Application.LoadLevelAsync("game");
        yield return _op;
    }

    /// <summary>
    /// Undoes the tutorial restrictions set in Start and by the tasks, records that the guide is
    /// finished, and starts loading the game scene behind the loading panel.
    /// </summary>
    public void PlayGame() {
        UnityEngine.Debug.Log("dev--Guide--PlayGame开始游戏");

        // Pref writes in this class happen only while DontSave is false, so it is cleared before
        // FinishGuide is stored.
        Pref.DontSave = false;
        CubeSelector.EnableClick = true;
        CubeSelector.EnableHold = true;
        CubeSelector.FixedPosition = false;
        // Clears the filter left by FastBuildingTask, which would otherwise keep limiting the
        // building list.
        BuildingManager.Limit = null;

        BuildingBlock.EnableBuild = true;

        Pref.SetInt("FinishGuide", 1);
        LoadingPanel.SetActiveRecursively(true);
        StartCoroutine(Loading());
    }

    public GameObject LoadingPanel;
    public UIProgressBar Bar;
    AsyncOperation _op;

    /// <summary>
    /// Maps load progress onto the upper part of the bar. Example: progress 0.5 gives 0.34 + 0.33 =
    /// 0.67.
    /// </summary>
    void Update() {
        if (_op != null && Bar != null && !_op.isDone) {
            Bar.value = (0.34f) + 0.66f*_op.progress;
        }
    }

    /// <summary>
    /// Runs the tasks strictly in order. Each task's own coroutine or event handler sets it to
    /// Finished, and this loop checks for that once per frame.
    /// </summary>
    IEnumerator PlayTasks(float delay, params GuideTask[] tasks) {
        yield return new WaitForSeconds(delay);

        foreach (var t in tasks) {
            t.Play();

            while (t.State != GuideTask.TaskState.Finished) {
                yield return new WaitForEndOfFrame();
            }
        }

        tasks = null;
        ShowFinal();
    }

    public GameObject Skip, Final;
    bool _skip = true;
    /// <summary>
    /// Marks the tutorial as completed rather than skipped for Loading, then replaces the Skip
    /// button with the final panel.
    /// </summary>
    void ShowFinal() {
        _skip = false;
        Final.SetActiveRecursively(true);
        Skip.SetActiveRecursively(false);
    }

    /// <summary>
    /// Set in Start so that QuickFinishTask can call OnShowText on this instance.
    /// </summary>
    public static Guide _Instance;
	/// <summary>
	/// Clicking and holding are turned off and the selector position is locked until the tasks turn
	/// them back on. DontSave is set only after FirstEnter has been written.
	/// </summary>
	void Start () {
        UnityEngine.Debug.Log("dev--Guide--Start");
        _Instance = this;

        Welcome.First = false;
        Pref.DontSave = false;
        if (Pref.GetInt("FirstEnter", 0) == 0) {
            Pref.SetInt("FirstEnter", 1);
        }
        CubeSelector.EnableClick = false;
        CubeSelector.EnableHold = false;
        CubeSelector.FixedPosition = true;
        Pref.DontSave = true;

        Platform.LogOnce("Tutorial_Start");

        Skip.transform.Find("Label").GetComponent<UILabel>().text = "跳过";
        Skip.transform.parent.Find("FinishPanel/Label").GetComponent<UILabel>().text = "现在，让我们开始像素世界创造吧！";
        Skip.transform.parent.Find("FinishPanel/Sprite/Label").GetComponent<UILabel>().text = "开始";
        // The order of this list is the order of the tutorial; each task is played once.
        StartCoroutine(PlayTasks(0.6f,
            LookAround, Move, PlaceRemoveBlock, FinishBuild, QuickFinish, FastBuilding)
        );
	}

    /// <summary>
    /// ShowFullAd is a delegate that may be unassigned, so it is checked for null before the call.
    /// </summary>
    IEnumerator ShowAdDelay(float time) {
        yield return new WaitForSeconds(time);
        if (Platform.ShowFullAd != null) {
            Platform.ShowFullAd();
        }
    }

    /// <summary>
    /// Writes the parent name, object name and text of every active UILabel under parent to the
    /// log.
    /// </summary>
    public void OnShowText(Transform parent)
    {
        UILabel[] uis = parent.transform.GetComponentsInChildren<UILabel>();
        for (int i = 0; i < uis.Length; i++)
        {
            Debug.Log("字体父对象的名字是：" + uis[i].transform.parent.name + "字体的名字是：" + uis[i].transform.name + "字体是" + uis[i].text);
        }
    }
}
