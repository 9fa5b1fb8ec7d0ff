using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Voxel.Math;
using Voxel.World;
using Voxel.World.Block;
using Xunit;

namespace Game.Tests
{
    public class WorldTests : GameRun
    {
        // J1: the chunks around the player are chunk objects with meshes, their cells are readable, and the area follows the player.
        [Fact]
        public void ChunksStreamAroundThePlayerAndGetMeshes()
        {
            Start();
            var world = Get<UnityWorld>();
            var chunks = Get<ChunkManager>();
            var player = Get<Player>();
            // Chunk (0, 0) is the one the player starts in.
            var own = (Chunk)chunks.Index[new Vector2i(0, 0)].Target;
            Assert.True(own.gameObject.activeInHierarchy);
            Assert.True(own.Opaque.mesh.vertexCount > 0);
            var feet = player.collider.bounds.min.ToWorldPosition();
            // Block 0 is empty: the cell under the feet must be solid ground and the feet cell
            // itself free.
            Assert.NotEqual(0, world.Block[feet + Vector3i.Down]);
            Assert.True(world.State[feet + Vector3i.Down].HasFlag(BlockState.Solid));
            Assert.Equal(0, world.Block[feet]);

            // Moved two chunks east (as the map's teleport moves it), the area is loaded there and dropped behind.
            var area = chunks.Index.Keys.Select(c => c + new Vector2i(2 * Voxel.Config.ChunkX, 0)).ToList();
            // Keys are in world units, so two chunks east adds 2 * ChunkX to x, and the expected
            // area is the old keys shifted the same way.
            player.transform.position += new Vector3(2 * Voxel.Config.ChunkX, 0, 0);
            Play("frames 2");
            // SetEquals also fails if a chunk left behind is still loaded.
            Assert.True(new HashSet<Vector2i>(area).SetEquals(chunks.Index.Keys));
        }

        // The chunks keep their cells in the world's save files: a placed block is there again after a restart.
        [Fact]
        public void PlacedBlockComesBackAfterARestart()
        {
            Start();
            var cell = new Vector3i(5, 100, 5);
            Get<UnityWorld>().AddBlock(cell, 2);
            Restart();
            var world = Get<UnityWorld>();
            Assert.Equal(2, world.Block[cell]);
            // The id and its state both come back from the save files, the state being the
            // definition's for id 2.
            Assert.Equal(BlockDef.List[2].State, world.State[cell]);
        }
    }
}
