using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Play;
using UnityEngine;
using Voxel.Math;
using Voxel.Module.Building;
using Voxel.World;
using Xunit;

namespace Game.Tests
{
    public class VoxelTests : GameRun
    {
        static readonly Vector3 Down = new Vector3(0, -1, 0), East = new Vector3(1, 0, 0);

        // J26: in the running game the building models are loaded, a ray down a column hits its top cell, a cloud hangs
        // over the start, and collision boxes stand on the solid cells around the player.
        [Fact]
        public void ModelsRaysCloudsAndCollisionBoxesWorkInTheGame()
        {
            Start();
            Assert.All(Get<BuildingManager>().Repertory.Buildings, b => Assert.True(b.Data.Count > 0));
            var world = Get<UnityWorld>();
            // The cell under the player's feet.
            var ground = Get<Player>().collider.bounds.min.ToWorldPosition() + Vector3i.Down;
            Vector3i hit;
            // Straight down through the cell's centre, from y 120 with a reach of 200.
            Assert.True(BlockRay.Raycast(new Ray(new Vector3(ground.x + 0.5f, 120, ground.z + 0.5f), Down), out hit, 200));
            Assert.Equal(ground, hit);

            var cloud = Get<Cloud>();
            Assert.Equal(Get<CloudManager>().Height, cloud.transform.position.y);
            Assert.True(cloud.GetComponent<MeshFilter>().mesh.vertexCount > 0);

            var boxes = UnityEngine.Object.FindObjectsOfType(typeof(BoxCollider)).Cast<BoxCollider>()
                .Where(b => b.name.StartsWith("PhysicBlock")).Select(b => b.transform.position.ToWorldPosition()).ToList();
            Assert.Contains(ground, boxes);
            // Boxes stand only on solid cells.
            Assert.All(boxes, b => Assert.True(world.State[b].HasFlag(BlockState.Solid)));
        }

        // BlockRay: rays pass RayTracing cells and stop at Trigger cells unless told to ignore them; RaycastEmpty finds
        // the first air cell, and nothing when a Trigger cell it ignores or its reach comes first.
        [Fact]
        public void BlockRayHonoursRayTracingAndTriggerCells()
        {
            Start();
            var world = Get<UnityWorld>();
            // Row y 100, z 3: x 2 lets rays pass, x 4 is a trigger, x 5 is plain solid.
            Put(world, 2, BlockState.Solid | BlockState.RayTracing);
            Put(world, 4, BlockState.Solid | BlockState.Trigger);
            Put(world, 5, BlockState.Solid);
            // From the centre of cell x 0, eastward along the row.
            var ray = new Ray(new Vector3(0.5f, 100.5f, 3.5f), East);
            Vector3i hit;
            Assert.True(BlockRay.Raycast(ray, out hit, 10));
            // Cell 2 is passed and the trigger at 4 stops the ray.
            Assert.Equal(new Vector3i(4, 100, 3), hit);
            Assert.True(BlockRay.Raycast(ray, out hit, 10, true));
            // Told to ignore triggers, the ray goes on to 5.
            Assert.Equal(new Vector3i(5, 100, 3), hit);
            var all = new List<Vector3i>();
            BlockRay.RaycastAll(all, ray, 10, true);
            // The passed cell at 2 is not listed either.
            Assert.Equal(new[] { new Vector3i(5, 100, 3) }, all);

            // Starting inside the trigger cell at 4.
            var row = new Ray(new Vector3(4.5f, 100.5f, 3.5f), East);
            Assert.True(BlockRay.RaycastEmpty(row, out hit, 10));
            // After 4 and 5 the first air cell is 6.
            Assert.Equal(new Vector3i(6, 100, 3), hit);
            Assert.False(BlockRay.RaycastEmpty(row, out hit, 10, true));
            // A reach of 1 ends before cell 6.
            Assert.False(BlockRay.RaycastEmpty(row, out hit, 1));
        }

        // VoxelRaycast walks the cells a ray crosses, each with the face it enters by (none for the first), within the radius.
        [Fact]
        public void VoxelRaycastGivesEachCellWithItsEntryFace()
        {
            var cells = new List<Vector3i>();
            // The direction has unit length and the radius is 3. The ray crosses x 1 at t 0.625, y
            // 0 at 0.833, x 2 at 1.875 and y -1 at 2.5, so there are five cells. Entering eastward
            // gives face (-1,0,0) and entering downward gives (0,1,0). Returning false keeps the
            // walk going.
            VoxelRaycast.Raycast(new Ray(new Vector3(0.5f, 0.5f, 0.5f), new Vector3(0.8f, -0.6f, 0)), 3, (b, face) =>
            {
                cells.Add(b);
                cells.Add(face);
                return false;
            });
            Assert.Equal(new[] { V(0, 0, 0), V(0, 0, 0), V(1, 0, 0), V(-1, 0, 0), V(1, -1, 0), V(0, 1, 0),
                V(2, -1, 0), V(-1, 0, 0), V(2, -2, 0), V(0, 1, 0) }, cells);
        }

        // A MagicaVoxel model (z up) becomes [x, height, depth], its colours turned into block ids by the model's remap XML.
        [Fact]
        public void VoxModelLoadsThroughItsRemap()
        {
            // The size is 2 by 3 by 4 with z up. There are two voxels: (1,2,3) with colour 9 and
            // (0,0,0) with colour 5. The RGBA palette is 256 colours of 4 bytes.
            var model = Chunk("SIZE", Ints(2, 3, 4)).Concat(Chunk("XYZI", Ints(2).Concat(new byte[] { 1, 2, 3, 9, 0, 0, 0, 5 }).ToArray()))
                .Concat(Chunk("RGBA", new byte[1024])).ToArray();
            var vox = Path.Combine(Application.persistentDataPath, "model.vox");
            // The "VOX " magic, version 150, then a MAIN chunk whose only part is its children.
            File.WriteAllBytes(vox, Encoding.ASCII.GetBytes("VOX ").Concat(Ints(150)).Concat(Chunk("MAIN", new byte[0], model)).ToArray());
            // Colour 9 is remapped to block 3; colour 5 has no entry and stays 5.
            new VoxUtils().WriteReflects(vox, new[] { new VoxUtils.BlockReflect { real = 9, current = 3 } });

            var blocks = VoxUtils.LoadVolume(vox);
            Assert.Equal(new[] { 2, 4, 3 }, new[] { blocks.GetLength(0), blocks.GetLength(1), blocks.GetLength(2) });
            // Voxel (1,2,3) lands at [x 1, height 3, depth 2].
            Assert.Equal(3, blocks[1, 3, 2]);
            Assert.Equal(5, blocks[0, 0, 0]);
            // Only the two voxels are set.
            Assert.Equal(2, blocks.Cast<byte>().Count(b => b != 0));
        }

        // The tutorial's world, a fast volume, is stamped into the world cell for cell.
        [Fact]
        public void FastVolumeWorldIsStampedCellForCell()
        {
            Start(Scenes.Tutorial, 2);
            var world = Get<UnityWorld>();
            var volume = VoxUtils.LoadFastVolume(world.WorldData.bytes);
            // Every differing cell is listed, so a failure shows where.
            var wrong = from x in Enumerable.Range(0, volume.GetLength(0)) from y in Enumerable.Range(0, volume.GetLength(1))
                        from z in Enumerable.Range(0, volume.GetLength(2))
                        where world.Block[x, y, z] != volume[x, y, z] select new Vector3i(x, y, z);
            Assert.Empty(wrong);
        }

        // A block at x, 100, 3.
        static void Put(UnityWorld world, int x, BlockState state)
        {
            world.Block[x, 100, 3] = 1;
            world.State[x, 100, 3] = state;
        }

        static Vector3i V(int x, int y, int z)
        {
            return new Vector3i(x, y, z);
        }

        static byte[] Ints(params int[] values)
        {
            return values.SelectMany(BitConverter.GetBytes).ToArray();
        }

        // A .vox chunk: id, content size, children size, content, children.
        static byte[] Chunk(string id, byte[] content, byte[] children = null)
        {
            // With no children the children size field reads 0.
            children = children ?? new byte[0];
            return Encoding.ASCII.GetBytes(id).Concat(Ints(content.Length, children.Length)).Concat(content).Concat(children).ToArray();
        }
    }
}
