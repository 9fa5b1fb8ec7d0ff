/*
 * Resets and rerolls two daily tasks once per calendar day, storing the title, icon, demand and
 * reward for slots 1 and 2 in Pref and setting progress counters back to zero. The two slots
 * always get different task types out of three, and each gets one of four reward kinds: gold,
 * gems, a building name or an animal name. The roll time is saved under LastLoginMission and
 * compared with the start of that day on the next Start.
 */
using UnityEngine;
using System;

public class InitDailyMission : MonoBehaviour
{
    public DateTime LastLoginMission;

    public Buildings buildings;
    public AnimalManager animalManager;

    private int count = 0;

    void Start()
    {
        if (Pref.HasKey("LastLoginMission"))
        {
            LastLoginMission = Pref.GetObj<DateTime>("LastLoginMission");
            // Measured from midnight of the saved day, so any later calendar day passes: saved at
            // 23:00 and started again at 00:10 gives 1 day 10 minutes. Math.Abs also rerolls when
            // the clock is at least a day before that midnight.
            if (Math.Abs((DateTime.Now - LastLoginMission.Date).TotalDays) >= 1)
            {
                UpdateDailyMission();
            }
        }
        else
        {
            // On the first run there is no saved date, so the tasks are rolled at once.
            LastLoginMission = DateTime.Now.AddDays(-1);
            UpdateDailyMission();
        }
    }

    #region 每日任务
    public void UpdateDailyMission()
    {
        Pref.SetInt("FinishBuildingNum", 0);
        Pref.SetInt("UseBlockNum", 0);
        Pref.SetInt("PlayMinuteNum", 0);
        Pref.SetInt("ClaimTask1", 0);
        Pref.SetInt("ClaimTask2", 0);
        int taskIndex1 = UnityEngine.Random.Range(0, 3);
        // Adding one modulo 3 always gives a different type: 2 becomes 0.
        int taskIndex2 = (taskIndex1 + 1) % 3;
        Pref.SetInt("TaskIndex1", taskIndex1);
        Pref.SetInt("TaskIndex2", taskIndex2);
        InitTask(1, taskIndex1);
        InitTask(2, taskIndex2);
        // NewMission flags freshly rolled tasks, and the roll time saved next prevents another
        // reroll until a later day.
        Pref.SetInt("NewMission",1);
        Pref.SetObj<DateTime>("LastLoginMission", DateTime.Now);
    }

    //  0   完成建筑
    //  1   使用木块
    //  2   游戏时间
    public void InitTask(int index, int taskIndex)
    {
        //  重置状态，防止不为0
        Pref.SetInt("RewardBuilding" + index, 0);
        if (taskIndex == 0)
        {
            Pref.SetString("MissionIcon" + index, "build");
            Pref.SetInt("DemandNum" + index, 1);
            Pref.SetString("MissionTitle" + index, "Finish 1 Building");
            // 0 to 3 chooses gold, gems, a building or an animal, in that order.
            int rewardIndex = UnityEngine.Random.Range(0, 4);
            if (rewardIndex == 0)
            {
                Pref.SetString("RewardIcon" + index, "Gold");
                int randNum = UnityEngine.Random.Range(5, 11);
                // 5 to 10 hundreds, so 500 to 1000 gold.
                Pref.SetInt("RewardNum" + index, randNum * 100);
            }
            else if (rewardIndex == 1)
            {
                Pref.SetString("RewardIcon" + index, "Gem");
                Pref.SetInt("RewardNum" + index, 15);
            }
            else if (rewardIndex == 2)
            {
                Pref.SetInt("RewardBuilding" + index, 1);
                // RewardBuilding marks that the icon holds a building name rather than a currency.
                Pref.SetString("RewardIcon" + index, GetRandBuildingName());
                Pref.SetInt("RewardNum" + index, 1);
            }
            else if (rewardIndex == 3)
            {
                // animals must not be empty for this index to be valid.
                int animalIndex = UnityEngine.Random.Range(0, animalManager.animals.Count);
                Pref.SetString("RewardIcon" + index, animalManager.animals[animalIndex]);
                Pref.SetInt("RewardNum" + index, 1);
            }
        }
        else if (taskIndex == 1)
        {
            Pref.SetString("MissionIcon" + index, "block");
            int randNum = UnityEngine.Random.Range(1, 4);
            // The demand is 100, 200 or 300 blocks, and the title text is built from the same
            // number.
            Pref.SetInt("DemandNum" + index, randNum * 100);
            Pref.SetString("MissionTitle" + index, "Use " + randNum * 100 + " Blocks");
            int rewardIndex = UnityEngine.Random.Range(0, 4);
            if (rewardIndex == 0)
            {
                Pref.SetString("RewardIcon" + index, "Gold");
                // Scales with the demand: randNum 2 gives 250 * 3 = 750 gold.
                Pref.SetInt("RewardNum" + index, 250 * (1+randNum));
            }
            else if (rewardIndex == 1)
            {
                Pref.SetString("RewardIcon" + index, "Gem");
                // Gems scale with the demand: 100 blocks gives 15, 200 gives 20 and 300 gives 30.
                if (randNum == 1)
                {
                    Pref.SetInt("RewardNum" + index, 15);
                }
                else if (randNum == 2)
                {
                    Pref.SetInt("RewardNum" + index, 20);
                }
                else if (randNum == 3)
                {
                    Pref.SetInt("RewardNum" + index, 30);
                }
            }
            else if (rewardIndex == 2)
            {
                Pref.SetInt("RewardBuilding" + index, 1);
                Pref.SetString("RewardIcon" + index, GetRandBuildingName());
                Pref.SetInt("RewardNum" + index, 1);
            }
            else if (rewardIndex == 3)
            {
                int animalIndex = UnityEngine.Random.Range(0, animalManager.animals.Count);
                Pref.SetString("RewardIcon" + index, animalManager.animals[animalIndex]);
                Pref.SetInt("RewardNum" + index, 1);
            }
        }
        else if (taskIndex == 2)
        {
            Pref.SetString("MissionIcon" + index, "time");
            // Ten play minutes, counted by PlayTime in PlayMinuteNum, which UpdateDailyMission
            // resets.
            Pref.SetInt("DemandNum" + index, 10);
            Pref.SetString("MissionTitle" + index, "Play for 10 minutes");
            int rewardIndex = UnityEngine.Random.Range(0, 4);
            if (rewardIndex == 0)
            {
                Pref.SetString("RewardIcon" + index, "Gold");
                int randNum = UnityEngine.Random.Range(5, 11);
                Pref.SetInt("RewardNum" + index, randNum * 100);
            }
            else if (rewardIndex == 1)
            {
                Pref.SetString("RewardIcon" + index, "Gem");
                Pref.SetInt("RewardNum" + index, 15);
            }
            else if (rewardIndex == 2)
            {
                Pref.SetInt("RewardBuilding" + index, 1);
                Pref.SetString("RewardIcon" + index, GetRandBuildingName());
                Pref.SetInt("RewardNum" + index, 1);
            }
            else if (rewardIndex == 3)
            {
                int animalIndex = UnityEngine.Random.Range(0, animalManager.animals.Count);
                Pref.SetString("RewardIcon" + index, animalManager.animals[animalIndex]);
                Pref.SetInt("RewardNum" + index, 1);
            }
        }
    }

    //  获取随机建筑名
    public string GetRandBuildingName()
    {
        // count caches how many buildings give neither gold nor experience; it is computed once
        // and kept, unless it came out 0, in which case the next call counts again.
        if (count == 0)
        {
            for (int i = 0; i < buildings.BuildingList.Count; ++i)
            {
                if(buildings.Repertory.Buildings[i].GainGold == 0 
                    && buildings.Repertory.Buildings[i].GainExp == 0)
                {
                    ++count;
                }
            }
        }
        // Walks the qualifying entries and returns the randIndex-th: with qualifying entries at
        // positions 2, 5 and 7 and randIndex 1, position 2 decrements it to 0 and position 5 is
        // returned.
        int randIndex = UnityEngine.Random.Range(0, count);
        for (int i = 0; i < buildings.BuildingList.Count; ++i)
        {
            if (buildings.Repertory.Buildings[i].GainGold == 0
                && buildings.Repertory.Buildings[i].GainExp == 0)
            {
                if (randIndex == 0)
                {
                    return buildings.BuildingList[i];
                }
                randIndex -= 1;
            }
        }
        // Returned when the loop finds no qualifying building.
        return "EiffelTower";
    }

    #endregion
}
