using System;
using Libs.Unity.Attributes;
using Voxel.Math;
using Voxel.Module.Building;
using Voxel.World;

public class BuildingMap : YcPanel
{
	[MonoBean]
	private UnityWorld world;

	public GameJoystick Joystick;

	[MonoBean]
	private Player player;

	[MonoBean]
	private BuildingManager buildingManager;

	public UnityEngine.GameObject Bar;

	public BuildingInfo Building;

	public float Speed;

	private UnityEngine.Vector3 buildingPos;

	public MapBuildingDisplayer displayer;

	public float param;

	public UnityEngine.BoxCollider Bounds;

	private float _lastBuild;

	public event Action<BuildingInfo> OnShowBuilding;

	public void Show(BuildingInfo building)
	{
		if (building != null)
		{
			Building = building;
			buildingPos = (UnityEngine.Vector3)player.Position;
			displayer.Blocks = building.Data.Blocks;
			displayer.Rotation = 0;
			displayer.UpdateBuilding();
			base.gameObject.SetActiveRecursively(true);
			if (OnShowBuilding != null)
			{
				OnShowBuilding(building);
			}
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		Bar.SetActiveRecursively(false);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		Bar.SetActiveRecursively(true);
	}

	public void Update()
	{
		UnityEngine.Vector3 a = new UnityEngine.Vector3(Joystick.Axis.x * Speed, 0f, Joystick.Axis.y * Speed);
		UnityEngine.Vector3 value = buildingPos + a;
		UnityEngine.Vector3 position = player.transform.position;
		position.y = 0f;
		if (Bounds != null)
		{
			UnityEngine.Vector3 vector = position + UnityEngine.Vector3.ClampMagnitude(value - position, UnityEngine.Mathf.Clamp((float)player.Area - param, 2.5f, player.Area) * 25f);
			if (Bounds.bounds.Contains(vector))
			{
				buildingPos = vector;
			}
			else
			{
				buildingPos = Bounds.ClosestPointOnBounds(vector);
			}
		}
		else
		{
			buildingPos = position + UnityEngine.Vector3.ClampMagnitude(value - position, UnityEngine.Mathf.Clamp((float)player.Area - param, 2.5f, player.Area) * 25f);
		}
		displayer.Position = buildingPos;
		displayer.UpdatePosition(a.magnitude <= 0.1f);
	}

	public BuildingInstance Build(bool free = false)
	{
		if (UnityEngine.Time.realtimeSinceStartup - _lastBuild < 0.05f)
		{
			MyDebuger.Debuger.LogWarning((object)"TO FAST");
			return null;
		}
		_lastBuild = UnityEngine.Time.realtimeSinceStartup;
		displayer.UpdatePosition(true);
		if (buildingManager.Available(displayer.Bounds))
		{
			if (!free)
			{
				player.Backpack.Gem -= Building.CostGem;
				player.Backpack.Gold -= Building.CostGold;
			}
			Vector3i vector3i = GameUtils.ObjectToWorld(displayer.Bounds.min);
			Vector3i vector3i2 = GameUtils.ObjectToWorld(displayer.Bounds.max);
			Vector3i vector3i3 = vector3i2 - vector3i;
			if (vector3i3.x * vector3i3.y * vector3i3.z != displayer.Blocks.Length)
			{
				MyDebuger.Debuger.LogWarning((object)$"minmax:{displayer.Bounds.min}  {displayer.Bounds.max}");
				MyDebuger.Debuger.LogError((object)$"{vector3i2 - vector3i} - {new Vector3i(displayer.Blocks.GetLength(0), displayer.Blocks.GetLength(1), displayer.Blocks.GetLength(2))}");
				MyDebuger.Debuger.LogError((object)$"{vector3i3.x * vector3i3.y * vector3i3.z} - {displayer.Blocks.Length}");
				MyDebuger.Debuger.LogError((object)$"extends {displayer.Bounds.extents}");
				throw new Exception();
			}
			return buildingManager.Add(vector3i, vector3i2, displayer.Rotation, Building, false);
		}
		Platform.ShowMessage("Can Not be Placed Here, Choose Other Place.");
		return null;
	}
}
