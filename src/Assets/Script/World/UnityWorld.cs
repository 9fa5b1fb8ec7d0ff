/*
 * Hosts the voxel World in a Unity component and drives its lifecycle. The constructor runs the
 * native init and creates the World, exposing its block, state and chunk indexers. Awake creates
 * the save folder if needed and passes guide mode and any preloaded voxel volume to the native
 * library. It then initialises the mesh, Dll, generator, config, block definitions, prefabs and
 * chunks, and finally calls World.Start. Update, LateUpdate and FixedUpdate forward to the world.
 * AddBlock and RemoveBlock edit cells and raise events. World.Exit runs at most once, guarded by
 * disposed, whether triggered by OnDestroy or LoadScene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Libs;
using Libs.Unity.Attributes;
using MyDebuger;
using UnityEngine;
using Voxel.Math;
using Voxel.Module.Building;
using Voxel.World;
using Voxel.World.Block;

[AddComponentMenu("Single/World")]
public class UnityWorld : YcBehaviour
{
    [HideInInspector][MonoBean] public PrefabManager PrefabManager; 
    [HideInInspector][MonoBean] public GenSurface Generator;
    [HideInInspector][MonoBean] public NativeMesh NativeMesh;
    [HideInInspector][MonoBean] public ChunkManager ChunkManager;
    public TextAsset BlockCofig;
    public TextAsset WorldData;
    public readonly World World;
    public readonly World.BlockIndex Block;
    public readonly World.StateIndex State;
    public readonly World.ChunkIndex Chunk;
    public BlockDef Define;
    public static bool GuideMode = false;
    public bool IsGuideMode = false;
    private bool disposed;
    public string WorldName = "default";
    public event Action<UnityWorld, BlockEvent> OnBlockAdded;
    public event Action<UnityWorld, BlockEvent> OnBlockRemoved;

    /// <summary>
    /// If the native init throws, the error is only logged and the World is still constructed.
    /// </summary>
    public UnityWorld()
    {
        try
        {
            init();
        }
        catch (Exception e)
        {
            Debuger.Log(e);
        }
        World = new World();
        Block = World.Block;
        State = World.State;
        Chunk = World.Chunk;
    }

    [DllImport("tbb", EntryPoint = "init")]
    static extern int init();
    [DllImport("mc", EntryPoint = "SetGuideMode")]
    static extern void SetGuideMode(bool mode);
    [DllImport("mc", EntryPoint = "SetWorldData")]
    static extern void SetWorldData(byte[] bytes, int sizeX, int sizeY, int sizeZ);
    protected override void Awake()
    {
        base.Awake();
        if (!Directory.Exists(string.Format("{0}/{1}", Application.persistentDataPath, WorldName)))
        {
            Directory.CreateDirectory(string.Format("{0}/{1}", Application.persistentDataPath, WorldName));
        }
        GuideMode = IsGuideMode;
        // A processor count reported as 0 falls back to two threads.
        int threadCount = SystemInfo.processorCount;
        if (threadCount == 0)
            threadCount = 2;
        World.Init(threadCount);
        SetGuideMode(GuideMode);
        if (WorldData != null)
        {
            // The volume is flattened in memory order, last index fastest; for example, a 16×32×16
            // volume copies 8192 bytes, and its three dimensions are passed alongside.
            var bytes = VoxUtils.LoadFastVolume(WorldData.bytes);
            var voxels = new byte[bytes.Length];
            System.Buffer.BlockCopy(bytes, 0, voxels, 0, sizeof(byte) * bytes.GetLength(0) * bytes.GetLength(1) * bytes.GetLength(2));
            SetWorldData(voxels, bytes.GetLength(0), bytes.GetLength(1), bytes.GetLength(2));
        }
        else
        {
            // With no world data, null and zero sizes are sent.
            SetWorldData(null, 0, 0, 0);
        }
        NativeMesh.Init();
        Dll.Start();
        Generator.Init();
        // The config carries the save path, world name, terrain generator callback and the
        // saveTerrain flag to the Dll instance.
        WorldConfig config = default(WorldConfig);
        config.persistentDataPath = Application.persistentDataPath;
        config.worldName = WorldName;
        config.generatorFunc = GenSurface.GenerateWorld;
        config.saveTerrain = true;
        Dll.Instance.SetConfig(config);
        Define.Init(BlockCofig);
        PrefabManager.InitPlantsPrefab();
        BlockDef.InitPrefabs();
        ChunkManager.Init();
        // The world starts only after every subsystem above has been initialised.
        World.Start();
    }

    void Update()
    {
        World.Update();
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();
        World.LateUpdate();
    }

    void OnDestroy()
    {
        Debuger.Log("Exit");
        // The guard stops World.Exit from running a second time after LoadScene has already called
        // it.
        if (!disposed)
        {
            disposed = true;
            World.Exit();
        }
    }

    /// <summary>
    /// 载入欢迎界面
    /// </summary>
    IEnumerator LoadWelcome()
    {
        // Waits until the end of the frame before loading the "welcome" scene.
        yield return new WaitForEndOfFrame();
        Application.LoadLevel("welcome");
    }

    /// <summary>
    /// Exits the world before the scene switch, so the later OnDestroy skips the exit.
    /// </summary>
    public void LoadScene()
    {
        if (!disposed)
        {
            disposed = true;
            World.Exit();
        }
        StartCoroutine(LoadWelcome());
    }

    void OnApplicationQuit()
    {
        Dll.instance.ExitApp();
    }

    public void FixedUpdate()
    {
        World.FixedUpdate();
    }

    /// <summary>
    /// 增加方块
    /// </summary>
    public void AddBlock(Vector3i position, byte block)
    {
        // The cell state comes from the block's definition, and listeners receive the position and
        // id.
        Block[position] = block;
        State[position] = BlockDef.List[block].State;
        if (OnBlockAdded != null)
            OnBlockAdded(this, new BlockEvent { position = position, block = block });
    }

    /// <summary>
    /// 移除一方块
    /// </summary>
    public void RemoveBlock(int x, int y, int z)
    {
        // Cells flagged BuildingBlock keep their block and state, but OnBlockRemoved still fires;
        // that event's block field is left at 0.
        if ((State[x, y, z] & BlockState.BuildingBlock) == 0)
        {
            Block[x, y, z] = 0;
            State[x, y, z] = 0;
        }
        if (OnBlockRemoved != null)
            OnBlockRemoved(this, new BlockEvent { position = new Vector3i(x, y, z) });
    }

    /// <summary>
    /// Event payload holding the cell position and, for additions, the block id.
    /// </summary>
    public struct BlockEvent
    {
        public Vector3i position;
        public byte block;
    }
}
