/*
 * Grants the current main quest's reward by type, gold, gem or exp, then calls Claim; an unmatched
 * type grants nothing but still claims.
 */
using UnityEngine;

public class ClaimMainQuestBtn : MonoBehaviour
{
	public DailyMission dailyMission;
	public Backpack backpack;

	void OnClick()
	{
		var questType = SingletonScript<MainQuest>.Instance.GetCurRewardType();
		var questCount = SingletonScript<MainQuest>.Instance.GetCurRewardCount();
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
		SingletonScript<MainQuest>.Instance.Claim();
	}
}
