/*
 * Shows the reward popup after a building is completed. Awake hooks Show to the building manager's
 * OnFinish event and OnDisplayerFinishLoading to the displayer's FinishLoading event. Show stores
 * the finished instance, reports it to the main quest, plays a sound and passes the building's
 * info to the displayer. The labels, reward icons and daily quest update happen only once the
 * displayer reports it has loaded. While active, Update circles FinishCamera around the instance's
 * bounds, and the time stamp set in OnEnable holds off both Close and the close hint for
 * TimeThreshold seconds.
 */
using System;
using System.Collections.Generic;
using Libs.Unity.Attributes;
using UnityEngine;

public class BuildingFinishView : YcPanel
{
	[MonoBean]
	private BuildingManager _buildingManager;
	public BuildingDisplayer Displayer;
	public GameObject FinishCamera;
	public GameObject Content;
	public UILabel Building;
	public UILabel EarnCoin;
	public UILabel EarnGem;
	public UILabel EarnXp;
	public GameObject ImgCoin;
	public GameObject ImgGem;
	public GameObject ImgXp;
	public List<Action> OnFinishViewClosed;
	public GameObject FullAd;
	public GameObject CloseText;
	private BuildingInstance _buildingInstance;
	public float Height;
	public float Speed;
	public float Dist;
	private float _rotation;
	private bool _active;
	public float TimeThreshold;
	/// <summary>
	/// Real time at which the panel was last enabled, or -1 while disabled; -1 makes every
	/// elapsed-time check pass.
	/// </summary>
	private float time;

	public BuildingFinishView()
	{
		TimeThreshold = 1f;
		time = -1f;
	}

	protected override void Awake()
	{
		base.Awake();
		_buildingManager.OnFinish += Show;
		Displayer.FinishLoading += OnDisplayerFinishLoading;
	}

	private void OnDisplayerFinishLoading(BuildingDisplayer buildingDisplayer)
	{
		// Places the model at the center of the instance's bounds and turns it about the vertical
		// axis by the instance's rotation, starting from identity so earlier rotations do not add
		// up.
		Displayer.transform.position = _buildingInstance.Bounds.center;
		Displayer.transform.rotation = Quaternion.identity;
		Displayer.transform.RotateAround(_buildingInstance.Bounds.center, Vector3.up, _buildingInstance.Rotation);
		Displayer.transform.localScale = Vector3.one;
		// Divides by the panel's world scale so the model is not shrunk or grown with the UI, e.g.
		// a lossy scale of 0.5 gives 2.0002.
		Displayer.transform.localScale = new Vector3(1.0001f / base.transform.lossyScale.x, 1.0001f / base.transform.lossyScale.y, 1.0001f / base.transform.lossyScale.z);
		Voxel.Module.Building.BuildingInfo building = buildingDisplayer.Building;
		Debug.Log("lumo--building.BuildingName建造物体的名字:" + building.BuildingName);
		Building.text = MyGameController.ChinesizationBuilding(building.BuildingName);
		EarnCoin.text = $"+ {building.GainGold}";
		EarnGem.text = $"+ {building.GainGem}";
		EarnXp.text = $"+ {building.GainExp}";
		base.gameObject.SetActiveRecursively(true);
		OnShowText(base.transform);
		// Collects only the reward icons with a nonzero gain; icons for zero gains are hidden and
		// left out of the layout.
		List<GameObject> list = new List<GameObject>();
		if (building.GainGold == 0)
		{
			ImgCoin.SetActiveRecursively(false);
		}
		else
		{
			list.Add(ImgCoin);
		}
		if (building.GainGem == 0)
		{
			ImgGem.SetActiveRecursively(false);
		}
		else
		{
			list.Add(ImgGem);
		}
		if (building.GainExp == 0)
		{
			ImgXp.SetActiveRecursively(false);
		}
		else
		{
			list.Add(ImgXp);
		}
		// Centers the visible icons: one sits at x 0, two at -45 and 45, three at -85, 0 and 85,
		// each keeping its own y.
		if (list.Count == 1)
		{
			list[0].transform.localPosition = new Vector3(0f, list[0].transform.localPosition.y, 0f);
		}
		else if (list.Count == 2)
		{
			list[0].transform.localPosition = new Vector3(-45f, list[0].transform.localPosition.y, 0f);
			list[1].transform.localPosition = new Vector3(45f, list[1].transform.localPosition.y, 0f);
		}
		else if (list.Count == 3)
		{
			list[0].transform.localPosition = new Vector3(-85f, list[0].transform.localPosition.y, 0f);
			list[1].transform.localPosition = new Vector3(0f, list[1].transform.localPosition.y, 0f);
			list[2].transform.localPosition = new Vector3(85f, list[2].transform.localPosition.y, 0f);
		}
		SingletonScript<DailyQuest>.Instance.FinishBuilding();
	}

	/// <summary>
	/// Called through the manager's OnFinish; it must run before FinishLoading fires, because the
	/// load handler reads _buildingInstance.
	/// </summary>
	public void Show(BuildingInstance buildingInstance)
	{
		_buildingInstance = buildingInstance;
		MyDebuger.Debuger.Log("Show " + buildingInstance.Name);
		SingletonScript<MainQuest>.Instance.FinishBuilding(buildingInstance.Name);
		// The instance name is the key into the manager's repertory.
		Voxel.Module.Building.BuildingInfo buildingInfo = _buildingManager.Repertory[buildingInstance.Name];
		Displayer.Building = buildingInfo;
		GetComponent<UIPlaySound>().Play();
		Debug.Log("lumo--建筑完成Finish");
		GGManager.showAD(6);
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		time = Time.realtimeSinceStartup;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		// The full-screen ad plays on close only if a building was shown.
		if (Displayer.Building != null && FullAd != null)
		{
			FullAd.GetComponent<UIFullAd>().Play();
		}
		time = -1f;
	}

	public void Close()
	{
		// Ignores the close request until TimeThreshold seconds (1 by default) have passed since
		// the panel was enabled.
		if (Time.realtimeSinceStartup - time >= TimeThreshold)
		{
			Content.SetActiveRecursively(false);
		}
	}

	private void Update()
	{
		_active = true;
		// The angle keeps growing in radians at Speed per second; Cos and Sin wrap it.
		_rotation += Speed * Time.deltaTime;
		if (_buildingInstance != null)
		{
			// Orbit radius and height both scale with the half-width of the bounds, e.g. extents.x
			// 4 and Dist 2 give a radius of 8.
			float radius = _buildingInstance.Bounds.extents.x * Dist;
			float y = _buildingInstance.Bounds.center.y + _buildingInstance.Bounds.extents.x * Height;
			CloseText.gameObject.SetActiveRecursively(Time.realtimeSinceStartup - time >= TimeThreshold);
			FinishCamera.transform.localPosition = new Vector3(radius * Mathf.Cos(_rotation), y, radius * Mathf.Sin(_rotation));
		}
		// The close hint appears only once Close would be accepted.
		CloseText.gameObject.SetActiveRecursively(Time.realtimeSinceStartup - time >= TimeThreshold);
	}

	/// <summary>
	/// Logs the name of every descendant, depth first.
	/// </summary>
	public void OnShowChild(Transform parent)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Debug.Log("父对象的名字是" + parent.name + "子对象的名字是" + parent.GetChild(i).name);
			OnShowChild(parent.GetChild(i));
		}
	}

	/// <summary>
	/// Logs each label under the given transform with its parent's name and its text.
	/// </summary>
	public void OnShowText(Transform parent)
	{
		UILabel[] labels = parent.transform.GetComponentsInChildren<UILabel>();
		for (int i = 0; i < labels.Length; i++)
		{
			Debug.Log("字体父对象的名字是：" + labels[i].transform.parent.name + "字体的名字是：" + labels[i].transform.name + "字体是" + labels[i].text);
		}
	}
}
