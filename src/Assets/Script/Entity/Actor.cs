/*
 * Tracks where a physics-driven actor sits in the voxel world and which chunk column holds it.
 * Each FixedUpdate, UpdatePosition converts the transform into block coordinates and copies the
 * pose into Info. Setting Position can in turn change CurrentChunk, and each setter raises its
 * event only when the value really changes. Init goes the other way, restoring the transform from
 * Info. Gravity is switched on only while the chunk under the actor reports Ready.
 */
using Libs.Unity.Attributes;
using UnityEngine;
using Voxel;
using Voxel.Math;

[System.Serializable]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Collider))]
[AddComponentMenu("Actor/Actor")]
public class Actor : Libs.YcBehaviour
{
    [HideInInspector]
    public ActorInfo Info;

    /// <summary>
    /// MonoBean marks this for UnityUtils.InjectFields, which fills it from the scene.
    /// </summary>
    [MonoBean]
    protected UnityWorld _world;
    
    [System.NonSerialized, MonoBean]
    protected ActorManager ActorManager;

    public event System.Action<Vector3i, Vector3i> PositionChanged;

    public event System.Action ChunkChanged;

    private Collider _collider;
    private Vector3i _position;

    public Vector3i Position
    {
        get { return _position; }
        set
        {
            if (_position == value)
            {
                return;
            }
            // Raised before _position is overwritten, so handlers receive the old value first and
            // the new value second.
            if (PositionChanged != null)
            {
                PositionChanged(_position, value);
            }
            _position = value;
            // Adding the chunk size before the second modulo keeps negative coordinates in range;
            // if ChunkX is 16 and x is -3, the local x is (-3 % 16 + 16) % 16 = 13.
            var localPos = new Vector3i((_position.x % Config.ChunkX + Config.ChunkX) % Config.ChunkX, _position.y,
                (_position.z % Config.ChunkZ + Config.ChunkZ) % Config.ChunkZ);
            // Subtracting the local offset gives the chunk origin, so x = -3 maps to chunk x -16
            // rather than 0. y is ignored because chunks are columns.
            CurrentChunk = new Vector2i(_position.x - localPos.x, _position.z - localPos.z);
        }
    }

    private Vector2i _currentChunk;

    public Vector2i CurrentChunk
    {
        get { return _currentChunk; }
        set
        {
            if (_currentChunk == value)
            {
                return;
            }
            _currentChunk = value;
            if (ChunkChanged != null)
            {
                ChunkChanged();
            }
        }
    }

    public virtual void UpdatePosition()
    {
        Position = Voxel.World.GameUtils.ObjectToWorld(transform.position);
        Info.Position = transform.position;
        Info.Rotation = transform.rotation;
    }

    protected virtual void FixedUpdate()
    {
        UpdatePosition();
        // The lookup uses the chunk origin derived in the Position setter. Gravity stays off until
        // that chunk reports Ready.
        if (!_world.World.Chunk[CurrentChunk].Ready)
        {
            rigidbody.useGravity = false;
        }
        else
        {
            rigidbody.useGravity = true;
        }
    }

    public virtual void Init()
    {
        transform.position = Info.Position;
        transform.rotation = Info.Rotation;
    }

    /// <summary>
    /// A serializable snapshot of type, id and pose that Init reads from and UpdatePosition writes
    /// back to.
    /// </summary>
    [System.Serializable]
    public class ActorInfo
    {
        public int Type;
        public int Id;
        public Vector3 Position;
        public Quaternion Rotation;
    }
}
