// The "game" scene (and the tutorial scene, which is the game in guide mode with Guide and Tutorial added): the world
// and its managers, the player and cameras, the HUD, panels and dialogs, and the prefabs they instantiate.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Voxel.Module.Building;
using Voxel.World.Block;
using Voxel.World.Manager;

namespace Play
{
    public static partial class Scenes
    {
        /// <summary>
        /// Order matters: Managers builds one animal prefab per entry in this sequence,
        /// AnimalManager receives it as its animal list, and the purchase dialog gets one model
        /// child per entry. Adding a name therefore also needs its prefab, its sound clip and its
        /// model.
        /// </summary>
        static readonly string[] AnimalNames = { "ji", "niu", "yang" };

        // The game's debug console in the loaded scene (DebugCommand), where typed lines go.
        public static DebugCommand DebugConsole;

        partial class GameScene
        {
            /// <summary>
            /// Fixed at construction; it picks the guide world data, sets the world's guide mode
            /// and decides whether the daily reward dialog is built.
            /// </summary>
            readonly bool _guide;
            /// <summary>
            /// The three UI containers hold different things: _hud holds the in-game controls,
            /// _panels holds the panels that PanelManager manages, and _dialogs holds the dialogs.
            /// The controller links below are filled by one build step and read by a later one.
            /// </summary>
            readonly Transform _root, _ui, _hud, _panels, _dialogs;
            UnityWorld _world;
            BuildingManager _buildings;
            Player _player;
            PersonCamera _camera;
            GameJoystick _joystick;
            CubeSelector _selector;
            JumpButton _jump;
            UIButton _buildingButton;
            BuildingPanel _buildingPanel;
            /// <summary>
            /// Set in Panels and read in Hud (which gives it the equip bar), so Panels must come
            /// first.
            /// </summary>
            BuildingMap _map;
            FastBuildButton _fastBuild;
            /// <summary>
            /// Set in Panels; Hud passes it to SpecialSellListener.
            /// </summary>
            BuildingFinishView _finishView;
            BuildingStateDisplay _state;
            FinishBuildingButton _quickFinish;
            /// <summary>
            /// The backpack panel; Panels creates it and Hud's bag button shows it.
            /// </summary>
            YcPanel _bag;

            /// <summary>
            /// The build steps depend on each other, so their order matters. World sets _world,
            /// which the Home button uses. Managers sets _buildings, and PlayerAndCamera sets
            /// _player; BuildingDetail and the mission claim buttons need both. Dialogs runs before
            /// Panels and Hud, because Hud looks up dialog components and DebugConsole. Panels runs
            /// before Hud, because Hud links to _map, _buildingPanel, _bag and _finishView.
            /// </summary>
            public GameScene(bool guide)
            {
                _guide = guide;
                _root = Root("Game");
                // Created as a standalone object with no parent, so it sits outside the Game root.
                new GameObject("DebugMessage").AddComponent<DebugMessage>();
                World();
                Managers();
                PlayerAndCamera();
                _ui = Ui(_root);
                // Placed on the UI object itself, not on any of the three containers made next.
                _ui.gameObject.AddComponent<ActiveAllPreload>();
                _hud = Obj(_ui, "GameMain");
                _panels = Obj(_ui, "Panels");
                _dialogs = Obj(_ui, "Dialogs");
                Dialogs();
                Panels();
                Hud();
                // PanelManager is attached to the panels container, and it is given the HUD object
                // as its GameMain.
                var manager = Get<PanelManager>(_panels);
                manager.GameMain = _hud.gameObject;
            }

            public void Wake()
            {
                // Only activates the root. Everything else was already built by the constructor.
                _root.gameObject.SetActive(true);
            }

            void World()
            {
                _world = Add<UnityWorld>(_root, "World");
                _world.BlockCofig = Text("Blocks.csv");
                // The atlas texture is AtlasSize by AtlasSize (64 × 64). The layout comes from
                // BlockAtlas.csv.
                _world.Define = new BlockDef { BlockAtlasConfig = new BlockDef.AtlasInfo { Texture = new Texture2D(AtlasSize, AtlasSize), Atlas = Text("BlockAtlas.csv") } };
                _world.IsGuideMode = _guide;
                // Only guide mode loads a prebuilt world file; otherwise WorldData is left
                // unassigned here.
                if (_guide)
                {
                    _world.WorldData = Text("GuideWorld.bytes");
                }
                Add<GenSurface>(_root, "Generator");
                var prefabs = Add<PrefabManager>(_root, "PrefabManager");
                prefabs.Meshes = Add<NativeMesh>(_root, "NativeMesh");
                // The plant entries pair a block id with a prefab name, as written here.
                prefabs.Plants = new List<PrefabManager.Plant> { new PrefabManager.Plant { Id = 80, Name = "xianhua" }, new PrefabManager.Plant { Id = 81, Name = "guanmu" } };
                var clouds = Add<CloudManager>(_root, "Clouds");
                clouds.Threshold = 0.5f;
                clouds.CloudPrefab = Host.Prefab("Cloud");
                // The Cloud component is added to the prefab rather than to instances, so every
                // instance made from it carries one.
                clouds.CloudPrefab.AddComponent<Cloud>();
                Renderer(clouds.CloudPrefab.transform);
                var chunks = Add<ChunkManager>(_root, "Chunks");
                // The chunk manager is given both the world and the cloud manager directly.
                chunks._world = _world;
                chunks.cloudManager = clouds;
                // The chunk prefab has three child renderers, one per render pass named here. Each
                // gets its own new material from Material().
                var chunk = Host.Prefab("Chunk").AddComponent<Chunk>();
                chunk.Opaque = Renderer(Obj(chunk.transform, "Opaque"));
                chunk.AlphaTest = Renderer(Obj(chunk.transform, "AlphaTest"));
                chunk.Transparent = Renderer(Obj(chunk.transform, "Transparent"));
                chunks.Prefab = chunk.gameObject;
                // Three block materials, the same count as the chunk's three renderer children.
                Add<RenderManager>(_root, "Render").BlockMaterials = new[] { Material(), Material(), Material() };
                var block = Host.Prefab("PhysicBlock");
                // LayerMask.NameToLayer returns -1 when no layer has that name, so the project
                // must define a "Ground" layer.
                block.layer = LayerMask.NameToLayer("Ground");
                block.AddComponent<BoxCollider>();
                // Each physics block proto carries only a BoxCollider on the Ground layer.
                Add<PhysicManager>(_root, "Physics").BlockProto = block;
            }

            void Managers()
            {
                // Builds one prefab per animal name, in AnimalNames order. The same array feeds
                // ActorManager and the pool loop below.
                var animals = AnimalNames.Select(AnimalPrefab).ToArray();
                Add<ActorManager>(_root, "Actors").Animals = animals;
                var pool = Add<GameObjectManager>(_root, "Pool");
                // Pools every animal prefab plus the villager. Example: 3 animals × 4 plus 10
                // villagers gives 22 pooled objects.
                foreach (var prefab in animals.Concat(new[] { VillagerPrefab() }))
                {
                    var item = Add<GameObjectItem>(pool.transform, prefab.name);
                    item.go = prefab;
                    // The villager prefab is named "cunmin", so it alone gets 10 pooled copies;
                    // each animal gets 4.
                    item.count = prefab.name == "cunmin" ? 10 : 4;
                }

                var infos = Table<BuildingInfo>("Buildings.csv");
                foreach (var info in infos)
                {
                    // Each building row loads its binary data from a file named after the row's
                    // BuildingName. A row whose file does not exist gets whatever Text returns for
                    // a missing path.
                    info.RawBytes = Text("Buildings/" + info.BuildingName + ".bytes");
                }
                // BuildingManager and the Buildings component receive the same repertory object
                // and the same names list, so changes through one are seen by the other.
                var repertory = new BuildingRepertory { Buildings = infos };
                var names = infos.Select(i => i.BuildingName).ToList();
                _buildings = Add<BuildingManager>(_root, "Buildings");
                _buildings.BuildingList = names;
                _buildings.Repertory = repertory;
                _buildings.Hint = Renderer(Obj(_root, "Hint")).gameObject;
                // The Buildings component is attached to the building manager's own object.
                var list = Get<Buildings>(_buildings.transform);
                list.BuildingList = names;
                list.Repertory = repertory;

                // All quest components share one "Quests" object. InitDailyMission is wired to the
                // Buildings list and to the AnimalManager set just before it.
                var quests = Obj(_root, "Quests");
                Get<DailyQuest>(quests).dailyItems = Table<DailyQuest.DailyItem>("DailyQuests.csv");
                Get<MainQuest>(quests).mainItems = Table<MainQuest.MainItem>("MainQuests.csv");
                var animalManager = Get<AnimalManager>(quests);
                animalManager.animals = AnimalNames.ToList();
                var mission = Get<InitDailyMission>(quests);
                mission.buildings = list;
                mission.animalManager = animalManager;
                Get<InitQuest>(quests);
                Get<PlayTime>(quests);

                // The clip list keeps this order, so anything indexing Sounds.ClipList depends on
                // it.
                Add<Sounds>(_root, "Sounds").ClipList = new[] { "put_stone", "put_wood", "system_button", "system_money", "system_crystal" }.Select(Clip).ToList();
                Add<AndroidListener>(_root, "Platform");
                Add<Achievement>(_root, "Achievement");
            }

            void PlayerAndCamera()
            {
                var t = Obj(_root, "Player");
                // The player starts at (0.5, ChunkY − 8, 0.5): the x and z offsets put it mid-cell
                // in the unit cell at the origin, and y is 8 units below ChunkY.
                t.position = new Vector3(0.5f, Voxel.Config.ChunkY - 8, 0.5f);
                _player = Get<Player>(t);
                Get<PlayerController>(t);
                Get<Backpack>(t);
                Get<Equip>(t);
                // A 0.6 × 1.8 × 0.6 box collider; the villager prefab uses the same size.
                Get<BoxCollider>(t).size = new Vector3(0.6f, 1.8f, 0.6f);
                Get<BlockCollision>(t);
                var body = Renderer(Obj(t, "Body"));
                var head = Obj(t, "Head");
                // The head sits 0.7 above the player origin and is the camera's follow target.
                head.localPosition = new Vector3(0, 0.7f, 0);

                var camera = Obj(_root, "MainCamera");
                camera.tag = "MainCamera";
                Get<AudioListener>(camera);
                _camera = Get<PersonCamera>(camera);
                _camera.target = head;
                // The camera is given the player's body renderer object as its SelfBody.
                _camera.SelfBody = body.gameObject;
                _camera.Cull = new PersonCamera.CullSetting();
                _camera.xSpeed = 20;
                _camera.ySpeed = 10;
                _camera.yMaxLimit = 50;

                // The selector is kept both in a local and in _selector. Input is then given its
                // object as the cube.
                var selector = _selector = Add<CubeSelector>(_root, "CubeSelector");
                selector.RemoveBlockSound = Clip("remove");
                // 1.02 makes the selector's collider 2% larger than a unit cube.
                Get<BoxCollider>(selector.transform).size = Vector3.one * 1.02f;
                var input = Add<InputControllor>(_root, "Input");
                input.Camera = Get<Camera>(camera);
                // The OR builds a mask of the UI layer, IgnoreRaycast (2) and the "Checker" layer,
                // and ~ inverts it, so raycasts hit every layer except those three.
                input.Layers = ~(1 << UiLayer | 1 << IgnoreRaycast | 1 << LayerMask.NameToLayer("Checker"));
                // Input raycasts reach 8 units.
                input.RaycastDist = 8;
                input.cube = selector.gameObject;
            }

            // The HUD (GameMain, hidden while a panel is open).
            void Hud()
            {
                Label<GoldDisplay>(_hud, "Gold");
                Label<GemDisplay>(_hud, "Gem");
                Label<LevelDisplay>(_hud, "Level");
                Label<NameDisplay>(_hud, "Name");
                Add<ExpNotify>(_hud, "Exp").Bar = Bar(_hud, "Exp/Bar");
                // The joystick's local position is a third of the screen width left and a quarter
                // of its height down. Example: a 1920 × 1080 screen gives (−640, −270, 0).
                _joystick = Joystick(_hud, new Vector3(-Screen.width / 3f, -Screen.height / 4f, 0));
                // Needs _player from PlayerAndCamera; the player's movement reads this joystick.
                _player.GetComponent<PlayerController>().Joystick = _joystick;
                _jump = Button<JumpButton>(_hud, "Jump", "跳");
                var fly = Button<FlyButton>(_hud, "Fly", "飞");
                var run = Button<RunButton>(_hud, "Run", "跑");
                Button<CameraChange>(_hud, "CameraChange", "视角");
                // The Home button calls the world's LoadScene directly.
                Button(_hud, "Home", "主页", _world.LoadScene);
                // The back button (Android's back key) stays outside GameMain, which an open panel hides.
                Button<PanelBack>(_ui, "Back", "返回");
                var states = Add<MoveStateShowHide>(_hud, "MoveState");
                // Each entry ties a PlayerController move state to the "On" label on its button:
                // "飞行中" for Fly and "奔跑中" for Run.
                states.List = new[]
                {
                    new MoveStateShowHide.ShowParam { Listener = PlayerController.MoveState.Fly, Show = true, Target = Label(fly.transform, "On", "飞行中").gameObject },
                    new MoveStateShowHide.ShowParam { Listener = PlayerController.MoveState.Run, Show = true, Target = Label(run.transform, "On", "奔跑中").gameObject }
                };
                // All state labels start hidden.
                foreach (var param in states.List)
                {
                    param.Target.SetActive(false);
                }

                var bar = Obj(_hud, "Bar");
                // Five equip slots, Equip0 to Equip4. Slot i shows item index i, and clicking it
                // calls that slot's Selector.
                for (var i = 0; i < 5; i++)
                {
                    var slot = Button<EquipSelector>(bar, "Equip" + i);
                    slot.Item = i;
                    slot.Container = Item(slot.transform);
                    slot.Count = Label<ItemCountDisplay>(slot.transform, "Count");
                    slot.Hint = Sprite(slot.transform, "Selected").gameObject;
                    slot.GetComponent<UIButton>().onClick.Add(new EventDelegate(slot.Selector));
                }
                // The equip bar is handed to the building map, which Panels must already have
                // created.
                _map.Bar = bar.gameObject;

                _buildingButton = Button(_hud, "BuildingButton", "建筑");
                // The building button carries a red badge with a number label inside it.
                var badge = Get<BuildingPanelButton>(_buildingButton.transform);
                badge.Red = Sprite(badge.transform, "Red").gameObject;
                badge.Num = Label(badge.Red.transform, "Num");
                Get<ShowButton>(_buildingButton.transform).Object = _buildingPanel.gameObject;
                // These lookups rely on Find, which searches under the UI including inactive
                // objects. The Map, Achievement, Settings and Shop objects must already exist, or
                // First throws.
                Show(_hud, "MapButton", "地图", Find<MapPanel>().gameObject);
                Show(_hud, "BagButton", "背包", _bag.gameObject);
                Show(_hud, "AchievementButton", "成就", Find<YcPanel>("AchievementPanel").gameObject);
                Show(_hud, "SettingsButton", "设置", Find<Settings>().gameObject);
                // Both currency buttons open the same shop panel, on its gem page and its coin
                // page respectively.
                Button(_hud, "GemButton", "钻石", Find<ShopPanel>().ShowGem);
                Button(_hud, "GoldButton", "金币", Find<ShopPanel>().ShowCoin);
                var missions = Button<DailyMissionBtn>(_hud, "DailyMissionBtn", "任务");
                missions.dailyMission = Find<DailyMission>();
                missions.redPoint = Sprite(missions.transform, "Red").gameObject;
                missions.newTip = Sprite(missions.transform, "New").gameObject;
                var sell = Button<SpecialSell>(_hud, "SpecialSell", "特惠");
                sell.TimeLeft = Label(sell.transform, "Time");
                sell.Panel = Find<SpecialSellPanel>().gameObject;
                Add<SpecialSellListener>(_hud, "SpecialSellListener")._finishView = _finishView;
                // The debug button toggles the parent of DebugConsole, which is the "DebugBox"
                // object made in Dialogs.
                Button<DebugBoxButton>(_hud, "Debug", "调试").DebugBox = DebugConsole.transform.parent.gameObject;

                _state = Add<BuildingStateDisplay>(_hud, "BuildingState");
                // MaxDist of 100 is passed as-is to the building state display.
                _state.MaxDist = 100;
                _state.TotalBlock = Label(_state.transform, "Total");
                _state.ProgressBar = Bar(_state.transform, "Bar");
                _quickFinish = Button<FinishBuildingButton>(_state.transform, "QuickFinish", "快速完成");
                // One "Cost" label serves as FinishCost for both the quick-finish button and the
                // state display. It starts at "0".
                _quickFinish.FinishCost = _state.FinishCost = Label(_quickFinish.transform, "Cost", "0");
                Button<RemoveButton>(_state.transform, "Remove", "移除");
                Add<BuildingHelper>(_hud, "BuildingHelper").display = _state;
                var hold = Add<HoldNotifiy>(_hud, "HoldNotify");
                hold.Display = Obj(hold.transform, "Display").gameObject;
                hold.Sprite = Sprite(hold.Display.transform, "Fill");
                var notify = Add<FloatNotify>(_hud, "FloatNotify");
                notify.duration = 2;
                notify.fotifyContext = Label(notify.transform, "Label");
                Label<SavingNotify>(_hud, "Saving", "保存中...");
                // A 320 × 50 rectangle at the origin is given as the ad area.
                Add<UIAd>(_hud, "Ad").Ad = new Rect(0, 0, 320, 50);
                // The "more games" button: its Start sets up the Platform (ads, analytics) and hides it.
                Sprite(_hud, "MoreGame", "moregame");
                Button<MoreGame>(_hud, "MoreGame");
                // The loading label goes under the UI itself, not under GameMain, so hiding
                // GameMain does not affect it.
                Label<GameLoading>(_ui, "GameLoading", "加载中...");
            }

            // The panels; PanelManager keeps one open at a time.
            void Panels()
            {
                _buildingPanel = Panel<BuildingPanel>("BuildingPanel");
                var filters = At(_buildingPanel.transform, "List/Filter");
                // One filter button per category. "All" maps to FilterName "ALL"; every other name
                // is used unchanged.
                foreach (var type in new[] { "All", "AMUSEMENT", "CITY", "FAME", "OTHER" })
                {
                    var filter = Button<BuildingFilter>(filters, type, type);
                    filter.FilterName = type == "All" ? "ALL" : type;
                    filter.Mark = Sprite(filter.transform, "Mark");
                }
                // The catalogue grid sits inside a scroll view, and each entry comes from
                // NodePrefab.
                var scroll = Add<UIScrollView>(At(_buildingPanel.transform, "List"), "Scroll");
                var grid = Add<BuildingGrid>(scroll.transform, "Grid");
                Get<UITable>(grid.transform);
                grid.ScrollView = scroll;
                grid.prefab = NodePrefab();
                // The detail view shares the building panel. Detail wires its build button to the
                // player and the building manager.
                Detail(Add<BuildingDetail>(_buildingPanel.transform, "Detail"));
                Close(_buildingPanel.transform, _buildingPanel.gameObject);

                // The building map gets its own joystick, placed like the HUD one, and a speed of
                // 0.3.
                _map = Preload(Panel<BuildingMap>("BuildingMap"));
                _map.Joystick = Joystick(_map.transform, new Vector3(-Screen.width / 3f, -Screen.height / 4f, 0));
                _map.Speed = 0.3f;
                // The ghost is the placement preview. It has a renderer and a collider, and its
                // displayer switches between green and red.
                var ghost = Obj(_map.transform, "Ghost");
                Renderer(ghost);
                Get<BoxCollider>(ghost);
                _map.displayer = Get<MapBuildingDisplayer>(ghost);
                _map.displayer.Center = Obj(_map.transform, "GhostCenter");
                _map.displayer.RightColor = Color.green;
                _map.displayer.WrongColor = Color.red;
                var buildBar = At(_map.transform, "BuildBar");
                Button<BuildRotateButton>(buildBar, "Rotate", "旋转");
                Button<BuildButton>(buildBar, "Build", "建造");
                _fastBuild = Button<FastBuildButton>(buildBar, "FastBuild", "立即建造");
                _fastBuild.Price = Label(_fastBuild.transform, "Price");
                // Here the close control is a "Cancel" button on the build bar, not the panel's
                // default close.
                Close(buildBar, _map.gameObject, "Cancel");

                var shop = Preload(Panel<ShopPanel>("ShopPanel"));
                shop.Gem = Add<YcPage>(shop.transform, "Gem");
                shop.Coin = Add<YcPage>(shop.transform, "Coin");
                Get<YcPageContainer>(shop.transform).Default = shop.Gem;
                // Six gem boxes. Box 1 is labelled "免费" and uses BuyGem; box i (2–6) is labelled
                // "$i" and buys pack i − 1. Example: box 3 shows "$3" and calls Platform.Buy(2).
                for (var i = 1; i <= 6; i++)
                {
                    var box = At(shop.Gem.transform, "BuyBox" + i);
                    var buy = Button(box, "Buy", i == 1 ? "免费" : "$" + i);
                    // ShopPanel writes the free pack's count into its second label
                    Label(box, "Count");
                    // A for-loop's variable is shared across iterations, so the lambda captures
                    // this per-iteration copy instead. Capturing i would make every button buy
                    // with i's final value.
                    var pack = i - 1;
                    if (i == 1)
                    {
                        Get<BuyGem>(box).Button = buy;
                    }
                    else
                    {
                        buy.onClick.Add(new EventDelegate(() => Platform.Buy(pack)));
                    }
                }
                // Three gold boxes trade i × 10 gems for i × 1000 gold: 10→1000, 20→2000 and
                // 30→3000.
                for (var i = 1; i <= 3; i++)
                {
                    var box = Add<BuyGold>(shop.Coin.transform, "GoldBox" + i);
                    box.GemNum = i * 10;
                    box.GoldNum = i * 1000;
                    box.Label = Label(box.transform, "Cost");
                    box.Button = Button(box.transform, "Buy", "购买");
                }
                Close(shop.transform, shop.gameObject);

                // The map panel gets its own joystick at the HUD joystick's position and a speed
                // of 1.
                var mapPanel = Panel<MapPanel>("MapPanel");
                mapPanel.Joystick = Joystick(mapPanel.transform, new Vector3(-Screen.width / 3f, -Screen.height / 4f, 0));
                mapPanel.Speed = 1;
                mapPanel.teleportConfig = new MapPanel.TeleportConfig();
                mapPanel.Center = Obj(mapPanel.transform, "Center").gameObject;
                // The map hint renderer lives under the game root, not the UI. MapTouch receives
                // the same object below.
                mapPanel.Hint = Renderer(Obj(_root, "MapHint")).gameObject;
                var mapCamera = Add<MapCamera>(mapPanel.transform, "MapCamera");
                // A single Camera component is assigned to both MapCamera.Camera and
                // MapPanel.MapCamera.
                mapCamera.Camera = mapPanel.MapCamera = Get<Camera>(mapCamera.transform);
                mapCamera.Camera.orthographic = true;
                // Looking at its target from where MapCamera.SetCamera places it (angles 55, 330).
                mapCamera.transform.rotation = Quaternion.Euler(75, -62.5f, 0);
                mapCamera.Target = mapPanel.Center.transform;
                // Range of 6 and distance of 60 are the map camera's settings; it follows the
                // panel's Center.
                mapCamera.Range = 6;
                mapCamera.Distance = 60;
                var touch = Add<MapTouch>(mapPanel.transform, "MapTouch");
                Get<BoxCollider>(touch.transform);
                touch.Camera = mapCamera;
                touch.Hint = mapPanel.Hint;
                touch.HintUI = Sprite(mapPanel.transform, "HintUI").gameObject;
                touch.PlayerUI = Sprite(mapPanel.transform, "PlayerUI").gameObject;
                touch.Target = mapPanel.Center;
                // Touch pans at 0.5 per axis, its distance is kept between 20 and 200, and
                // dragging moves the view.
                touch.Speed = new Vector2(0.5f, 0.5f);
                touch.MinDist = 20;
                touch.MaxDist = 200;
                touch.Drag = MapTouch.DragType.Move;
                // The Go button calls Teleport. Its "出发" label becomes the panel's CostLabel.
                mapPanel.CostLabel = Label(Button(mapPanel.transform, "Go", null, mapPanel.Teleport).transform, "Label", "出发");
                Button(mapPanel.transform, "BackHome", "回家", mapPanel.BackHome);
                Close(mapPanel.transform, mapPanel.gameObject);

                // The finish view plays the "finish" clip when shown. It has its own model
                // displayer and camera.
                _finishView = Preload(Panel<BuildingFinishView>("FinishView"));
                Get<UIPlaySound>(_finishView.transform).audioClip = Clip("finish");
                _finishView.Displayer = Displayer(_finishView.transform);
                _finishView.FinishCamera = Add<Camera>(_finishView.transform, "FinishCamera").gameObject;
                // The view's Content is its own object.
                _finishView.Content = _finishView.gameObject;
                _finishView.Building = Label(_finishView.transform, "Building");
                _finishView.ImgCoin = At(_finishView.transform, "Coin").gameObject;
                _finishView.EarnCoin = Label(_finishView.ImgCoin.transform, "Label");
                _finishView.ImgGem = At(_finishView.transform, "Gem").gameObject;
                _finishView.EarnGem = Label(_finishView.ImgGem.transform, "Label");
                _finishView.ImgXp = At(_finishView.transform, "Xp").gameObject;
                _finishView.EarnXp = Label(_finishView.ImgXp.transform, "Label");
                _finishView.FullAd = Add<UIFullAd>(_finishView.transform, "FullAd").gameObject;
                _finishView.CloseText = Button(_finishView.transform, "Close", "点击关闭", _finishView.Close).gameObject;
                // Height, speed and distance of 1, 1 and 3 are passed to the finish view's model
                // display.
                _finishView.Height = 1;
                _finishView.Speed = 1;
                _finishView.Dist = 3;

                var achievements = Panel<YcPanel>("AchievementPanel");
                var cells = Get<UITable>(At(achievements.transform, "Scroll/Grid"));
                // One cell per row of Achievements.csv, named by the row's AchievementName. Each
                // cell is given its row and its labels, icons, three stars and claim controls.
                foreach (var info in Table<AchievementCell.AchievementInfo>("Achievements.csv"))
                {
                    var cell = Add<AchievementCell>(cells.transform, info.AchievementName);
                    cell.Info = info;
                    cell.Detail = Label(cell.transform, "Detail");
                    cell.Bar = Bar(cell.transform, "Bar");
                    cell.BarLabel = Label(cell.transform, "Bar/Label");
                    cell.RecieveCount = Label(cell.transform, "Count");
                    cell.IconCoin = Sprite(cell.transform, "Coin", "jinbi");
                    cell.IconGem = Sprite(cell.transform, "Gem", "zuanshi");
                    cell.Star1 = Sprite(cell.transform, "Star1", "star");
                    cell.Star2 = Sprite(cell.transform, "Star2", "star");
                    cell.Star3 = Sprite(cell.transform, "Star3", "star");
                    cell.GetButton = Button(cell.transform, "Get", "领取");
                    // Get is the claim button's object; HaveGot is the "已领取" label that appears
                    // once the reward has been claimed.
                    cell.Get = cell.GetButton.gameObject;
                    cell.HaveGot = Label(cell.transform, "HaveGot", "已领取").gameObject;
                }
                Close(achievements.transform, achievements.gameObject);

                _bag = Panel<YcPanel>("BagPanel");
                var bag = Add<BagGrid>(_bag.transform, "Grid");
                Get<UITable>(bag.transform);
                // The bag grid gets one item list per category, loaded through Items with the
                // category name.
                bag.prefab = BagItemPrefab();
                bag.BASE = Items("BASE");
                bag.BASE2 = Items("BASE2");
                bag.ANIMAL = Items("ANIMAL");
                bag.PLANT = Items("PLANT");
                // Each filter button points at the same bag grid and sets its FilterName to the
                // category.
                foreach (var name in new[] { "BASE", "BASE2", "ANIMAL", "PLANT" })
                {
                    var filter = Button<ItemFilter>(At(_bag.transform, "Filters"), name, name);
                    filter.FilterName = name;
                    filter.Grid = bag;
                    filter.Mark = Sprite(filter.transform, "Mark");
                }
                Label<ItemFilterDisplay>(_bag.transform, "Filter", "BASE");
                // The quick grid reuses the bag item prefab and lists the items from
                // Items/BASE.txt.
                var quick = Add<YcGrid>(_bag.transform, "Quick");
                quick.prefab = bag.prefab;
                quick.List = Text("Items/BASE.txt");
                Close(_bag.transform, _bag.gameObject);
            }

            /// <summary>
            /// All panels go under _panels and get a PanelCloseRegister. Settings adds the same
            /// register by hand under _dialogs.
            /// </summary>
            T Panel<T>(string name) where T : YcPanel
            {
                var panel = Add<T>(_panels, name, false);
                Get<PanelCloseRegister>(panel.transform);
                return panel;
            }

            void Detail(BuildingDetail detail)
            {
                var t = detail.transform;
                detail.Displayer = Displayer(t);
                detail.ModelCamera = Add<Camera>(t, "ModelCamera").gameObject;
                detail.Name = Label(t, "Info/Name");
                detail.Coins = Label(t, "Info/Coins");
                detail.Blocks = Label(t, "Info/Blocks");
                detail.Exp = Label(t, "Info/Exp");
                detail.View = Sprite(t, "Info/View");
                detail.Lock = At(t, "Lock").gameObject;
                detail.UnlockMessage = Label(detail.Lock.transform, "Message");
                Button(detail.Lock.transform, "LockButton", "锁定");
                detail.Unlock = At(t, "Unlock").gameObject;
                // The build button is kept both as BuildingButton and as its UIButton.
                var build = detail.BuildButton = Button<BuildingButton>(detail.Unlock.transform, "Button");
                detail.Build = build.GetComponent<UIButton>();
                Label(build.transform, "BuildNow");
                // Needs _player and _buildings, which PlayerAndCamera and Managers set before
                // Panels runs.
                build._player = _player;
                build._manager = _buildings;
                build.Gem = Label(build.transform, "Gem");
                build.Gold = Label(build.transform, "Gold");
                build.Free = Label(build.transform, "Free", "免费").gameObject;
            }

            void Dialogs()
            {
                var yesNo = Add<YesNoDialog>(_dialogs, "YesNoDialog", false);
                yesNo.Label = Label(yesNo.transform, "Label");
                yesNo.Yes = Button(yesNo.transform, "Yes", "是");
                yesNo.No = Button(yesNo.transform, "No", "否");

                // The cost label starts at "100" and the plant/animal cost label at "50", until
                // the dialogs update them.
                var blocks = Preload(Add<BlockBuyDialog>(_dialogs, "BlockBuyDialog"));
                blocks.Cost = Label(blocks.transform, "Cost", "100");
                blocks.Rest = Label(blocks.transform, "Rest");
                blocks.Button = Button(blocks.transform, "Buy", "购买");
                Close(blocks.transform, blocks.gameObject);

                var buy = Preload(Add<BuyPlantAndAnimal>(_dialogs, "BuyPlantAndAnimal"));
                buy.AnimalPage = At(buy.transform, "Animal").gameObject;
                buy.AnimalName = Label(buy.AnimalPage.transform, "Name");
                buy.PlantPage = At(buy.transform, "Plant").gameObject;
                Label(buy.AnimalPage.transform, "Label");
                Label(buy.PlantPage.transform, "Label");
                buy.Cost = Label(buy.transform, "Cost", "50");
                buy.OK = Button(buy.transform, "OK", "购买");
                buy.Models = At(buy.transform, "Models");
                // One model child per animal name, so the dialog's models line up with
                // AnimalNames.
                foreach (var name in AnimalNames)
                {
                    Renderer(Obj(buy.Models, name));
                }
                Close(buy.transform, buy.gameObject);

                // The tutorial has no daily reward dialog.
                if (!_guide)
                {
                    DailyReward();
                }
                SettingsDialog();
                Missions();

                var sell = Add<SpecialSellPanel>(_dialogs, "SpecialSellPanel", false);
                sell.TimeLeft = Label(sell.transform, "TimeLeft");
                sell.Buy = Button(sell.transform, "Main/Buy", "购买", sell.BuySpecial);
                Label(sell.transform, "Main/Was");
                Label(sell.transform, "Main/Once");
                Label(sell.transform, "Main/Center/Animal/Label");
                Label(sell.transform, "Main/Center/GEM/Label");
                Close(sell.transform, sell.gameObject);

                // The debug box holds the command input, the Apply button, the log text and the
                // FPS label. DebugConsole is set here before Hud reads it.
                var box = Obj(_dialogs, "DebugBox", false);
                DebugConsole = Add<DebugCommand>(box, "Command");
                DebugConsole.Label = Label(DebugConsole.transform, "Input");
                Button(box, "Apply", "执行", DebugConsole.Apply);
                Label<LogText>(box, "Log");
                // The LODTest component sits under the FPS label with Test turned off.
                Add<LODTest>(Label<FPSDisplay>(box, "FPS").transform, "LODTest").Test = false;
                // The log box has three text lists: info, warning and error. Each tab button calls
                // the matching method on the displayer.
                var log = Add<DebugLogDisplayer>(_dialogs, "LogBox", false);
                log.InfoList = TextList(log.transform, "Info");
                log.InfoPanel = log.InfoList.gameObject;
                log.WarningList = TextList(log.transform, "Warning");
                log.WarningPanel = log.WarningList.gameObject;
                log.ErrorList = TextList(log.transform, "Error");
                log.ErrorPanel = log.ErrorList.gameObject;
                Button(log.transform, "Tabs/Log", "日志", log.Log);
                Button(log.transform, "Tabs/Warning", "警告", log.Waring);
                Button(log.transform, "Tabs/Error", "错误", log.Error);
            }

            // The daily login reward (not in the tutorial).
            void DailyReward()
            {
                var daily = Add<Daily>(_dialogs, "Daily");
                // Row i of DailyRewards.csv is bound to node "Days/Day(i+1)", so row 0 fills Day1.
                // Each row's Target names the sprite for its item.
                daily.Infos = Table<Daily.DailyInfo>("DailyRewards.csv").ToArray();
                for (var i = 0; i < daily.Infos.Length; i++)
                {
                    var info = daily.Infos[i];
                    var day = At(daily.transform, "Days/Day" + (i + 1));
                    info.Node = Sprite(day, "Node");
                    info.Day = Label(day, "Day");
                    info.Sprite = Sprite(day, "Item", info.Target);
                    info.CountLabel = Label(day, "Count");
                    info.Get = Label(day, "Get", "已领取").gameObject;
                }
                daily.OK = Button(daily.transform, "OK", "确定");
                Label(daily.transform, "Title/Sprite/Label");
                var reward = At(daily.transform, "Reward");
                Label(reward, "All/Title/Label");
                daily.Reward = new Daily.RewardPanel { Panel = reward.gameObject, Item = Sprite(reward, "Item"), Count = Label(reward, "Count") };
                // The reward summary starts hidden.
                reward.gameObject.SetActive(false);

            }

            void SettingsDialog()
            {
                var settings = Add<Settings>(_dialogs, "Settings", false);
                Get<PanelCloseRegister>(settings.transform);
                var t = settings.transform;
                Label(t, "Dialog/Title/Label");
                // The OK button is the settings dialog's close control.
                Close(t, settings.gameObject, "Dialog/Main/OK");
                settings.SoundOn = Button(t, "Dialog/Main/Table/Sounds/Sprite/SoundOn");
                settings.SoundOff = Button(t, "Dialog/Main/Table/Sounds/Sprite/SoundOff");
                settings.NotiOn = Button(t, "Dialog/Main/Table/Notification/Sprite/NotiOn");
                settings.NotiOff = Button(t, "Dialog/Main/Table/Notification/Sprite/NotiOff");
                // Each toggle row gets its title label plus labels for its on and off states.
                foreach (var row in new[] { "Sounds", "Notification" })
                {
                    Label(t, "Dialog/Main/Table/" + row + "/Label");
                    Label(t, "Dialog/Main/Table/" + row + "/Sprite/OnLabel");
                    Label(t, "Dialog/Main/Table/" + row + "/Sprite/OffLabel");
                }
                Label(t, "Dialog/Main/Table/Sensitivity0/Label");
                // The two sliders and their value labels sit in rows named Sensitivity0 and
                // ViewDist0.
                settings.Sensitivity = Slider(t, "Dialog/Main/Table/Sensitivity0/Bar");
                settings.SensitivityLabel = Label(t, "Dialog/Main/Table/Sensitivity0/Value");
                Label(t, "Dialog/Main/Table/ViewDist0/Label");
                settings.ViewDist = Slider(t, "Dialog/Main/Table/ViewDist0/Bar");
                settings.ViewDistLabel = Label(t, "Dialog/Main/Table/ViewDist0/Value");
            }

            // The fields of DailyMission that hold the parts of its main quest row and of daily quest row i (name + i).
            static readonly string[] MainRow = { "mainIcon", "mainLabel", "rewardIcon", "rewardLabel", "progressMain", "btnGetMain", "claimedMain", "progressInfoMain", "progressStretchMain" };
            /// <summary>
            /// Both arrays list nine field names in the same order as the parts array built in
            /// Missions; position k of one matches position k of the other.
            /// </summary>
            static readonly string[] DailyRow = { "missionIcon", "missionLabel", "rewardIcon", "rewardLabel", "progress", "btnGet", "claimed", "progressInfo", "progressStrech" };

            // The quest panel: the main quest and two daily quests, each with icon, text, reward, progress and claim.
            void Missions()
            {
                // The quest panel is built three times over the same layout: "Main", "Mission1"
                // and "Mission2". DailyMission's fields are filled by reflection.
                var missions = Add<DailyMission>(_dialogs, "DailyMission");
                var t = At(missions.transform, "DailyPanel");
                Label(t, "Title");
                Label(t, "MainTitle");
                Label(t, "DailyTitle");
                missions.refreshTime = Label(t, "Refresh");
                var backpack = _player.GetComponent<Backpack>();
                // i = 0 builds the main quest row; i = 1 and 2 build the two daily rows.
                for (var i = 0; i < 3; i++)
                {
                    var row = At(t, i == 0 ? "Main" : "Mission" + i);
                    var icon = Sprite(row, "Icon");
                    var text = Label(row, "Label");
                    var rewardIcon = Sprite(row, "RewardIcon");
                    var reward = Label(row, "Reward");
                    var progress = At(row, "Progress").gameObject;
                    // The UIStretch on the progress bar is stored as the row's stretch field.
                    var stretch = Get<UIStretch>(At(progress.transform, "Bar"));
                    var info = Label(progress.transform, "Info");
                    var claim = Button(row, "ClaimBtn");
                    Label(claim.transform, "ClaimGet");
                    var claimed = Label(row, "Claimed", "已领取").gameObject;
                    var parts = new object[] { icon, text, rewardIcon, reward, progress, claim.gameObject, claimed, info, stretch };
                    // Daily rows append i to every name. Example: i = 2 gives "missionIcon2" and
                    // "progressStrech2".
                    var names = i == 0 ? MainRow : DailyRow.Select(n => n + i).ToArray();
                    for (var k = 0; k < parts.Length; k++)
                    {
                        // GetField(string) finds only public fields and returns null when none has
                        // that name, which makes SetValue throw. A part whose type does not fit
                        // its field also makes SetValue throw.
                        typeof(DailyMission).GetField(names[k]).SetValue(missions, parts[k]);
                    }
                    if (i == 0)
                    {
                        // The main row's claim button only needs the backpack; continue skips the
                        // daily-row setup.
                        var main = Get<ClaimMainQuestBtn>(claim.transform);
                        main.backpack = backpack;
                        continue;
                    }
                    var daily = Get<ClaimDailyMissionBtn>(claim.transform);
                    // A daily claim button knows its row index (1 or 2), the mission panel, the
                    // backpack and the building manager.
                    daily.index = i;
                    daily.dailyMission = missions;
                    daily.backpack = backpack;
                    daily.buildingManager = _buildings;
                }
                // The close button is given the mission panel's object.
                Button<CloseDailyMissionBtn>(t, "Close", "关闭").dailyMission = missions.gameObject;
            }

            static UITextList TextList(Transform parent, string name)
            {
                var list = Add<UITextList>(parent, name);
                list.textLabel = Label(list.transform, "Label");
                return list;
            }

            T Find<T>(string name = null) where T : Component
            {
                // The true argument includes inactive objects. With no name, this returns the
                // first component of type T. First throws InvalidOperationException when nothing
                // matches.
                return _ui.GetComponentsInChildren<T>(true).First(c => name == null || c.name == name);
            }

            static GameObject AnimalPrefab(string name)
            {
                // The prefab's name is also used to pick its sound clip.
                var go = Host.Prefab(name);
                var animal = go.AddComponent<Animal>();
                go.AddComponent<BoxCollider>();
                go.AddComponent<InteractAble>();
                go.AddComponent<AudioSource>();
                go.AddComponent<Animation>();
                go.AddComponent<BlockCollision>();
                Renderer(go.transform);
                animal.Sound = Clip(name);
                animal.Idle = new Animal.IdleTask { Anim = Anim("idle") };
                // Walking uses speed 1, turning speed 8 and jump speed 5.5; the villager uses the
                // same values.
                animal.Walk = new Animal.WalkTask { Anim = Anim("walk"), Speed = 1, RotSpeed = 8, JumpSpeed = 5.5f };
                animal.Interact = new Animal.InteractTask { Anim = Anim("interact") };
                return go;
            }

            static GameObject VillagerPrefab()
            {
                var go = Host.Prefab("cunmin");
                var person = go.AddComponent<AiPerson>();
                go.AddComponent<BoxCollider>().size = new Vector3(0.6f, 1.8f, 0.6f);
                go.AddComponent<InteractAble>();
                go.AddComponent<AudioSource>();
                go.AddComponent<AnimationController>();
                go.AddComponent<BlockCollision>();
                var model = Obj(go.transform, "Model");
                model.gameObject.AddComponent<Animation>();
                // The body, head and leg skins each get their own new material.
                person.body = Skin(model, "Body");
                person.head = Skin(model, "Head");
                person.leg = Skin(model, "Leg");
                // All three texture fields reference one shared array holding a single 1 × 1
                // texture.
                person.bodys = person.heads = person.legs = new Texture[] { new Texture2D(1, 1) };
                person.Idle = new AiPerson.IdleTask { Anim = Anim("idle") };
                person.Walk = new AiPerson.WalkTask { Anim = Anim("walk"), Speed = 1, RotSpeed = 8, JumpSpeed = 5.5f };
                // Unlike an animal, the villager interacts using a list of animations, here only
                // "wave".
                person.Interact = new AiPerson.InteractTask { Anims = new[] { Anim("wave") } };
                return go;
            }

            // A catalogue entry: icon, name, level, count, gain, lock and "new" marks; clicking it opens the detail.
            static GameObject NodePrefab()
            {
                // The node object doubles as a button whose click goes to ViewBuildingButton.
                var go = Host.Prefab("BuildingNode2");
                var t = go.transform;
                var node = go.AddComponent<BuildingNode>();
                Get<UIWidget>(t);
                Button(t, "");
                node.ViewButton = go.AddComponent<ViewBuildingButton>();
                node.Displayer = Sprite(t, "Icon");
                node.Title = Label(t, "Title");
                node.Level = Label(t, "Level");
                node.BuildingCount = Label(t, "Count");
                node.Gain = Label(t, "Gain");
                node.LockMark = Sprite(t, "Lock", "lock").gameObject;
                node.Select = Sprite(t, "Select").gameObject;
                // The "新" label is the entry's NewMark object.
                node.NewMark = Label(t, "New", "新").gameObject;
                return go;
            }

            // A backpack slot: the item's icon and count; clicking it puts the item in the hand.
            static GameObject BagItemPrefab()
            {
                var go = Host.Prefab("BagItemContainer");
                var item = go.AddComponent<BagItem>();
                Button(go.transform, "");
                Get<UIWidget>(go.transform);
                item.Container = Item(go.transform);
                item.Count = Label<ItemCountDisplay>(go.transform, "Count");
                return go;
            }

            static SkinnedMeshRenderer Skin(Transform parent, string name)
            {
                var skin = Add<SkinnedMeshRenderer>(parent, name);
                skin.material = Material();
                return skin;
            }

            static ItemContainer Item(Transform parent)
            {
                // The item container is placed on the "Icon" sprite, so the icon and the container
                // share one object.
                return Get<ItemContainer>(Sprite(parent, "Icon").transform);
            }

            static BuildingDisplayer Displayer(Transform parent)
            {
                var bounds = Add<BoxCollider>(parent, "Bounds");
                // The bounds box is 4 × 4 × 4 and is given to the displayer on the "Model" child.
                bounds.size = Vector3.one * 4;
                var displayer = Get<BuildingDisplayer>(Renderer(Obj(parent, "Model")).transform);
                displayer.Bounds = bounds;
                return displayer;
            }

            static GameJoystick Joystick(Transform parent, Vector3 at)
            {
                var joystick = Add<GameJoystick>(parent, "Joystick");
                joystick.transform.localPosition = at;
                // The 200 × 200 collider is the touch area. Radis 50 is passed to the joystick
                // along with its Center, Bottom and Top parts.
                Get<BoxCollider>(joystick.transform).size = new Vector3(200, 200, 1);
                joystick.Position = Obj(joystick.transform, "Center");
                joystick.Bottom = Sprite(joystick.transform, "Bottom").transform;
                joystick.Top = Sprite(joystick.transform, "Top").transform;
                joystick.Radis = 50;
                return joystick;
            }
        }

        /// <summary>
        /// Unity's built-in Ignore Raycast layer has index 2.
        /// </summary>
        const int IgnoreRaycast = 2;
        /// <summary>
        /// Width and height of the block atlas texture made in World.
        /// </summary>
        const int AtlasSize = 64;

        static T Label<T>(Transform parent, string path, string text = "") where T : Component
        {
            // Creates the label first, then attaches T to that label's own object.
            return Get<T>(Label(parent, path, text).transform);
        }

        static MeshFilter Renderer(Transform t)
        {
            // Every call makes a new material, so no two renderers built here share one.
            Get<MeshRenderer>(t).material = Material();
            return Get<MeshFilter>(t);
        }

        static Material Material()
        {
            // Each call creates a fresh Shader and a fresh Material around it; nothing is cached.
            return new Material(new Shader());
        }
    }
}
