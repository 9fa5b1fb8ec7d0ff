using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class QuestTests : GameRun
    {
        // The first start rolls two daily quests (new tip); play raises their counters; a finished quest lights the red
        // dot, and its claim pays the quest's and the mission's rewards once.
        [Fact]
        public void DailyQuestCountsAndPaysOnce()
        {
            Start();
            Assert.True(Shown("DailyMissionBtn/New"));
            Assert.False(Shown("DailyMissionBtn/Red"));
            var quest = DailyQuest.Instance.GetItem(Pref.GetString("DailyQuest1"));
            // The tap below adds one to UseBlockNum, so a quest counting that key is set one short
            // and any quest is full after the tap.
            Pref.SetInt(quest.curCountKey, quest.maxCount - (quest.curCountKey == "UseBlockNum" ? 1 : 0));
            var used = Pref.GetInt("UseBlockNum");
            Play("tap 640 500");
            Assert.Equal(used + 1, Pref.GetInt("UseBlockNum"));
            Assert.True(Shown("DailyMissionBtn/Red"));
            Play("click DailyMissionBtn");
            Assert.False(Shown("DailyMissionBtn/New"));
            var backpack = Get<Backpack>();
            int gold = backpack.Gold, gem = backpack.Gem, exp = backpack.Player.Exp;
            // The second click checks that the claim pays only once.
            Play("click Mission1/ClaimBtn", "click Mission1/ClaimBtn");
            var icon = Pref.GetString("RewardIcon1");
            var n = Pref.GetInt("RewardNum1");
            var count = Pref.GetInt("DailyQuestRewardCount1");
            // The mission pays RewardNum1 of RewardIcon1 and the quest pays DailyQuestRewardCount1
            // of its rewardType; with a Gold icon of 50 and a gold quest of 20, gold rises by 70.
            Assert.Equal(gold + (icon == "Gold" ? n : 0) + (quest.rewardType == "gold" ? count : 0), backpack.Gold);
            Assert.Equal(gem + (icon == "Gem" ? n : 0) + (quest.rewardType == "gem" ? count : 0), backpack.Gem);
            Assert.Equal(exp + (quest.rewardType == "exp" ? count : 0), backpack.Player.Exp);
            Assert.True(Shown("Mission1/Claimed"));
            Assert.False(Shown("DailyMissionBtn/Red"));
        }

        // Quests roll once a day: a restart the same day keeps them and their counters; the next day rolls afresh.
        [Fact]
        public void DailyQuestsRollOnceADay()
        {
            Start();
            var quests = new[] { Pref.GetString("DailyQuest1"), Pref.GetString("DailyQuest2") };
            var quest = DailyQuest.Instance.GetItem(quests[0]);
            Play("tap 640 500", "click DailyMissionBtn");
            Assert.Equal(Pref.GetInt(quest.curCountKey) + "/" + quest.maxCount, Text("Mission1/Progress/Info"));
            Restart();
            Assert.Equal(quests, new[] { Pref.GetString("DailyQuest1"), Pref.GetString("DailyQuest2") });
            // One tap before the restart, so a counter kept through the same day reads 1.
            Assert.Equal(1, Pref.GetInt("UseBlockNum"));
            Assert.False(Shown("DailyMissionBtn/New"));

            // With both login keys a day back, the restart counts as the next day.
            DaysBack(1, "LastLoginQuest", "LastLoginMission");
            Restart();
            Assert.Equal(0, Pref.GetInt("UseBlockNum"));
            Assert.True(Shown("DailyMissionBtn/New"));
        }

        // The main quest names a building of the player's level; finishing it lights the red dot; the claim pays once
        // and the next quest follows.
        [Fact]
        public void MainQuestIsDoneByFinishingItsBuilding()
        {
            Start();
            Play("click OK", "frames 80"); // the daily reward's gold pays for a WorkShop
            var quest = MainQuest.Instance.GetItem(Pref.GetString("MainQuest"));
            Assert.Equal(1, quest.level);
            Play("click DailyMissionBtn");
            Assert.Equal("0/1", Text("Main/Progress/Info"));
            Play("click DailyPanel/Close");
            Build(quest.name);
            Assert.True(Shown("DailyMissionBtn/Red"));

            Play("click DailyMissionBtn");
            var backpack = Get<Backpack>();
            int gold = backpack.Gold, gem = backpack.Gem;
            // Clicked twice, and it still pays once.
            Play("click Main/ClaimBtn", "click Main/ClaimBtn");
            Assert.Equal(gold + (quest.rewardType == "gold" ? quest.rewardCount : 0), backpack.Gold);
            Assert.Equal(gem + (quest.rewardType == "gem" ? quest.rewardCount : 0), backpack.Gem);
            Assert.NotEqual(quest.name, Pref.GetString("MainQuest"));
            // The quest that follows starts at 0/1.
            Assert.Equal("0/1", Text("Main/Progress/Info"));
        }

        // Quests above the player's level are left out, and come when the level rises; finishing another building is no progress.
        [Fact]
        public void MainQuestIsChosenByLevel()
        {
            // Well and WorkShop marked built and claimed leave no level-1 quest, so MainQuest
            // starts empty.
            foreach (var name in new[] { "Well", "WorkShop" })
            {
                Pref.SetInt(name + "Count", 1);
                Pref.SetInt(name + "Claim", 1);
            }
            Start();
            Assert.Equal("", Pref.GetString("MainQuest"));
            // The exp raises the level, and the new quest is picked at once, with no restart.
            Get<Player>().Exp += 100;
            Assert.Equal("SmallHouse", Pref.GetString("MainQuest"));
            // Well is not the quest's building, so progress stays at 0/1.
            Build("Well");
            Play("click DailyMissionBtn");
            Assert.Equal("0/1", Text("Main/Progress/Info"));
            // Back at level 1 no quest is left to pick.
            Pref.SetInt("Player_Level", 1);
            Assert.Equal("", MainQuest.Instance.GetNewMainItem());
        }

        // Finishing a building fills the Building1 achievement: bar, three stars, and a claim that pays once.
        [Fact]
        public void AchievementFillsAndPaysOnce()
        {
            Start();
            Build("Well");
            Play("click AchievementButton");
            Assert.Equal("1/1", Text("Building1/Bar/Label"));
            Assert.Equal(3, Stars("Building1"));
            var gem = Get<Backpack>().Gem;
            Play("click Building1/Get", "click Building1/Get");
            // Building1 pays 5 gems, once for two clicks.
            Assert.Equal(gem + 5, Get<Backpack>().Gem);
            Assert.True(Shown("Building1/HaveGot"));
        }

        // Stars mark a third, two thirds and all of the target; short of the target the claim pays nothing.
        [Fact]
        public void AchievementStarsFollowProgress()
        {
            // 70 of 100 is past two thirds (66.7), so two stars; 1 of 3 animals is one third, so
            // one star.
            Pref.SetObj("Achievement", new Achievement.AchievementData { UseBlock = 70, PlaceAnimal = 1 });
            Start();
            Play("click AchievementButton");
            Assert.Equal("70/100", Text("UseBlock100/Bar/Label"));
            Assert.Equal(2, Stars("UseBlock100"));
            Assert.Equal(1, Stars("Animal3"));
            Assert.Equal(0, Stars("Play1"));
            Play("click UseBlock100/Get");
            // Short of the target, the claim leaves gold at its starting 0.
            Assert.Equal(0, Get<Backpack>().Gold);
        }

        // Buys a building in the catalogue, places it where the map puts it, finishes it through the debug console and
        // closes the finish view.
        static void Build(string name)
        {
            Play("click BuildingButton", "click " + name, "click Unlock/Button", "frames 3", "click Build", "frames 2", "click Cancel", "frames 5", "FINISH", "frames 40", "click FinishView/Close");
        }

        static int Stars(string achievement)
        {
            var cell = Get<AchievementCell>(c => c.name == achievement);
            // A star counts when its image is enabled.
            return new[] { cell.Star1, cell.Star2, cell.Star3 }.Count(s => s.enabled);
        }
    }
}
