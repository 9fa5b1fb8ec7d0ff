/*
 * Each physics step, FixedUpdate builds a velocity from the joystick against the camera's facing
 * and scales it by the state's speed. It then adds the vertical speed _up, which Jump and Fly
 * raise and gravity lowers. Creature.Move collides the player's box with the world, sets _ground
 * and returns the velocity left. That result clears _up on a vertical stop and starts a hop when a
 * grounded walk is blocked. Horizontal distance adds up in _run, each whole unit reported to the
 * daily quest.
 */
using System;
using Libs;
using Libs.Unity.Attributes;
using UnityEngine;
using Voxel.World;

// Moves the player from the joystick, relative to the camera: walking, running, jumping and flying over the world.
[RequireComponent(typeof(Player))]
public class PlayerController : YcBehaviour
{
    public enum MoveState
    {
        Normal,
        Fly,
        Run,
        Walk
    }

    public event Action<MoveState> OnStateChanged;

    public GameJoystick Joystick;
    public float WalkSpeed = 4;
    public float RunSpeed = 8;
    public float FlySpeed = 10;
    public float JumpSpeed = 5.5f;

    [MonoBean]
    UnityWorld _world;
    Player _player;
    bool _ground;
    float _up;
    float _run;

    MoveState _state;
    public MoveState State
    {
        get { return _state; }
        set
        {
            // Setting the state it already has raises no event.
            if (_state == value)
            {
                return;
            }
            _state = value;
            if (OnStateChanged != null)
            {
                OnStateChanged(value);
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        _player = GetComponent<Player>();
    }

    public void Jump()
    {
        if (_ground || State == MoveState.Fly)
        {
            _up = JumpSpeed;
        }
    }

    // Lifts the player off the ground as flying starts.
    public void Fly()
    {
        _up = JumpSpeed;
    }

    void FixedUpdate()
    {
        bool fly = State == MoveState.Fly;
        var axis = Joystick.Axis;
        var look = Camera.main.transform.forward;
        var flat = new Vector3(look.x, 0, look.z).normalized;
        // The right vector is flat turned a quarter clockwise about y: forward (0,0,1) gives right
        // (1,0,0). When flying, forward keeps the camera's pitch, so pushing ahead climbs or
        // dives.
        var velocity = (fly ? look : flat) * axis.y + new Vector3(flat.z, 0, -flat.x) * axis.x;
        velocity *= fly ? FlySpeed : State == MoveState.Run ? RunSpeed : WalkSpeed;
        if (fly)
        {
            // In flight the lift fades to zero rather than turning into a fall.
            _up = Mathf.MoveTowards(_up, 0, Creature.Gravity * Time.deltaTime);
        }
        else if (_player.rigidbody.useGravity)
        {
            _up -= Creature.Gravity * Time.deltaTime;
        }
        else
        {
            _up = 0;
        }
        velocity.y += _up;

        // put into a solid cell (a teleport), it is pushed up out of it, as the physics engine would
        var box = _player.collider.bounds;
        var feet = GameUtils.ToWorldPosition(new Vector3(box.center.x, box.min.y, box.center.z));
        if ((_world.State[feet] & BlockState.Solid) != 0)
        {
            // Feet at y 3.2 inside cell 3 are raised 0.8, onto the cell's top at 4.
            transform.position += Vector3.up * (feet.y + 1 - box.min.y);
        }
        var from = transform.position;
        var left = Creature.Move(_world, transform, _player.collider.bounds, velocity, out _ground);
        if (left.y == 0)
        {
            _up = 0;
        }
        // walking into a step: hop onto it, as the animals do
        if (_ground && !fly && (left.x != velocity.x || left.z != velocity.z))
        {
            _up = JumpSpeed;
        }
        var step = transform.position - from;
        step.y = 0;
        _run += fly ? 0 : step.magnitude;
        // Only whole units count: a _run of 2.3 reports two and keeps 0.3.
        for (; _run >= 1; _run--)
        {
            if (SingletonScript<DailyQuest>.Instance)
            {
                SingletonScript<DailyQuest>.Instance.RunDistance();
            }
        }
    }
}
