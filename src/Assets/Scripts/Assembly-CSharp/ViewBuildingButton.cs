/*
 * Opens the building detail for Building and marks an unlocked building as seen by setting its
 * "_New" key to 1. OnClickEvent runs on a button click, and FirstClick is called by BuildingNode
 * on its first enable; the two differ only in the flag passed to SetBuilding.
 */
using Libs;
using Libs.Unity.Attributes;
using UnityEngine;
using Voxel.Module.Building;

[RequireComponent(typeof(UIButton))]
public class ViewBuildingButton : YcBehaviour
{
	public BuildingInfo Building;
	[MonoBean]
	private BuildingManager _buildingManager;
	[MonoBean]
	private BuildingPanel _panel;
	[MonoBean]
	private BuildingDetail _detail;

	public void Start()
	{
		GetComponent<UIButton>().onClick.Add(new EventDelegate(OnClickEvent));
	}

	private void OnClickEvent()
	{
		if (!_buildingManager.IsLock(Building))
		{
			Pref.SetInt(Building.BuildingName + "_New", 1);
		}
		_detail.SetBuilding(Building, false);
		_detail.gameObject.SetActiveRecursively(true);
	}

	public void FirstClick()
	{
		if (!_buildingManager.IsLock(Building))
		{
			Pref.SetInt(Building.BuildingName + "_New", 1);
		}
		_detail.SetBuilding(Building, true);
		_detail.gameObject.SetActiveRecursively(true);
	}
}
