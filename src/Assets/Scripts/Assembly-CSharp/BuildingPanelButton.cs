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
		int num = 0;
		for (int i = 0; i < _manager.Repertory.Buildings.Count; i++)
		{
			BuildingInfo buildingInfo = _manager.Repertory.Buildings[i];
			if (buildingInfo.Level <= _player.Level && !buildingInfo.BuildingName.Equals("Tree"))
			{
				string key = buildingInfo.BuildingName + "_New";
				if (Pref.GetInt(key, 0) == 0)
				{
					num++;
				}
			}
		}
		Pref.SetInt("NewBuilding", num);
	}

	private void Update()
	{
		UpdateNum();
		int @int = Pref.GetInt("NewBuilding");
		Red.SetActiveRecursively(@int != 0);
		Num.text = @int.ToString();
	}
}
