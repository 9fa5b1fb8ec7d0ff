/*
 * Drives a wandering animal with a behaviour tree that runs interact, idle and walk steps in turn.
 * Start builds the tree and Update ticks it once per frame. Whenever a tick ends with a status
 * other than Running, BuildTree re-arms the idle timer and picks a new walk target. Three child
 * trigger boxes report nearby colliders: the front and jump boxes fill FrontDetect and JumpDetect,
 * which the walk step reads and Update clears at the end of each frame, and the stick box lifts
 * the animal off the ground. Update also releases the object when its chunk can't be looked up or
 * it is too far from the player, and starts GoToTop when it falls below y = -10.
 */
using FluentBehaviourTree;
using Libs.Unity.Attributes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Voxel.Math;
using Voxel.World;
using Vector3 = UnityEngine.Vector3;

[RequireComponent(typeof(AudioSource))]
public class Animal : Creature
{
    /// <summary>
    /// Base step for the tree: Begin, Runing and End are bound as three consecutive Do nodes, Reset
    /// re-arms the step between runs, and Cancel makes a running step finish on its next tick.
    /// </summary>
    [Serializable]
    public class AiTask
    {
        /// <summary>
        /// Owner whose transform, rigidbody and components the step drives; BuildTree must set it
        /// before Reset or any tick, since both read it.
        /// </summary>
        internal Animal Animal;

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

    [Serializable]
    public class IdleTask : AiTask
    {
        public AnimationClip Anim;
        public LayerMask Mask;
        public Vector2 TimeRange = new Vector2(1.6f, 5.5f);
        /// <summary>
        /// Seconds left in the current idle run, drawn from TimeRange by Reset; Runing counts it
        /// down and Cancel zeroes it.
        /// </summary>
        private float time = 3;

        public Vector3 LookDirect;
        /// <summary>
        /// Per-tick chance thresholds compared with "Random.value &gt;": 0.98 means about a 2%
        /// chance each tick to turn, 0.76 about 24% to look for a neighbour, and 0.999 about 0.1%
        /// to play the sound.
        /// </summary>
        public float changeLookRate = 0.98f;
        public float lookAtOtherRate = 0.76f;
        public float playSound = 0.999f;
        public float RotSpeed = 8f;


        public Transform Target;

        public override void Reset()
        {
            time = UnityEngine.Random.Range(TimeRange.x, TimeRange.y);
            LookDirect = this.Animal.transform.forward;
        }

        public override void Cancel()
        {
            time = 0;
        }

        public override BehaviourTreeStatus Begin(TimeData t)
        {
            Animal.GetComponent<Animation>().wrapMode = WrapMode.Loop;
            Animal.GetComponent<Animation>().CrossFade(Anim.name);
            return BehaviourTreeStatus.Success;
        }

        public override BehaviourTreeStatus Runing(TimeData t)
        {
            // Decrements by the tree's delta time, so the step stays Running for about the drawn
            // number of seconds and then returns Success.
            time -= t.deltaTime;

            if (time > 0)
            {
                // Cleared each tick, so a neighbour is only tracked on ticks where the 24% roll
                // succeeds and the sphere search finds one.
                Target = null;
                if (UnityEngine.Random.value > playSound && this.Animal.Sound != null)
                {
                    Animal.GetComponent<AudioSource>().Play();
                }
                if (UnityEngine.Random.value > lookAtOtherRate)
                {
                    // Searches a radius of 5 units on Mask's layers and takes the first collider
                    // that isn't the animal's own.
                    var hits = UnityEngine.Physics.OverlapSphere(Animal.transform.position, 5f, Mask.value);
                    for (int i = 0; i < hits.Length; i++)
                    {
                        if (hits[i].transform != this.Animal.transform)
                        {
                            this.Target = hits[i].transform;
                            break;
                        }

                    }

                }

                if (Target == null)
                {

                    if (UnityEngine.Random.value > changeLookRate)
                    {

                        var ang = Animal.transform.eulerAngles.y;
                        // Turns by up to 60 degrees either way from the current yaw, e.g. a yaw of
                        // 90 gives a new heading between 30 and 150.
                        ang += UnityEngine.Random.Range(-60f, 60f);

                        var rot = Quaternion.Euler(0, ang, 0);

                        LookDirect = Math3d.GetForwardVector(rot);
                    }
                }
                else
                {
                    LookDirect = Target.position - Animal.transform.position;
                }

                // Flattening the direction keeps the turn to yaw only; the zero check skips
                // LookRotation when the neighbour is straight above or below.
                LookDirect.y = 0;
                if (LookDirect != Vector3.zero)
                {
                    var wantLookRot = UnityEngine.Quaternion.LookRotation(LookDirect);
                    Animal.transform.rotation = UnityEngine.Quaternion.Slerp(Animal.transform.rotation, wantLookRot, RotSpeed * UnityEngine.Time.deltaTime);

                }
                return BehaviourTreeStatus.Running;
            }

            return BehaviourTreeStatus.Success;
        }

        public override BehaviourTreeStatus End(TimeData t)
        {
            Animal.GetComponent<Animation>().Stop(Anim.name);
            return BehaviourTreeStatus.Success;
        }
    }

    [Serializable]
    public class WalkTask : AiTask
    {
        public AnimationClip Anim;
        public float Speed;
        public float JumpSpeed = 0.2f;
        /// <summary>
        /// Goal point on the animal's own height; Cancel moves it onto the current position, so the
        /// next Runing finds it within 0.1 and stops.
        /// </summary>
        public Vector3 Target;
        public float RotSpeed = 0.2f;
        public override void Cancel()
        {
            Target = this.Animal.transform.position;
        }
        public override void Reset()
        {
            Target = Animal.FindTargetInView(this.Animal.collider, 4);
            // Random.Range with int arguments returns -2 to 1, so the offset is -1.5, -0.5, 0.5 or
            // 1.5 on each horizontal axis.
            Target = Target.ObjectToWorld() + new Vector3(UnityEngine.Random.Range(-2, 2) + 0.5f, 0.5f, UnityEngine.Random.Range(-2, 2) + 0.5f);
            Target.y = Animal.transform.position.y;
        }

        public override BehaviourTreeStatus Begin(TimeData t)
        {
            Animal.GetComponent<Animation>().wrapMode = WrapMode.Loop;
            Animal.GetComponent<Animation>().CrossFade(Anim.name);

            var wantForward = Target - this.Animal.transform.position;
            wantForward.y = 0;
            // Returns Running while turning, so the walk doesn't start until the heading is close;
            // a distance below 0.1 between the unit vectors means about 5.7 degrees or less.
            if (wantForward.magnitude > 0.01f)
            {
                wantForward = wantForward.normalized;
                var wantLookRot = UnityEngine.Quaternion.LookRotation(wantForward);
                this.Animal.transform.rotation = UnityEngine.Quaternion.Slerp(this.Animal.transform.rotation, wantLookRot, RotSpeed * UnityEngine.Time.deltaTime);
            }

            if (wantForward.magnitude <= 0.01f || UnityEngine.Vector3.Distance(this.Animal.transform.forward, wantForward) < 0.1f)
            {
                return BehaviourTreeStatus.Success;
            }
            return BehaviourTreeStatus.Running;
        }

        public override BehaviourTreeStatus Runing(TimeData t)
        {

            // Target's height is pinned to the animal's current height, so only horizontal
            // distance is measured and the velocity has no vertical pull.
            Target.y = Animal.transform.position.y;
            UnityEngine.Debug.DrawLine(UnityEngine.Vector3.Scale(Animal.transform.position, new UnityEngine.Vector3(1, 0, 1)), UnityEngine.Vector3.Scale(Target, new UnityEngine.Vector3(1, 0, 1)), Color.cyan);
            var jump = UnityEngine.Vector3.zero;
            // Blocked in front with the space above also blocked means no jump can clear it, so
            // the walk fails and the tree restarts; blocked only in front gives an upward impulse
            // while grounded.
            if (this.Animal.FrontDetect.Count != 0)
            {
                if (this.Animal.JumpDetect.Count != 0)
                {
                    this.Cancel();
                    return BehaviourTreeStatus.Failure;
                }
                else
                {

                    if (this.Animal.Ground)
                        jump.y = this.JumpSpeed;
                }
            }

            if (UnityEngine.Vector3.Distance(Animal.transform.position, Target) > 0.1f)
            {

                Vector3 wantVeloc = Target - Animal.transform.position;
                // Horizontal speed is set directly each tick, while the vertical part keeps the
                // rigidbody's current value so gravity and jumps are not overwritten.
                var velo = wantVeloc.normalized * Speed;
                var lastVeloc = this.Animal.rigidbody.velocity;
                velo.y = lastVeloc.y;
                this.Animal.rigidbody.velocity = velo;
                this.Animal.rigidbody.AddForce(jump, ForceMode.Impulse);
                return BehaviourTreeStatus.Running;
            }
            // On arrival only the horizontal velocity is zeroed, letting the animal still fall or
            // land.
            this.Animal.rigidbody.velocity = new UnityEngine.Vector3(0, Animal.rigidbody.velocity.y, 0);
            return BehaviourTreeStatus.Success;
        }

        public override BehaviourTreeStatus End(TimeData t)
        {
            Animal.GetComponent<Animation>().Stop(Anim.name);

            return BehaviourTreeStatus.Success;
        }
    }

    [Serializable]
    public class InteractTask : AiTask
    {
        /// <summary>
        /// Set by a click, cleared once the animation starts; Reset is not called from BuildTree,
        /// so a pending request survives a tree restart.
        /// </summary>
        public bool NeedInteract;
        public AnimationClip Anim;

        public override void Reset()
        {
            NeedInteract = false;
        }

        public override BehaviourTreeStatus Begin(TimeData t)
        {
            // Starts the animation only when it isn't already playing and a click is pending;
            // otherwise Begin just succeeds and Runing decides.
            if(!Animal.GetComponent<Animation>().IsPlaying(Anim.name))
            if (NeedInteract)
            {
                Animal.GetComponent<Animation>().wrapMode = WrapMode.Once;
                // StopAll halts the idle or walk clip so the interact clip plays alone, once.
                Animal.GetComponent<Animation>().Play(Anim.name, PlayMode.StopAll);
                if (this.Animal.Sound != null)
                {
                    Animal.GetComponent<AudioSource>().Play();
                }
                NeedInteract = false;
            }
            return BehaviourTreeStatus.Success;
        }

        public override BehaviourTreeStatus Runing(TimeData t)
        {

            // Holds the tree here until the clip finishes; with no click pending the clip isn't
            // playing, so this succeeds at once and the tree moves on to Idle.
            if (Animal.GetComponent<Animation>().IsPlaying(Anim.name))
            {
                return BehaviourTreeStatus.Running;
            }
            else
            {
                NeedInteract = false;
                return BehaviourTreeStatus.Success;
            }


        }

        public override BehaviourTreeStatus End(TimeData t)
        {
            if (NeedInteract)
            {
                Animal.GetComponent<Animation>().Stop(Anim.name);
                NeedInteract = false;
            }
            return BehaviourTreeStatus.Success;
        }
    }

    public UnityEngine.AudioClip Sound;
    public UnityEngine.GameObject Shadow;

    /// <summary>
    /// Colliders seen by the front and jump trigger boxes since the last Update; Update clears both
    /// after the tick, so each frame reads only fresh reports.
    /// </summary>
    public HashSet<Collider> FrontDetect = new HashSet<Collider>();
    public HashSet<Collider> JumpDetect = new HashSet<Collider>();
    public IdleTask Idle;
    public WalkTask Walk;
    public InteractTask Interact;
    [MonoBean]
    private Player _player;

    /// <summary>
    /// Picks a random horizontal direction from half a unit above the collider's bottom and walks
    /// up to dist along it. A block hit on that ray, or a hit on a second ray one unit lower,
    /// shortens the distance to the hit minus a 0.5 margin, never below 0. E.g. dist 4 with a block
    /// at 2.3 gives 1.8. The returned point lies on the first ray at that distance.
    /// </summary>
    public static Vector3 FindTargetInView(Collider collider, float dist = 10f)
    {
        var dir = new Vector3(UnityEngine.Random.value - 0.5f, 0, UnityEngine.Random.value - 0.5f);
        var narDir = dir.normalized;
        var pos = collider.bounds.center;
        pos.y = collider.bounds.min.y + 0.5f;
        var margin = 0.5f;
        var ray = new Ray(pos, narDir);
        Vector3i hitPos;
        if (BlockRay.Raycast(ray, out hitPos, dist, true))
        {
            var hitBound = GameUtils.PositionToBounds(hitPos);
            hitBound.IntersectRay(ray, out dist);
            dist = Mathf.Max(dist - margin, 0);
        }


        var pos2 = pos;
        pos2.y -= 1;
        var ray2 = new Ray(pos2, narDir);
        if (BlockRay.RaycastEmpty(ray2, out hitPos, dist, true))
        {
            var hitBound2 = GameUtils.PositionToBounds(hitPos);
            hitBound2.IntersectRay(ray2, out dist);
            dist = Mathf.Max(dist - margin, 0);
        }

        UnityEngine.Debug.DrawLine(ray.origin, ray.origin + ray.direction * dist, UnityEngine.Color.green, 5);
        return ray.origin + ray.direction * dist;
    }

    private IBehaviourTreeNode tree;

    private BehaviourTreeBuilder _builder;
    

    private GameObject _frontChecker;
    private GameObject _jumpChecker;
    private GameObject _stickChecker;
    private void Start()
    {
        this.GetComponent<InteractAble>().ClickAction += ClickAction;
        if (Sound != null)
        {
            this.GetComponent<AudioSource>().clip = Sound;
        }

        InitChecker();
        // Tree order is Interact, then Idle, then Walk inside one outer sequence. The Do nodes
        // keep the delegates of the task objects present now, so replacing those fields later
        // won't affect the tree.
        _builder = new BehaviourTreeBuilder()

            .Sequence("WalkStop")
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

        // Assigns Animal to each task and resets Idle and Walk before the first tick.
        BuildTree();
        tree = _builder.Build();
    }

    /// <summary>
    /// A click queues the interact animation and cancels walking and idling, so both finish on
    /// their next tick and the tree restarts with Interact first.
    /// </summary>
    private bool ClickAction(GameObject gameObject, int i)
    {
        Interact.NeedInteract = true;
        Walk.Cancel();
        Idle.Cancel();

        SingletonScript<DailyQuest>.Instance.InteractiveWithAnimal();
        return true;
    }

    /// <summary>
    /// Empties the detection sets before the base initialisation, so stale colliders aren't carried
    /// into the next use.
    /// </summary>
    public override void Init()
    {
        FrontDetect.Clear();
        JumpDetect.Clear();
        base.Init();
    }

    /// <summary>
    /// Each checker is a child object on the "Checker" layer with local position and rotation
    /// zeroed, so its box center and size are in the animal's local space and turn with it.
    /// </summary>
    private void InitChecker()
    {
        var thisBound = this.GetComponent<BoxCollider>();
        _stickChecker = new GameObject();
        _stickChecker.layer = LayerMask.NameToLayer("Checker");
        _stickChecker.transform.parent = this.transform;
        _stickChecker.AddComponent<BoxCollider>();
        var collid = _stickChecker.GetComponent<BoxCollider>();
        collid.isTrigger = true;
        collid.center = thisBound.center;
        // Body box shrunk by 0.5 on each axis; touching Ground with this inner box means the
        // animal is embedded, and StickStay lifts it.
        collid.size = thisBound.size - Vector3.one * 0.5f;
        FrontCheck check = _stickChecker.AddComponent<FrontCheck>();
        check.TriggerStay += StickStay;

        _stickChecker.transform.localRotation = Quaternion.identity;
        _stickChecker.transform.localPosition = Vector3.zero;

        _frontChecker = new GameObject();
        _frontChecker.layer = LayerMask.NameToLayer("Checker");
        _frontChecker.transform.parent = this.transform;
        _frontChecker.AddComponent<BoxCollider>();
        collid = _frontChecker.GetComponent<BoxCollider>();
        collid.isTrigger = true;
        // Shifted half a unit forward and shrunk by 0.15, so it catches obstacles just ahead at
        // body height.
        collid.center = thisBound.center + UnityEngine.Vector3.forward * 0.5f;
        collid.size = thisBound.size - UnityEngine.Vector3.one * 0.15f;
        check = _frontChecker.AddComponent<FrontCheck>();
        check.TriggerStay += FrontStay;

        _frontChecker.transform.localRotation = Quaternion.identity;
        _frontChecker.transform.localPosition = Vector3.zero;

        _jumpChecker = new GameObject();
        _jumpChecker.layer = LayerMask.NameToLayer("Checker");
        _jumpChecker.transform.parent = this.transform;
        _jumpChecker.AddComponent<BoxCollider>();
        collid = _jumpChecker.GetComponent<BoxCollider>();
        collid.isTrigger = true;

        // Union of the body box raised one unit and raised one unit plus one forward, each shrunk
        // by 0.2. For a 1×1×1 body this gives size (0.8, 0.8, 1.8) centred at center + (0, 1,
        // 0.5), covering the space above and in front.
        var bound1 = new Bounds(thisBound.center + UnityEngine.Vector3.up, thisBound.size - UnityEngine.Vector3.one * 0.2f);
        var bound2 = new Bounds(thisBound.center + UnityEngine.Vector3.up + UnityEngine.Vector3.forward, thisBound.size - UnityEngine.Vector3.one * 0.2f);
        bound1.Encapsulate(bound2);
        collid.center = bound1.center;
        collid.size = bound1.size;
        check = _jumpChecker.AddComponent<FrontCheck>();
        check.TriggerStay += JumpStay;

        _jumpChecker.transform.localRotation = Quaternion.identity;
        _jumpChecker.transform.localPosition = Vector3.zero;
    }

    void StickStay(Collider obj)
    {
        // Moves the animal up one unit per report while it overlaps Ground, until the inner box is
        // clear.
        if (obj.gameObject.layer == LayerMask.NameToLayer("Ground"))
            this.transform.position += UnityEngine.Vector3.up;
    }

    private void FrontStay(Collider obj)
    {
        FrontDetect.Add(obj);
    }

    private void JumpStay(Collider obj)
    {
        JumpDetect.Add(obj);
    }

    /// <summary>
    /// Re-arms the tasks rather than building nodes; Update calls it after every tick that ends
    /// with Success or Failure.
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

        // A non-Running status means the sequence finished or a step failed, so the tasks get a
        // new idle time and walk target for the next run.
        var state = tree.Tick(new TimeData(Time.deltaTime));
        if (state != BehaviourTreeStatus.Running)
            BuildTree();
        ///valid currect chunk active
        if (current == null || current.Data.Position != CurrentChunk)
        {
            // A chunk missing from the index throws on lookup, and the catch releases the animal;
            // a dead weak reference leaves current null so the lookup repeats next frame.
            try
            {
                var c = _world.ChunkManager.Index[CurrentChunk].Target as Chunk;
                if (c != current)
                {
                    current = c;
                }

            }
            catch
            {
                SingletonScript<GameObjectManager>.Instance.Release(this.gameObject);
            }
        }
        // Zeroing pitch and roll keeps the animal upright after collisions.
        var e = this.transform.eulerAngles;
        e.x = 0;
        e.z = 0;
        this.transform.eulerAngles = e;

        // Culling uses the larger of the per-axis chunk distances to the player, e.g. a gap of (3,
        // -5) with a cull distance of 4 releases the animal.
        var chunkDist = _player.CurrentChunk - CurrentChunk;
        chunkDist.x = Mathf.Abs(chunkDist.x);
        chunkDist.y = Mathf.Abs(chunkDist.y);
        if (chunkDist.x > _player.AnimalCullDist || chunkDist.y > _player.AnimalCullDist)
        {

            SingletonScript<GameObjectManager>.Instance.Release(this.gameObject);
        }

        if (Shadow != null)
        {
            // The shadow shows only while grounded and sits 0.01 above the rounded bottom of the
            // collider to avoid z-fighting with the block top.
            Shadow.SetActiveRecursively(Ground);
            Shadow.transform.position = new UnityEngine.Vector3(Shadow.transform.position.x,
                Mathf.Round(collider.bounds.min.y) + 0.01f, Shadow.transform.position.z);

        }

        // topCoroutine stops a second rescue from starting; activeSelf is checked because a
        // coroutine can't be started on an inactive GameObject.
        if (this.transform.position.y < -10 && topCoroutine == null && this.gameObject.activeSelf)
        {

            topCoroutine = StartCoroutine(GoToTop());
        }
        FrontDetect.Clear();
        JumpDetect.Clear();
    }

    void OnDisable()
    {
        // Coroutines stop when the object is deactivated, so the handle is cleared to let Update
        // start a new rescue after the object is reused.
        topCoroutine = null;
    }

    Chunk current;
    Coroutine topCoroutine;
    /// <summary>
    /// Waits each frame until the chunk under the animal is loaded and ready, then scans down from
    /// the top for the first solid non-plant block and places the animal 2.5 above it, centred on
    /// the block. If none is found, wPos keeps its original height.
    /// </summary>
    IEnumerator GoToTop()
    {
        while (true)
        {
            Vector3i wPos = this.transform.position.ToWorldPosition();
            Vector2i cPos = wPos.ToChunkPos();

            WeakReference refChunk;
            if (_world.ChunkManager.Index.TryGetValue(cPos, out refChunk))
            {
                var chunk = refChunk.Target as Chunk;
                if (chunk != null && !chunk.Data.None && chunk.Data.Ready)
                {
                    int y = Voxel.Config.ChunkY - 1;
                    while (y >= 0)
                    {
                        // Subtracting cPos turns world block coordinates into indices inside the
                        // chunk; cPos.y is used as the z origin.
                        var st = chunk.Data.GetState(wPos.x - cPos.x, y, wPos.z - cPos.y);
                        if (st.HasFlag(BlockState.Solid) && !st.HasFlag(BlockState.Plant))
                        {
                            wPos.y = y;
                            break;
                        }
                        y--;
                    }
                    yield return new WaitForFixedUpdate();
                    this.transform.position = wPos + new Vector3(0.5f, 2.5f, 0.5f);
                    topCoroutine = null;
                    yield break;
                }
                yield return new WaitForFixedUpdate();
            }
            else
            {
                // While the chunk isn't indexed, vertical velocity is zeroed each frame so the
                // animal stops falling until terrain appears.
                var v = rigidbody.velocity;
                v.y = 0;
                rigidbody.velocity = v;
            }

            yield return null;
        }
    }
}
