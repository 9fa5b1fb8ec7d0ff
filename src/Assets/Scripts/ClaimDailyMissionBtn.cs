/*
 * Pays out one daily mission slot, chosen by index, when clicked. The reward is read from Pref
 * keys ending in that index, then the quest's own reward is added by type. Last, it marks the slot
 * claimed, refreshes the panel and posts UpdateDailyMission.
 */
using UnityEngine;

public class ClaimDailyMissionBtn : MonoBehaviour
{
	public int index;
	public DailyMission dailyMission;
	public Backpack backpack;
	public BuildingManager buildingManager;

	void OnClick()
	{
		Debug.Log("领取每日任务奖励");
		GGManager.showAD(4);
		// These string checks are exact and case-sensitive: "Gold" and "Gem" here, but lowercase
		// "gold", "gem" and "exp" for the quest reward below.
		if (Pref.GetString("RewardIcon" + index).Equals("Gold"))
		{
			backpack.Gold += Pref.GetInt("RewardNum" + index);
		}
		else if (Pref.GetString("RewardIcon" + index).Equals("Gem"))
		{
			backpack.Gem += Pref.GetInt("RewardNum" + index);
		}
		else if (Pref.GetInt("RewardBuilding" + index) == 1)
		{
			// When RewardBuilding is 1, the icon string names a building to buy; otherwise it
			// names an animal item, whose count goes up by one.
			buildingManager.BuyBuilding(Pref.GetString("RewardIcon" + index));
		}
		else
		{
			var item = Item.FromString("animal-" + Pref.GetString("RewardIcon" + index));
			item.SetCount(backpack.Player, item.Count(backpack.Player) + 1);
		}

		var questName = Pref.GetString("DailyQuest" + index);
		var questType = SingletonScript<DailyQuest>.Instance.GetRewardType(questName);
		var questCount = Pref.GetInt("DailyQuestRewardCount" + index);
		if (questType.Equals("gold"))
		{
			backpack.Gold += questCount;
		}
		else if (questType.Equals("gem"))
		{
			backpack.Gem += questCount;
		}
		else if (questType.Equals("exp"))
		{
			backpack.Player.Exp += questCount;
		}

		Pref.SetInt("ClaimDailyQuest" + index, 1);
		dailyMission.UpdateDailyUI();
		EventManager.Instance.Post<string>("UpdateDailyMission");
	}
}
