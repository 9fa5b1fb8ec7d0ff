/*
 * Extension on Quaternion: the direction the rotation turns +Z to.
 */
using UnityEngine;

namespace Voxel.Math
{
    public static class Math3d
    {
        public static Vector3 GetForwardVector(this Quaternion rotation)
        {
            return rotation * Vector3.forward;
        }
    }
}
