/*
 * Runs a wandering voxel-world creature with a FluentBehaviourTree. Each frame, Update ticks one
 * sequence of three task groups: interact, then idle, then walk. When the whole sequence stops
 * running, it resets the idle timer and picks a new walk target. Each task is a serializable
 * object that keeps a reference back to its owner and supplies Begin, Runing and End steps for the
 * tree. Child trigger boxes fill FrontDetect and JumpDetect, which WalkTask reads, and Update
 * empties both sets at the end of every frame. Update also deactivates the creature when its chunk
 * lookup throws or it strays too far from the player, and lifts it back onto the terrain after a
 * fall.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using FluentBehaviourTree;
using Voxel;
using Libs.Unity.Attributes;
using Voxel.Math;
using Voxel.Module.Building;
using Voxel.World;


[RequireComponent(typeof(AudioSource))]
public class AiPerson : Creature
{
	/// <summary>
	/// Base task whose three steps all succeed at once, so a subclass only overrides the phases it
	/// uses.
	/// </summary>
	[Serializable]
	public class AiTask
	{
		/// <summary>
		/// Owner creature; BuildTree must set it before Reset or any step runs, because every
		/// subclass dereferences it.
		/// </summary>
		internal AiPerson Animal;

		public virtual void Reset()
		{

		}

		public virtual BehaviourTreeStatus Begin(TimeData t)
		{
			return BehaviourTreeStatus.Success;
		}

		public virtual BehaviourTreeStatus Runing(TimeData t)
		{
			return BehaviourTreeStatus.Success;
		}

		public virtual BehaviourTreeStatus End(TimeData t)
		{
			return BehaviourTreeStatus.Success;
		}

		public virtual void Cancel()
		{

		}
	}

	/// <summary>
	/// Stands in place for a random time, sometimes turning toward a nearby collider on Mask or to
	/// a random heading, and rarely playing the owner's sound.
	/// </summary>
	[Serializable]
	public class IdleTask : AiTask
	{
		public AnimationClip Anim;
		public LayerMask Mask;
		public Vector3 LookDirect;

		public Transform Target;

		/// <summary>
		/// Seconds of idling left; Reset refills it and Cancel zeroes it so the next Runing returns
		/// Success.
		/// </summary>
		float time = 3;
		/// <summary>
		/// Each rate is a threshold on Random.value, rolled once per frame; for example, 0.98 gives
		/// about a 2% chance per frame of picking a new heading.
		/// </summary>
		public float changeLookRate = 0.98f;
		public float lookAtOtherRate = 0.76f;
		public float playSound = 0.999f;

		public float RotSpeed = 8;
		public Vector2 TimeRange = new Vector2(1.6f, 5.5f);

		public override void Reset()
		{
			// Float Random.Range, so the default range gives anywhere from 1.6 to 5.5 seconds.
			time = UnityEngine.Random.Range(TimeRange.x, TimeRange.y);
			LookDirect = Animal.transform.forward;
		}

		public override void Cancel()
		{
			time = 0;
		}

		public override BehaviourTreeStatus Begin(TimeData t)
		{
			Animal.GetComponent<AnimationController>().SetWrapMode(WrapMode.Loop);
			Animal.GetComponent<AnimationController>().CrossFade(Anim.name);
			return BehaviourTreeStatus.Success;
		}

		public override BehaviourTreeStatus Runing(TimeData t)
		{
			// Runing returns Running until the timer runs out, which keeps the enclosing sequence
			// from reaching Walk.
			time -= t.deltaTime;
			if (time > 0)
			{
				// Target is cleared every frame, so the creature only faces another collider on
				// frames where the roll below finds one.
				Target = null;

				if (UnityEngine.Random.value > playSound)
				{
					if (Animal.Sound != null)
						Animal.GetComponent<AudioSource>().Play();
				}

				if (UnityEngine.Random.value > lookAtOtherRate)
				{
					// Takes the first collider within 5 units that is not the creature itself; if
					// the creature's own collider is the only hit, Target stays null and the
					// random turn below may apply.
					Collider[] colliders = Physics.OverlapSphere(Animal.transform.position, 5, Mask);
					for (int i = 0; i < colliders.Length; i++)
					{
						if (colliders[i].transform != Animal.transform)
						{
							Target = colliders[i].transform;
							break;
						}
					}
				}

				if (Target == null)
				{
					if (UnityEngine.Random.value > changeLookRate)
					{
						var rot = Animal.transform.eulerAngles.y;
						// A new heading is the current yaw plus or minus up to 60 degrees.
						rot += UnityEngine.Random.Range(-60f, 60f);
						var quat = Quaternion.Euler(0, rot, 0);
						LookDirect = Voxel.Math.Math3d.GetForwardVector(quat);
					}
				}
				else
				{
					LookDirect = Target.position - Animal.transform.position;
				}
				// Flattening keeps the turn to yaw only; the zero check stops LookRotation from
				// getting a zero vector, for example when Target sits straight above.
				LookDirect.y = 0;
				if (LookDirect != Vector3.zero)
				{
					var wantRot = Quaternion.LookRotation(LookDirect);
					Animal.transform.rotation = Quaternion.Slerp(Animal.transform.rotation, wantRot, RotSpeed * Time.deltaTime);
				}

				return BehaviourTreeStatus.Running;
			}
			return BehaviourTreeStatus.Success;
		}

		public override BehaviourTreeStatus End(TimeData t)
		{
			Animal.GetComponent<AnimationController>().Stop(Anim.name);

			return BehaviourTreeStatus.Success;
		}
	}

	/// <summary>
	/// Turns toward a nearby reachable point and then walks there by setting rigidbody velocity,
	/// jumping over one-block steps.
	/// </summary>
	[Serializable]
	public class WalkTask : AiTask
	{
		public float JumpSpeed = 0.2f;
		public float RotSpeed = 0.2f;
		public AnimationClip Anim;
		public float Speed;

		public Vector3 Target;

		public override void Cancel()
		{
			Target = Animal.transform.position;
		}

		public override void Reset()
		{
			// Gets a point up to 4 units away in a random direction, maps it through
			// GameUtils.ObjectToWorld, then adds an integer Random.Range offset of -2 to 1 plus
			// 0.5 per axis, so -1.5 to 1.5.
			Target = FindTargetInView(Animal.collider,4);
			Target = GameUtils.ObjectToWorld(Target) + new Vector3(UnityEngine.Random.Range(-2, 2) + 0.5f, 0.5f, UnityEngine.Random.Range(-2, 2) + 0.5f);
			Target.y = Animal.transform.position.y;
		}

		public override BehaviourTreeStatus Begin(TimeData t)
		{
			Animal.GetComponent<AnimationController>().SetWrapMode(WrapMode.Loop);
			Animal.GetComponent<AnimationController>().CrossFade(Anim.name);

			var ToTarget = Target - Animal.transform.position;
			ToTarget.y = 0;
			// A direction longer than 0.01 is normalized here, so the magnitude test below only
			// succeeds when the target was already under the feet.
			if (ToTarget.magnitude > 0.01f)
			{
				ToTarget = ToTarget.normalized;
				var wantRot = Quaternion.LookRotation(ToTarget);
				Animal.transform.rotation = Quaternion.Slerp(Animal.transform.rotation, wantRot, RotSpeed * Time.deltaTime);
			}

			// Facing counts as done when the forward and target unit vectors are under 0.1 apart,
			// which is roughly within 5.7 degrees.
			if (ToTarget.magnitude <= 0.01f || Vector3.Distance(Animal.transform.forward, ToTarget) < 0.1f)
			{
				return BehaviourTreeStatus.Success;
			}
			else
			{
				return BehaviourTreeStatus.Running;
			}
		}

		public override BehaviourTreeStatus Runing(TimeData t)
		{
			Target.y = Animal.transform.position.y;
			Debug.DrawLine(Animal.transform.position, Target, Color.cyan);

			Vector3 jump = Vector3.zero;
			// Something ahead with free space above it means a step, so the creature jumps if
			// grounded. If the space above is also blocked, Cancel moves the target to the
			// creature's own position and the Failure ends the tree, so Update picks a new target.
			if (Animal.FrontDetect.Count != 0)
			{
				if (Animal.JumpDetect.Count != 0)
				{
					Cancel();
					return BehaviourTreeStatus.Failure;
				}
				else
				{
					if (Animal.Ground)
						jump.y = JumpSpeed;
				}
			}

			if (Vector3.Distance(Animal.transform.position, Target) > 0.1f)
			{

				// Only the horizontal speed is set; the current vertical velocity is kept so
				// gravity and jumps still act.
				var v3 = (Target - Animal.transform.position).normalized * Speed;
				var vv = Animal.rigidbody.velocity;
				v3.y = vv.y;
				Animal.rigidbody.velocity = v3;
				Animal.rigidbody.AddForce(jump, ForceMode.Impulse);
				return BehaviourTreeStatus.Running;
			}
			else
			{
				// Stops horizontal motion on arrival within 0.1 units so the creature does not
				// drift past the target.
				Animal.rigidbody.velocity = new Vector3(0, Animal.rigidbody.velocity.y, 0);
				return BehaviourTreeStatus.Success;
			}
		}

		public override BehaviourTreeStatus End(TimeData t)
		{
			Animal.GetComponent<AnimationController>().Stop(Anim.name);

			return BehaviourTreeStatus.Success;
		}
	}

	/// <summary>
	/// Plays a random one-shot reaction facing the player after the creature is clicked;
	/// NeedInteract is the request flag that ClickAction sets.
	/// </summary>
	[Serializable]
	public class InteractTask : AiTask
	{
		public bool NeedInteract;
		public AnimationClip[] Anims;
		public AnimationClip Anim;

		public override void Reset()
		{
			NeedInteract = false;
		}

		public override BehaviourTreeStatus Begin(TimeData t)
		{
			// A random clip is picked on every Begin, but it only starts if none of Anims is
			// already playing and a click is pending.
			int id = UnityEngine.Random.Range(0, Anims.Length);
			Anim = Anims[id];
			if (Animal.GetComponent<AnimationController>().IsPlaying(Anims) == false && NeedInteract)
			{
				Animal.transform.LookAt(Animal._player.transform);
				Animal.GetComponent<AnimationController>().SetWrapMode(WrapMode.Once);
				Animal.GetComponent<AnimationController>().Play(Anim.name, PlayMode.StopAll);

				if (Animal.Sound != null)
					Animal.GetComponent<AudioSource>().Play();

				NeedInteract = false;
			}
			return BehaviourTreeStatus.Success;
		}

		public override BehaviourTreeStatus Runing(TimeData t)
		{
			// Holds the sequence, and so blocks Idle and Walk, while any clip in Anims is still
			// playing.
			if (Animal.GetComponent<AnimationController>().IsPlaying(Anims))
			{
				return BehaviourTreeStatus.Running;
			}
			NeedInteract = false;
			return BehaviourTreeStatus.Success;
		}

		public override BehaviourTreeStatus End(TimeData t)
		{
			// Stops the clip only if a request is still pending; Begin and Runing normally clear
			// the flag first.
			if (NeedInteract)
			{
				Animal.GetComponent<AnimationController>().Stop(Anim.name);
				NeedInteract = false;
			}
			return BehaviourTreeStatus.Success;
		}
	}

	public AudioClip Sound;
	public GameObject Shadow;

	public IdleTask Idle;
	public WalkTask Walk;
	public InteractTask Interact;
	public SkinnedMeshRenderer body;
	public SkinnedMeshRenderer head;
	public SkinnedMeshRenderer leg;
	public Texture[] bodys;
	public Texture[] heads;
	public Texture[] legs;

	[MonoBean]
	Player _player;
	IBehaviourTreeNode tree;
	BehaviourTreeBuilder _builder;

	GameObject _frontChecker;
	GameObject _jumpChecker;
	GameObject _stickChecker;

	/// <summary>
	/// Colliders reported by the front and jump triggers since the last Update; Update clears both
	/// at the end of every frame.
	/// </summary>
	public HashSet<Collider> FrontDetect = new HashSet<Collider>();
	public HashSet<Collider> JumpDetect = new HashSet<Collider>();

	Chunk current;
	Coroutine topCoroutine;

	/// <summary>
	/// Picks a random horizontal direction from the bottom of the collider and returns a point on
	/// that ray. The ray is cut 0.5 units short of the first solid block and of the first position
	/// that BlockRay.RaycastEmpty reports one level lower. For example, with dist 4 and a block hit
	/// at 2.3, the point lands 1.8 units out.
	/// </summary>
	public static Vector3 FindTargetInView(Collider collider,float dist = 10)
	{
		Vector3 forwoard = new Vector3(UnityEngine.Random.value - 0.5f, 0, UnityEngine.Random.value - 0.5f).normalized;

		Vector3 origin = collider.bounds.center;
		// Starts half a unit above the collider's bottom, so the first ray runs at foot height and
		// the second one unit below it.
		origin.y = collider.bounds.min.y + .5f;
		float margin = 0.5f;
		var ray = new Ray(origin, forwoard);

		Vector3i pos;
		if (BlockRay.Raycast(ray, out pos, dist, true))
		{
			Bounds b = GameUtils.PositionToBounds(pos);
			// IntersectRay overwrites dist with the distance to the hit block's face, which the
			// next line then shortens by the margin, never below zero.
			b.IntersectRay(ray, out dist);

			dist = Mathf.Max(dist - margin,0);
		}
		Vector3 Below = origin;
		Below.y -= 1;


		var ray2 = new Ray(Below, forwoard);
		if (BlockRay.RaycastEmpty(ray2, out pos, dist, true))
		{
			Bounds b = GameUtils.PositionToBounds(pos);
			b.IntersectRay(ray2, out dist);
			dist = Mathf.Max(dist - margin, 0);
		}
		Debug.DrawLine(ray.origin, (ray.origin + ray.direction * dist),Color.green,5);
		return (ray.origin + ray.direction * dist);
	}

	protected override void Awake()
	{
		base.Awake();

		// Picks a random texture for each body part; each array needs at least one entry or the
		// indexing throws.
		body.material.mainTexture = bodys[UnityEngine.Random.Range(0, bodys.Length)];
		head.material.mainTexture = heads[UnityEngine.Random.Range(0, heads.Length)];
		leg.material.mainTexture = legs[UnityEngine.Random.Range(0, legs.Length)];

	}

	void Start()
	{
		// Clicks go to ClickAction, which queues the interaction and cuts the current idle or walk
		// short.
		GetComponent<InteractAble>().ClickAction += this.ClickAction;

		if (Sound != null)
		{
			GetComponent<AudioSource>().clip = Sound;
		}
		InitChecker();

		_builder = new BehaviourTreeBuilder();

		// A sequence moves to its next child only when the current child returns Success, so
		// Interact blocks Idle until it finishes, and Idle blocks Walk while its timer runs.
		_builder.Sequence("WalkStop")
			.Sequence("Interact")
			.Do("Begin Interact", Interact.Begin)
			.Do("Interacting", Interact.Runing)
			.Do("End Interact", Interact.End)
			.End()
			.Sequence("Idle")
			.Do("Begin Idle", Idle.Begin)
			.Do("Idle", Idle.Runing)
			.Do("End Idle", Idle.End)
			.End()
			.Sequence("Walk")
			.Do("Begin Walk", Walk.Begin)
			.Do("Walking", Walk.Runing)
			.Do("End Walk", Walk.End)
			.End()
			.End();

		// Must run before the tree first ticks, because it sets each task's owner and gives Idle
		// and Walk their first timer and target.
		BuildTree();
		tree = _builder.Build();

	}

	/// <summary>
	/// Returns true after queuing the interaction. Walk.Cancel makes the walk finish at once, and
	/// Idle.Cancel zeroes the timer, so the next pass of the sequence reaches Interact quickly.
	/// </summary>
	bool ClickAction(GameObject gameObject, int i)
	{
		Interact.NeedInteract = true;
		Walk.Cancel();
		Idle.Cancel();
		return true;
	}

	public override void Init()
	{
		// Clears stale trigger contacts before the base reset runs.
		FrontDetect.Clear();
		JumpDetect.Clear();

		base.Init();
	}

	/// <summary>
	/// Builds three trigger boxes as children of the creature, sized from its BoxCollider. Because
	/// each is reset to local identity, their local centres follow the creature's facing.
	/// </summary>
	void InitChecker()
	{
		BoxCollider col = GetComponent<BoxCollider>();

		_stickChecker = new GameObject();
		_stickChecker.layer = LayerMask.NameToLayer("Checker");
		_stickChecker.transform.parent = transform;
		_stickChecker.AddComponent<BoxCollider>();
		var _checkerCol = _stickChecker.GetComponent<BoxCollider>();
		_checkerCol.isTrigger = true;
		_checkerCol.center = col.center;
		// This stick box has the body's centre and is 0.5 smaller per axis, so it only overlaps
		// ground the body is sunk into.
		_checkerCol.size = col.size - Vector3.one * 0.5f;
		var ck = _stickChecker.AddComponent<FrontCheck>();
		ck.TriggerStay += StickStay;
		_stickChecker.transform.localRotation = Quaternion.identity;
		_stickChecker.transform.localPosition = Vector3.zero;


		_frontChecker = new GameObject();
		_frontChecker.layer = LayerMask.NameToLayer("Checker");
		_frontChecker.transform.parent = transform;
		_frontChecker.AddComponent<BoxCollider>();
		_checkerCol = _frontChecker.GetComponent<BoxCollider>();
		_checkerCol.isTrigger = true;
		// This front box is pushed 0.5 forward and shrunk by 0.15 so it catches blocks directly
		// ahead.
		_checkerCol.center = col.center + Vector3.forward * 0.5f;
		_checkerCol.size = col.size - Vector3.one * 0.15f;
		ck = _frontChecker.AddComponent<FrontCheck>();
		ck.TriggerStay += FrontStay;
		_frontChecker.transform.localRotation = Quaternion.identity;
		_frontChecker.transform.localPosition = Vector3.zero;

		_jumpChecker = new GameObject();
		_jumpChecker.layer = LayerMask.NameToLayer("Checker");
		_jumpChecker.transform.parent = transform;
		_jumpChecker.AddComponent<BoxCollider>();
		_checkerCol = _jumpChecker.GetComponent<BoxCollider>();
		_checkerCol.isTrigger = true;
		// This jump box joins a body-sized box one unit up with another one unit up and forward.
		// For a body of size (1,2,1) centred at (0,1,0), that gives size (0.8,1.8,1.8) centred at
		// (0,2,0.5), the space the creature would jump into.
		Bounds jumpBox = new Bounds(col.center + Vector3.up, col.size - Vector3.one * 0.2f);
		Bounds aheadBox = new Bounds(col.center + Vector3.up + Vector3.forward, col.size - Vector3.one * 0.2f);
		jumpBox.Encapsulate(aheadBox);
		_checkerCol.center = jumpBox.center;
		_checkerCol.size = jumpBox.size;
		ck = _jumpChecker.AddComponent<FrontCheck>();
		ck.TriggerStay += JumpStay;
		_jumpChecker.transform.localRotation = Quaternion.identity;
		_jumpChecker.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// Lifts the creature one unit on every stay callback while the stick box overlaps a
	/// Ground-layer collider, pushing it out of terrain.
	/// </summary>
	void StickStay(Collider obj)
	{
		if (obj.gameObject.layer == LayerMask.NameToLayer("Ground"))
		{
			transform.position = transform.position + Vector3.up;
		}
	}

	void FrontStay(Collider obj)
	{
		FrontDetect.Add(obj);
	}

	void JumpStay(Collider obj)
	{
		JumpDetect.Add(obj);
	}

	/// <summary>
	/// Despite the name, it does not build the tree: it sets each task's owner and resets Idle and
	/// Walk. Interact keeps its state so a pending click survives.
	/// </summary>
	void BuildTree()
	{
		Walk.Animal = this;
		Idle.Animal = this;
		Interact.Animal = this;


		Idle.Reset();
		Walk.Reset();
	}
	void Update()
	{
		// Success or Failure from the root both mean a full pass ended, so the tasks are reset for
		// a fresh interact, idle and walk cycle.
		var st = tree.Tick(new TimeData(Time.deltaTime));
		if (st != BehaviourTreeStatus.Running)
		{
			BuildTree();
		}

		// Looks up the chunk again only when none is cached or the creature has moved to another
		// chunk. Any exception from the index, such as a missing key, deactivates the creature.
		if (current == null || current.Data.Position != CurrentChunk)
		{
			try
			{
				var ck = _world.ChunkManager.Index[CurrentChunk].Target as Chunk;
				if (ck != current)
				{
					current = ck;
				}
			}
			catch
			{
				gameObject.SetActiveRecursively(false);
			}
		}


		// Keeps only yaw so physics contacts cannot tip the creature over.
		Vector3 eu = transform.eulerAngles;
		eu.x = 0;
		eu.z = 0;
		transform.eulerAngles = eu;

		// Culls on whichever axis is farther in chunks; for example, the player at (10,4), the
		// creature at (13,2) and AnimalCullDist 2 give an x distance of 3, which deactivates it.
		var chunkDist = _player.CurrentChunk - CurrentChunk;
		chunkDist.x = Mathf.Abs(chunkDist.x);
		chunkDist.y = Mathf.Abs(chunkDist.y);
		if (chunkDist.x > _player.AnimalCullDist || chunkDist.y > _player.AnimalCullDist)
		{
			gameObject.SetActiveRecursively(false);
		}
		if (Shadow != null)
		{
			Shadow.SetActiveRecursively(Ground);
			Shadow.transform.position = new Vector3(Shadow.transform.position.x, Mathf.Round(collider.bounds.min.y) + 0.01f, Shadow.transform.position.z);
		}

		if (transform.position.y < -10)
		{
			// The null check keeps a single GoToTop running; OnDisable clears the handle because
			// deactivating the object stops its coroutines.
			if (topCoroutine == null && gameObject.activeSelf)
				topCoroutine = StartCoroutine(GoToTop());
		}

		// Clearing after the tree tick means Walk.Runing only sees contacts reported since the
		// previous Update.
		FrontDetect.Clear();
		JumpDetect.Clear();
	}

	void OnDisable()
	{
		topCoroutine = null;
	}

	/// <summary>
	/// Waits until the chunk under the creature is in the index and ready, zeroing horizontal
	/// velocity while its chunk is missing from the index. It then scans that column from the top
	/// for the highest block flagged AnyObject but not Water, and places the creature 2.5 above it,
	/// centred in the cell.
	/// </summary>
	IEnumerator GoToTop()
	{
		while (true)
		{
			var pos = GameUtils.ToWorldPosition(transform.position);
			var v2i = GameUtils.ToChunkPos(pos);
			WeakReference wr;
			if (_world.ChunkManager.Index.TryGetValue(v2i, out wr))
			{
				var ck = wr.Target as Chunk;
				if (ck.Data.Ready)
				{
					for (int y = Config.ChunkY - 1; y >= 0; y--)
					{
						// The world position minus the chunk position gives the column's local
						// coordinates inside the chunk.
						var c = ck.Data.GetState(pos.x - v2i.x, y, pos.z - v2i.y);
						if (GameUtils.HasFlag(c, BlockState.AnyObject) && !GameUtils.HasFlag(c, BlockState.Water))
						{
							pos.y = y;
							break;
						}
					}
					transform.position = pos + new Vector3(0.5f, 2.5f, 0.5f);
					// Waits one physics step before clearing the handle, so Update cannot start a
					// second climb before the new position takes effect.
					yield return new WaitForFixedUpdate();
					topCoroutine = null;
					yield break;
				}
			}
			else
			{
				var v3 = rigidbody.velocity;
				v3.y = 0;
				rigidbody.velocity = v3;
			}
			yield return null;
			yield return new WaitForFixedUpdate();
		}
	}
}
