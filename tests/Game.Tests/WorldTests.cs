using System.Linq;
using UnityEngine;
using Voxel.Math;
using Xunit;

namespace Game.Tests
{
    public class WorldTests : GameRun
    {
        [Fact]
        public void ChunksStreamAroundThePlayerAndGetMeshes()
        {
            Start();
            var world = Get<UnityWorld>();
            var player = Get<Player>();
            var chunks = Object.FindObjectsOfType(typeof(Chunk)).Cast<Chunk>().Where(c => c.gameObject.activeInHierarchy).ToList();
            Assert.NotEmpty(chunks);
            Assert.Contains(chunks, c => c.Opaque.mesh.vertexCount > 0);
            var under = new Vector3i((int)player.transform.position.x, 0, (int)player.transform.position.z);
            Assert.NotEqual(0, world.Block[under]);
        }
    }
}
