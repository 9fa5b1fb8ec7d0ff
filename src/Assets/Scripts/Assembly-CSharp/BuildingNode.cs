/*
 * One entry in the building list. The Building setter fills whichever widgets are assigned, using
 * a BuildingInfo and the manager's counts and lock state. The constructor registers a
 * "BuildingNode2" prefab loader that BuildingGrid uses to set a node's building by name. Update
 * calls UpdateView every frame to refresh the lock, count, selection and new marks, and filter
 * changes show only nodes of the chosen type. The first enable schedules an automatic detail view
 * for "Well".
 */
using System;
using Libs;
using Libs.Unity.Attributes;
using UnityEngine;
using Voxel.Module.Building;

public class BuildingNode : YcBehaviour
{
	private BuildingInfo _building;
	public UISprite Displayer;
	public GameObject LockMark;
	public UILabel Title;
	public UILabel Level;
	public UILabel BuildingCount;
	public UILabel Cost;
	public UILabel NameLabel;
	public UILabel Gain;
	public GameObject Select;
	public UILabel HaveBuilding;
	public BuildingButton BuildingButton;
	public ViewBuildingButton ViewButton;
	public GameObject NewMark;
	[MonoBean]
	private BuildingDetail _detail;
	[MonoBean]
	private BuildingManager _buildingManager;
	[MonoBean]
	private BuildingPanel panel;
	[MonoBean]
	private BuildingMap map;
	/// <summary>
	/// Preference key made of the name plus "_New"; a stored 0 marks the building as new.
	/// </summary>
	public string BuildingNew;
	private bool isFirst;

	public BuildingInfo Building
	{
		get
		{
			return _building;
		}
		set
		{
			_building = value;
			if (Displayer != null)
			{
				Displayer.spriteName = _building.BuildingName;
			}
			if (Title != null)
			{
				Title.text = _building.BuildingName;
			}
			if (NameLabel != null)
			{
				NameLabel.text = _building.BuildingName;
			}
			if (ViewButton != null)
			{
				ViewButton.Building = _building;
			}
			if (Level != null)
			{
				Level.text = $"等级. {_building.Level}";
			}
			// Buildings with no gold and no experience gain show how many more may be built
			// instead of a reward.
			bool noGain = _building.GainGold == 0 && _building.GainExp == 0;
			if (Gain != null)
			{
				if (noGain)
				{
					Gain.alignment = NGUIText.Alignment.Center;
					// The remainder never goes below zero, e.g. a maximum of 5 with 7 built shows
					// 0.
					Gain.text = $"剩余:\n[FFC90E]{UnityEngine.Mathf.Max(_buildingManager.GetMaxCount(_building) - _buildingManager.GetCount(_building.BuildingName), 0)}[-]";
				}
				else
				{
					Gain.alignment = NGUIText.Alignment.Left;
					string gold = string.Empty;
					if (_building.GainGold != 0)
					{
						gold = $"[金币][sub]+{_building.GainGold}[/sub]\n";
					}
					string exp = string.Empty;
					if (_building.GainExp != 0)
					{
						exp = $"[经验][sub]+{_building.GainExp}[/sub]";
					}
					Gain.text = gold + exp;
				}
			}
			if (BuildingCount != null)
			{
				BuildingCount.text = $"{_buildingManager.GetCount(_building.BuildingName)}/{_buildingManager.GetMaxCount(_building)}";
			}
			if (BuildingButton != null)
			{
				BuildingButton.BuildingInfo = value;
			}
			if (LockMark != null)
			{
				LockMark.SetActiveRecursively(_buildingManager.IsLock(_building));
			}
		}
	}

	public BuildingNode()
	{
		isFirst = true;
		// The loader table is shared, so only the first node constructed registers the entry.
		if (!PrefabLoader.Loaders.ContainsKey("BuildingNode2"))
		{
			PrefabLoader.Loaders["BuildingNode2"] = delegate(GameObject obj, string name)
			{
				BuildingNode node = obj.GetComponent<BuildingNode>();
				// Looks the building up in the repertory by name and builds the new-mark
				// preference key from that name.
				node.Building = node._buildingManager.Repertory[name];
				node.BuildingNew = name + "_New";
			};
		}
	}

	private void Start()
	{
		BuildingFilter.OnFilterChanged += OnFilterChanged;
	}

	private void OnDestroy()
	{
		BuildingFilter.OnFilterChanged -= OnFilterChanged;
	}

	/// <summary>
	/// Any filter other than "ALL" shows this node only when its type matches; errors are logged
	/// rather than thrown.
	/// </summary>
	private void OnFilterChanged(string filter)
	{
		try
		{
			if (_buildingManager == null)
			{
				return;
			}
			if (filter != "ALL")
			{
				if (_building != null)
				{
					base.gameObject.SetActiveRecursively(_building.BuildingType == filter);
					if (_building.BuildingType == filter && LockMark != null)
					{
						LockMark.SetActiveRecursively(_buildingManager.IsLock(_building));
					}
				}
			}
			else
			{
				base.gameObject.SetActiveRecursively(true);
				if (LockMark != null)
				{
					LockMark.SetActiveRecursively(_buildingManager.IsLock(_building));
				}
			}
		}
		catch (Exception ex)
		{
			MyDebuger.Debuger.LogError(ex);
		}
	}

	private void OnEnable()
	{
		try
		{
			// Exceptions are swallowed, so a failure here skips the rest of this enable, including
			// the first-enable step.
			BuildingCount.text = $"{_buildingManager.GetCount(_building.BuildingName)}/{_buildingManager.GetMaxCount(_building)}";
			UpdateView();
			if (isFirst)
			{
				isFirst = false;
				StartCoroutine(ClickLater());
			}
		}
		catch (Exception)
		{
		}
	}

	private System.Collections.IEnumerator ClickLater()
	{
		// Waits one frame before opening the detail.
		yield return null;
		if (_building.BuildingName == "Well")
		{
			ViewButton.FirstClick();
		}
	}

	public void UpdateView()
	{
		if (_building != null)
		{
			if (LockMark != null)
			{
				LockMark.SetActiveRecursively(_buildingManager.IsLock(_building));
				BuildingCount.text = $"{_buildingManager.GetCount(_building.BuildingName)}/{_buildingManager.GetMaxCount(_building)}";
				if (_building.GainGold == 0 && _building.GainExp == 0)
				{
					Gain.text = $"剩余:\n[FFC90E]{UnityEngine.Mathf.Max(_buildingManager.GetMaxCount(_building) - _buildingManager.GetCount(_building.BuildingName), 0)}[-]";
				}
			}
			if (Select != null)
			{
				// The selection mark follows whichever building the detail panel currently holds.
				Select.SetActiveRecursively(_detail.Current == _building);
			}
			// Locked buildings never show the new mark; otherwise it shows until the stored key is
			// set to a nonzero value, as ViewBuildingButton does.
			if (_buildingManager.IsLock(_building))
			{
				NewMark.SetActiveRecursively(false);
			}
			else if (BuildingNew != null)
			{
				NewMark.SetActiveRecursively(Pref.GetInt(BuildingNew, 0) == 0);
			}
			else
			{
				NewMark.SetActiveRecursively(false);
			}
		}
	}

	private void Update()
	{
		UpdateView();
	}

	private void Click()
	{
		// Opens placement for this building and hides the building panel.
		map.Show(Building);
		panel.gameObject.SetActiveRecursively(false);
	}
}
