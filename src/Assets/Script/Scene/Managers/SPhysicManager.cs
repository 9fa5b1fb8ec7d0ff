/*
 * Keeps a pool of collider objects cloned from BlockProto and places them at the block positions a
 * native library reports near registered actors. Once per physics step a coroutine starts a native
 * pass and sends the bounds of each live, active actor. It keeps the existing boxes the library
 * still reports, spawns boxes for the positions GetBox yields, and returns the rest to the pool.
 * Actors are held by weak references, and dead ones are pruned each pass.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Voxel.Math;
using Voxel.World;
using UnityEngine;

namespace Voxel.World.Manager
{
    public class SPhysicManager : MonoBehaviour, IManager
    {
        private const int KeepTicks = 20;
        public GameObject BlockProto;
        private GameObject _blockCollsions;
        private readonly List<CollisionBox> _collisions = new List<CollisionBox>();

        public int BoxCount;

        [System.Runtime.InteropServices.DllImport("mc")]
        static extern void PhysicBoxStart();

        [System.Runtime.InteropServices.DllImport("mc")]
        static extern void AddCheckBounds(Vector3 from, Vector3 to);

        [System.Runtime.InteropServices.DllImport("mc")]
        static extern bool GetBox(ref Vector3i box);

        [System.Runtime.InteropServices.DllImport("mc")]
        static extern bool HaveBox(Vector3i box);

        List<WeakReference> PhysicObjects = new List<WeakReference>();

        public void AddActor(BlockCollision obj)
        {
            PhysicObjects.Add(new WeakReference(obj));
        }

        private Queue<GameObject> _boxs = new Queue<GameObject>();
        /// <summary>
        /// Reuses a pooled box when one exists, otherwise clones BlockProto; either way the box
        /// starts at KeepTicks, so the cleanup later in the same pass keeps it.
        /// </summary>
        public void New(Vector3i block)
        {
            GameObject box;
            if (_boxs.Count != 0)
            {
                box = _boxs.Dequeue();
                box.transform.position = GameUtils.ToBlockCenter(block);
                box.SetActiveRecursively(true);
            }
            else
            {
                box = Instantiate(BlockProto, GameUtils.ToBlockCenter(block), Quaternion.identity) as GameObject;
            }

            _collisions.Add(new CollisionBox(box, KeepTicks, block));

        }

        void Del(GameObject valueBox)
        {
            valueBox.SetActiveRecursively(false);
            _boxs.Enqueue(valueBox);
        }
         
        IEnumerator UpdateBox()
        {
            while (true)
            {
                // Drops actors that were collected; a destroyed but uncollected component compares
                // equal to null in Unity and is skipped below.
                PhysicObjects.RemoveAll(reference => !reference.IsAlive);
                // Called once per pass, before any bounds are added.
                PhysicBoxStart();

                for (int i = 0; i < PhysicObjects.Count; i++)
                {
                    var item = PhysicObjects[i];
                    var obj = item.Target as BlockCollision;
                    if (obj == null || !obj.gameObject.active)
                    {
                        continue;
                    }

                    var from = obj.Collider.bounds.min;
                    var to = obj.Collider.bounds.max;
                    AddCheckBounds(from, to);
                }

                for (int i = 0; i < _collisions.Count; i++)
                {
                    var box = _collisions[i];
                    // Tick acts as a flag, not a countdown: any box HaveBox does not confirm drops
                    // to 0 and is released in this same pass. This runs before GetBox, so boxes
                    // created below keep KeepTicks.
                    box.Tick = HaveBox(box.Position) ? KeepTicks : 0;
                    // CollisionBox is a struct, so the changed copy must be written back.
                    _collisions[i] = box;
                }

                var tempBox = Vector3i.Zero;
                // Each true return supplies one position that gets a box.
                while (GetBox(ref tempBox))
                {
                    New(tempBox);
                }

                for (int i = 0; i < _collisions.Count; i++)
                {
                    CollisionBox box = _collisions[i];
                    if (box.Tick > 0)
                        continue;

                    Del(box.Box);
                }

                // Runs after Del, so each released box is pooled exactly once.
                _collisions.RemoveAll(box => box.Tick <= 0);

                // Counts pooled boxes as well as active ones.
                BoxCount = _collisions.Count + _boxs.Count;

                // Resumes after each physics step.
                yield return new WaitForFixedUpdate();
            }
        }

        void Start()
        {
            StartCoroutine(UpdateBox());
        }
    }

    /// <summary>
    /// An active box, its block position and its keep counter.
    /// </summary>
    public struct CollisionBox
    {
        public readonly GameObject Box;
        public Vector3i Position;
        public int Tick;

        public CollisionBox(GameObject box, int tick, Vector3i position)
        {
            Box = box;
            Tick = tick;
            Position = position;
        }
    }
}
