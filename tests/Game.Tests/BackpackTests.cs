using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BackpackTests : GameRun
    {
        // Out of blocks, a tap opens the refill dialog, which sells a full stack for gold; a spent stock refills by itself.
        [Fact]
        public void StockRefillsAndCanBeBought()
        {
            Start();
            var backpack = Get<Backpack>();
            Play("BLOCK 1 0", "tap 640 500");
            var dialog = Get<BlockBuyDialog>(); // found only when open
            // Gold is set once the dialog is open: the buy takes 100 of the 150 and fills block 1
            // from 0 to 300.
            backpack.Gold = 150;
            Play("click BlockBuyDialog/Buy");
            Assert.Equal(50, backpack.Gold);
            Assert.Equal(300, backpack.BlockCounts[1]);
            Assert.False(dialog.gameObject.activeSelf);

            Play("BLOCK 1 10", "BLOCK 2 350", "frames 150"); // 5 s: past FillSecond and the next check
            // Block 1, left at 10, is back to a full stack of 300 after the wait.
            Assert.Equal(300, backpack.BlockCounts[1]);
            Assert.Equal(350, backpack.BlockCounts[2]); // a stock above a full stack stays
        }

        // Waits for the refill check, which runs once a second; block 2 is full, so each check stamps its time.
        static DateTime Tick(Backpack backpack)
        {
            var last = backpack.BlockFilltime[2];
            while (backpack.BlockFilltime[2] == last)
            {
                Host.Frame();
            }
            return backpack.BlockFilltime[2];
        }

        // The refill comes at the first check more than FillSecond after the stock was last seen full.
        [Fact]
        public void RefillWaitsMoreThanFillSecond()
        {
            Start();
            var backpack = Get<Backpack>();
            // Taken at a check while block 1 is still full, so the wait is measured from its last
            // full sighting.
            var full = Tick(backpack);
            Play("BLOCK 1 0");
            var now = full;
            // Checks come whole seconds apart, so this stops at exactly FillSecond (e.g. 4 s for a
            // FillSecond of 4).
            while ((now - full).TotalSeconds < backpack.FillSecond)
            {
                now = Tick(backpack);
            }
            Assert.Equal(backpack.FillSecond, (now - full).TotalSeconds);
            // At exactly FillSecond the stock is still empty; a refill needs strictly more time.
            Assert.Equal(0, backpack.BlockCounts[1]);
            // The next check, one second later, brings the refill of FillCount.
            Tick(backpack);
            Assert.Equal(backpack.FillCount, backpack.BlockCounts[1]);
        }

        // Spending more than the wallet holds throws; the dialogs that sell check first and open the shop instead.
        [Fact]
        public void TooLittleGoldOrGemsOpensTheShop()
        {
            // Set before Start so the saved hand slot 0 holds Animal-ji when the game starts.
            Pref.SetString("Equip0", "Animal-ji");
            Start();
            var backpack = Get<Backpack>();
            // A new game has no gold or gems, so spending 1 of either throws with these messages.
            Assert.Equal("NoGold", Assert.Throws<Exception>(() => backpack.Gold -= 1).Message);
            Assert.Equal("NoGem", Assert.Throws<Exception>(() => backpack.Gem -= 1).Message);
            // A failed spend leaves both balances at 0.
            Assert.Equal(0, backpack.Gold);
            Assert.Equal(0, backpack.Gem);

            // With no ji in stock the tap offers one; OK without gems opens the shop on its gem
            // page instead of buying.
            Play("tap 640 500", "click BuyPlantAndAnimal/OK");
            var shop = Get<ShopPanel>();
            Assert.True(shop.Gem.gameObject.activeSelf);
            // Nothing was bought: the saved count for ji is still 0.
            Assert.Equal(0, Pref.GetInt("ji"));

            // The same path with gold: an empty block 2 and no gold open the shop on its coin
            // page.
            Play("click ShopPanel/Close", "click Equip1", "BLOCK 2 0", "tap 640 500", "click BlockBuyDialog/Buy");
            Assert.True(shop.Coin.gameObject.activeSelf);
            Assert.Equal(0, backpack.BlockCounts[2]);
        }

        // Hotbar slots pick the hand; the bag's filters list items; an item put in the hand shows its count, and
        // when there is none the dialog sells one for gems.
        [Fact]
        public void HotbarAndBagSelectListAndBuyItems()
        {
            Start();
            var equip = Get<Equip>();
            Play("click Equip2");
            Assert.Equal(2, equip.OnHand);
            // FindObjectsOfType gives no set order; sorting by Item fixes the order the asserts
            // below index by.
            var slots = UnityEngine.Object.FindObjectsOfType(typeof(EquipSelector)).Cast<EquipSelector>().OrderBy(s => s.Item).ToArray();
            // Only the selected slot 2 shows its hint.
            Assert.Equal(new[] { false, false, true, false, false }, slots.Select(s => s.Hint.activeSelf));

            // a plant with none opens the dialog at the plant pack's price; an animal then costs its own
            Play("click BagButton", "click PLANT", "click Plant-xianhua");
            Assert.Equal("100", Get<BuyPlantAndAnimal>().Cost.text);
            Play("click BuyPlantAndAnimal/Close", "click ANIMAL", "frames 1");
            var listed = Get<BagGrid>().GetComponentsInChildren<BagItem>();
            // The animal filter lists all three animals in this order, each with none in stock.
            Assert.Equal(new[] { "Animal-ji", "Animal-niu", "Animal-yang" }, listed.Select(b => b.Container.Current.ToString()));
            Assert.All(listed, b => Assert.Equal("0", b.Count.GetComponent<UILabel>().text));
            Assert.Equal("ANIMAL", Get<ItemFilterDisplay>().GetComponent<UILabel>().text);

            // With slot 2 in hand, picking an animal puts it there and, as there are none, opens
            // the buy dialog.
            Play("click Animal-niu");
            Assert.Equal("Animal-niu", equip[2].ToString());
            Assert.Equal("0", slots[2].Count.GetComponent<UILabel>().text);
            Assert.True(Get<BuyPlantAndAnimal>().gameObject.activeSelf);

            // The animal costs 50 gems: 100 becomes 50 and slot 2's count goes from 0 to 1.
            Play("GEM 100", "click BuyPlantAndAnimal/OK");
            Assert.Equal(50, Get<Backpack>().Gem);
            Assert.Equal("1", slots[2].Count.GetComponent<UILabel>().text);
        }

        // Saved hand items are read back by kind: a number is a block, "Kind-name" an animal, plant or other item.
        [Fact]
        public void ItemFromStringReadsEachKind()
        {
            // An empty string, Hand's own text and a name with two dashes all give the one Hand
            // item.
            Assert.Same(Item.Hand, Item.FromString(""));
            Assert.Same(Item.Hand, Item.FromString(Item.Hand.ToString()));
            Assert.Same(Item.Hand, Item.FromString("a-b-c"));
            // A number is a block whose MetaInfo is that number, and it writes back as the same
            // digits.
            var block = Assert.IsType<BlockItem>(Item.FromString("12"));
            Assert.Equal(12, block.Info.MetaInfo);
            Assert.Equal("12", block.ToString());
            Assert.Equal("ji", Assert.IsType<AnimalItem>(Item.FromString("Animal-ji")).Info.MetaInfoStr);
            Assert.Equal("Plant-guanmu", Assert.IsType<PlantItem>(Item.FromString("Plant-guanmu")).ToString());
            // A kind with no item class of its own stays a plain Item that keeps its kind as Type.
            var other = Item.FromString("Tool-axe");
            Assert.Equal(typeof(Item), other.GetType());
            Assert.Equal("Tool", other.Info.Type);
        }
    }
}
