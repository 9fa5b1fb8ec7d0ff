/// <summary>
/// Names the chunk lifecycle notifications: creation, readiness, update and removal.
/// </summary>
public enum ChunkEvent
{
    ChunkCreated,
    ChunkReady,
    ChunkUpdate,
    ChunkRemove,
}
