/*
 * Places a chosen building on the world map. Show loads its blocks into the preview displayer at
 * the player's position and opens the panel, which hides Bar while open. Update moves the preview
 * with the joystick, keeping it within a radius of the player and inside Bounds when that is set.
 * Build charges the cost, checks the preview's voxel size against its block array and adds the
 * instance through the building manager.
 */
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

	/// <summary>
	/// Real time of the last Build call; calls less than 0.05 seconds apart are dropped.
	/// </summary>
	private float _lastBuild;

	public event Action<BuildingInfo> OnShowBuilding;

	public void Show(BuildingInfo building)
	{
		// A null building is ignored and the panel stays as it was.
		if (building != null)
		{
			Building = building;
			buildingPos = player.Position;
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
		UnityEngine.Vector3 move = new UnityEngine.Vector3(Joystick.Axis.x * Speed, 0f, Joystick.Axis.y * Speed);
		UnityEngine.Vector3 wanted = buildingPos + move;
		UnityEngine.Vector3 position = player.transform.position;
		position.y = 0f;
		if (Bounds != null)
		{
			// Limits the offset from the player's ground position to Clamp(Area - param, 2.5,
			// Area) * 25, e.g. Area 10 and param 2 give 200 units.
			UnityEngine.Vector3 clamped = position + UnityEngine.Vector3.ClampMagnitude(wanted - position, UnityEngine.Mathf.Clamp(player.Area - param, 2.5f, player.Area) * 25f);
			if (Bounds.bounds.Contains(clamped))
			{
				buildingPos = clamped;
			}
			else
			{
				// When the point falls outside the collider, the preview snaps to the closest
				// point on its bounds.
				buildingPos = Bounds.ClosestPointOnBounds(clamped);
			}
		}
		else
		{
			buildingPos = position + UnityEngine.Vector3.ClampMagnitude(wanted - position, UnityEngine.Mathf.Clamp(player.Area - param, 2.5f, player.Area) * 25f);
		}
		displayer.Position = buildingPos;
		// Passes true when the stick is nearly centered, meaning a move of 0.1 or less.
		displayer.UpdatePosition(move.magnitude <= 0.1f);
	}

	public BuildingInstance Build(bool free = false)
	{
		if (UnityEngine.Time.realtimeSinceStartup - _lastBuild < 0.05f)
		{
			MyDebuger.Debuger.LogWarning("TO FAST");
			return null;
		}
		_lastBuild = UnityEngine.Time.realtimeSinceStartup;
		// Refreshes the preview's bounds before checking whether the spot is free.
		displayer.UpdatePosition(true);
		if (buildingManager.Available(displayer.Bounds))
		{
			if (!free)
			{
				player.Backpack.Gem -= Building.CostGem;
				player.Backpack.Gold -= Building.CostGold;
			}
			Vector3i min = GameUtils.ObjectToWorld(displayer.Bounds.min);
			Vector3i max = GameUtils.ObjectToWorld(displayer.Bounds.max);
			Vector3i size = max - min;
			// The bounds in world voxels must hold exactly one cell per block; otherwise the sizes
			// are logged and an exception is thrown.
			if (size.x * size.y * size.z != displayer.Blocks.Length)
			{
				MyDebuger.Debuger.LogWarning($"minmax:{displayer.Bounds.min}  {displayer.Bounds.max}");
				MyDebuger.Debuger.LogError($"{max - min} - {new Vector3i(displayer.Blocks.GetLength(0), displayer.Blocks.GetLength(1), displayer.Blocks.GetLength(2))}");
				MyDebuger.Debuger.LogError($"{size.x * size.y * size.z} - {displayer.Blocks.Length}");
				MyDebuger.Debuger.LogError($"extends {displayer.Bounds.extents}");
				throw new Exception();
			}
			return buildingManager.Add(min, max, displayer.Rotation, Building, false);
		}
		// Returns null when the spot is unavailable, without charging anything.
		Platform.ShowMessage("Can Not be Placed Here, Choose Other Place.");
		return null;
	}
}
