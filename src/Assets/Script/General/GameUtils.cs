/*
 * Converts Unity positions into integer block positions, block centres, bounds and chunk origins,
 * and builds visiting orders around a point. Broadcast floods 6-connected blocks inside a bounds,
 * layer by layer. InitCircleLoopOrder lists grid offsets spreading outward from the origin. The
 * only shared state is the static result cache and the diagonal cost.
 */
using System;
using System.Collections.Generic;
using Voxel.Math;
using UnityEngine;

namespace Voxel.World
{
    public static class GameUtils
    {
        /// <summary>
        /// Floors each axis, so any point inside a block maps to its minimum corner: (-0.5, 1.7, 2)
        /// gives (-1, 1, 2).
        /// </summary>
        public static Vector3i ToWorldPosition(this Vector3 position)
        {
            return new Vector3i(
                Mathf.FloorToInt(position.x),
                Mathf.FloorToInt(position.y),
                Mathf.FloorToInt(position.z));
        }

        /// <summary>
        /// Rounds to the nearest integer instead of flooring: x = 2.6 gives 3 here but 2 in
        /// ToWorldPosition.
        /// </summary>
        public static Vector3i ObjectToWorld(this Vector3 position)
        {
            return new Vector3i(
                Mathf.RoundToInt(position.x),
                Mathf.RoundToInt(position.y),
                Mathf.RoundToInt(position.z));
        }

        /// <summary>
        /// Returns the chunk's minimum corner in block coordinates, not a chunk index, and drops y.
        /// Adding ChunkX before the second modulo keeps the remainder non-negative. With a width of
        /// 16, x = -3 gives (16 - 3) % 16 = 13 and -3 - 13 = -16, while x = 20 gives 20 - 4 = 16.
        /// The z term is the same expression because % binds tighter than -.
        /// </summary>
        public static Vector2i ToChunkPos(this Vector3i pos)
        {
            return new Vector2i(
                (pos.x - (((Config.ChunkX + (pos.x % Config.ChunkX)) % Config.ChunkX)) ),
                (pos.z - (Config.ChunkZ + (pos.z % Config.ChunkZ)) % Config.ChunkZ));
        }

        public static Vector3 ToBlockCenter(this Vector3i position)
        {
            return position + new Vector3(0.5f, 0.5f, 0.5f);
        }

        /// <summary>
        /// Floors first, so every point inside a block yields one centre: (2.9, -0.1, 0) becomes
        /// (2.5, -0.5, 0.5).
        /// </summary>
        public static Vector3 ToBlockCenter(Vector3 position)
        {
            return ToBlockCenter(new Vector3i(
                Mathf.FloorToInt(position.x),
                Mathf.FloorToInt(position.y),
                Mathf.FloorToInt(position.z)));
        }

        /// <summary>
        /// Same unit box as ToBounds, spanning the block from its integer corner to that corner
        /// plus one.
        /// </summary>
        public static Bounds PositionToBounds(Vector3i position)
        {
            return new Bounds(ToBlockCenter(position), new Vector3(1f, 1f, 1f));
        }

        public static Bounds ToBounds(this Vector3i position)
        {
            return new Bounds(ToBlockCenter(position), new Vector3(1f, 1f, 1f));
        }

        /// <summary>
        /// Breadth-first flood from center. Neighbours found while draining stack wait in backup;
        /// each time stack empties, step rises and backup is moved in. So step is the 6-neighbour
        /// distance through accepted blocks: center gets 0 and its faces get 1. Visited is checked
        /// on pop, so a block pushed twice reaches action only once, and a false return stops
        /// expansion from that block. Only neighbours are tested against b.
        /// </summary>
        [Obsolete("obsolete")]
        public static void Broadcast(Vector3i center, Bounds b, Func<Vector3i, int, bool> action)
        {
            var visited = new HashSet<Vector3i>();
            var push = new Vector3i[]
            {
                Vector3i.Up,
                Vector3i.Down,
                Vector3i.Back,
                Vector3i.Forward,
                Vector3i.Left,
                Vector3i.Right,
            };

            int step = 0;
            var stack = new Stack<Vector3i>();
            var backup = new Stack<Vector3i>();

            stack.Push(center);

            while (true)
            {
                if (stack.Count == 0)
                {
                    step++;
                    if (backup.Count == 0)
                    {
                        break;
                    }
                    else
                    {
                        while (backup.Count != 0)
                        {
                            stack.Push(backup.Pop());
                        }
                    }
                }

                var target = stack.Pop();
                
                if (visited.Contains(target))
                {
                    continue;
                }
                visited.Add(target);

                if (!action(target, step))
                {
                    continue;
                }

                for (int i = 0; i < push.Length; i++)
                {
                    var direction = push[i];
                    var p = target + direction;
                    if (visited.Contains(p) || !b.Contains(p))
                    {
                        continue;
                    }
                    backup.Push(p);
                }
            }
        }

        private struct Node
        {
            public Vector2i xy;
            public float value;
        }

        private static float sqrt2 = Mathf.Sqrt(2);
        /// <summary>
        /// Keyed by (maxStep, skip); the cached list itself is returned to every later caller with
        /// that pair.
        /// </summary>
        static Dictionary<Vector2i, List<Vector2i>> _loopCache = new Dictionary<Vector2i, List<Vector2i>>();
        public static List<Vector2i> InitCircleLoopOrder(int maxStep)
        {
            return InitCircleLoopOrder(maxStep, Config.ChunkX);
        }

        /// <summary>
        /// Breadth-first walk over offsets that are multiples of skip, starting at (0,0) with
        /// budget maxStep. Each of the 8 moves subtracts its cost, and a point is appended the
        /// first time it is dequeued with budget above zero, so the list runs outward from the
        /// centre. maxStep 2 with unit diagonals gives the origin followed by its 8 neighbours, a
        /// 3x3 square; maxStep 0 or less gives an empty list.
        /// </summary>
        public static List<Vector2i> InitCircleLoopOrder(int maxStep, int skip)
        {
            List<Vector2i> result;
            if (_loopCache.ContainsKey(new Vector2i(maxStep, skip)))
            {
                result = _loopCache[new Vector2i(maxStep, skip)];
            }
            else
            {
                var used = new HashSet<Vector2i>();
                result = new List<Vector2i>();

                // From 8 upwards, diagonals cost sqrt2, rounding the area toward a circle; below 8
                // every move costs 1, giving a square. The first positive arrival marks a point
                // used, so later arrivals with more budget left are not expanded.
                if (maxStep >= 8)
                {
                    var q = new Queue<Node>();

                    q.Enqueue(new Node { value = maxStep, xy = Vector2i.Zero });

                    while (q.Count > 0)
                    {
                        var current = q.Dequeue();
                        var p = current.xy;

                        // A point reached with no budget stays unmarked, so another path can still
                        // add it.
                        if (used.Contains(p) || current.value <= 0) continue;

                        q.Enqueue(new Node { value = current.value - 1, xy = p + (new Vector2i(-skip, 0)) });
                        q.Enqueue(new Node { value = current.value - 1, xy = p + (new Vector2i(skip, 0)) });
                        q.Enqueue(new Node { value = current.value - 1, xy = p + (new Vector2i(0, -skip)) });
                        q.Enqueue(new Node { value = current.value - 1, xy = p + (new Vector2i(0, skip)) });
                        q.Enqueue(new Node { value = current.value - sqrt2, xy = p + (new Vector2i(skip, skip)) });
                        q.Enqueue(new Node { value = current.value - sqrt2, xy = p + (new Vector2i(skip, -skip)) });
                        q.Enqueue(new Node { value = current.value - sqrt2, xy = p + (new Vector2i(-skip, skip)) });
                        q.Enqueue(new Node { value = current.value - sqrt2, xy = p + (new Vector2i(-skip, -skip)) });

                        used.Add(p);
                        result.Add(p);
                    }
                }
                else
                {
                    var q = new Queue<Node>();

                    q.Enqueue(new Node { value = maxStep, xy = Vector2i.Zero });

                    while (q.Count > 0)
                    {
                        var current = q.Dequeue();
                        var p = current.xy;

                        if (used.Contains(p) || current.value <= 0)
                            continue;

                        q.Enqueue(new Node { value = current.value - 1, xy = p + (new Vector2i(-skip, 0)) });
                        q.Enqueue(new Node { value = current.value - 1, xy = p + (new Vector2i(skip, 0)) });
                        q.Enqueue(new Node { value = current.value - 1, xy = p + (new Vector2i(0, -skip)) });
                        q.Enqueue(new Node { value = current.value - 1, xy = p + (new Vector2i(0, skip)) });
                        q.Enqueue(new Node { value = current.value - 1, xy = p + (new Vector2i(skip, skip)) });
                        q.Enqueue(new Node { value = current.value - 1, xy = p + (new Vector2i(skip, -skip)) });
                        q.Enqueue(new Node { value = current.value - 1, xy = p + (new Vector2i(-skip, skip)) });
                        q.Enqueue(new Node { value = current.value - 1, xy = p + (new Vector2i(-skip, -skip)) });

                        used.Add(p);
                        result.Add(p);
                    }
                }

                _loopCache[new Vector2i(maxStep, skip)] = result;
            }

            return result;
        }

        /// <summary>
        /// True only if every bit of checkflag is set in op; a zero checkflag is always true.
        /// </summary>
        public static bool HasFlag(this BlockState op, BlockState checkflag)
        {
            return (op & checkflag) == checkflag;
        }
    }
}
