/*
 * Calls display.UpdateHelper once per frame while enabled.
 */
using UnityEngine;

public class BuildingHelper : MonoBehaviour
{
	public BuildingStateDisplay display;

	void Update()
	{
		display.UpdateHelper();
	}
}
