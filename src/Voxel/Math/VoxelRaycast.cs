/*
 * Walks the unit voxel cells a ray passes through, in order, stepping one cell at a time along
 * whichever axis reaches its next boundary first. For each cell it calls callback with the cell
 * and the face it was entered through. It stops when the callback returns true or when the next
 * step would go past radius along the ray.
 */
using System;
using UnityEngine;

namespace Voxel.Math
{
    public class VoxelRaycast
    {
        public static void Raycast(Ray ray, float radius, Func<Vector3i, Vector3i, bool> callback)
        {
            var pos = ray.origin;
            var dir = ray.direction;

            var ix = Mathf.FloorToInt(pos.x);
            var iy = Mathf.FloorToInt(pos.y);
            var iz = Mathf.FloorToInt(pos.z);
            // A zero component becomes a tiny positive value, so Sign returns +1 and the divisions
            // below stay finite.
            var ixf = dir.x;
            if (ixf == 0)
                ixf = 0.0001f;
            var iyf = dir.y;
            if (iyf == 0)
                iyf = 0.0001f;
            var izf = dir.z;
            if (izf == 0)
                izf = 0.0001f;

            var stepX = System.Math.Sign(ixf);
            var stepY = System.Math.Sign(iyf);
            var stepZ = System.Math.Sign(izf);

            // tMax is the ray parameter at which the first boundary on each axis is reached.
            // tDelta is the parameter needed to cross one whole cell on that axis.
            var tMaxX = Intbound(pos[0], ixf);
            var tMaxY = Intbound(pos[1], iyf);
            var tMaxZ = Intbound(pos[2], izf);

            var tDeltaX = stepX / ixf;
            var tDeltaY = stepY / iyf;
            var tDeltaZ = stepZ / izf;
            var face = new Vector3i();
            // Converts radius into ray-parameter units, because t counts multiples of dir. With a
            // unit direction, radius is unchanged.
            radius /= Mathf.Sqrt(ixf * ixf + iyf * iyf + izf * izf);

            while (true)
            {
                if (callback(new Vector3i(ix, iy, iz), face)) break;
                if (tMaxX < tMaxY)
                {
                    if (tMaxX < tMaxZ)
                    {
                        if (tMaxX > radius)
                            break;
                        ix += stepX;
                        tMaxX += tDeltaX;
                        // The face points back against the step: stepping +x sets face to
                        // (-1,0,0).
                        face.x = -stepX;
                        face.y = 0;
                        face.z = 0;
                    }
                    else
                    {
                        if (tMaxZ > radius)
                            break;
                        iz += stepZ;
                        tMaxZ += tDeltaZ;
                        face.x = 0;
                        face.y = 0;
                        face.z = -stepZ;
                    }
                }
                else
                {
                    if (tMaxY < tMaxZ)
                    {
                        if (tMaxY > radius)
                            break;
                        iy += stepY;
                        tMaxY += tDeltaY;
                        face.x = 0;
                        face.y = -stepY;
                        face.z = 0;
                    }
                    else
                    {
                        if (tMaxZ > radius)
                            break;
                        iz += stepZ;
                        tMaxZ += tDeltaZ;
                        face.x = 0;
                        face.y = 0;
                        face.z = -stepZ;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the ray parameter at the first integer boundary from s moving at ds. For
        /// example, s=2.3 and ds=0.5 give (3-2.3)/0.5 = 1.4, and s=2.3 and ds=-0.5 give 0.3/0.5 =
        /// 0.6. When moving negative from an exact integer it returns 0, because that boundary is
        /// already reached.
        /// </summary>
        static float Intbound(float s, float ds)
        {
            var sIsInteger = Mathf.Round(s) == s;
            if (ds < 0 && sIsInteger)
                return 0;
            return (ds > 0 ? Mathf.Floor(s) + 1 - s : s - Mathf.Floor(s)) / Mathf.Abs(ds);
        }
    }
}
