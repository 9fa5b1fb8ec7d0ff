/*
 * Pulls finished chunk meshes from the native "mc" library and copies them into the matching
 * chunk's Unity meshes. CheckMesh pops handles until none remain or the time budget runs out, and
 * releases each one even if its update throws. UpdateMesh finds the chunk through
 * ChunkManager.Index and fills its opaque (sub-mesh 0), alpha-test (1) and transparent (2) meshes.
 * The static instance reference lets that static method reach the live component. QualityLevel and
 * Area set global shader LOD and fog.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;
using Libs;
using Libs.Unity.Attributes;
using Voxel.Math;
using System;
using System.Collections.Generic;
using System.Diagnostics;

public class RenderManager : YcBehaviour
{
    [DllImport("mc")]
    private static extern int GetUpdateMeshSize();
    [DllImport("mc")]
    public static extern System.IntPtr PopMesh();

    [DllImport("mc")]
    public static extern void GetMeshPosition(System.IntPtr chunk, ref Vector3i xyz);
    [DllImport("mc")]
    public static extern void ReleaseMeshData(System.IntPtr chunk);
    /// <summary>
    /// Current native handle; set back to Zero after each release.
    /// </summary>
    System.IntPtr data = System.IntPtr.Zero;

    public static int MaxQualityLevel = 3;
    /// <summary>
    /// Awake uses it as the starting QualityLevel; above 2 it also switches UpdateMesh to buffers
    /// allocated per mesh.
    /// </summary>
    public static int ComputeLevel = 0;
    /// <summary>
    /// Set in Start and cleared in OnDestroy; UpdateMesh returns early while it is null or dead.
    /// </summary>
    public static WeakReference instance = null;

    private static int _qualityLevel;
    public static int QualityLevel
    {
        get
        {
            return _qualityLevel;
        }
        // LodChanged fires only on a real change. _qualityLevel starts at 0, so Awake with
        // ComputeLevel 0 fires nothing.
        set
        {
            if (_qualityLevel != value)
            {
                _qualityLevel = value;
                if (LodChanged != null) LodChanged(value);
            }
        }
    }
    public Material[] BlockMaterials;
    [MonoBean]
    ChunkManager _manager;

    private int _area;
    public int Area
    {
        get
        {
            return _area;
        }
        // Below 12: exponential-squared fog and shader LOD 1000. At 12 and up: linear fog from 70
        // to 370 and LOD 3000. Density is set on the materials and in RenderSettings only up to
        // 11, falling as the value grows (6 gives 0.00013, 10 gives 0.000025). From 12 on, density
        // is left as it was.
        set
        {
            _area = value;
            if (_area < 12)
            {
                Shader.globalMaximumLOD = 1000;
                RenderSettings.fog = true;
                RenderSettings.fogMode = FogMode.ExponentialSquared;
            }
            else
            {
                Shader.globalMaximumLOD = 3000;
                RenderSettings.fog = true;
                RenderSettings.fogMode = FogMode.Linear;
                RenderSettings.fogStartDistance = 70;
                RenderSettings.fogEndDistance = 370;
            }
            if (_area <= 5)
            {
                float fog = 0.00028f;
                foreach (var item in BlockMaterials)
                {
                    item.SetFloat("FogDensity", fog);

                }

                RenderSettings.fogDensity = fog;
            }
            else if (_area <= 7)
            {
                float fog = 0.00013f;
                foreach (var item in BlockMaterials)
                {
                    item.SetFloat("FogDensity", fog);

                }

                RenderSettings.fogDensity = fog;
            }
            else if (_area <= 9)
            {
                float fog = 0.00008f;
                foreach (var item in BlockMaterials)
                {
                    item.SetFloat("FogDensity", fog);

                }

                RenderSettings.fogDensity = fog;
            }
            else if (_area <= 11)
            {
                float fog = 0.000025f;
                foreach (var item in BlockMaterials)
                {
                    item.SetFloat("FogDensity", fog);

                }

                RenderSettings.fogDensity = fog;
            }

        }
    }
    public static event Action<int> LodChanged = new Action<int>(ShaderAndModel);

    public bool AutoChange;

    private static RawMeshData[] _meshes;
    /// <summary>
    /// Levels 0 to 4 set the global shader LOD ceiling to 2000, 2000, 500, 200 and 200; any other
    /// level leaves it unchanged.
    /// </summary>
    public static void ShaderAndModel(int level)
    {

        float shadowDpi = 225.0f;
        switch (level)
        {
            case 0:
                {
                    Shader.globalMaximumLOD = 2000;
                    shadowDpi = 400.0f;}
                break;
            case 1:
                {
                    Shader.globalMaximumLOD = 2000;
                    shadowDpi = 260f;
                }
                break;
            case 2:
                {
                    Shader.globalMaximumLOD = 500;
                    shadowDpi = 260.0f;
                }
                break;
            case 3:
                {
                    Shader.globalMaximumLOD = 200;
                    shadowDpi = 200.0f;
             }
                break;
            case 4:
                {
                    Shader.globalMaximumLOD = 200;
                    shadowDpi = 200.0f;
            }
                break;
        }
        if (System.Math.Abs(Screen.dpi) > 0.1f && Screen.dpi > shadowDpi)
        {
        }
    }
    private int count;
    protected override void Awake()
    {
        base.Awake();
        QualityLevel = ComputeLevel;

    }
    void Start()
    {
        instance = new WeakReference(this);
        StartCoroutine(SetMaxTime(2.0f, 1f));
    }
    /// <summary>
    /// Per-frame budget in milliseconds. CheckMesh tests it only after finishing a mesh, so each
    /// call handles at least one queued mesh.
    /// </summary>
    float maxTime = 2f;
    IEnumerator SetMaxTime(float t, float sec) 
    {
        yield return new WaitForSeconds(sec);
        this.maxTime = t;
    }

    /// <summary>
    /// Once ComputeLevel exceeds 2 this turns false for the rest of the run, the pool is dropped,
    /// and every mesh gets its own buffer.
    /// </summary>
    static bool _alloc = true;
    static void UpdateMesh(Vector2i v, System.IntPtr data)
    {
        if (instance == null || !instance.IsAlive) return;
        if (RenderManager.ComputeLevel > 2)
        {
            _alloc = false;
        }
        if (_alloc && _meshes == null)
        {
            // 100 pooled buffers with capacities 100, 200 … 10000 vertices. A mesh with fewer than
            // 10000 vertices uses slot count/100, whose capacity always exceeds count: 250
            // vertices pick slot 2 with room for 300, and 9999 pick slot 99 with room for 10000.
            _meshes = new RawMeshData[100];
            for (int i = 0; i < 100; i++)
            {
                _meshes[i] = new RawMeshData(100 * (i + 1));
            }

        }

        if (!_alloc)
        {
            _meshes = null ;
        }

        RenderManager manager = instance.Target as RenderManager;
        if (manager == null)
            return;

        WeakReference wr;
        Chunk chunkComponent;

        if (manager._manager.Index.TryGetValue(v, out wr))
        {

            chunkComponent = wr.Target as Chunk;
            // Missing, collected or Died chunks are skipped; CheckMesh still releases the handle.
            if (chunkComponent == null || chunkComponent.State == Chunk.ChunkState.Died)
            {

                return;
            }
            RawMeshData rmd ;
            var max = new UnityEngine.Vector3();
            var min = new UnityEngine.Vector3();
            bool temporary = false;
            int count = Dll.Instance.GetVertexCount(data, 0);
                    Dll.Instance.GetMeshBounds(data,0,ref min,ref max);
            if (!_alloc || count >= 10000)
            {
                // For 10000 or more vertices, or when pooling is off, a buffer sized to the count
                // is made and disposed right after copying.
                rmd = new RawMeshData(count);
                temporary = true;
            }
            else
            {
                rmd = _meshes[count * 100 / 10000];
            }
            var ec = Dll.Instance.PeekMesh(data, 0, rmd.Ptr);
            rmd.vertexCount = count;
            rmd.elementCount = ec;
             
            // The opaque mesh is written even with zero vertices, while the alpha-test and
            // transparent meshes are cleared instead when empty.
            var mesh = chunkComponent.Opaque.mesh;
            rmd.ToMesh(mesh);
            if (temporary)
                rmd.Dispose();
            // The native bounds are assigned after ToMesh, so they are the bounds the mesh keeps.
            mesh.bounds = new Bounds() { max = max, min = min };

            {
                RawMeshData rmd1 ;
                var max1 = new UnityEngine.Vector3();
                var min1 = new UnityEngine.Vector3();
                bool temporary1 = false;
                int count1 = Dll.Instance.GetVertexCount(data, 1);
                    Dll.Instance.GetMeshBounds(data, 1, ref min1, ref max1);
                if (!_alloc || count1 >= 10000)
                {
                    rmd1 = new RawMeshData(count1);
                    temporary1 = true;
                }
                else
                {
                    rmd1 = _meshes[count1 * 100 / 10000];
                }
                var ec1 = Dll.Instance.PeekMesh(data, 1, rmd1.Ptr);
                rmd1.vertexCount = count1;
                rmd1.elementCount = ec1;

                 
                if (rmd1.vertexCount != 0)
                {
                    var mesh1 = chunkComponent.AlphaTest.mesh;
                    rmd1.ToMesh(mesh1);
                    mesh1.bounds = new Bounds() { max = max1, min = min1 };
                }
                else
                {
                    chunkComponent.AlphaTest.mesh.Clear();
                }
                if (temporary1)
                    rmd1.Dispose();
            }
            {
                RawMeshData rmd2;
                var max2 = new UnityEngine.Vector3();
                var min2 = new UnityEngine.Vector3();
                bool temporary2 = false;
                int count2 = Dll.Instance.GetVertexCount(data, 2);
                Dll.Instance.GetMeshBounds(data, 2, ref min2, ref max2);
                if (!_alloc || count2 >= 10000)
                {
                    rmd2 = new RawMeshData(count2);
                    temporary2 = true;
                }
                else
                {
                    rmd2 = _meshes[count2 * 100 / 10000];
                }
                var ec2 = Dll.Instance.PeekMesh(data, 2, rmd2.Ptr);
                rmd2.vertexCount = count2;
                rmd2.elementCount = ec2;

 
                if (rmd2.vertexCount != 0)
                {
                    var mesh2 = chunkComponent.Transparent.mesh;
                    rmd2.ToMesh(mesh2);
                    mesh2.bounds = new Bounds() { max = max2, min = min2 };
                }
                else
                {
                    chunkComponent.Transparent.mesh.Clear();
                }
                if (temporary2)
                    rmd2.Dispose();
            }
        }


    }

    void OnDestroy()
    {
        instance = null;
    }
    /// <summary>
    /// A failing update is logged and the loop goes on, because the handle is released in finally
    /// and the next one is popped afterwards.
    /// </summary>
    void CheckMesh() 
    {
        if (data == System.IntPtr.Zero)
        {
            data = PopMesh();
        }
        var watch = Stopwatch.StartNew() ;
        while (data != System.IntPtr.Zero)
        {
            var vec3i = Vector3i.Zero;
            GetMeshPosition(data, ref vec3i);
            // The native position's x and z form the key, matching Index's (x, z) keys.
            try { UpdateMesh(new Vector2i(vec3i.x, vec3i.z), data); }
            catch (Exception e) { MyDebuger.Debuger.LogError(e); }
            finally
            {
                ReleaseMeshData(data);
            }
            data = System.IntPtr.Zero;
            if (watch.ElapsedMilliseconds > maxTime) { break; }
            data = PopMesh();
        }
        watch.Stop();


    }
    void Update() 
    {
        CheckMesh();
    }
}
