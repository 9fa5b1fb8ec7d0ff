/*
 * Drives the quest panel, showing the current main quest and the two daily quests picked for
 * today, each as a progress bar, a claim button or a claimed marker. Progress and claim state are
 * read from Pref keys and from the MainQuest and DailyQuest singletons on every refresh. The panel
 * hides itself in Start, and Show reactivates it and refreshes everything; while registered it
 * also redraws the main quest row whenever "UpdateMainQuest" is posted. Update shows the time left
 * until local midnight.
 */
using UnityEngine;
using System;

public class DailyMission : MonoBehaviour
{
    //每日任务
    public UILabel refreshTime;
    public UISprite mainIcon;
    public UILabel mainLabel;
    public UISprite rewardIcon;
    public UILabel rewardLabel;
    public GameObject progressMain;
    public GameObject btnGetMain;
    public GameObject claimedMain;
    public UILabel progressInfoMain;
    public UIStretch progressStretchMain;

    public UISprite missionIcon1;
    public UILabel missionLabel1;
    public UISprite rewardIcon1;
    public UILabel rewardLabel1;
    public GameObject progress1;
    public GameObject btnGet1;
    public GameObject claimed1;
    public UILabel progressInfo1;
    public UIStretch progressStrech1;

    public UISprite missionIcon2;
    public UILabel missionLabel2;
    public UISprite rewardIcon2;
    public UILabel rewardLabel2;
    public GameObject progress2;
    public GameObject btnGet2;
    public GameObject claimed2;
    public UILabel progressInfo2;
    public UIStretch progressStrech2;

    public UIAtlas buildingAtlas;
    public UIAtlas uiAtlas;
    
    void Awake()
    {
        // Registered in Awake and removed in OnDestroy, so main quest events still reach this
        // handler while the panel object is inactive.
        EventManager.Instance.Register<string>(UpdateMainUI);
    }
    // Use this for initialization
    void Start()
    {
        // Starts hidden; only Show makes it visible.
        gameObject.SetActiveRecursively(false);
    }
    public void Show()
    {
        gameObject.SetActiveRecursively(true);
        UpdateDailyUI();
        // Called directly with the command string so the main row is drawn without waiting for an
        // event.
        UpdateMainUI("UpdateMainQuest");
        OnChinesizationDailyMission();
    }
    private void UpdateMainUI(string cmd)
    {
        if (cmd.Equals("UpdateMainQuest"))
        {
            // The stored name must match a MainItem; otherwise GetItem returns null and the next
            // line throws.
            string questName = Pref.GetString("MainQuest");
            MainQuest.MainItem item = MainQuest.Instance.GetItem(questName);
            mainIcon.spriteName = item.name;
            Debug.Log("lordetec--每日任务DailyMission:" + item.name);
            mainLabel.text = "建一个" + MyGameController.ChinesizationBuilding(item.name);
            rewardIcon.spriteName = item.rewardIcon;
            rewardLabel.text = "X" + item.rewardCount;
            int num = MainQuest.Instance.GetBuildingNum(item.name);
            // A target of one building matches MainQuest.IsFinish, and clamping keeps num at 0 or
            // 1.
            int count = 1;
            num = Math.Min(num, count);
            if (num < count)
            {
                progressMain.SetActiveRecursively(true);
                btnGetMain.SetActiveRecursively(false);
                claimedMain.SetActiveRecursively(false);
                // 0.85 is the full bar width; with a target of 1 only num 0 reaches this branch,
                // so the bar is empty here.
                progressStretchMain.relativeSize.x = 0.85f * num / count;
                progressInfoMain.text = num + "/" + count;
            }
            else
            {
                // Once built, the claim button is offered until the claim flag is set, then the
                // claimed marker is shown.
                if (!MainQuest.Instance.IsItemClaimed(item.name))
                {
                    btnGetMain.SetActiveRecursively(true);
                    progressMain.SetActiveRecursively(false);
                    claimedMain.SetActiveRecursively(false);
                }
                else
                {
                    claimedMain.SetActiveRecursively(true);
                    progressMain.SetActiveRecursively(false);
                    btnGetMain.SetActiveRecursively(false);
                }
            }
        }
    }
    public void UpdateDailyUI()
    {
        #region 第一个每日任务
        // Quest names and rolled reward counts were stored by InitQuest when the day's quests were
        // chosen, so the rewards shown here stay fixed for the day.
        string quest1 = Pref.GetString("DailyQuest1");
        missionIcon1.spriteName = DailyQuest.Instance.GetIcon(quest1);
        Debug.Log("lordetec--每日任务1：" + quest1);
        missionLabel1.text = OnChinesizationDialyMisssion(quest1);
        rewardIcon1.spriteName = DailyQuest.Instance.GetRewardIcon(quest1);
        rewardLabel1.text = "X" + Pref.GetInt("DailyQuestRewardCount1");
        int num1 = DailyQuest.Instance.GetCurCount(quest1);
        int count1 = DailyQuest.Instance.GetItem(quest1).maxCount;
        num1 = Math.Min(num1, count1);
        if (!DailyQuest.Instance.IsFinish(quest1))
        {
            progress1.SetActiveRecursively(true);
            btnGet1.SetActiveRecursively(false);
            claimed1.SetActiveRecursively(false);
            // With 40 of 100 blocks used, the bar width is 0.85 * 40 / 100 = 0.34 and the text
            // reads 40/100.
            progressStrech1.relativeSize.x = 0.85f * num1 / count1;
            progressInfo1.text = num1 + "/" + count1;
        }
        else
        {
            // ClaimDailyQuest1 is 0 until the reward is claimed; InitQuest resets it to 0 for each
            // new day.
            if (Pref.GetInt("ClaimDailyQuest1") == 0)
            {
                btnGet1.SetActiveRecursively(true);
                progress1.SetActiveRecursively(false);
                claimed1.SetActiveRecursively(false);
            }
            else
            {
                claimed1.SetActiveRecursively(true);
                progress1.SetActiveRecursively(false);
                btnGet1.SetActiveRecursively(false);
            }
        }
        #endregion

        #region 第二个每日任务
        // Same steps as the first quest, using the keys ending in 2.
        string quest2 = Pref.GetString("DailyQuest2");
        Debug.Log("lordetec--每日任务2：" + quest2);
        missionIcon2.spriteName = DailyQuest.Instance.GetIcon(quest2);
        missionLabel2.text = OnChinesizationDialyMisssion(quest2);
        rewardIcon2.spriteName = DailyQuest.Instance.GetRewardIcon(quest2);
        rewardLabel2.text = "X" + Pref.GetInt("DailyQuestRewardCount2");
        int num2 = DailyQuest.Instance.GetCurCount(quest2);
        int count2 = DailyQuest.Instance.GetItem(quest2).maxCount;
        num2 = Math.Min(num2, count2);
        if (!DailyQuest.Instance.IsFinish(quest2))
        {
            progress2.SetActiveRecursively(true);
            btnGet2.SetActiveRecursively(false);
            claimed2.SetActiveRecursively(false);
            progressStrech2.relativeSize.x = 0.85f * num2 / count2;
            progressInfo2.text = num2 + "/" + count2;
        }
        else
        {
            if (Pref.GetInt("ClaimDailyQuest2") == 0)
            {
                btnGet2.SetActiveRecursively(true);
                progress2.SetActiveRecursively(false);
                claimed2.SetActiveRecursively(false);
            }
            else
            {
                claimed2.SetActiveRecursively(true);
                progress2.SetActiveRecursively(false);
                btnGet2.SetActiveRecursively(false);
            }
        }
        #endregion
    }

    void Update()
    {
        // Time remaining until the next local midnight, after which InitQuest rerolls the dailies
        // on its next Start: at 21:30:15 this shows 2 h 29 min 45 s.
        TimeSpan span = DateTime.Today.AddDays(1) - DateTime.Now;
        refreshTime.text = string.Format("更新: {0}时 {1}分 {2}秒", span.Hours, span.Minutes, span.Seconds);
    }
    void OnDestroy()
    {
        // Pairs with the registration in Awake so the destroyed panel is no longer called.
        EventManager.Instance.Unregister<string>(UpdateMainUI);
    }
    private string OnChinesizationDialyMisssion(string mission)
    {
        // Maps the fixed English quest names to Chinese display text; the comparisons are exact,
        // so any other spelling falls through and is shown unchanged.
        if (mission.Equals("Transport to a Place"))
        {
            mission = "运送到某地";
        }
        if (mission.Equals("Use 100 Blocks"))
        {
            mission = "使用100个木块";
        }
        if (mission.Equals("Interactive with Animals"))
        {
            mission = "与动物互动";
        }
        if (mission.Equals("Recover 20 Blocks"))
        {
            mission = "恢复20个木块";
        }
        if (mission.Equals("QuickBuild 1 Building"))
        {
            mission = "快速建造一个建筑";
        }
        if (mission.Equals("Run 100 Meters"))
        {
            mission = "跑100米";
        }
        if (mission.Equals("Finish 1 Building"))
        {
            mission = "完成1个建筑";
        }
        
        return mission;
         
    }

    private void OnChinesizationDailyMission()
    {
        // Each path must exist under this panel, because Find returns null for a missing one and
        // GetComponent then throws.
        transform.Find("DailyPanel/Main/ClaimBtn/ClaimGet").GetComponent<UILabel>().text = "领取";
        transform.Find("DailyPanel/Mission1/ClaimBtn/ClaimGet").GetComponent<UILabel>().text = "领取";
        transform.Find("DailyPanel/Mission2/ClaimBtn/ClaimGet").GetComponent<UILabel>().text = "领取";
        transform.Find("DailyPanel/Title").GetComponent<UILabel>().text = "任务";
        transform.Find("DailyPanel/MainTitle").GetComponent<UILabel>().text = "主要";
        transform.Find("DailyPanel/DailyTitle").GetComponent<UILabel>().text = "每日";
    }
}
