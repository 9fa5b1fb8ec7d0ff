/*
 * Exercises buildings end to end: the catalogue UI, placing a blueprint, building it cell by cell,
 * finishing it for gold, removing it, and restoring it after a restart. The helpers build on one
 * another. Do runs each Play line with one spare frame. Place opens a building's detail, moves the
 * blueprint with the joystick, presses a build bar button and then Cancel, and returns
 * Manager.Last(). Touch turns the camera toward a world cell and projects it to screen
 * coordinates, so a tap or hold lands on that cell. Count tallies the non-empty cells in a
 * building's box whose state passes a test. Assertions read label texts, gold, gems, experience
 * and Pref counters.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Voxel.Math;
using Voxel.World;
using Xunit;

namespace Game.Tests
{
    // Buildings: catalogue, blueprint, block-by-block building, finishing, removing and keeping them (J6-J11).
    public class BuildingTests : GameRun
    {
        /// <summary>
        /// The state of a built cell. Count compares states for equality, so a cell carrying any
        /// extra flag does not match.
        /// </summary>
        const BlockState Built = BlockState.Building | BlockState.Finish | BlockState.Solid;

        /// <summary>
        /// These properties are evaluated on each use, so they follow whatever Get returns at that
        /// moment, for example after Restart.
        /// </summary>
        static BuildingManager Manager => Get<BuildingManager>();
        static Player Player => Get<Player>();
        static UnityWorld World => Get<UnityWorld>();
        static Voxel.Module.Building.BuildingInfo WorkShop => Manager.Repertory["WorkShop"];
        static Voxel.Module.Building.BuildingInfo Well => Manager.Repertory["Well"];

        // Lines as Play takes them, each given a frame more for what it opened to start.
        static void Do(params string[] lines)
        {
            foreach (var line in lines)
            {
                // The spare frame after every line lets whatever the line opened start before the
                // next line runs.
                Play(line, "frames 1");
            }
        }

        // 10 gems buy 1000 gold in the shop.
        static void BuyGold()
        {
            Do("GEM 10", "click GoldButton", "click GoldBox1/Buy", "click ShopPanel/Close");
        }

        // Opens a building's detail in the catalogue and presses its build button.
        static void Open(string building)
        {
            Do("click BuildingButton", "click " + building, "click Unlock/Button");
        }

        // Shows the blueprint, moves it with the joystick and presses a button of the build bar.
        static BuildingInstance Place(string building, string joy = "joy -1 0 15", string button = "Build")
        {
            Open(building);
            Do(joy, "click " + button, "click Cancel");
            // Last() is read after the button, so when the build is refused it returns the
            // building placed earlier.
            return Manager.Last();
        }

        // A finger on a world cell: the player looks at it and taps (or holds) where it is on the screen.
        static void Touch(string verb, Vector3i cell)
        {
            var center = cell.ToBlockCenter();
            // The camera turns first and one frame passes, so the projection below uses the new
            // view.
            Get<PersonCamera>().LookAt(center);
            Play("frames 1");
            var p = Camera.main.WorldToScreenPoint(center);
            // z > 0 means the cell is in front of the camera. The other checks keep the point on
            // screen.
            Assert.True(p.z > 0 && p.x >= 0 && p.x < Screen.width && p.y >= 0 && p.y < Screen.height);
            // InvariantCulture keeps the decimal point a '.' whatever the machine's locale.
            Do(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", verb, p.x, p.y));
        }

        static int Count(BuildingInstance b, Func<BlockState, bool> match)
        {
            var n = 0;
            // Adds 1 for each cell in From..To that holds a block and whose state passes match.
            // Empty cells never count.
            Vector3i.CubeLoop(b.From, b.To, p => n += World.Block[p] != 0 && match(World.State[p]) ? 1 : 0);
            return n;
        }

        static string Nodes()
        {
            // Catalogue node names in child order, joined with spaces, so a list can be compared
            // in one string.
            return string.Join(" ", Get<BuildingGrid>().GetComponentsInChildren<BuildingNode>().Select(n => n.Building.BuildingName));
        }

        [Fact]
        public void CatalogueListsFiltersDetailsAndSellsSlots()
        {
            Start();
            var badge = Get<BuildingPanelButton>();
            // The badge shows 2 at the start. Its red mark is gone at 620, once both city
            // buildings have been viewed.
            Assert.Equal("2", badge.Num.text);
            Do("click BuildingButton");
            Assert.Equal("Well WorkShop SmallHouse", Nodes());
            var detail = Get<BuildingDetail>();
            Assert.Equal("井", detail.Name.text);
            var nodes = Get<BuildingGrid>().GetComponentsInChildren<BuildingNode>();
            // Node 1 is WorkShop, with 0 of its 2 allowed copies built.
            Assert.Equal("0/2", nodes[1].BuildingCount.text);
            Assert.True(nodes[2].LockMark.activeSelf);
            Assert.True(nodes[1].NewMark.activeSelf);
            // The CITY filter drops SmallHouse, which appears under AMUSEMENT.
            Do("click CITY");
            Assert.Equal("Well WorkShop", Nodes());
            Do("click WorkShop");
            var w = WorkShop;
            // The detail shows the name, the gold and experience rewards, the block count (32,
            // matching RestBlocks in the blueprint test) and the gold price.
            Assert.Equal(new[] { "车间", "+" + w.GainGold + " 金币", "32 积木", "+" + w.GainExp + " 经验", w.CostGold.ToString() },
                new[] { detail.Name.text, detail.Coins.text, detail.Blocks.text, detail.Exp.text, detail.BuildButton.Gold.text });
            Assert.False(nodes[1].NewMark.activeSelf);
            Do("click AMUSEMENT", "click SmallHouse");
            Assert.Equal("等级 2 解锁", detail.UnlockMessage.text);
            Assert.True(detail.Lock.activeSelf && !detail.Unlock.activeSelf);
            Do("click CITY", "click Close");
            Assert.False(badge.Red.activeSelf);

            // Both Wells placed: the button sells one more slot for gems, or opens the gem shop.
            Place("Well");
            // The second Well gets a different joystick move, so it lands off the first one's
            // site.
            Place("Well", "joy 0 -1 15");
            Do("click BuildingButton", "click CITY", "click Well");
            // With 2 of 2 Wells placed, the button shows a gem price. With no gems, pressing it
            // opens the gem shop.
            Assert.Equal(Well.BuyPrice.ToString(), detail.BuildButton.Gem.text);
            Do("click Unlock/Button");
            Assert.True(Get<ShopPanel>().Gem.gameObject.activeInHierarchy);
            Do("click ShopPanel/Close", "GEM " + Well.BuyPrice, "click BuildingButton", "click Unlock/Button");
            // Given exactly BuyPrice gems, the purchase leaves 0 and raises the Well's maximum
            // from 2 to 3, shown as "2/3".
            Assert.Equal(0, Player.Backpack.Gem);
            Assert.Equal(3, Manager.GetMaxCount(Well));
            Assert.Equal("2/3", nodes[0].BuildingCount.text);

            // At level 2 the house shows its gold price and is new until viewed.
            Player.Exp += 100;
            Do("click Close", "frames 1");
            Assert.Equal("1", badge.Num.text);
            Do("click BuildingButton", "click AMUSEMENT", "click SmallHouse");
            Assert.True(detail.BuildButton.Gold.gameObject.activeSelf && !detail.BuildButton.Free.activeSelf);
            Assert.Equal("300", detail.BuildButton.Gold.text);
        }

        [Fact]
        public void BlueprintMovesRotatesAndBuildWritesGhostCells()
        {
            Start();
            BuyGold();
            Open("WorkShop");
            var ghost = Get<MapBuildingDisplayer>();
            var at = ghost.transform.position;
            Do("joy -1 0 15", "click Rotate");
            // The joystick moves the blueprint more than 3 units toward -x. Rotate sets it to 90
            // degrees, which makes its bounds 3 x 3 x 4.
            Assert.True(ghost.transform.position.x < at.x - 3);
            Assert.Equal(90, ghost.Rotation);
            Assert.True(ghost.Bounds.size == new Vector3(3, 3, 4));
            var bounds = ghost.Bounds;
            Do("click Build");
            Assert.Equal(1000 - WorkShop.CostGold, Player.Backpack.Gold);
            var b = Manager.Single();
            // The building's box is the blueprint bounds converted to world cells.
            Assert.Equal(bounds.min.ObjectToWorld(), b.From);
            Assert.Equal(bounds.max.ObjectToWorld(), b.To);
            Assert.Equal(32, b.RestBlocks);
            var model = WorkShop.Data.Blocks;
            Vector3i.CubeLoop(b.From, b.To, p =>
            {
                var v = p - b.From;
                // At rotation 90, offset v reads model[3 - v.z, v.y, v.x]. For example, v =
                // (0,0,0) reads model[3,0,0] and v = (2,0,3) reads model[0,0,2].
                Assert.Equal(model[3 - v.z, v.y, v.x], World.Block[p]);
            });
            // The bottom layer can be built at once, the rest waits as pending ghosts.
            Assert.Equal(b.BuildingCubes.Count, Count(b, s => s == (BlockState.Building | BlockState.CanBuild)));
            Assert.Equal(32 - b.BuildingCubes.Count, Count(b, s => s == (BlockState.Building | BlockState.Ghost | BlockState.Pending)));
        }

        [Fact]
        public void TappingGhostCellsBuildsThemAndShowsProgress()
        {
            Start();
            var b = Place("Well");
            // The two stocks are summed, since the test fixes only how many blocks the taps spend,
            // not which of the two.
            var stock = Player.Backpack.BlockCounts[4] + Player.Backpack.BlockCounts[19];
            for (var i = 0; i < 3; i++)
            {
                // After each tap, BuildingCubes[0] is the next buildable cell, and the hint sits
                // on its centre.
                Assert.Equal(b.BuildingCubes[0].ObjectToWorld().ToBlockCenter(), Manager.Hint.transform.position);
                Touch("tap", b.BuildingCubes[0].ObjectToWorld());
            }
            Assert.Equal(3, Count(b, s => s == Built));
            // The Well has 11 cells: 3 are built and 8 remain.
            Assert.Equal(8, b.RestBlocks);
            Assert.Equal(stock - 3, Player.Backpack.BlockCounts[4] + Player.Backpack.BlockCounts[19]);
            var state = Get<BuildingStateDisplay>();
            Assert.Equal("3 / 11", state.TotalBlock.text);
            // 3 / 11 is about 0.273, compared to 3 decimal places.
            Assert.Equal(3 / 11f, state.ProgressBar.value, 3);
            // The finish cost is 10 gold per remaining cell: 8 × 10 = 80, and 11 × 10 = 110 at
            // 743.
            Assert.Equal("80", state.FinishCost.text);

            // A built cell held back is a ghost again: a tap rebuilds it, and QuickFinish then finishes the building.
            var cell = b.From;
            // Keeps the last built cell met in loop order.
            Vector3i.CubeLoop(b.From, b.To, p => cell = World.State[p] == Built ? p : cell);
            Touch("hold", cell);
            Assert.Equal("2 / 11", state.TotalBlock.text);
            Touch("tap", cell);
            Assert.Equal("3 / 11", state.TotalBlock.text);
            BuyGold();
            // The 1000 gold just bought covers the finish cost.
            Do("click QuickFinish");
            Assert.True(b.Finish);
        }

        [Fact]
        public void FastBuildFinishesAndPaysRewards()
        {
            Start();
            BuyGold();
            Open("WorkShop");
            Do("joy -1 0 15");
            // The price is the building cost plus 10 gold for each of the 32 cells, the same rate
            // as the finish cost.
            var cost = WorkShop.CostGold + 32 * 10;
            Assert.Equal("[金币] " + cost, Get<FastBuildButton>().Price.text);
            Do("click FastBuild");
            var b = Manager.Single();
            Assert.True(b.Finish);
            Assert.Equal(32, Count(b, s => s == Built));
            // The gold left is 1000, minus the fast-build price, plus the building's gold reward.
            Assert.Equal(1000 - cost + WorkShop.GainGold, Player.Backpack.Gold);
            Assert.Equal(WorkShop.GainExp, Player.Exp);
            Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { Pref.GetInt("FinishBuildingNum"), Pref.GetInt("QuickBuildNum"), Pref.GetInt("WorkShopCount"), Get<Achievement>().Data.FinishBuilding });
            var view = Get<BuildingFinishView>();
            Assert.Equal(new[] { "车间", "+ " + WorkShop.GainGold, "+ " + WorkShop.GainExp }, new[] { view.Building.text, view.EarnCoin.text, view.EarnXp.text });
            // WorkShop pays no gem, so the gem image stays hidden.
            Assert.False(view.ImgGem.activeSelf);

            // At level 2 a house pays a gem too, and the view gives its figure.
            Player.Exp += 100;
            Do("frames 30", "click FinishView/Close");
            Place("SmallHouse", "joy 0 -1 15");
            // FINISH finishes the house, and the view shows its gem reward as "+ 1".
            Do("FINISH", "frames 30");
            Assert.Equal(new[] { "小房子", "+ 1" }, new[] { view.Building.text, view.EarnGem.text });
            Assert.True(view.ImgGem.activeSelf);
        }

        [Fact]
        public void QuickFinishPaysOnceAndCostsWhatIsLeft()
        {
            Start();
            Open("WorkShop");
            // Without gold, opening the build sends the player to the coin shop and adds no
            // building.
            Assert.True(Get<ShopPanel>().Coin.gameObject.activeInHierarchy);
            Assert.Empty(Manager);
            Do("click ShopPanel/Close");
            BuyGold();
            Place("Well");
            Assert.Equal("110", Get<BuildingStateDisplay>().FinishCost.text);
            Do("click QuickFinish");
            Assert.True(Manager.Single().Finish);
            var gold = 1000 - 110 + Well.GainGold;
            Assert.Equal(gold, Player.Backpack.Gold);
            // FINISH on a building that is already finished pays nothing more, so gold, experience
            // and the counter stay as they were.
            Do("frames 30", "click FinishView/Close", "FINISH");
            Assert.Equal(gold, Player.Backpack.Gold);
            Assert.Equal(Well.GainExp, Player.Exp);
            Assert.Equal(1, Pref.GetInt("FinishBuildingNum"));
        }

        [Fact]
        public void HoldOnFinishedBuildingRemovesIt()
        {
            Start();
            var b = Place("Well");
            Do("FINISH", "frames 30", "click FinishView/Close");
            // A hold on a cell of a finished building asks before removing it.
            Touch("hold", b.From);
            Assert.Equal("移除?", Get<YesNoDialog>().Label.text);
            Do("click YesNoDialog/Yes");
            Assert.Empty(Manager);
            // Removal clears every cell of the box, so not even one cell holds a block.
            Assert.Equal(0, Count(b, s => true));
        }

        [Fact]
        public void RemoveButtonAsksAndRemovesTheNearUnfinishedBuilding()
        {
            Start();
            // The Remove button is not shown while no building exists.
            Assert.False(Shown("Remove"));
            var b = Place("Well");
            // No keeps the building. Yes, at 775, removes it and clears its cells.
            Do("click Remove", "click YesNoDialog/No");
            Assert.Single(Manager);
            Do("click Remove", "click YesNoDialog/Yes");
            Assert.Empty(Manager);
            Assert.Equal(0, Count(b, s => true));
        }

        [Fact]
        public void BuildRefusesAnOccupiedSiteWithoutCharging()
        {
            Start();
            BuyGold();
            Place("WorkShop");
            // With the same joystick move, the second WorkShop falls on the first one's site. It
            // is refused, and gold is charged only once.
            Place("WorkShop");
            Assert.Single(Manager);
            Assert.Equal(1000 - WorkShop.CostGold, Player.Backpack.Gold);
            Assert.Equal("Can Not be Placed Here, Choose Other Place.", Get<FloatNotify>().fotifyContext.text);
        }

        [Fact]
        public void AddChecksTheRotatedFootprint()
        {
            Start();
            var info = WorkShop;
            var from = new Vector3i(-8, 40, 4);
            // The box must fit the rotated footprint: at 90 or 270 degrees it measures 3 x 3 x 4,
            // so a 4 x 3 x 3 box throws.
            Assert.ThrowsAny<Exception>(() => Manager.Add(from, from + new Vector3i(4, 3, 3), 90, info));
            var b = Manager.Add(from, from + new Vector3i(3, 3, 4), 270, info);
            Assert.Equal(270, b.Rotation);
            Vector3i.CubeLoop(b.From, b.To, p =>
            {
                var v = p - b.From;
                // At rotation 270, offset v reads Blocks[v.z, v.y, 2 - v.x]. For example, v =
                // (0,0,0) reads [0,0,2] and v = (2,0,3) reads [3,0,0], the mirror of the 90-degree
                // mapping.
                Assert.Equal(info.Data.Blocks[v.z, v.y, 2 - v.x], World.Block[p]);
            });
            Assert.Single(Manager);
        }

        [Fact]
        public void MaxCountAndLockFollowLevelLimitAndBoughtSlots()
        {
            Start();
            var well = Well;
            var house = Manager.Repertory["SmallHouse"];
            // At level 1 the Well allows 2 copies and SmallHouse allows 0, so the house is locked.
            Assert.Equal(new[] { 2, 0 }, new[] { Manager.GetMaxCount(well), Manager.GetMaxCount(house) });
            Assert.True(Manager.IsLock(house));
            Assert.False(Manager.IsLock(well));
            // Limit is static. With a Limit that is true only for WorkShop, the Well reads as
            // locked, and Limit is set back to null before the test goes on.
            BuildingManager.Limit = info => info.BuildingName == "WorkShop";
            Assert.True(Manager.IsLock(well));
            BuildingManager.Limit = null;
            Player.Exp += 100;
            Assert.Equal(2, Player.Level);
            Assert.False(Manager.IsLock(house));
            // Level 2 raises the maximums to 3 and 1. BuyBuilding then adds one slot, taking the
            // house from 1 to 2.
            Assert.Equal(new[] { 3, 1 }, new[] { Manager.GetMaxCount(well), Manager.GetMaxCount(house) });
            Manager.BuyBuilding("SmallHouse");
            Assert.Equal(2, Manager.GetMaxCount(house));
        }

        [Fact]
        public void PlacedBuildingsComeBackAfterRestart()
        {
            Start();
            var b = Place("Well");
            Manager.BuyBuilding("Well");
            Touch("tap", b.BuildingCubes[0].ObjectToWorld());
            Restart();
            var back = Manager.Single();
            // After Restart the building keeps its name, box, rotation and buildable cells. Its
            // rest count is 10, that is 11 minus the one tapped cell, and the bought slot keeps
            // the Well's maximum at 3.
            Assert.Equal(new object[] { b.Name, b.From, b.To, b.Rotation, 10, b.BuildingCubes.Count },
                new object[] { back.Name, back.From, back.To, back.Rotation, back.RestBlocks, back.BuildingCubes.Count });
            Assert.Equal(1, Count(back, s => s == Built));
            Assert.Equal(3, Manager.GetMaxCount(Well));
        }
    }
}
