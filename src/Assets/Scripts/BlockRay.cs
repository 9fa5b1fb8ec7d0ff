/*
 * Finds voxels along a ray by walking it cell by cell with VoxelRaycast.Raycast and reading each
 * cell from native chunk data through Dll.Instance, so Dll.Start must have run first. Raycast
 * reports the first solid cell, RaycastEmpty the first open cell, and the two RaycastAll overloads
 * gather solid cells into a list. Every callback skips cells outside 0..Config.ChunkY-1 and cells
 * whose chunk is missing or not Ready. A cell counts as solid when its block id is nonzero and it
 * lacks the RayTracing state flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Voxel;
using Voxel.Math;
using Voxel.World;

public class BlockRay
{
    /// <summary>
    /// Returns true and the hit cell when the walk meets a solid cell within distance; with no hit,
    /// block is the zero vector, so callers must test the return value first.
    /// </summary>
    public static bool Raycast(Ray ray, out Vector3i block, float distance, bool ignoreTrigger = false)
    {
        // The lambda can only return a bool, so these captured locals carry the hit out of it.
        bool collision = false;
        Vector3 resultBlock = new Vector3();

        VoxelRaycast.Raycast(ray, distance, (b, face) =>
        {
            if (b.y < 0 || b.y >= Config.ChunkY)
                return false;

            // chunkPos is subtracted from x and z to get the chunk-local index, while y is used as
            // is because the height check above keeps it inside the column; for example, if
            // ToChunkPos gives (32, -16) for cell (35, 10, -3), the local index is (3, 10, 13).
            Vector2i chunkPos = b.ToChunkPos();
            IntPtr c = Dll.Instance.GetChunk(b.x, b.y, b.z);
            if (c == IntPtr.Zero)
                return false;

            var chunk = new Voxel.World.Chunk(c);
            if (!chunk.Ready)
                return false;

            byte blockId = chunk.GetBlock(b.x - chunkPos.x, b.y, b.z - chunkPos.y);
            var state = chunk.GetState(b.x - chunkPos.x, b.y, b.z - chunkPos.y);

            if (blockId != 0 && !GameUtils.HasFlag(state, BlockState.RayTracing))
            {
                // With ignoreTrigger, a solid trigger cell gets the same false result as an empty
                // cell.
                if (ignoreTrigger && GameUtils.HasFlag(state, BlockState.Trigger))
                    return false;

                resultBlock = b;
                collision = true;
                return true;
            }
            return false;
        });
        block = (Vector3i)resultBlock;
        return collision;
    }

    /// <summary>
    /// Reports the first cell that is empty (id 0) or carries RayTracing; cells outside the height
    /// range or in missing or unready chunks are never reported.
    /// </summary>
    public static bool RaycastEmpty(Ray ray, out Vector3i block, float distance, bool ignoreTrigger = false)
    {
        bool collision = false;
        Vector3 resultBlock = new Vector3();

        VoxelRaycast.Raycast(ray, distance, (b, face) =>
        {
            if (b.y < 0 || b.y >= Config.ChunkY)
                return false;

            Vector2i chunkPos = b.ToChunkPos();

            IntPtr c = Dll.Instance.GetChunk(b.x, b.y, b.z);
            if (c == IntPtr.Zero)
                return false;

            var chunk = new Voxel.World.Chunk(c);
            if (!chunk.Ready)
                return false;

            byte blockId = chunk.GetBlock(b.x - chunkPos.x, b.y, b.z - chunkPos.y);
            var state = chunk.GetState(b.x - chunkPos.x, b.y, b.z - chunkPos.y);

            if (blockId != 0 && !GameUtils.HasFlag(state, BlockState.RayTracing))
            {
                // A solid trigger cell under ignoreTrigger makes the lambda return true without
                // setting collision, so it is never reported; other solid cells return false.
                if (ignoreTrigger && GameUtils.HasFlag(state, BlockState.Trigger))
                    return true;
                return false;
            }

            collision = true;
            resultBlock = b;
            return true;
        });

        block = (Vector3i)resultBlock;
        return collision;
    }

    /// <summary>
    /// Fills a caller-owned list, cleared first, with each solid cell in the order the callback
    /// sees them; a null list throws NullReferenceException before any work.
    /// </summary>
    public static void RaycastAll(List<Vector3i> list, Ray ray, float distance, bool ignoreTrigger = false)
    {
        if (list == null) throw new System.NullReferenceException();

        list.Clear();

        VoxelRaycast.Raycast(ray, distance, (b, face) =>
        {
            if (b.y < 0 || b.y >= Config.ChunkY)
                return false;

            Vector2i chunkPos = b.ToChunkPos();
            IntPtr c = Dll.Instance.GetChunk(b.x, b.y, b.z);
            if (c == IntPtr.Zero)
                return false;

            var chunk = new Voxel.World.Chunk(c);
            if (!chunk.Ready)
                return false;
            byte block = chunk.GetBlock(b.x - chunkPos.x, b.y, b.z - chunkPos.y);
            var state = chunk.GetState(b.x - chunkPos.x, b.y, b.z - chunkPos.y);

            // Unlike Raycast, the lambda returns false even after adding a cell.
            if (block != 0)
            {
                if (!GameUtils.HasFlag(state, BlockState.RayTracing))
                {
                    if (!ignoreTrigger || !GameUtils.HasFlag(state, BlockState.Trigger))
                        list.Add(b);
                }
                return false;
            }
            return false;
        });
    }

    /// <summary>
    /// Same filtering as the list overload, but allocates and returns a new list on every call.
    /// </summary>
    public static List<Vector3i> RaycastAll(Ray ray, float distance, bool ignoreTrigger = false)
    {
        List<Vector3i> list = new List<Vector3i>();
        VoxelRaycast.Raycast(ray, distance, (b, face) =>
        {
            if (b.y < 0 || b.y >= Config.ChunkY)
                return false;

            Vector2i chunkPos = b.ToChunkPos();
            IntPtr c = Dll.Instance.GetChunk(b.x, b.y, b.z);
            if (c == IntPtr.Zero)
                return false;

            var chunk = new Voxel.World.Chunk(c);
            if (!chunk.Ready)
                return false;
            byte block = chunk.GetBlock(b.x - chunkPos.x, b.y, b.z - chunkPos.y);
            var state = chunk.GetState(b.x - chunkPos.x, b.y, b.z - chunkPos.y);

            if (block != 0)
            {
                if (!GameUtils.HasFlag(state, BlockState.RayTracing))
                {
                    if (!ignoreTrigger || !GameUtils.HasFlag(state, BlockState.Trigger))
                        list.Add(b);
                }
                return false;
            }
            return false;
        });

        return list;
    }
}
