/*
 * Connects the voxel world's chunk store to Unity scene objects. Init attaches ChunkListener to
 * the store's events. A created chunk gets a pooled or new prefab instance, registered in Index
 * under its position, plus a cloud. A ready chunk has its object activated (when AutoActive) and
 * marked Ready. A removed chunk is saved, has its meshes cleared, and returns to the pool. When
 * CheckRemove is set, Update gathers inactive, unlocked chunks and passes their positions to the
 * store's Remove. Index holds weak references, so every read goes through Target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Voxel.Math;
using Voxel.World;

[AddComponentMenu("Single/Manager/ChunkManager")]
public class ChunkManager : MonoBehaviour
{
	/// <summary>
	/// World whose World.ChunkManager becomes _chunkManager in Init; it is also given to each Chunk
	/// component instantiated from Prefab.
	/// </summary>
	public UnityWorld _world;
    public CloudManager cloudManager;
	public GameObject Prefab;
	public GameObject MeshHelp;
	public float MaxDistance;
    /// <summary>
    /// Static, so it is shared by every ChunkManager. When false, EnableChunk marks chunks Ready
    /// but leaves their GameObjects inactive.
    /// </summary>
    public static bool AutoActive = true ;
    private Voxel.World.ChunkManager _chunkManager;
    /// <summary>
    /// When true, each Update scans Index for inactive chunks and removes them from the store.
    /// </summary>
    public bool CheckRemove = false ;
	public event Action<ChunkManager, Voxel.World.Chunk> OnChunkCreated;
	/// <summary>
	/// EnableChunk and DeleteChunk are attached as initial handlers, so later subscribers run after
	/// them and ChunkListener can raise these two events without a null check.
	/// </summary>
	public event Action<ChunkManager, Voxel.World.Chunk> OnChunkReady = new Action<ChunkManager, Voxel.World.Chunk>(EnableChunk);
	public event Action<ChunkManager, Voxel.World.Chunk> OnChunkRemoved = new Action<ChunkManager, Voxel.World.Chunk>(DeleteChunk);
	public event Action<Vector2i> BeforeRemove;

    /// <summary>
    /// Positions are collected during the Index scan and drained in the same Update, which keeps
    /// the store's Remove calls outside the foreach over Index.
    /// </summary>
    private Queue<Vector2i> _delList = new Queue<Vector2i>() ;
    /// <summary>
    /// Scene chunk components keyed by chunk (x, z). InstantiateChunk adds entries, DeleteChunk
    /// removes them, and RenderManager looks chunks up here.
    /// </summary>
    public Dictionary<Vector2i, WeakReference> Index = new Dictionary<Vector2i, WeakReference>();
	/// <summary>
	/// Deactivated chunk objects kept for NewChunk to reuse instead of instantiating Prefab again.
	/// </summary>
	private Queue<GameObject> _chunkPool = new Queue<GameObject> ();
    public int IndexCount;
    public int Count;
	private Camera _camera;
    private Vector3 position;
    /// <summary>
    /// Adds a chunk only when the store reports None at (x, 0, y), so repeated calls for one
    /// position add it once.
    /// </summary>
    public void Add(Vector2i pos)
    {
        if (_chunkManager[pos.x, 0, pos.y].None)
        {
            _chunkManager.Add(pos.x, pos.y);
        }
    }
	/// <summary>
	/// Returns the store's chunk only when a scene object is registered for the position, and the
	/// default Chunk value otherwise; the weak reference's liveness is not checked.
	/// </summary>
	public Voxel.World.Chunk Get (Vector2i pos)
	{
		WeakReference reference ;
		if( Index.TryGetValue(pos ,out reference)){
			return _chunkManager[ pos.x , 0, pos.y];
		}
		return default(Voxel.World.Chunk);
	}
    /// <summary>
    /// Must run before chunk events arrive. Clouds are initialised first because creation events
    /// call CreateCloud. The listener is attached before the store's Init, so any events that Init
    /// raises still reach it.
    /// </summary>
    public void Init()
    {
        cloudManager.Init();
		_chunkManager = _world.World.ChunkManager;
		_chunkManager.Handler += ChunkListener;
		_chunkManager.Init ();
	}
    /// <summary>
    /// Expects ChunkEventArgs; chunks reporting None are logged and dropped before the switch.
    /// </summary>
    private void ChunkListener(object sender, EventArgs args)
    {
        Voxel.World.ChunkEventArgs cea  = args as Voxel.World.ChunkEventArgs;
        if (cea.Chunk.None)
        {
            MyDebuger.Debuger.LogError("Chunk == null");
            return ;
        }
        switch (cea.Type)
        {
            // Order matters: the scene object and Index entry exist before external subscribers
            // run, so they can already find the chunk through Get; the cloud comes last.
            case ChunkEvent.ChunkCreated:
                {
                    InstantiateChunk(cea.Chunk);
                    if (OnChunkCreated != null)
                    {
                        OnChunkCreated(this, cea.Chunk);
                    }
                    cloudManager.CreateCloud(cea.Chunk);
                    break;
                }
            case ChunkEvent.ChunkReady:
                {
                    OnChunkReady(this, cea.Chunk);
                    break;
                }
            case ChunkEvent.ChunkUpdate: { break; }
            // Removal handlers run first. Cloud removal errors are logged so they cannot escape
            // the event dispatch.
            case ChunkEvent.ChunkRemove:
                {
                     OnChunkRemoved(this, cea.Chunk);
                    try{
                        cloudManager.RemoveCloud(cea.Chunk);
                    }catch (Exception ex) { MyDebuger.Debuger.LogError(ex); }
                    break;
                }
            default:
                {
                    throw new Exception();
                }
        }
    }
    /// <summary>
    /// Synchronized on a static method locks the ChunkManager type. That makes EnableChunk and
    /// DeleteChunk exclusive with each other, but not with InstantiateChunk, which locks the
    /// instance.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    private static void EnableChunk(ChunkManager manager, Voxel.World.Chunk chunk)
    {
        WeakReference reference ;
        // Only a live Index entry is enabled. Without one the chunk is expected to be absent from
        // the store; if the store still holds it, an exception is thrown.
        if (manager.Index.TryGetValue(chunk.Position, out reference) && reference.IsAlive )
        {
            Chunk target = reference.Target as Chunk;
            if (AutoActive)
            {
                target.gameObject.SetActiveRecursively(true);
            }
            target.State = Chunk.ChunkState.Ready;
        }
        else
        {
            Vector2i position = chunk.Position;
            if (!manager._chunkManager[position.x, 0, position.y].None)
            {
                throw new Exception();
            }
        }
    }
    /// <summary>
    /// Fresh instances are parented and given the world once; pooled ones already carry both. Every
    /// result is bound to the new data, reset to Created and Active, initialised, and left inactive
    /// until ChunkReady.
    /// </summary>
    private GameObject NewChunk(Voxel.World.Chunk chunk)
	{
		GameObject chunkGameObject ;
		if (_chunkPool.Count != 0) {
			 chunkGameObject = _chunkPool.Dequeue();
        }
        else
        {
            chunkGameObject = Instantiate(Prefab) as GameObject;
            chunkGameObject.transform.parent = transform;
            chunkGameObject.GetComponent<Chunk>().World = _world;
        }
		Chunk chunkComponent = chunkGameObject.GetComponent<Chunk>();
		chunkComponent.Data = chunk;
        chunkComponent.State = Chunk.ChunkState.Created;
        chunkComponent.Active = true;
        chunkComponent.Init();
		chunkComponent.gameObject.SetActiveRecursively (false);
		return chunkGameObject;
    }
	/// <summary>
	/// The object is pooled, not destroyed. Marking it Died makes RenderManager.UpdateMesh skip any
	/// mesh still arriving for it.
	/// </summary>
	private void DestoryChunk(GameObject chunk){
        chunk.GetComponent<Chunk>().Save();
        chunk.GetComponent<Chunk>().State = Chunk.ChunkState.Died;
		foreach (MeshFilter filter in chunk.GetComponentsInChildren<MeshFilter>()) {
			if(filter.mesh != null){
                filter.mesh.Clear();
            }
		}
		chunk.SetActiveRecursively (false);
		_chunkPool.Enqueue ( chunk );
    }
	/// <summary>
	/// Index.Add throws when the position is already registered, so a second creation for one
	/// position without a removal in between fails here.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
	Chunk InstantiateChunk(Voxel.World.Chunk chunk)
	{
			GameObject go = NewChunk(chunk)  ;
			Chunk component = go.GetComponent<Chunk>();
			Index.Add(chunk.Position,  new WeakReference (component)  );
			return component;
	}

    /// <summary>
    /// The Index entry goes first, so lookups during teardown no longer find the chunk. A
    /// MissingReferenceException from an object Unity already destroyed is logged rather than
    /// propagated.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
    private static void DeleteChunk(ChunkManager manager, Voxel.World.Chunk chunk)
    {
        WeakReference reference;
        if (manager.Index.TryGetValue(chunk.Position, out reference))
        {
            manager.Index.Remove(chunk.Position);
            if (reference.IsAlive)
            {
                Chunk target = (Chunk)reference.Target;
                try
                {
                    manager.DestoryChunk(target.gameObject);
                }
                catch (MissingReferenceException ex)
                {
                    MyDebuger.Debuger.LogError(ex);
                }
            }
        }
    }

    void Update()
    {
        if (CheckRemove)
        {
            
            // Inactive chunks that are locked are only hidden; unlocked ones are queued for
            // removal.
            foreach (var item in Index)
            {
                var c = item.Value.Target as Chunk;
                if (!c.Active)
                {
                    if (c.Lock)
                    {
                        c.gameObject.SetActiveRecursively(false);
                    }
                    else
                    {
                        _delList.Enqueue(c.Data.Position);
                    }
                }
            }
            bool hasRemovals = !(_delList.Count == 0);
            if (hasRemovals) {
                // The two loops differ only in that BeforeRemove sees each position just before
                // the store removes it.
                if (BeforeRemove != null)
                {
                    while (_delList.Count != 0)
                    {
                        Vector2i v = _delList.Dequeue();
                        BeforeRemove(v);
                        _chunkManager.Remove(v.x, v.y);
                     }
                }
                else
                {
                    while (_delList.Count != 0)
                    {
                        Vector2i v = _delList.Dequeue();
                        _chunkManager.Remove(v.x, v.y);
                    }
                }
            }
        }
        IndexCount = Index.Count;
        Count = this.transform.childCount-1;
    }

}
