/*
 * Shows a badge with the number of new buildings. Each frame, UpdateNum counts repertory buildings
 * at or below the player's level, other than "Tree", whose "_New" key is still 0, and stores the
 * count under "NewBuilding". Update reads that count back, shows the number, and hides the badge
 * when it is zero.
 */
using Libs;
using Libs.Unity.Attributes;
using UnityEngine;
using Voxel.Module.Building;

[RequireComponent(typeof(UIButton))]
public class BuildingPanelButton : YcBehaviour
{
	public GameObject Red;
	public UILabel Num;
	[MonoBean]
	private BuildingManager _manager;
	[MonoBean]
	private Player _player;

	private void Start()
	{
		Red.SetActiveRecursively(false);
	}

	private void UpdateNum()
	{
		int count = 0;
		for (int i = 0; i < _manager.Repertory.Buildings.Count; i++)
		{
			BuildingInfo buildingInfo = _manager.Repertory.Buildings[i];
			if (buildingInfo.Level <= _player.Level && !buildingInfo.BuildingName.Equals("Tree"))
			{
				string key = buildingInfo.BuildingName + "_New";
				if (Pref.GetInt(key, 0) == 0)
				{
					count++;
				}
			}
		}
		Pref.SetInt("NewBuilding", count);
	}

	private void Update()
	{
		UpdateNum();
		int count = Pref.GetInt("NewBuilding");
		Red.SetActiveRecursively(count != 0);
		Num.text = count.ToString();
	}
}
