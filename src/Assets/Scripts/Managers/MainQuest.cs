/*
 * Chooses and tracks one main quest at a time: the current building target's name is kept under
 * "MainQuest", build counts under name+"Count" and claim flags under name+"Claim". UpdateMainQuest
 * keeps the current quest until it is both built and claimed, then draws a new one at random from
 * items whose level the player meets and which are not yet both finished and claimed. Claim sets
 * the flag and triggers that redraw, and every change posts "UpdateMainQuest".
 */
using UnityEngine;
using System.Collections.Generic;

public class MainQuest : SingletonScript<MainQuest>
{
    [System.Serializable]
    public class MainItem
    {
        public string name;
        public int level;
        public string rewardType;
        public string rewardIcon;
        public int rewardCount;
    }
    public List<MainItem> mainItems;

    public void UpdateMainQuest()
    {
        if (Pref.HasKey("MainQuest"))
        {
            string curType = Pref.GetString("MainQuest");
            // A quest that is unbuilt, or built but unclaimed, is kept; the event still fires so
            // the view refreshes.
            if (!IsFinish(curType) || !IsItemClaimed(curType))
            {
                EventManager.Instance.Post<string>("UpdateMainQuest");
                return;
            }
        }
        string newType = GetNewMainItem();
        // With no eligible item the empty result is ignored and the old name stays stored.
        if (newType.Length != 0)
        {
            Pref.SetString("MainQuest", newType);
        }
        EventManager.Instance.Post<string>("UpdateMainQuest");
    }

    //  MainQuest
    public void FinishBuilding(string name)
    {
        Pref.SetInt(name + "Count", GetBuildingNum(name) + 1);
        EventManager.Instance.Post<string>("UpdateMainQuest");
    }

    //  MainQuest
    public int GetBuildingNum(string name)
    {
        return Pref.GetInt(name + "Count", 0);
    }

    //  MainQuest
    public bool IsItemClaimed(string name)
    {
        return Pref.GetInt(name + "Claim", 0) == 1;
    }

    //  MainQuest
    public bool IsFinish(string name)
    {
        // A single building of that name completes the quest.
        return GetBuildingNum(name) >= 1;
    }

    //  为该参数在MainItem集合里随机获取一个建筑还没有完成的种类
    public string GetNewMainItem()
    {
        // The index falls in 0 to count minus one, and the loop applies the same filter as
        // GetItemCount, so it returns the index-th eligible item: with three eligible items and
        // index 1, the second one. When none qualify the loop finds nothing and returns empty.
        int index = Random.Range(0, GetItemCount());
        int count = 0;
        int level = Pref.GetInt("Player_Level", 1);
        for (int i = 0; i < mainItems.Count; ++i)
        {
            if (mainItems[i].level > level)
            {
                continue;
            }
            if (!IsFinish(mainItems[i].name) || !IsItemClaimed(mainItems[i].name))
            {
                if (count == index)
                {
                    return mainItems[i].name;
                }
                ++count;
            }
        }
        return string.Empty;
    }

    //  计算建筑还没有完成的个数  
    public int GetItemCount()
    {
        int count = 0;
        int level = Pref.GetInt("Player_Level", 1);
        for (int i = 0; i < mainItems.Count; ++i)
        {
            if (mainItems[i].level > level)
            {
                continue;
            }
            if (!IsFinish(mainItems[i].name) || !IsItemClaimed(mainItems[i].name))
            {
                ++count;
            }
        }
        return count;
    }

    //  MainQuest
    public string GetCurRewardType()
    {
        return GetItem(Pref.GetString("MainQuest")).rewardType;
    }

    //  MainQuest
    public int GetCurRewardCount()
    {
        return GetItem(Pref.GetString("MainQuest")).rewardCount;
    }

    //  MainQuest
    public void Claim()
    {
        string itemName = Pref.GetString("MainQuest");
        Pref.SetInt(itemName + "Claim", 1);
        UpdateMainQuest();
    }

    //  MainItem
    public MainItem GetItem(string name)
    {
        for (int i = 0; i < mainItems.Count; ++i)
        {
            if (mainItems[i].name.Equals(name))
            {
                return mainItems[i];
            }
        }
        return null;
    }
}
