/*
 * Integer cell position with the same rules as Vector2i plus a z axis: named unit steps,
 * componentwise arithmetic, value equality and hashing for dictionary keys, and conversion both
 * ways with Vector3, implicit to float and explicit from float by rounding.
 */
using System;
using UnityEngine;

namespace Voxel.Math
{
    /// <summary>A cell position; blittable, as the native plugin reads and writes it.</summary>
    [Serializable]
    public struct Vector3i
    {
        public int x;
        public int y;
        public int z;

        public static readonly Vector3i Zero = new Vector3i(0, 0, 0);
        public static readonly Vector3i One = new Vector3i(1, 1, 1);
        /// <summary>
        /// Unit steps follow Unity's axes: Up is +Y, Right +X, Forward +Z, each paired with its
        /// negation.
        /// </summary>
        public static readonly Vector3i Up = new Vector3i(0, 1, 0);
        public static readonly Vector3i Down = new Vector3i(0, -1, 0);
        public static readonly Vector3i Left = new Vector3i(-1, 0, 0);
        public static readonly Vector3i Right = new Vector3i(1, 0, 0);
        public static readonly Vector3i Forward = new Vector3i(0, 0, 1);
        public static readonly Vector3i Back = new Vector3i(0, 0, -1);

        public Vector3i(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>Every cell from <paramref name="from"/> up to, not including, <paramref name="to"/>.</summary>
        public static void CubeLoop(Vector3i from, Vector3i to, Action<Vector3i> action)
        {
            // x outermost, z innermost; calls equal the product of the extents, so (0, 0, 0) to
            // (2, 1, 3) gives 6, and none when any from component is not below its to.
            for (var i = from.x; i < to.x; i++)
            {
                for (var j = from.y; j < to.y; j++)
                {
                    for (var k = from.z; k < to.z; k++)
                    {
                        action(new Vector3i(i, j, k));
                    }
                }
            }
        }

        public static Vector3i operator +(Vector3i a, Vector3i b)
        {
            return new Vector3i(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3i operator -(Vector3i a, Vector3i b)
        {
            return new Vector3i(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3i operator -(Vector3i a)
        {
            // Reverses a direction: -Up equals Down.
            return new Vector3i(-a.x, -a.y, -a.z);
        }

        public static Vector3i operator /(Vector3i a, int d)
        {
            // Truncates toward zero per component: (-1, 5, 17) / 16 gives (0, 0, 1).
            return new Vector3i(a.x / d, a.y / d, a.z / d);
        }

        public static bool operator ==(Vector3i a, Vector3i b)
        {
            return a.x == b.x && a.y == b.y && a.z == b.z;
        }

        public static bool operator !=(Vector3i a, Vector3i b)
        {
            return !(a == b);
        }

        public static implicit operator Vector3(Vector3i v)
        {
            return new Vector3(v.x, v.y, v.z);
        }

        public static explicit operator Vector3i(Vector3 v)
        {
            // Explicit because it loses precision; Mathf.RoundToInt rounds halves to even, so 0.5
            // gives 0, 1.5 gives 2 and 2.5 gives 2.
            return new Vector3i(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y), Mathf.RoundToInt(v.z));
        }

        public override bool Equals(object obj)
        {
            return obj is Vector3i && this == (Vector3i)obj;
        }

        public override int GetHashCode()
        {
            // Same scheme as Vector2i with a third constant for z; overflow wraps.
            return (x * 73856093) ^ (y * 19349663) ^ (z * 83492791);
        }

        public override string ToString()
        {
            return string.Format("({0}, {1}, {2})", x, y, z);
        }
    }
}
