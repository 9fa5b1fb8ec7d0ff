/*
 * Deactivates the assigned panel and its children on click.
 */
using UnityEngine;

public class CloseDailyMissionBtn : MonoBehaviour
{
	public GameObject dailyMission;
	void OnClick()
	{
		dailyMission.SetActiveRecursively(false);
	}
}
