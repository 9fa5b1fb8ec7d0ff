/*
 * Checks block and item placement, its refusals, and block removal by driving the game through
 * GameRun's Start, Play and Get, then reading world cells, backpack stock, achievement data and
 * Pref counters. Some tests use screen input scripted through Play. Others set CubeSelector's
 * Position and Direct and call OnClick or OnHold directly, so they can reach cells the fixed tap
 * point would miss. Pref values a test needs are written before Start.
 */
using System.Collections.Generic;
using UnityEngine;
using Voxel.Math;
using Voxel.World;
using Xunit;

namespace Game.Tests
{
    public class BlockTests : GameRun
    {
        // A tap on the world with a block in hand puts it beside the face tapped.
        [Fact]
        public void TapPlacesTheBlockInHand()
        {
            Start();
            var world = Get<UnityWorld>();
            var added = new List<Vector3i>();
            // Records every added cell, so the test can assert that exactly one placement happened
            // and where.
            world.OnBlockAdded += (w, e) => added.Add(e.position);
            Play("tap 640 500");
            var selector = Get<CubeSelector>();
            var cell = Assert.Single(added);
            // The new cell is the selected block's position offset by the tapped face's direction.
            Assert.Equal(selector.Position + selector.Direct, cell);
            Assert.Equal(1, world.Block[cell]);
            // Block 1's stock drops from 300 to 299 for the one block placed.
            Assert.Equal(299, Get<Backpack>().BlockCounts[1]);
            Assert.Equal(1, Get<Achievement>().Data.UseBlock);
            Assert.Equal(1, Pref.GetInt("UseBlockNum"));
        }

        // Plants and animals come from their own stock; with none left the buy dialog opens instead.
        [Fact]
        public void PlantsAndAnimalsArePlacedFromTheirStock()
        {
            // Slot 0 gets a plant and slot 1 an animal, each with a stock of 1 under its own Pref
            // key.
            Pref.SetString("Equip0", "Plant-xianhua");
            Pref.SetString("Equip1", "Animal-ji");
            Pref.SetInt("xianhua", 1);
            Pref.SetInt("ji", 1);
            Start();
            var selector = Get<CubeSelector>();
            Play("tap 640 500");
            // The plant is written into the world as a block value at the cell beside the tapped
            // face.
            Assert.Equal(80, Get<UnityWorld>().Block[selector.Position + selector.Direct]);
            Assert.Equal(0, Pref.GetInt("xianhua"));

            var actors = Get<ActorManager>();
            var before = actors.Actors.Count;
            Play("click Equip1", "tap 640 300");
            Assert.Equal(before + 1, actors.Actors.Count);
            Assert.Equal(1, Get<Achievement>().Data.PlaceAnimal);
            Assert.Equal(0, Pref.GetInt("ji"));

            // With the animal's stock at 0, a second tap adds no actor and opens the buy dialog
            // instead.
            Play("tap 640 300");
            Assert.Equal(before + 1, actors.Actors.Count);
            Assert.True(Get<BuyPlantAndAnimal>().gameObject.activeSelf);
        }

        // A block is not put where the player stands nor on a cell that holds one.
        [Fact]
        public void PlacingIsRefusedInsideThePlayerAndOnAnOccupiedCell()
        {
            Start();
            var world = Get<UnityWorld>();
            var player = Get<Player>();
            var selector = Get<CubeSelector>();
            // Flooring each coordinate gives the cell the player stands in, so -0.5 maps to -1,
            // not 0.
            var feet = new Vector3i(Mathf.FloorToInt(player.transform.position.x), Mathf.FloorToInt(player.transform.position.y), Mathf.FloorToInt(player.transform.position.z));
            // The cell six above the feet gets block 2 directly above it, so a placement aimed
            // there meets an occupied cell.
            var air = feet + new Vector3i(0, 6, 0);
            world.Block[air + Vector3i.Up] = 2;

            // Selecting the block under the feet with direction Up aims the placement at the feet
            // cell itself.
            selector.Position = feet + Vector3i.Down;
            selector.Direct = Vector3i.Up;
            selector.OnClick(player.gameObject, 0);
            // Direct is still Up, so this click aims at air + Up, which holds block 2.
            selector.Position = air;
            selector.OnClick(player.gameObject, 0);
            Assert.Equal(0, world.Block[feet]);
            Assert.Equal(2, world.Block[air + Vector3i.Up]);
            // Neither refused click spends anything, so the stock stays at its starting 300.
            Assert.Equal(300, player.Backpack.BlockCounts[1]);

            // Once the cell is cleared, the same click places block 1, which shows the earlier
            // refusal came from the occupant and not from the spot.
            world.Block[air + Vector3i.Up] = 0;
            selector.OnClick(player.gameObject, 0);
            Assert.Equal(1, world.Block[air + Vector3i.Up]);
        }

        // A long press on a block removes it and counts for the daily quest.
        [Fact]
        public void HoldRemovesTheBlock()
        {
            Start();
            var world = Get<UnityWorld>();
            var removed = new List<Vector3i>();
            world.OnBlockRemoved += (w, e) => removed.Add(e.position);
            // A hold at the point the tap tests use, lasting 30.
            Play("hold 640 500 30");
            Assert.Single(removed);
            Assert.Equal(0, world.Block[removed[0]]);
            Assert.Equal(1, Pref.GetInt("RecoverBlockNum"));
        }

        // A hold leaves a building's ghost cell and a plant alone.
        [Fact]
        public void HoldLeavesGhostCellsAndPlants()
        {
            Start();
            var world = Get<UnityWorld>();
            var player = Get<Player>().gameObject;
            var selector = Get<CubeSelector>();
            var cell = new Vector3i(3, 100, 3);
            // A Ghost cell and a solid cell flagged InPlant each get block 5 and a hold. Neither
            // may lose it.
            foreach (var state in new[] { BlockState.Ghost, BlockState.Solid | BlockState.InPlant })
            {
                world.Block[cell] = 5;
                world.State[cell] = state;
                selector.Position = cell;
                selector.OnHold(player, 0);
                Assert.Equal(5, world.Block[cell]);
            }
            // Neither refused hold counts toward the removal counter.
            Assert.Equal(0, Pref.GetInt("RecoverBlockNum"));
        }
    }
}
