/*
 * Declares callback signatures and P/Invoke bindings for the native library mc. DllLoader holds
 * cdecl delegate types that managed code hands to the library as function pointers. Dll keeps the
 * extern declarations in its private Native class and exposes each one through an instance method
 * on a single object. Dll.Start creates that object, and Instance is null until it has run. Each
 * wrapper forwards its arguments unchanged and returns the native result.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;
using Voxel.Math;
using Voxel.World;

public static class DllLoader
{
    /// <summary>
    /// The Cdecl attribute makes the function pointer built from this delegate use the cdecl
    /// convention; the managed delegate must stay referenced for as long as the library may call
    /// that pointer, or the garbage collector can reclaim it.
    /// </summary>
    [UnmanagedFunctionPointerAttribute(CallingConvention.Cdecl)]
    public delegate void GraphicReceiver(Vector2i xy, IntPtr data);

    [UnmanagedFunctionPointerAttribute(CallingConvention.Cdecl)]
    public delegate void Generator(IntPtr chunkPtr, int x, int y);

    [UnmanagedFunctionPointerAttribute(CallingConvention.Cdecl)]
    public delegate void GenerateBiomeBegin(IntPtr chunkPtr, int cx, int cy);

    [UnmanagedFunctionPointerAttribute(CallingConvention.Cdecl)]
    public delegate void GenerateBiome(IntPtr chunkPtr, float value, int x, int y, int z);

    /// <summary>
    /// Implementers expose Begin and Generate as delegate instances, which must remain referenced
    /// while native code holds pointers to them.
    /// </summary>
    public interface IGenerateBiome
    {
        void Init();
        GenerateBiomeBegin Begin { get; }
        GenerateBiome Generate { get; }
    }

    /// <summary>
    /// Groups the three callback signatures that SetListener takes; each receives an integer event
    /// code e first, then block coordinates, a chunk pointer or nothing.
    /// </summary>
    public class VoxelListener
    {
        [UnmanagedFunctionPointerAttribute(CallingConvention.Cdecl)]
        public delegate void BlockDelegate(int e, int x, int y, int z);

        [UnmanagedFunctionPointerAttribute(CallingConvention.Cdecl)]
        public delegate void ChunkDelegate(int e, IntPtr ptr);

        [UnmanagedFunctionPointerAttribute(CallingConvention.Cdecl)]
        public delegate void WorldDelegate(int e);
    }
}

public class Dll
{
    /// <summary>
    /// Public field behind Instance; it can be overwritten directly and stays null until Start
    /// runs.
    /// </summary>
    public static Dll instance;
    public static Dll Instance { get { return instance; } }

    /// <summary>
    /// Each call replaces the current instance with a new one; Dll holds no state of its own, so
    /// the swap only changes which object callers reach.
    /// </summary>
    public static void Start()
    {
        instance = new Dll();
    }

    #region Native

    static class Native
    {
        /// <summary>
        /// DllImport resolves mc by name at first use, so a missing library or export surfaces as
        /// DllNotFoundException or EntryPointNotFoundException from the first call that needs it.
        /// </summary>
        [DllImport("mc")]
        public static extern void SetConfig(WorldConfig config);

        [DllImport("mc")]
        public static extern void Init();

        [DllImport("mc")]
        public static extern void AddFunction(int tag, IntPtr funcPtr);

        /// <summary>
        /// EntryPoint maps the managed name LibStart to the export named Start.
        /// </summary>
        [DllImport("mc", EntryPoint = "Start")]
        public static extern void LibStart();

        [DllImport("mc")]
        public static extern void SaveChunk(int x, int y);
        
        /// <summary>
        /// BlockEvent枚举
        /// </summary>
        [DllImport("mc")]
        public static extern void CallBlockListener(BlockEventArgs.BlockEvent type, int x, int y, int z);
        [DllImport("mc")]
        public static extern void SetBlockListener(IntPtr listener);
        [DllImport("mc")]
        public static extern void Tick();
        [DllImport("mc")]
        public static extern void EveryTick();
        [DllImport("mc")]
        public static extern void LateUpdate();
        [DllImport("mc")]
        public static extern void FixedUpdate();

        [DllImport("mc")]
        public static extern void Exit();
        [DllImport("mc")]
        public static extern void ExitApp();
        [DllImport("mc")]
        public static extern void DebugTool(IntPtr log, IntPtr exp);

        /// <summary>
        /// Both overloads bind to the single export AddPrefab; they differ only in the managed
        /// argument list that is marshalled.
        /// </summary>
        [DllImport("mc")]
        public static extern void AddPrefab(int id, Vector2[] uv, BlockPrefab.Draw draw);
        [DllImport("mc")]
        public static extern void AddPrefab(int id, float[] uv, int state, int modelCount, int[] models);
        /// <summary>
        /// MarshalAs FunctionPtr passes the receiver as a raw function pointer, so the same
        /// delegate-lifetime rule applies.
        /// </summary>
        [DllImport("mc")]
        public static extern void RegisterGraphic([MarshalAs(UnmanagedType.FunctionPtr)]DllLoader.GraphicReceiver receiver);
        [DllImport("mc", EntryPoint = "PeekMesh")]
        public static extern int PeekMesh(IntPtr data, int index, MeshPtr ptr);
        [DllImport("mc")]
        public static extern void SetCenterChunk(int x, int y);
        [DllImport("mc")]
        public static extern int GetLibVersion();
        
        [DllImport("mc")]
        public static extern void CalcLight(int x, int y);

        [DllImport("mc")]
        public static extern IntPtr AddChunk(int x, int y);
        [DllImport("mc")]
        public static extern void RemoveChunk(IntPtr chunk);

        /// <summary>
        /// The blocks array is pinned and passed as a pointer to its first element only for the
        /// duration of the call.
        /// </summary>
        [DllImport("mc")]
        public static extern void GenerateCustomMesh(byte[] blocks, int sizeX, int sizeY, int sizeZ, DllLoader.GraphicReceiver receiver);

        [DllImport("mc")]
        public static extern void AddAtlas(int atlasId, int sum, Vector2[] uv, Vector2[] size);

        [DllImport("mc")]
        public static extern int GetVertexCount(IntPtr data, int index);
        [DllImport("mc")]
        public static extern void WaitLoadingFinish();

        [DllImport("mc")]
        public static extern void SetBlockAt(IntPtr chunk, int x, int y, int z, int block);
        [DllImport("mc")]
        public static extern int GetStateAt(IntPtr chunk, int x, int y, int z);
        [DllImport("mc")]
        public static extern void SetStateAt(IntPtr chunk, int x, int y, int z, int state);
        
        [DllImport("mc")]
        public static extern int GetHeapSize();
        
        [DllImport("mc")]
        public static extern void SetGenerator(DllLoader.Generator generator);

        /// <summary>
        /// BlockRay passes world block coordinates here and treats IntPtr.Zero as no loaded chunk.
        /// </summary>
        [DllImport("mc")]
        public static extern IntPtr GetChunk(int x, int y, int z);
        
        [DllImport("mc")]
        public static extern int GetChunkActive(IntPtr chunk);
        [DllImport("mc")]
        public static extern void SetChunkActive(IntPtr chunk, int num);

        [DllImport("mc")]
        public static extern void SetListener(DllLoader.VoxelListener.BlockDelegate b, DllLoader.VoxelListener.WorldDelegate w, DllLoader.VoxelListener.ChunkDelegate c);

        [DllImport("mc")]
        public static extern void UpdateArea(int x, int y, int range);  

        [DllImport("mc")]
        public static extern IntPtr GetGeneratorCurve(int i);

        [DllImport("mc")]
        public static extern void AddCurveKey(IntPtr curve, float time, float value, float inT, float outT);

        [DllImport("mc")]
        public static extern void SetGeneratorNoise(int i, float f1);

        /// <summary>
        /// min and max are passed by reference, so any values the library writes land in the
        /// caller's variables.
        /// </summary>
        [DllImport("mc")]
        public static extern void GetMeshBounds(IntPtr data, int index, ref  Vector3 min, ref Vector3 max);
    }

    #endregion


    #region Methods

    /// <summary>
    /// The try/catch with a bare throw rethrows the same exception with its stack intact, so this
    /// and every wrapper like it behaves as a direct call to Native.
    /// </summary>
    public void SetConfig(WorldConfig config)
    {
        try { Native.SetConfig(config); }
        catch { throw; }
    }

    public void Init()
    {
        try { Native.Init(); }
        catch { throw; }
    }

    public void AddFunction(int tag, IntPtr funcPtr)
    {
        try { Native.AddFunction(tag, funcPtr); }
        catch { throw; }
    }

    public void LibStart()
    {
        try { Native.LibStart(); }
        catch { throw; }
    }

    public void SaveChunk(int x, int y)
    {
        try { Native.SaveChunk(x, y); }
        catch { throw; }
    }

    /// <summary>
    /// BlockEvent枚举
    /// </summary>
    public void CallBlockListener(BlockEventArgs.BlockEvent type, int x, int y, int z)
    {
        try { Native.CallBlockListener(type, x, y, z); }
        catch { throw; }
    }

    public void SetBlockListener(IntPtr listener)
    {
        try { Native.SetBlockListener(listener); }
        catch { throw; }
    }

    public void Tick()
    {
        try { Native.Tick(); }
        catch { throw; }
    }

    public void EveryTick()
    {
        try { Native.EveryTick(); }
        catch { throw; }
    }

    public void LateUpdate()
    {
        try { Native.LateUpdate(); }
        catch { throw; }
    }

    public void FixedUpdate()
    {
        try { Native.FixedUpdate(); }
        catch { throw; }
    }

    public void Exit()
    {
        try { Native.Exit(); }
        catch { throw; }
    }

    public void ExitApp()
    {
        try { Native.ExitApp(); }
        catch { throw; }
    }

    public void DebugTool(IntPtr log, IntPtr exp)
    {
        try { Native.DebugTool(log, exp); }
        catch { throw; }
    }

    public void AddPrefab(int id, Vector2[] uv, BlockPrefab.Draw draw)
    {
        try { Native.AddPrefab(id, uv, draw); }
        catch { throw; }
    }

    public void AddPrefab(int id, float[] uv, int state, int modelCount, int[] models)
    {
        try { Native.AddPrefab(id, uv, state, modelCount, models); }
        catch { throw; }
    }

    public int GetVertexCount(IntPtr data, int index)
    {
        try { return Native.GetVertexCount(data, index); }
        catch{ throw; }
    }

    /// <summary>
    /// Has no try/catch, with the same effect as the wrappers that have one.
    /// </summary>
    public void GetMeshBounds(IntPtr data, int index,ref Vector3 min, ref Vector3 max)
    {
        Native.GetMeshBounds(data, index, ref min, ref max);
    }

    public int PeekMesh(IntPtr data, int index, MeshPtr ptr)
    {
        try { return Native.PeekMesh(data, index, ptr); }
        catch { throw; }
    }

    public void SetCenterChunk(int x, int y)
    {
        try { Native.SetCenterChunk(x, y); }
        catch { throw; }
    }

    public int GetLibVersion()
    {
        try { return Native.GetLibVersion(); }
        catch { throw; }
    }

    public void CalcLight(int x, int y)
    {
        try { Native.CalcLight(x, y); }
        catch { throw; }
    }

    /// <summary>
    /// The generator delegate is marshalled to a function pointer the library may keep, so the
    /// caller must hold a reference to g while it is in use.
    /// </summary>
    public void SetGenerator(DllLoader.Generator g)
    {
        Native.SetGenerator(g); 
    }

    /// <summary>
    /// The BlockRay raycasts call this for every visited cell, so it sits on a hot path.
    /// </summary>
    public IntPtr GetChunk(int x, int y, int z)
    {
        return Native.GetChunk(x,y,z);
    }

    public IntPtr AddChunk(int x, int y)
    {
        try { return Native.AddChunk(x, y); }
        catch { throw; }
    }

    public void RemoveChunk(IntPtr chunk)
    {
        try { Native.RemoveChunk(chunk); }
        catch { throw; }
    }

    public int GetChunkActive(IntPtr chunk)
    {
        return Native.GetChunkActive(chunk);
    }
    
    public void SetChunkActive(IntPtr chunk, int num)
    {
        Native.SetChunkActive(chunk, num);
    }

    public void GenerateCustomMesh(byte[] blocks, int sizeX, int sizeY, int sizeZ, DllLoader.GraphicReceiver receiver)
    {
        try {
            Native.GenerateCustomMesh(blocks, sizeX, sizeY, sizeZ, receiver); 
        }
        catch { throw; }
    }

    public int GetHeapSize()
    {
        try { return Native.GetHeapSize(); }
        catch { throw; }
    }

    public void AddAtlas(int atlasId, int sum, Vector2[] uv, Vector2[] size)
    {
        try { Native.AddAtlas(atlasId, sum, uv, size); }
        catch { throw; }
    }

    public void WaitLoadingFinish()
    {
        try { Native.WaitLoadingFinish(); }
        catch { throw; }
    }

    /// <summary>
    /// All three listener delegates need the same lifetime care as SetGenerator's argument.
    /// </summary>
    public void SetListener(DllLoader.VoxelListener.BlockDelegate b, DllLoader.VoxelListener.WorldDelegate w, DllLoader.VoxelListener.ChunkDelegate c)
    {
        Native.SetListener(b, w, c);
    }

    public IntPtr GetGeneratorCurve(int i)
    {
        return Native.GetGeneratorCurve(i);
    }

    /// <summary>
    /// Adds one curve key per call to the handle returned by GetGeneratorCurve: time, value, and in
    /// and out tangents.
    /// </summary>
    public void AddCurveKey(IntPtr curve, float keysTime, float keysValue, float keysInTangent, float keysOutTangent)
    {
        Native.AddCurveKey(curve, keysTime, keysValue, keysInTangent, keysOutTangent);
    }

    public void SetGeneratorNoise(int i, float f1)
    {
        Native.SetGeneratorNoise(i, f1);
    }

    #endregion
}
