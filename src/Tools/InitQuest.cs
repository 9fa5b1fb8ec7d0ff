/*
 * Rolls the day's two daily quests on the first Start of each calendar day, and sets up the main
 * quest on the very first run. A reroll zeroes every daily counter and claim flag, stores the
 * names of two different DailyQuest items with their rolled reward counts, raises NewQuest and
 * saves the time in LastLoginQuest.
 */
using UnityEngine;
using System;

public class InitQuest : MonoBehaviour
{
    public DateTime LastLoginQuest;
    // Use this for initialization
    void Start()
    {
        if (Pref.HasKey("LastLoginQuest"))
        {
            LastLoginQuest = Pref.GetObj<DateTime>("LastLoginQuest");
            if (Math.Abs((DateTime.Now - LastLoginQuest.Date).TotalDays) >= 1)
            {
                InitDailyQuest();
            }
        }
        else
        {
            InitMainQuest();
            InitDailyQuest();
        }
    }

    private void InitMainQuest()
    {
        MainQuest.Instance.UpdateMainQuest();
    }

    private void InitDailyQuest()
    {
        Pref.SetInt("FinishBuildingNum", 0);
        Pref.SetInt("UseBlockNum", 0);
        Pref.SetInt("InteractiveNum", 0);
        Pref.SetInt("RunDistance", 0);
        Pref.SetInt("QuickBuildNum", 0);
        Pref.SetInt("RecoverBlockNum", 0);
        Pref.SetInt("TransportNum", 0);
        Pref.SetInt("ClaimDailyQuest1", 0);
        Pref.SetInt("ClaimDailyQuest2", 0);
        int quest1Index = UnityEngine.Random.Range(0, 7);
        // An offset of 1 to 6 modulo 7 never lands on quest1Index: 5 plus 4 gives 2. DailyQuest
        // needs at least seven items.
        int quest2Index = (UnityEngine.Random.Range(1, 7) + quest1Index) % 7;
        Pref.SetString("DailyQuest1", DailyQuest.Instance.GetDailyItem(quest1Index));
        Pref.SetString("DailyQuest2", DailyQuest.Instance.GetDailyItem(quest2Index));
        Pref.SetInt("DailyQuestRewardCount1", DailyQuest.Instance.GetDailyRewardCount(quest1Index));
        Pref.SetInt("DailyQuestRewardCount2", DailyQuest.Instance.GetDailyRewardCount(quest2Index));
        Pref.SetInt("NewQuest", 1);
        Pref.SetObj<DateTime>("LastLoginQuest", DateTime.Now);
    }
}
