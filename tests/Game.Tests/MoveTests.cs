using System.Linq;
using UnityEngine;
using Voxel.Math;
using Voxel.World;
using Xunit;
using MoveState = PlayerController.MoveState;

namespace Game.Tests
{
    // J17 moving, J18 camera, J19 map and teleport, J20 animals and villagers.
    public class MoveTests : GameRun
    {
        static bool Solid(Vector3i cell)
        {
            // A cell is solid when its state has the Solid bit set.
            return (Get<UnityWorld>().State[cell] & BlockState.Solid) != 0;
        }

        // The cells that the bounds overlap, none of them solid.
        static bool InAir(Bounds b)
        {
            // The 0.01 inset keeps a box that only touches a cell face out of that cell: with
            // max.x = 2.0 the last x is floor(1.99) = 1.
            for (var x = Mathf.FloorToInt(b.min.x + 0.01f); x <= Mathf.FloorToInt(b.max.x - 0.01f); x++)
                for (var y = Mathf.FloorToInt(b.min.y + 0.01f); y <= Mathf.FloorToInt(b.max.y - 0.01f); y++)
                    for (var z = Mathf.FloorToInt(b.min.z + 0.01f); z <= Mathf.FloorToInt(b.max.z - 0.01f); z++)
                        if (Solid(new Vector3i(x, y, z)))
                            return false;
            return true;
        }

        // The y just above the top solid cell of a column.
        static int Top(int x, int z)
        {
            // Scans down from the top of the column; with no solid cell above y = 0 it returns 1.
            var y = Voxel.Config.ChunkY - 1;
            while (y > 0 && !Solid(new Vector3i(x, y, z)))
            {
                y--;
            }
            return y + 1;
        }

        static Animal[] Animals()
        {
            return Object.FindObjectsOfType(typeof(Animal)).Cast<Animal>().ToArray();
        }

        [Fact]
        public void TheJoystickMovesThePlayerAndTheButtonsSwitchItsState()
        {
            Start();
            var player = Get<Player>();
            var controller = player.GetComponent<PlayerController>();
            var from = player.transform.position;
            Play("click Jump", "frames 3");
            // Within 3 frames the jump lifts the player more than 0.3.
            Assert.True(player.transform.position.y > from.y + 0.3f);

            // 30 frames let the player land before walking.
            Play("frames 30", "joy 0 1 60");
            // the camera looks along +z: the player walks that way over the hills, never inside a solid cell
            Assert.True(player.transform.position.z > from.z + 2);
            Assert.True(InAir(player.collider.bounds));

            Play("click Fly");
            Assert.Equal(MoveState.Fly, controller.State);
            Assert.True(Shown("飞行中"));
            Play("click Run");
            Assert.Equal(MoveState.Run, controller.State);
            Assert.True(Shown("奔跑中"));
            Assert.False(Shown("飞行中"));
            Play("click Run");
            Assert.Equal(MoveState.Walk, controller.State);
            Assert.False(Shown("奔跑中"));
        }

        [Fact]
        public void ThePlayerStopsAtAWall()
        {
            Start();
            var world = Get<UnityWorld>();
            var player = Get<Player>();
            var ground = Top(0, 0);
            // A wall five cells wide in the plane z = 2, from 3 below the ground to 5 above it.
            for (var x = -2; x <= 2; x++)
                for (var y = ground - 3; y < ground + 6; y++)
                    world.AddBlock(new Vector3i(x, y, 2), 3);
            Play("joy 0 1 45");
            var box = player.collider.bounds;
            // The player's box stops on the wall's near face, within 0.1 of z = 2.
            Assert.True(box.max.z > 1.9f && box.max.z <= 2);
            Assert.True(InAir(box));
        }

        [Fact]
        public void RunningIsTwiceAsFastAsWalking()
        {
            Start();
            var player = Get<Player>();
            // At 120 the path is in the air, so the distance depends only on speed.
            var start = new Vector3(0.5f, 120, 0.5f);
            var walked = new float[2];
            for (var i = 0; i < 2; i++)
            {
                // high in the air nothing is in the way
                player.transform.position = start;
                Play("joy 0 1 10");
                walked[i] = player.transform.position.z - start.z;
                if (i == 0)
                {
                    Play("click Run");
                }
            }
            Assert.Equal(MoveState.Run, player.GetComponent<PlayerController>().State);
            Assert.True(walked[0] > 1);
            // Equal to 3 decimal places: running covers twice the walking distance in the same 10
            // frames.
            Assert.Equal(2 * walked[0], walked[1], 3);
        }

        [Fact]
        public void DraggingOrbitsTheCameraAndTheViewSwitchIsToastedAndSaved()
        {
            Start();
            var camera = Get<PersonCamera>();
            var look = camera.transform.forward;
            Play("drag 640 360 200 0 10");
            Assert.True((look - camera.transform.forward).magnitude > 0.1f);
            // a drag across the screen turns the view less than a full turn; none tips it past the vertical
            Play("frames 60");
            var x = camera.x;
            Play("drag 320 360 640 0 15", "frames 60");
            // A drag of 640 pixels turns camera.x by at least 90 and at most 360.
            Assert.InRange(camera.x - x, 90, 360);
            Play("drag 640 360 0 -700 15", "frames 60");
            // After a drag of 700 pixels down, the camera's up vector still points upward.
            Assert.True((camera.transform.rotation * Vector3.up).y > 0);

            Assert.True(camera.FirstPerson);
            Play("click CameraChange");
            Assert.False(camera.FirstPerson);
            Assert.True(Shown("切换到第二人称视图"));
            // The view is saved as 0 in PlayerPrefs; 1 is the default when nothing is saved.
            Assert.Equal(0, PlayerPrefs.GetInt("FirstPerson", 1));
            Assert.True(camera.SelfBody.activeSelf);
            Play("frames 70");
            Assert.False(Shown("切换到第二人称视图"));
        }

        [Fact]
        public void TheThirdPersonViewComesBackAfterARestart()
        {
            Start();
            Play("click CameraChange");
            Restart();
            var camera = Get<PersonCamera>();
            var input = Get<InputControllor>();
            Assert.False(camera.FirstPerson);
            Assert.True(camera.SelfBody.activeSelf);
            // In third person the input's ray reaches further by the camera's distance.
            Assert.Equal(camera.thridPersonDistance + Get<Player>().RaycastDist, input.RaycastDist);
            Play("click CameraChange");
            Assert.True(camera.FirstPerson);
            Assert.True(Shown("切换到第一人称视图"));
            Assert.False(camera.SelfBody.activeSelf);
            Assert.Equal(Get<Player>().RaycastDist, input.RaycastDist);
        }

        [Fact]
        public void TheMapPicksATargetAndTeleportingThereCostsGold()
        {
            Start();
            var player = Get<Player>();
            player.Backpack.Gold = 5000;
            Play("click MapButton", "tap 640 360", "frames 1");
            var map = Get<MapPanel>();
            var hint = map.Hint.transform.position;
            Assert.True(map.Hint.activeSelf);
            // The cost is the last word of the label.
            var cost = int.Parse(map.CostLabel.text.Split(' ').Last());
            Assert.True(cost >= 100);

            Play("click Go");
            Assert.False(map.gameObject.activeSelf);
            Assert.Equal(5000 - cost, player.Backpack.Gold);
            Assert.Equal(1, PlayerPrefs.GetInt("TransportNum"));
            Play("frames 30");
            // The player lands on the exact x and z of the map's hint.
            Assert.Equal(hint.x, player.transform.position.x);
            Assert.Equal(hint.z, player.transform.position.z);
            Assert.True(InAir(player.collider.bounds));

            Play("click MapButton", "click BackHome", "frames 30");
            Assert.False(map.gameObject.activeSelf);
            Assert.Equal(new Vector2(0, 0), new Vector2(player.transform.position.x, player.transform.position.z));
            // Home is column (0,0), with the feet on its top within 2 decimals.
            Assert.Equal(Top(0, 0), player.collider.bounds.min.y, 2);
        }

        [Fact]
        public void TeleportingWithoutEnoughGoldOpensTheGoldShop()
        {
            Start();
            var player = Get<Player>();
            var at = player.transform.position;
            Play("click MapButton", "tap 640 360", "click Go");
            // A new save has no gold: nothing is charged and the player does not move.
            Assert.Equal(0, player.Backpack.Gold);
            Assert.Equal(at, player.transform.position);
            Assert.True(Get<ShopPanel>().Coin.gameObject.activeInHierarchy);
            Assert.Equal(0, PlayerPrefs.GetInt("TransportNum"));
        }

        [Fact]
        public void AnimalsSpawnWanderCountTapsAndAreCulledFar()
        {
            Start("game", 150);
            var animals = Animals();
            Assert.NotEmpty(animals);
            var villagers = Object.FindObjectsOfType(typeof(AiPerson)).Cast<AiPerson>().ToArray();
            Assert.NotEmpty(villagers);
            var world = Get<UnityWorld>();
            var actors = Get<ActorManager>();
            // they stand at random columns of their chunks, not at the corner one; a villager's place is kept in world cells
            System.Func<Component, bool> offCorner = c => (c.transform.position.x % 16 + 16) % 16 > 1 || (c.transform.position.z % 16 + 16) % 16 > 1;
            Assert.Contains(animals, a => offCorner(a));
            Assert.Contains(villagers, v => offCorner(v));
            // Each villager stands within 2 of a position stored in npcPos.
            Assert.All(villagers, v => Assert.Contains(actors.npcPos, p => Vector2.Distance(p, new Vector2(v.transform.position.x, v.transform.position.z)) < 2));
            // a new one stands in the top block of its column, until it is lifted out
            for (var i = 0; i < 8; i++)
            {
                actors.CreateAnimal(world.Chunk[0, 0, 0]);
                // The last child of the manager is the animal just created.
                var cell = GameUtils.ToWorldPosition(actors.transform.GetChild(actors.transform.childCount - 1).position);
                Assert.Equal(0, world.Block[cell + Vector3i.Up]);
            }
            // (one that has begun to walk may be mid-jump: it is left out)
            foreach (var animal in animals.Where(a => a.Ground))
            {
                Assert.True(world.Chunk[animal.CurrentChunk].Ready);
                // it turns, so its bounds are not square: the cell at its feet, on the top block of its column (water too)
                var b = animal.collider.bounds;
                // Half a block above the bottom of the box lies in the feet cell.
                var feet = GameUtils.ToWorldPosition(new Vector3(b.center.x, b.min.y + 0.5f, b.center.z));
                Assert.False(Solid(feet));
                Assert.NotEqual(0, world.Block[feet - Vector3i.Up]);
            }

            // each idles a few seconds, then walks a few blocks
            var from = animals.Select(a => a.transform.position).ToArray();
            // An animal has walked once it has moved more than 1 in x plus z.
            System.Func<bool> walked = () => animals.Where((a, k) => Mathf.Abs(a.transform.position.x - from[k].x) + Mathf.Abs(a.transform.position.z - from[k].z) > 1).Any();
            // Waits up to 300 frames, in steps of 10.
            for (var i = 0; i < 30 && !walked(); i++)
            {
                Play("frames 10");
            }
            Assert.True(walked());

            // one animal on the ground where the player looks: a tap on it counts for the daily quest
            var target = animals[0];
            var look = Camera.main.ScreenPointToRay(new Vector3(640, 360));
            Vector3i ground;
            // The block under the screen centre, within 8 blocks.
            Assert.True(BlockRay.Raycast(look, out ground, 8));
            target.transform.position = GameUtils.ToBlockCenter(ground + Vector3i.Up);
            // the others step out of the tap's way, but one that stands with it: the nearest handles the tap alone
            var second = Animals().First(a => a != target);
            foreach (var other in Object.FindObjectsOfType(typeof(Creature)).Cast<Creature>().Where(c => c != target && c != second))
            {
                // Creatures lifted 50 up are out of the tap's path.
                other.transform.position += Vector3.up * 50;
            }
            second.transform.position = target.transform.position;
            var point = Camera.main.WorldToScreenPoint(target.collider.bounds.center);
            Play(string.Format("tap {0} {1}", point.x, point.y));
            Assert.Equal(1, PlayerPrefs.GetInt("InteractiveNum"));
            // taps pass the trigger boxes that creatures carry ahead of and above them (the "Checker" layer)
            Assert.Equal(0, Get<InputControllor>().Layers & 1 << LayerMask.NameToLayer("Checker"));

            // culled when their chunk is more than 48 blocks (3 chunks) from the player's
            Assert.Equal(48, Get<Player>().AnimalCullDist);
            var villager = Get<AiPerson>();
            var creatures = new Creature[] { target, villager };
            // (the player's reload every 3 s stops: it brings back a villager whose home is near, and takes animals from the pool)
            Get<Player>().StopAllCoroutines();
            // At x = 48 both stay active; at 64 both are culled.
            foreach (var x in new[] { 48, 64 })
            {
                foreach (var creature in creatures)
                {
                    creature.transform.position = new Vector3(x + 0.5f, Top(x, 0) + 0.5f, 0.5f);
                }
                Play("frames 2");
                Assert.All(creatures, c => Assert.Equal(x == 48, c.gameObject.activeInHierarchy));
            }
            // The culled animal is kept under the GameObjectManager.
            Assert.Equal(Get<GameObjectManager>().transform, target.transform.parent.parent);
        }

        // A creature that falls below the world is put back on the top of its column, each time that it falls; a
        // tap while it turns to walk ends the turn at once (it cancels the walk to where it stands).
        [Fact]
        public void AFallenCreatureLandsOnTopEachTimeAndATapEndsItsTurn()
        {
            Start("game", 150);
            var animal = Animals()[0];
            var villager = Get<AiPerson>();
            foreach (var creature in new Creature[] { animal, villager })
            {
                for (var i = 0; i < 2; i++)
                {
                    // 20 below the world; within 40 frames it is back above 0.
                    creature.transform.position = new Vector3(3.5f, -20, 3.5f);
                    Play("frames 40");
                    Assert.True(creature.transform.position.y > 0);
                    // and then it is free: lifted high, it is not pulled back
                    creature.transform.position = new Vector3(3.5f, 100, 3.5f);
                    Play("frames 2");
                    Assert.True(creature.transform.position.y > 90);
                }
            }
            // After a cancel, the walk reports Success on its first step.
            animal.Walk.Cancel();
            Assert.Equal(FluentBehaviourTree.BehaviourTreeStatus.Success, animal.Walk.Begin(new FluentBehaviourTree.TimeData(0.02f)));
            villager.Walk.Cancel();
            Assert.Equal(FluentBehaviourTree.BehaviourTreeStatus.Success, villager.Walk.Begin(new FluentBehaviourTree.TimeData(0.02f)));
        }

        // A placed animal comes back after a restart (loaded before its chunk exists, it is released to the pool) and
        // after a trip away; wild spawns that empty the pool take none with its saved record.
        [Fact]
        public void APlacedAnimalComesBackAfterARestartAndATripAway()
        {
            // The first slot holds one niu to place.
            Pref.SetString("Equip0", "Animal-niu");
            Pref.SetInt("niu", 1);
            Start();
            Play("tap 640 300");
            Restart();
            Play("frames 60");
            var actors = Get<ActorManager>();
            Assert.True(actors.Actors[0].gameObject.activeInHierarchy);
            var player = Get<Player>();
            // A trip 200 away and back, giving each stop 100 frames.
            foreach (var x in new[] { 200.5f, 0.5f })
            {
                player.transform.position = new Vector3(x, 120, 0.5f);
                Play("frames 100");
            }
            Assert.True(actors.Actors[0].gameObject.activeInHierarchy);
            // 30 wild spawns in chunk (0,0,0) leave exactly one animal that carries the saved
            // record.
            for (var i = 0; i < 30; i++)
            {
                actors.CreateAnimal(Get<UnityWorld>().Chunk[0, 0, 0]);
            }
            Assert.Single(Animals(), a => a.Info == actors.Infos[0]);
        }
    }
}
