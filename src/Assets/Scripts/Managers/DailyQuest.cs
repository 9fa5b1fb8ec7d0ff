/*
 * Holds the configured daily quest definitions and tracks daily progress in Pref counters. Each
 * action method reads a counter, stores it plus one, and posts "UpdateDailyMission" so listeners
 * such as the mission button recompute their state. The query methods look an item up by its name
 * and compare the counter named by its curCountKey with its maxCount. InitQuest picks two of these
 * items by index each day and stores their names, which the view later passes back here.
 */
using UnityEngine;
using System.Collections.Generic;

public class DailyQuest : SingletonScript<DailyQuest>
{
    [System.Serializable]
    public class DailyItem
    {
        public string name;
        public string iconName;
        public string curCountKey;
        public int maxCount;
        public string rewardType;
        public string rewardIcon;
        public int rewardCountMin;
        public int rewardCountMax;
    }
    public List<DailyItem> dailyItems;


    /// <summary>
    /// The index must be within dailyItems; InitQuest calls this with indices 0 to 6.
    /// </summary>
    public string GetDailyItem(int index)
    {
        return dailyItems[index].name;
    }

    public int GetDailyRewardCount(int index)
    {
        // Unity's integer Random.Range excludes its upper bound, so adding one makes
        // rewardCountMax reachable: min 5 and max 10 give 5 to 10.
        return Random.Range(dailyItems[index].rewardCountMin, dailyItems[index].rewardCountMax + 1);
    }

    public bool IsFinish(string name)
    {
        // An unknown name makes GetItem return null, and reading curCountKey then throws; the same
        // holds for the other name-based getters below.
        DailyItem item = GetItem(name);
        return Pref.GetInt(item.curCountKey) >= item.maxCount;
    }

    //  DailyItem
    public DailyItem GetItem(string name)
    {
        // Linear search using case-sensitive Equals; the first item with a matching name wins.
        for (int i = 0; i < dailyItems.Count; ++i)
        {
            if (dailyItems[i].name.Equals(name))
            {
                return dailyItems[i];
            }
        }
        return null;
    }

    //  DailyItem
    public string GetRewardType(string name)
    {
        return GetItem(name).rewardType;
    }
    //  DailyItem
    public string GetIcon(string name)
    {
        return GetItem(name).iconName;
    }
    //  DailyItem
    public string GetRewardIcon(string name)
    {
        return GetItem(name).rewardIcon;
    }
    //  DailyItem
    public int GetCurCount(string name)
    {
        return Pref.GetInt(GetItem(name).curCountKey);
    }
    public void UseBlock()
    {
        int num = Pref.GetInt("UseBlockNum");
        Pref.SetInt("UseBlockNum", num + 1);
        EventManager.Instance.Post<string>("UpdateDailyMission");
    }
    public void FinishBuilding()
    {
        int num = Pref.GetInt("FinishBuildingNum");
        Pref.SetInt("FinishBuildingNum", num + 1);
        EventManager.Instance.Post<string>("UpdateDailyMission");
    }
    public void Transport()
    {
        int num = Pref.GetInt("TransportNum");
        Pref.SetInt("TransportNum", num + 1);
        EventManager.Instance.Post<string>("UpdateDailyMission");
    }
    public void RecoverBlock()
    {
        int num = Pref.GetInt("RecoverBlockNum");
        Pref.SetInt("RecoverBlockNum", num + 1);
        EventManager.Instance.Post<string>("UpdateDailyMission");
    }
    public void QuickBuild()
    {
        int num = Pref.GetInt("QuickBuildNum"); 
        Pref.SetInt("QuickBuildNum", num + 1);
        EventManager.Instance.Post<string>("UpdateDailyMission");
    }
    public void RunDistance()
    {
        int num = Pref.GetInt("RunDistance");
        Pref.SetInt("RunDistance", num + 1);
        EventManager.Instance.Post<string>("UpdateDailyMission");
    }
    public void InteractiveWithAnimal()
    {
        int num = Pref.GetInt("InteractiveNum");
        Pref.SetInt("InteractiveNum", num + 1);
        EventManager.Instance.Post<string>("UpdateDailyMission");
    }
}
