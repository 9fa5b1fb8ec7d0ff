/*
 * Shows a BuildingInfo as a scaled model. Assigning Building copies its block grid into a byte
 * buffer, hides the renderer and asks the native mesher for a mesh. ReceiveMesh then centres the
 * vertices on the origin, scales the object uniformly to fit the Bounds collider, shows the
 * renderer again and raises FinishLoading.
 */
using System;
using System.Linq;
using UnityEngine;
using Voxel.Module.Building;
using Libs.Unity.Attributes;
using Voxel.Math;
using System.Runtime.CompilerServices;
using MyDebuger;
using Libs;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class BuildingDisplayer : YcBehaviour
{
    [Serializable]
    public class FinalBuilding
    {
        public int[] size;
        public int[] blocks;
    }

    public event Action<BuildingDisplayer> FinishLoading;
    private MeshFilter filter;
    public Collider Bounds;
    public CubeGrid Grid;
    /// <summary>
    /// Kept in a field so the delegate handed to native code stays reachable after UpdateBuilding
    /// returns.
    /// </summary>
    DllLoader.GraphicReceiver _callback;
    BuildingInfo _building;
    

    public BuildingInfo Building
    {
        get
        {
            return _building;
        }
        set
        {
            _building = value;
            UpdateBuilding();
        }
    }

    public void UpdateBuilding(bool updateCube = true)
    {
        try
        {
            var buildingBlocks = _building.Data.Blocks;
            var blocks = new byte[buildingBlocks.Length];
            
            // The count for BlockCopy is in bytes: the product of the three grid lengths.
            Buffer.BlockCopy(buildingBlocks, 0, blocks, 0, 1 * buildingBlocks.GetLength(0) * buildingBlocks.GetLength(1) * buildingBlocks.GetLength(2));

            // The renderer stays hidden until ReceiveMesh has built and scaled the new mesh.
            GetComponent<MeshRenderer>().enabled = false;
            _callback = new DllLoader.GraphicReceiver(ReceiveMesh);
            Dll.Instance.GenerateCustomMesh(blocks, buildingBlocks.GetLength(0), buildingBlocks.GetLength(1), buildingBlocks.GetLength(2), _callback);
        }
        catch (Exception e)
        {
            Debuger.LogError(e);
        }
    }

    protected override void Awake()
    {
        if (filter == null)
            filter = GetComponent<MeshFilter>();
    }

    //生成整个方块的网格
    [MethodImpl(MethodImplOptions.Synchronized)]
    private void ReceiveMesh(Vector2i xy, IntPtr data)
    {
        // Synchronized lets only one thread at a time run this method on an instance. The offset
        // is half the grid size, so an 8×4×6 grid gives (4, 2, 3) and the model's centre moves to
        // the local origin.
        var buildingBlocks = _building.Data.Blocks;
        Vector3 offset = new Vector3(buildingBlocks.GetLength(0) / 2.0f,
                buildingBlocks.GetLength(1) / 2.0f,
                buildingBlocks.GetLength(2) / 2.0f);

        int size = Dll.Instance.GetVertexCount(data, 0);
        RawMeshData srf = new RawMeshData(size);
        srf.elementCount = Dll.Instance.PeekMesh(data, 0, srf.Ptr);
        for (int i = 0; i < size; i++)
        {
            srf.vertices[i] -= offset;
        }

        size = Dll.Instance.GetVertexCount(data, 1);
        RawMeshData liquid = new RawMeshData(size);
        liquid.elementCount = Dll.Instance.PeekMesh(data, 1, liquid.Ptr);
        for (int i = 0; i < size; i++)
        {
            liquid.vertices[i] -= offset;
        }

        if (filter == null)
        {
            filter = GetComponent<MeshFilter>();
        }

        if (filter.mesh == null)
        {
            filter.mesh = new Mesh();
        }

        Mesh mesh = filter.mesh;

        RawMeshData.ToMesh(mesh, srf, liquid);

        mesh.RecalculateBounds();
        // Scale is reset before measuring. The collider's world size divided by its lossy scale
        // gives its unscaled size, and the smallest ratio fits every axis: a 2×2×2 box with an
        // 8×4×6 mesh gives min(0.25, 0.5, 0.33) = 0.25.
        transform.localScale = Vector3.one;
        var boxSize = Bounds.bounds.size;
        boxSize.Scale(new Vector3(1 / Bounds.transform.lossyScale.x, 1 / Bounds.transform.lossyScale.y,
            1 / Bounds.transform.lossyScale.z));
        var meshSize = mesh.bounds.size;
        var scale = Mathf.Min(Mathf.Min(boxSize.x / meshSize.x, boxSize.y / meshSize.y), boxSize.z / meshSize.z);
        transform.localScale = new Vector3(scale, scale, scale);
        srf.Dispose();
        liquid.Dispose();

        GetComponent<MeshRenderer>().enabled = true;
        // FinishLoading is raised only after the mesh is built and scaled.
        if (FinishLoading != null)
        {
            FinishLoading(this);
        }
    }
}
