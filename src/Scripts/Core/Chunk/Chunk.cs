using UnityEngine;

/// <summary>The chunk object that ChunkManager pools: it shows one native chunk through its three meshes.</summary>
public class Chunk : MonoBehaviour
{
    public enum ChunkState
    {
        Created,
        Ready,
        Died,
    }

    public UnityWorld World;
    public Voxel.World.Chunk Data;
    public ChunkState State;
    // Inside the area around the actors (ActorManager.UpdateArea); inactive chunks are removed unless locked.
    public bool Active;
    public bool Lock;
    public MeshFilter Opaque;
    public MeshFilter AlphaTest;
    public MeshFilter Transparent;

    public void Init()
    {
        var position = Data.Position;
        transform.position = new Vector3(position.x, 0, position.y);
    }

    public void Save()
    {
        var position = Data.Position;
        Dll.Instance.SaveChunk(position.x, position.y);
    }
}
