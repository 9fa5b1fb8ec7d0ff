using System;
using UnityEngine;
using Voxel.Math;
using Voxel.World;

/// <summary>One cloud tile of CloudManager.Size cells square, where the manager's noise is above Threshold.</summary>
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class Cloud : MonoBehaviour
{
    // Any opaque block (its faces inside the cloud are left out); the cloud's material does not use the block sprites.
    const byte CloudBlock = BlockInfo.JIYAN;
    public static float Threshold;
    // Clouds are hidden while this is false (the map is open).
    public static bool Enable = true;
    public CloudManager Manager;
    // The tile's first cell, in cells of the cloud grid.
    public Vector2i Pos;

    void Start()
    {
        int size = Manager.Size, height = CloudManager.H;
        var cells = CloudManager.CloudArray;
        for (var x = 0; x < size; x++)
        {
            for (var z = 0; z < size; z++)
            {
                var cloud = Manager.Noise.GetNoise((Pos.x + x) / (float)size, (Pos.y + z) / (float)size) > Threshold;
                for (var y = 0; y < height; y++)
                {
                    cells[(x * height + y) * size + z] = cloud ? CloudBlock : (byte)0;
                }
            }
        }
        Dll.Instance.GenerateCustomMesh(cells, size, height, size, ReceiveMesh);
    }

    void ReceiveMesh(Vector2i xy, IntPtr data)
    {
        var cloud = new RawMeshData(Dll.Instance.GetVertexCount(data, 0));
        Dll.Instance.PeekMesh(data, 0, cloud.Ptr);
        cloud.ToMesh(GetComponent<MeshFilter>().mesh);
        cloud.Dispose();
    }

    void Update()
    {
        GetComponent<MeshRenderer>().enabled = Enable;
    }
}
