/*
 * Spawns animals and village NPCs on top of loaded voxel chunks and keeps which world chunks are
 * active around tracked actors. Persistent animal records live in Infos, with the live Actor for
 * each at the same index in Actors. TempInfos and TempActors hold the same pairing for temporary
 * animals. LoadAnimal turns in-range records into pooled game objects. Add and Remove register
 * actors whose ChunkChanged event re-runs UpdateArea; that method marks chunks active within a
 * radius of each actor and asks ChunkManager to create chunks that are missing.
 */
using System.Collections.Generic;
using Libs;
using Libs.Unity.Attributes;
using UnityEngine;
using static Voxel.Config;
using Voxel.Math;
using Voxel.World;
using System;
using System.Linq;

[AddComponentMenu("Single/Manager/ActorManager")]
public class ActorManager : YcBehaviour, ISavable
{
    [MonoBean]
    protected ChunkManager ChunkManager;
    public int MinRange = 4;
    public int MaxRange = 20;
    /// <summary>
    /// Parallel to Actors: entry i here describes the live actor at Actors[i], which may be null
    /// until LoadAnimal spawns it.
    /// </summary>
    public List<Actor.ActorInfo> Infos;
    public List<Actor> Actors;
    /// <summary>
    /// Temporary animal records, parallel to TempActors in the same way. Unlike Infos, they are not
    /// written to Pref in OnDestroy.
    /// </summary>
    public List<Actor.ActorInfo> TempInfos;
    public List<Actor> TempActors;

    /// <summary>
    /// One spawn point per NPC slot, in world x/z. Index j is unlocked once the player's level
    /// reaches j.
    /// </summary>
    public UnityEngine.Vector2[] npcPos = new UnityEngine.Vector2[10];
    public GameObject[] npcs = new GameObject[10];

    public GameObject[] Animals;
    public float AnimalRate = 0.7f;

    /// <summary>
    /// Every setter call also writes the value to Pref under "ActorCount", including the load in
    /// Awake.
    /// </summary>
    [Persistent] public int _animalCount = 0;

    public int AnimalCount
    {
        get { return _animalCount;}
        set { _animalCount = value; Pref.SetInt("ActorCount",value); }
    }
		
    [MonoBean]	
    public Player _Player;
     
    private float deltaTime = 0f;
    
    protected override void Awake()
    {
        base.Awake();

        // Actors is padded with one null per restored record so the two lists share indices;
        // LoadAnimal later fills the slots.
        if(Pref.HasKey("ActorInfos"))
            Infos = Pref.GetObj<List<Actor.ActorInfo>>("ActorInfos");
        else
            Infos = new List<Actor.ActorInfo>();

        AnimalCount = Pref.GetInt("ActorCount",0);

        Actors = new List<Actor>(Infos.Count);
        for (int i = 0; i < Infos.Count; i++)
            Actors.Add(null);

        TempInfos = new List<Actor.ActorInfo>();
        TempActors = new List<Actor>();
		 
        InitNpcPos();
    }

    private void InitNpcPos()
    {
        // Slot i gets a random distance inside its own ring, 11(i+1) to 11(i+1)+8 units, so slot 0
        // lies 11–19 away and slot 9 lies 110–118 away. The angle is a whole number of degrees
        // from 0 to 359.
        for (int i = 0; i < 10; i++)
        {
            float middleDis = UnityEngine.Random.Range((i + 1) * 11f, (i + 1) * 11f + 8f);
            float middleAngle = UnityEngine.Random.Range(0, 360);

            var nPosx = (float)(Math.Cos(middleAngle * Math.PI / 180)) * middleDis;
            var nPosz = (float)(Math.Sin(middleAngle * Math.PI / 180)) * middleDis;

            npcPos[i] = new UnityEngine.Vector2(nPosx, nPosz);
            npcs[i] = null;
        }
    }

    public void CreateAnimals(UnityEngine.Vector3 pos)
    {
        int animalCount = 0;
        // Every child that is not a "cunmin" NPC counts as an animal. Once more than 8 exist,
        // nothing is spawned.
        for (int i = 0; i < transform.childCount; i++)
        {
            if (!transform.GetChild(i).gameObject.name.Equals("cunmin"))
                animalCount++;
        }

        if (animalCount > 8)
            return;
		
        var blockP = GameUtils.ToWorldPosition(pos);
        // Probes the four chunks 40 blocks east, west, north and south of the position and tries
        // to spawn one animal in each.
        var chunkP1 = GameUtils.ToChunkPos(blockP + new Vector3i(40, 0, 0));
        var chunkP2 = GameUtils.ToChunkPos(blockP + new Vector3i(-40, 0, 0));
        var chunkP3 = GameUtils.ToChunkPos(blockP + new Vector3i(0, 0, 40));
        var chunkP4 = GameUtils.ToChunkPos(blockP + new Vector3i(0, 0, -40));

        var chunk1 = ChunkManager.Get(chunkP1);
        var chunk2 = ChunkManager.Get(chunkP2);
        var chunk3 = ChunkManager.Get(chunkP3);
        var chunk4 = ChunkManager.Get(chunkP4);

        CreateAnimal(chunk1);
        CreateAnimal(chunk2);
        CreateAnimal(chunk3);
        CreateAnimal(chunk4);
    }

    public void CreateAnimal(Voxel.World.Chunk chunk)
    {
        // The animal type and the column inside the chunk are random. The column is scanned from
        // the top down, so the animal lands just above the highest non-empty block; an all-empty
        // column spawns nothing.
        if (chunk.None || !chunk.Ready)
            return;
        int index = UnityEngine.Random.Range(0, Animals.Length);
        var offset = chunk.Position;
        int blockX = UnityEngine.Random.Range(0, ChunkX);
        int blockZ = UnityEngine.Random.Range(0, ChunkZ);
        for (int y = ChunkY - 1; y >= 0; y--)
        {
            if (chunk.GetBlock(blockX, y, blockZ) != 0)
            {
                var name = Animals[index].name;

                var child = GameObjectManager.Instance.Obtain(name);

                if (!child)
                    return;

                child.transform.parent = transform;
                child.GetComponent<Actor>().Info = new Actor.ActorInfo { Type = index };
                // chunk.Position is two-dimensional: its x is world x and its y is world z.
                child.transform.position = GameUtils.ToBlockCenter(new UnityEngine.Vector3(offset.x + blockX, y + 0.8f, offset.y + blockZ));
                
                return;
            }
        }

    }
    
    public void LoadNpcs(UnityEngine.Vector2 v, float distance)
    {
        // At most 10 slots are checked: for a player at level 2, slots 0–2 are checked.
        var playerLevel = System.Math.Min(_Player.Level + 1 , 10);
        for (int j = 0; j < playerLevel; j++)
        {
            var pos = npcPos[j];
            //---------------NPC生成位置----------------
            if (UnityEngine.Vector2.Distance(pos, v) < distance)
            {
                CreateNpc(pos, j);
            }
        }
    }

    private void CreateNpc(UnityEngine.Vector2 pos, int index)
    {
        // An empty slot gets a new NPC in the chunk that holds its stored point. The point is then
        // moved to the random column the NPC actually landed in. An occupied slot is only
        // reactivated.
        if (npcs[index] == null)
        {
            Vector3i blockP = GameUtils.ToWorldPosition(new UnityEngine.Vector3(pos.x, 0, pos.y));
            Vector2i chunkP = GameUtils.ToChunkPos(blockP);
            var chunk = ChunkManager.Get(chunkP);

            // If the chunk is not loaded or not ready, nothing happens; the slot stays empty and a
            // later LoadNpcs call tries again.
            if (chunk.None || !chunk.Ready)
                return;

            int blockX = UnityEngine.Random.Range(0, ChunkX);
            int blockZ = UnityEngine.Random.Range(0, ChunkZ);
            var offset = chunk.Position;
            for (int y = ChunkY - 1; y >= 0; y--)
            {
                if (chunk.GetBlock(blockX, y, blockZ) != 0)
                {
                    var child = GameObjectManager.Instance.Obtain("cunmin");

                    if (!child)
                        return;

                    child.transform.parent = transform;
                    child.transform.position = GameUtils.ToBlockCenter(new UnityEngine.Vector3(offset.x + blockX, y + 0.8f, offset.y + blockZ));

                    npcPos[index] = new UnityEngine.Vector2(offset.x + blockX, offset.y + blockZ);
                    npcs[index] = child;
                    break;
                }
            }
        }
        else
        {
            if (!npcs[index].activeSelf)
                npcs[index].SetActiveRecursively(true);
        }
    }

    void Update()
    {
        // Time is accumulated so the check runs about every two seconds rather than every frame.
        // Hidden NPCs within 30 units of the player are reactivated.
        deltaTime += UnityEngine.Time.deltaTime;

        //-------------------npc的显示------------------------------
        if (deltaTime > 2.0f)
        {
            deltaTime = 0.0f;

            for (int j = 0; j < npcs.Length; j++)
            {
                if (npcs[j] != null && !npcs[j].activeSelf)
                {
                    if (UnityEngine.Vector3.Distance(_Player.transform.position, npcs[j].transform.position) < 30)
                    {
                        npcs[j].SetActiveRecursively(true);
                    }
                }
            }
        }
    }

    void OnDestroy()
    {
        Pref.SetObj("ActorInfos", Infos);
    }

    /// <summary>
    /// Chunk positions already given their one chance at a random animal. A chunk is recorded
    /// whether or not an animal spawned.
    /// </summary>
    private HashSet<Vector2i> _createdChunks = new HashSet<Vector2i>();
    public void CreateRandomAnimal(ChunkManager chunkManager, Voxel.World.Chunk chunk, bool init = true)
    {
        // This early return happens before the chunk is recorded, so a later call at a lower
        // compute level can still spawn here.
        if (RenderManager.ComputeLevel >= 3)
            return;
        // With AnimalRate 0.7, Random.value must exceed 0.7, which gives roughly a 30% chance per
        // new chunk.
        if (chunk.Ready && UnityEngine.Random.value > AnimalRate && !_createdChunks.Contains(chunk.Position))
        {
            // create a animal
      	
            int index = UnityEngine.Random.Range(0, Animals.Length);
            int x = UnityEngine.Random.Range(0, ChunkX);
            int z = UnityEngine.Random.Range(0, ChunkZ);
            var offset = chunk.Position;
            for (int y = ChunkY - 1; y >= 0; y--)
            {
                if (chunk.GetBlock(x, y, z) != 0)
                {
                    var name = Animals[index].name;
                    // With init, the animal is spawned at once as a temporary actor. Otherwise
                    // only a temporary record with Id -1 and a null actor slot is queued, for
                    // LoadAnimal to spawn when in range.
                    if (init)
                        AddPrefab(new UnityEngine.Vector3(x + offset.x, y + 0.8f, z + offset.y), name, true);
                    else
                    {
                        TempInfos.Add(new Actor.ActorInfo()
                            {
                                Type = index,
                                Id = -1,
                                Position = new UnityEngine.Vector3(x + offset.x, y + 0.8f, z + offset.y),
                                Rotation = UnityEngine.Quaternion.identity,
                            }
                        );

                        TempActors.Add(null);
                    }
                    break;
                }
            }
        }
        _createdChunks.Add(chunk.Position);
    }
    
    public int LoadAnimal(UnityEngine.Vector2 v, float Dist)
    {
        int loadcount = 0;
        // not in temp container
        for (int i = 0; i < Infos.Count; i++)
        {
            var actor = Infos[i];
            var realActor = Actors[i];

            bool inRange = UnityEngine.Vector2.Distance(new UnityEngine.Vector2(actor.Position.x, actor.Position.z), v) <= Dist;

            if (inRange)
            {
                // is not gen it
                if (realActor == null || realActor.Info == null || realActor.Info != actor || !realActor.gameObject.activeSelf)
                {
                    var child = GameObjectManager.Instance.Obtain(Animals[actor.Type].name);

                    // When the pool yields nothing, the method stops and returns the count spawned
                    // so far; records not yet visited wait for the next call.
                    if (!child)
                        return loadcount;

                    child.transform.parent = transform;
                    var newActor = child.GetComponent<Actor>();
                    newActor.Info = actor;
                    Actors[i] = newActor;
                    newActor.Init();
                    loadcount++;
                }
            }
        }

        // in temp container
        for (int i = 0; i < TempInfos.Count; i++)
        {

            var actor = TempInfos[i];
            var realActor = TempActors[i];

            bool inRange = UnityEngine.Vector2.Distance(new UnityEngine.Vector2(actor.Position.x, actor.Position.z), v) <= Dist;

            if (inRange)
            {

                // is not gen it
                if (realActor == null || realActor.Info == null || realActor.Info != actor || !realActor.gameObject.activeSelf)
                {
                    var child = GameObjectManager.Instance.Obtain(Animals[actor.Type].name);

                    if (!child)
                        return loadcount;
					
                    child.transform.parent = transform;
                    var newActor = child.GetComponent<Actor>();
                    newActor.Info = actor;
                    TempActors[i] = newActor;
                    newActor.Init();
                    loadcount++;
                }
            }
        }

        return loadcount;
    }

    public void AddPrefab(UnityEngine.Vector3 position, string animal, bool temp = false)
    {
        // The type is the index of the Animals entry with that name, or -1 if there is none. The
        // Id is Infos.Count at the time of the call, even for temporary animals.
        var type = Array.FindIndex(Animals, o => o.name == animal);
        var child = GameObjectManager.Instance.Obtain(animal);
		
        if (!child)
            return;

        child.transform.parent = transform;
        child.transform.position = GameUtils.ToBlockCenter(position);
        var actor = child.GetComponent<Actor>();
        actor.Info = new Actor.ActorInfo
            {
                Type = type,
                Id = Infos.Count,
                Position = position,
                Rotation = UnityEngine.Quaternion.identity,
            };
        if (temp)
        {
            TempInfos.Add(actor.Info);
            TempActors.Add(actor);
        }
        else
        {
            Infos.Add(actor.Info);
            Actors.Add(actor);
        }

        actor.Init();
        // The count rises for both persistent and temporary animals and is saved to Pref at once
        // through the property.
        AnimalCount++;
    }
    /// <summary>
    /// Tracked actors, each paired with the chunk radius UpdateArea keeps loaded around it.
    /// </summary>
    private readonly List<KeyValuePair<Actor, int>> _actors = new List<KeyValuePair<Actor, int>>();

    /// <summary>
    /// Chunk coordinates found missing during one UpdateArea pass. It is cleared at the start of
    /// each pass.
    /// </summary>
    HashSet<Vector2i> _set = new HashSet<Vector2i>();

	
    public void UpdateArea()
    {
        UpdateArea(null);
    }

    public void UpdateArea(List<KeyValuePair<UnityEngine.GameObject, int>> others)
    {
        // Every indexed chunk starts the pass inactive, so only chunks reached by some actor's
        // radius end it with Active set.
        foreach (var item in ChunkManager.Index)
        {
            var chunk = (Chunk)item.Value.Target;
            chunk.Active = false;
        }


        _set.Clear();
        // MaxRange is forced to 60 on each pass. A tracked radius of 2 becomes 4 (MinRange) and
        // 100 becomes 60.
        MaxRange = 60;
        for (var j = 0; j < _actors.Count; j++)
        {
            var actor = _actors[j];
            var datas = GameUtils.InitCircleLoopOrder(UnityEngine.Mathf.Clamp(actor.Value,
                MinRange, MaxRange), ChunkX);

            for (int i = 0; i < datas.Count; i++)
            {
                // Offsets from InitCircleLoopOrder are relative, so they are added to the actor's
                // current chunk coordinate.
                var data = datas[i] + actor.Key.CurrentChunk;
                WeakReference ob;
                if (!ChunkManager.Index.TryGetValue(data, out ob))
                {
                    _set.Add(data);
                    continue;
                }
                else
                {
                    var chunk = ob.Target as Chunk;
                    chunk.Active = true;

                    // A chunk's game object is switched on only when its data is ready and it is
                    // not locked. Otherwise it is just flagged Active.
                    if (chunk.Data.Ready && !chunk.gameObject.active && !chunk.Lock)
                    {
                        chunk.gameObject.SetActiveRecursively(true);
                    }
                }
            }
        }


        if (others != null)

        for (var j = 0; j < others.Count; j++)
        {
            var actor = others[j];
            // Radii for these extra objects are capped at MaxRange but not raised to MinRange.
            // Their chunk comes from their transform position, not from CurrentChunk.
            var datas = GameUtils.InitCircleLoopOrder(Math.Min((actor.Value), MaxRange), ChunkX);
            var chunkp = GameUtils.ToChunkPos(GameUtils.ObjectToWorld(actor.Key.transform.position));
            for (int i = 0; i < datas.Count; i++)
            {
                var data = datas[i] + chunkp;
                WeakReference ob;
                if (!ChunkManager.Index.TryGetValue(data, out ob))
                {
                    _set.Add(data);
                    continue;
                }
                else
                {
                    var chunk = ob.Target as Chunk;
                    chunk.Active = true;

                    if (chunk.Data.Ready && !chunk.gameObject.active && !chunk.Lock)
                    {
                        chunk.gameObject.SetActiveRecursively(true);
                    }
                }
            }
        }
		

        // Missing chunks are requested only after every actor has been processed, so a coordinate
        // shared by several radii is added once.
        foreach (var data in _set)
        {
            ChunkManager.Add(data);
        }
		
        // Raised only after all Active flags have been settled for this pass.
        ChunkManager.CheckRemove = true;
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();

        Dll.Instance.WaitLoadingFinish();
    }

    public void Add(Actor actor, int range)
    {
        var t = new KeyValuePair<Actor, int>(actor, range);
        // A new actor triggers UpdateArea at once and, outside guide mode, again on each
        // ChunkChanged. Re-adding a known actor only replaces its radius, without a second
        // subscription.
        var index = _actors.FindIndex(p => p.Key == actor);
        if (index == -1)
        {
            _actors.Add(t);
            Invoke(UpdateArea);
            if (!UnityWorld.GuideMode)
                actor.ChunkChanged += UpdateArea;
        }
        else
            _actors[index] = new KeyValuePair<Actor, int>(actor, range);
    }

    public void Remove(Actor actor)
    {
        // Removes every pair for the actor and unsubscribes it, so later chunk changes no longer
        // refresh areas for it.
        _actors.RemoveAll(pair => pair.Key == actor);
        actor.ChunkChanged -= UpdateArea;
    }

    public void Load()
    {
    }

    public void Save()
    {
    }

}
