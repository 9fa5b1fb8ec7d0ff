using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class WalletTests : GameRun
    {
        // The HUD shows level, experience and wallet and follows the wallet: gems from the console and the free video
        // (10), gold bought with gems; a gem pack stays unpaid.
        [Fact]
        public void HudFollowsTheWalletAndTheShopSells()
        {
            // The bar reads 0.25 below, so 50 experience is a quarter of the 200 that level 2
            // asks.
            Pref.SetInt("Player_Level", 2);
            Pref.SetInt("Player_Exp", 50);
            Start();
            Assert.Equal("等级.2", Text("GameMain/Level"));
            Assert.Equal(0.25f, Get<ExpNotify>().Bar.value);
            Assert.Equal("0", Text("GameMain/Gold"));
            Play("GEM 15", "click GemButton", "click BuyBox1/Buy", "click ShopPanel/Close");
            // 15 gems from the console plus the free video's 10 make 25.
            Assert.Equal("25", Text("GameMain/Gem"));
            Play("click GoldButton", "click GoldBox2/Buy", "click ShopPanel/Close");
            // Gold box 2 takes 20 of the 25 gems and brings 2000 gold.
            Assert.Equal("5", Text("GameMain/Gem"));
            Assert.Equal("2000", Text("GameMain/Gold"));
            // The store answers unpaid by default, so the pack adds nothing.
            Platform.Buy(1);
            Assert.Equal("5", Text("GameMain/Gem"));
        }

        // Gold for more gems than the player has costs nothing and turns the shop to its gem page; a pack the store
        // answers paid (only a test makes it so) brings its gems.
        [Fact]
        public void ShopRefusesGoldWithoutGemsAndCreditsPaidPacks()
        {
            Start();
            Play("GEM 5", "click GoldButton", "click GoldBox1/Buy");
            Assert.Equal(5, Get<Backpack>().Gem);
            Assert.Equal(0, Get<Backpack>().Gold);
            Assert.True(Shown("ShopPanel/Gem/BuyBox1/Buy"));
            Assert.False(Shown("GoldBox1/Buy"));
            // StorePaid is static and outlives the test, so finally resets it even on failure;
            // later tests would otherwise get paid packs.
            AndroidJavaObject.StorePaid = true;
            try
            {
                Platform.Buy(1);
            }
            finally
            {
                AndroidJavaObject.StorePaid = false;
            }
            // The 5 gems held plus the 130 of pack 1.
            Assert.Equal(135, Get<Backpack>().Gem);
        }

        // The first login shows day 1 as today; OK pays its reward once and closes the dialog; a restart the same day
        // shows no dialog and pays nothing.
        [Fact]
        public void DailyRewardIsPaidOnceADay()
        {
            Start();
            Assert.Equal("今天", Text("Day1/Day"));
            Assert.Equal("第2天", Text("Day2/Day"));
            Assert.Equal("X 100", Text("Day1/Count"));
            // The 90 frames give the dialog time to close before it is checked.
            Play("click OK", "frames 90");
            Assert.Equal(100, Get<Backpack>().Gold);
            Assert.False(Shown("Daily/OK"));
            Restart();
            Assert.False(Shown("Daily/OK"));
            Assert.Equal(100, Get<Backpack>().Gold);
        }

        // The next day (or one after missed days) is the next day of the week, shown as today with the past days got.
        [Fact]
        public void DailyRewardMovesOnADayPerLogin()
        {
            Start();
            Play("click OK", "frames 90");
            DaysBack(1, "LastLog", "LastReward");
            Restart();
            Assert.Equal("今天", Text("Day2/Day"));
            Assert.True(Shown("Day1/Get"));
            Play("click OK", "frames 90");
            // Day 2 pays 5 gems where day 1 paid 100 gold.
            Assert.Equal(5, Get<Backpack>().Gem);
            DaysBack(3, "LastLog", "LastReward");
            Restart();
            // Three missed days still move the week on by one only: day 3 is today, and LoginDay
            // counts logins, not calendar days.
            Assert.Equal("今天", Text("Day3/Day"));
            Assert.Equal(3, Get<Achievement>().Data.LoginDay);
        }
    }
}
