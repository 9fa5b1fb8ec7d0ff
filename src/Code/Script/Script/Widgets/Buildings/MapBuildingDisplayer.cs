/*
 * Previews a building's block grid on the map. UpdateBuilding sends the grid to the native mesher
 * with ReceiveMesh as the callback, then places the preview. UpdatePosition sets the preview on
 * the highest solid block of its chunk column, works out the rotated footprint as Bounds, asks the
 * building manager whether that footprint is available, and tints the material through CanBuild.
 * Rotation is in degrees around the vertical axis, and Position is the grid's unrotated minimum
 * corner in world units.
 */
using System;
using UnityEngine;
using Libs.Unity.Attributes;
using Voxel.Math;
using Voxel.Module.Building;
using Voxel.World;
using Libs;
using MyDebuger;

public class MapBuildingDisplayer : YcBehaviour
{
    [MonoBean]
    UnityWorld _world;
    [MonoBean]
    BuildingManager _buildingManager;
    public BoxCollider Collider;
    /// <summary>
    /// Building grid indexed [x, y, z]; its three lengths give the size used for both the mesh and
    /// the footprint.
    /// </summary>
    public byte[,,] Blocks;
    public Color RightColor;
    public Color WrongColor;
    public Transform Center;
    
    bool _canBuild;
    public int Rotation;
    string _building;
    public Vector3 Position;
    Transform _transform;
    public Bounds Bounds;

    public bool CanBuild
    {
        get 
        {
            return _canBuild;
        }
        set
        {
            _canBuild = value;
            // Setting the flag also recolours the material: RightColor when the building can be
            // placed, WrongColor otherwise.
            GetComponent<MeshRenderer>().material.color = value ? RightColor : WrongColor;
        }
    }

    public void Start()
    {
        CanBuild = false;
        Collider = GetComponent<BoxCollider>();
    }

    public void UpdatePosition(bool align)
    {
        if (Blocks == null)
        {
            return;
        }
        Vector3i size = new Vector3i(this.Blocks.GetLength(0), 
                this.Blocks.GetLength(1), this.Blocks.GetLength(2));
        // Rotating the size vector and taking absolute values gives the footprint after rotation;
        // a 4×3×2 grid at 90 degrees covers about 2×3×4.
        Vector3 boundSize = Quaternion.Euler(0, this.Rotation, 0) * size;
        boundSize = new Vector3(Mathf.Abs(boundSize.x), Mathf.Abs(boundSize.y), Mathf.Abs(boundSize.z));
        
        Vector3i center = GameUtils.ObjectToWorld(this.Position);
        Voxel.World.Chunk chunk = _world.World.GetChunk(center.x, center.y, center.z);
        // If the chunk is not ready, the method returns and Position and Bounds keep their
        // previous values.
        if (!chunk.Ready)
        {
            return;
        }
        int x = center.x - chunk.Position.x + size.x / 2,
                    y,
                    z = center.z - chunk.Position.y + size.z / 2;
        // The column is scanned from the top down for the first non-zero block. The y++ puts the
        // base one block above it, or at 0 when the column is empty, since the loop then ends at
        // -1.
        for (y = Voxel.Config.ChunkY - 1; y >= 0; y--)
        {
            if (chunk.GetBlock(x, y, z) != 0)
            {
                break;
            }
        }
        y++;
        center.y = y;
        this.Position.y = y;

        // position is the centre of the unrotated grid; subtracting half the rotated footprint
        // gives the footprint's minimum corner.
        Vector3 position = this.Position + new Vector3(size.x / 2.0f, 0, size.z / 2.0f);
        Vector3i localPosition = GameUtils.ObjectToWorld(position - new Vector3(boundSize.x / 2.0f, 0, boundSize.z / 2.0f));
        Bounds = new Bounds {min = localPosition, max = localPosition + boundSize};
        CanBuild = _buildingManager.Available(Bounds);
        // With align, the centre snaps to the centre of the whole-block Bounds and the object is
        // offset by half the grid size and rotated around it; without it, the object is rotated
        // around the unsnapped centre at Position.
        if (align)
        {
            Center.position = new Vector3(Bounds.center.x, Position.y, Bounds.center.z);
            transform.position = Center.position - new Vector3(size.x / 2.0f, 0, size.z / 2.0f);
            transform.rotation = Quaternion.identity;
            transform.RotateAround(Center.position, Vector3.up, this.Rotation);
        }
        else
        {
            Center.position = (position);
            transform.position = Position;
            transform.rotation = Quaternion.identity;
            transform.RotateAround(Center.position, Vector3.up, this.Rotation);
        }
    }

    public void UpdateBuilding()
    {
        if (Blocks == null)
        {
            return;
        }
        try
        {
            var blocks = new byte[Blocks.Length];

            for (int x = 0; x < Blocks.GetLength(0); x++)
            {
                for (int z = 0; z < Blocks.GetLength(2); z++)
                {
                    blocks[x * Blocks.GetLength(2) * Blocks.GetLength(1) + 0 * Blocks.GetLength(1) + z] = Blocks[x, 0, z];
                }
            }
            Debuger.Log("SIZE:" + new Vector3i(Blocks.GetLength(0), Blocks.GetLength(1), Blocks.GetLength(2)));
            // The mesher gets the flat buffer and the three grid lengths, and delivers its result
            // to ReceiveMesh.
            Dll.Instance.GenerateCustomMesh(blocks, Blocks.GetLength(0), Blocks.GetLength(1), Blocks.GetLength(2), new DllLoader.GraphicReceiver(ReceiveMesh));
            // Placement uses only Blocks and Rotation, not the received mesh.
            UpdatePosition(true);
        }
        catch (Exception e)
        {
            // Any exception from the copy, the mesh request or the placement is logged and not
            // rethrown.
            Debuger.LogError(e);
        }
    }

    void ReceiveMesh(Vector2i xy, IntPtr data)
    {

        // Each buffer is sized by the vertex count the native data reports: group 0 fills srf and
        // group 1 fills liquid.
        int size = Dll.Instance.GetVertexCount(data, 0);
        RawMeshData srf = new RawMeshData(size);
        Dll.Instance.PeekMesh(data, 0, srf.Ptr);

        size = Dll.Instance.GetVertexCount(data, 1);
        RawMeshData liquid = new RawMeshData(size);
        Dll.Instance.PeekMesh(data, 1, liquid.Ptr);

        var filter = GetComponent<MeshFilter>();
        if (filter.mesh == null)
        {
            filter.mesh = new Mesh();
        }

        Mesh mesh = filter.mesh;

        // Both buffers are merged into the filter's mesh, which is created on first use; the
        // buffers are disposed after copying.
        RawMeshData.ToMesh(mesh, srf, liquid);
        mesh.RecalculateBounds();


        srf.Dispose();
        liquid.Dispose();
    }
}
