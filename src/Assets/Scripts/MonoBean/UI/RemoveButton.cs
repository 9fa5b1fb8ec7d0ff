/*
 * Turns the attached button into a delete control: a click opens a yes/no dialog, and only
 * confirming removes the building the building manager reports as near.
 */
using MyDebuger;
using Libs;
using UnityEngine;
using Libs.Unity.Attributes;
using Voxel;
[RequireComponent(typeof(UIButton))]
public class RemoveButton : YcBehaviour
{
	[MonoBean]
	YesNoDialog _dialog;
	[MonoBean]
	private readonly BuildingManager buildingManager;

	void Start()
	{
		GetComponent<UIButton>().onClick.Add(new EventDelegate(RemoveBuilding));
	}

	private void RemoveBuilding()
	{
		_dialog.Show("移除?", () =>
		{
			buildingManager.Remove(buildingManager.NearBuilding);
		},null);
	}
}
