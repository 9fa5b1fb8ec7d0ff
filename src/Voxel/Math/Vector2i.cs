/*
 * Integer pair with value equality, so it can key dictionaries and hash sets; arithmetic stays
 * integer, and the implicit conversion to Vector2 lets float helpers take it directly.
 */
using System;
using UnityEngine;

namespace Voxel.Math
{
    /// <summary>A column or chunk position (x, z); blittable, as the native plugin passes it.</summary>
    [Serializable]
    public struct Vector2i
    {
        public int x;
        public int y;

        public static readonly Vector2i Zero = new Vector2i(0, 0);
        public static readonly Vector2i One = new Vector2i(1, 1);

        public Vector2i(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public static float Distance(Vector2i a, Vector2i b)
        {
            // Both convert implicitly to Vector2; Euclidean, so (0, 0) to (3, 4) gives 5.
            return Vector2.Distance(a, b);
        }

        /// <summary>Every position from <paramref name="min"/> up to, not including, <paramref name="max"/>.</summary>
        public static void RectLoop(Vector2i min, Vector2i max, Action<Vector2i> action)
        {
            // x is the outer loop, so every y of one x is visited before the next x; nothing runs
            // when min.x >= max.x or min.y >= max.y.
            for (var i = min.x; i < max.x; i++)
            {
                for (var j = min.y; j < max.y; j++)
                {
                    action(new Vector2i(i, j));
                }
            }
        }

        public static Vector2i operator +(Vector2i a, Vector2i b)
        {
            return new Vector2i(a.x + b.x, a.y + b.y);
        }

        public static Vector2i operator -(Vector2i a, Vector2i b)
        {
            return new Vector2i(a.x - b.x, a.y - b.y);
        }

        public static Vector2i operator /(Vector2i a, int d)
        {
            // Integer division truncates toward zero: (-1, -17) / 16 gives (0, -1), where flooring
            // would give (-1, -2).
            return new Vector2i(a.x / d, a.y / d);
        }

        public static bool operator ==(Vector2i a, Vector2i b)
        {
            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(Vector2i a, Vector2i b)
        {
            return !(a == b);
        }

        public static implicit operator Vector2(Vector2i v)
        {
            return new Vector2(v.x, v.y);
        }

        public override bool Equals(object obj)
        {
            return obj is Vector2i && this == (Vector2i)obj;
        }

        public override int GetHashCode()
        {
            // Each coordinate times its own constant, XORed; overflow wraps, and equal values
            // always hash alike, as Equals requires.
            return (x * 73856093) ^ (y * 19349663);
        }

        public override string ToString()
        {
            return string.Format("({0}, {1})", x, y);
        }
    }
}
