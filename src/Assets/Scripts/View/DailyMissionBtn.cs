/*
 * Opens the quest panel and drives two markers: a red dot while any daily or main quest is
 * finished but unclaimed, and a new tip while the "NewQuest" flag from InitQuest is 1.
 */
using UnityEngine;

public class DailyMissionBtn : MonoBehaviour
{
    public DailyMission dailyMission;
    public GameObject redPoint;
    public GameObject newTip;

    void Awake()
    {
        EventManager.Instance.Register<string>(UpdateMission);
    }
    // Use this for initialization
    void Start()
    {
        if (!Pref.HasKey("LastLoginQuest"))
        {
            // Without LastLoginQuest no quests have been initialized yet, so the button is hidden.
            gameObject.SetActiveRecursively(false);
        }
        newTip.SetActiveRecursively(Pref.GetInt("NewQuest", 0) == 1);
        UpdateMission("UpdateDailyMission");
		OnShowText(transform.parent.parent.parent);
    }
    private void UpdateMission(string data)
    {
        // Cleared first and set again only for the daily command, so any other posted string
        // leaves it hidden.
        redPoint.SetActiveRecursively(false);
        if (data.Equals("UpdateDailyMission"))
        {
            string quest1 = Pref.GetString("DailyQuest1");
            string quest2 = Pref.GetString("DailyQuest2");
            if ((DailyQuest.Instance.IsFinish(quest1) && Pref.GetInt("ClaimDailyQuest1") == 0) ||
                (DailyQuest.Instance.IsFinish(quest2) && Pref.GetInt("ClaimDailyQuest2") == 0))
            {
                redPoint.SetActiveRecursively(true);
            }
            string questName = Pref.GetString("MainQuest");
            if (MainQuest.Instance.IsFinish(questName) && !MainQuest.Instance.IsItemClaimed(questName))
            {
                redPoint.SetActiveRecursively(true);
            }
        }
        
    }
    void OnClick()
    {
        dailyMission.Show();
        newTip.SetActiveRecursively(false);
        // Clearing the flag keeps the tip hidden on later starts until InitQuest sets it again for
        // a new day.
        Pref.SetInt("NewQuest", 0);
    }
    void OnDestroy()
    {
        EventManager.Instance.Unregister<string>(UpdateMission);
    }

	private void OnShowText(Transform parent){
		// Logs the parent name, name and text of every label under the third ancestor, so this
		// transform needs three ancestors.
		UILabel[] insLabels = parent.transform.GetComponentsInChildren<UILabel>();
		for (int j = 0; j < insLabels.Length; j++)
		{
			Debug.Log("字体父对象的名字是："+insLabels[j].transform.parent.name +"字体的名字是："+ insLabels[j].transform.name+"字体是"+insLabels[j].text);
		}
	}
}
