/*
 * Drives an orthographic map camera around Target. Each frame it clamps Range to the actor
 * manager's maximum, repositions the camera and refreshes actors when Target enters another chunk.
 * OnEnable freezes the player's rigidbody and records Target with Range as the single area centre.
 * OnDisable restores rotation-only constraints and schedules a full area update.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Voxel;
using Voxel.Math;
using Voxel.World;

using Libs;
using Libs.Unity.Attributes;

public class MapCamera : YcBehaviour
{
	[MonoBean]
	UnityWorld _world;
	[MonoBean]
	ChunkManager _manager;
	[MonoBean]
	ActorManager _actorManager;
	[MonoBean]
	Player _player;

	public Camera Camera;
	public Transform Target;
	public int Range;
	public float Distance;
	public Vector2 Position;


	/// <summary>
	/// Starts at One, so the first Update triggers a refresh unless Target starts in chunk (1, 1).
	/// </summary>
	Vector2i _centerChunk = Vector2i.One;
	HashSet<Vector2i> _activeChunks = new HashSet<Vector2i> ();

	/// <summary>
	/// Filled in OnEnable with one entry, Target and Range, and passed to UpdateArea.
	/// </summary>
	private readonly List<KeyValuePair<GameObject, int>> center = new List<KeyValuePair<GameObject, int>> ();

	void SetCamera ()
	{
		// Position is overwritten with fixed values on every call. Each value is divided by 360
		// and multiplied by PI. For example, 330 gives about 2.88 rad, so offset.y is about 0.97
		// times Distance. The result is added to Target plus half a chunk.
		Camera.orthographicSize = Distance;

		Position.x = 55;
		Position.y = 330;
		var offset = new Vector3 ();
		offset.x = Distance * Mathf.Sin (Position.y / 360 * Mathf.PI) * Mathf.Cos (Position.x / 360 * Mathf.PI);
		offset.y = -Distance * Mathf.Cos (Position.y / 360 * Mathf.PI);
		offset.z = -Distance * Mathf.Sin (Position.y / 360 * Mathf.PI) * Mathf.Sin (Position.x / 360 * Mathf.PI);
		transform.position = Target.position + new Vector3 (Config.ChunkX / 2f, 0f, Config.ChunkZ / 2f) + offset;
	}

	void Update ()
	{
		Range = Mathf.Min (Range, _actorManager.MaxRange);
		SetCamera ();
		SetChunks ();
	}

	void SetChunks ()
	{
		Vector2i centerChunk = Target.position.ObjectToWorld ().ToChunkPos ();
		// Refreshes actors only when the chunk changes, not every frame.
		if (centerChunk == _centerChunk)
			return;

		_centerChunk = centerChunk;
		_actorManager.UpdateArea (center);
	}

	void UpdateArea ()
	{
	}

	void OnDisable ()
	{
		_player.rigidbody.constraints = (RigidbodyConstraints.FreezeRotationX
			| RigidbodyConstraints.FreezeRotationY
			| RigidbodyConstraints.FreezeRotationZ);
		// Runs on the actor manager because this component is being disabled.
		_actorManager.StartCoroutine (UpdateArea (0));
	}

	/// <summary>
	/// Updates the player position, waits two end-of-frame steps, updates it again, and then
	/// refreshes every area. A delay under 0.01 skips the timed wait.
	/// </summary>
	IEnumerator UpdateArea (float delay)
	{
		_player.UpdatePosition ();
		if (delay < 0.01f) {
			yield return new WaitForEndOfFrame ();
			yield return new WaitForEndOfFrame ();
		} else {
			yield return new WaitForSeconds (delay);
			yield return new WaitForEndOfFrame ();
			yield return new WaitForEndOfFrame ();
		}
		_player.UpdatePosition ();

		_actorManager.UpdateArea ();	
	}

	void OnEnable ()
	{
		_player.rigidbody.constraints = RigidbodyConstraints.FreezeAll;
		center.Clear ();
		center.Add (new KeyValuePair<GameObject, int> (Target.gameObject, Range));
	}

	/// <summary>
	/// Visible only when the chunk index holds a live reference and that chunk's GameObject is
	/// active. Otherwise it returns false.
	/// </summary>
	public bool CheckVisible (Vector3 position)
	{
		var chunkPos = position.ObjectToWorld ().ToChunkPos ();
		WeakReference weak;
		if (_manager.Index.TryGetValue (chunkPos, out weak)) {
			if (weak.IsAlive) {
				var chunk = (Chunk)weak.Target;
				return chunk.gameObject.active;
			}
		}
		return false;
	}
}
