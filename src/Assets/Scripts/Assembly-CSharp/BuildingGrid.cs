/*
 * Builds the scrollable list of building entries. Start creates one prefab node for each name in
 * the manager's building list, skipping "Tree", and subscribes to filter changes. Each enable
 * reapplies BuildingFilter.Current by showing or hiding nodes, with "Guide" buildings always
 * hidden. A filter change repositions the table and resets the scroll view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Libs;
using Libs.Unity.Attributes;
using UnityEngine;

public class BuildingGrid : YcBehaviour
{
	[MonoBean]
	private BuildingManager _manager;
	private UITable _grid;
	public UIScrollView ScrollView;
	public GameObject prefab;
	public bool EditorMode;
	public List<string> fileList;
	public List<DateTime> lastTime;
	public bool UseCoroutine;
	/// <summary>
	/// True until the first enable, which forces the filter to "ALL".
	/// </summary>
	private bool _first;

	public BuildingGrid()
	{
		UseCoroutine = false;
		_first = true;
	}

	private void Start()
	{
		_grid = GetComponent<UITable>();
		UpdateList(_manager.BuildingList);
		BuildingFilter.OnFilterChanged += Refresh;
	}

	private void OnEnable()
	{
		if (_first)
		{
			_first = false;
			BuildingFilter.Current = "ALL";
		}
		// An empty filter is reset to "ALL", and the nodes are left as they are for this enable.
		if (string.IsNullOrEmpty(BuildingFilter.Current))
		{
			BuildingFilter.Current = "ALL";
			return;
		}
		BuildingNode[] nodes = GetComponentsInChildren<BuildingNode>();
		if (BuildingFilter.Current == "ALL")
		{
			foreach (BuildingNode buildingNode in nodes)
			{
				if (buildingNode.Building.BuildingType == "Guide")
				{
					buildingNode.gameObject.SetActiveRecursively(false);
					continue;
				}
				buildingNode.UpdateView();
				buildingNode.gameObject.SetActiveRecursively(true);
			}
			return;
		}
		foreach (BuildingNode buildingNode in nodes)
		{
			// Outside "ALL", a node is shown only when its type equals the filter; shown nodes
			// refresh their view before they are activated.
			bool shown = buildingNode.Building.BuildingType == BuildingFilter.Current;
			if (buildingNode.Building.BuildingType == "Guide")
			{
				buildingNode.gameObject.SetActiveRecursively(false);
				continue;
			}
			if (BuildingFilter.Current == "ALL")
			{
				shown = true;
			}
			if (shown)
			{
				buildingNode.UpdateView();
			}
			buildingNode.gameObject.SetActiveRecursively(shown);
		}
	}

	private void Refresh(string s)
	{
		// The relayout goes through the base class's Invoke helper rather than running directly
		// inside the filter event.
		Invoke(delegate
		{
			_grid.Reposition();
			ScrollView.ResetPosition();
			ScrollView.Scroll(0.001f);
		});
	}

	private void OnDestroy()
	{
		BuildingFilter.OnFilterChanged -= Refresh;
	}

	private void UpdateList(IList<string> buildings)
	{
		// Existing nodes are destroyed first so a rebuild does not duplicate entries.
		foreach (Transform child in _grid.children)
		{
			NGUITools.Destroy(child.gameObject);
		}
		if (UseCoroutine)
		{
			StartCoroutine(UpdateBuildings(buildings));
			return;
		}
		for (int i = 0; i < buildings.Count; i++)
		{
			if (buildings[i].Equals("Tree"))
			{
				continue;
			}
			GameObject node = NGUITools.AddChild(base.gameObject, prefab);
			node.transform.localScale = Vector3.one;
			// Fills the node from the building name; a loader must be registered under the
			// prefab's name, such as the "BuildingNode2" loader added by BuildingNode's
			// constructor.
			PrefabLoader.Loaders[prefab.name](node, buildings[i]);
			if (EditorMode)
			{
				node.transform.localScale = Vector3.one * 3f;
			}
		}
	}

	private IEnumerator UpdateBuildings(IList<string> buildings)
	{
		for (int i = 0; i < buildings.Count; i++)
		{
			if (buildings[i].Equals("Tree"))
			{
				continue;
			}
			GameObject node = NGUITools.AddChild(base.gameObject, prefab);
			node.transform.localScale = Vector3.one;
			PrefabLoader.Loaders[prefab.name](node, buildings[i]);
			// Spreads creation over frames, one node per frame; the editor scale is applied after
			// the wait.
			yield return null;
			if (EditorMode)
			{
				node.transform.localScale = Vector3.one * 3f;
			}
		}
	}
}
