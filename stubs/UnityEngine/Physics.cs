// Stand-in for the Unity engine (UnityEngine): physics queries (Physics, Collider, BoxCollider, SphereCollider,
// Rigidbody, RaycastHit, LayerMask, Collision) against the world-axis bounds of colliders, and OnTriggerStay; no dynamics.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Impulse = 1
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool useGravity { get; set; } = true;
        public bool freezeRotation { get; set; }
        public RigidbodyConstraints constraints { get; set; }

        // No simulation runs: an impulse (the only mode the game uses) only changes the kept velocity (mass 1).
        public void AddForce(Vector3 force, ForceMode mode)
        {
            velocity += force;
        }
    }

    // Only its kinds can be added, as in Unity (a RequireComponent of Collider adds none).
    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // World-axis bounds of the collider through its transform (position, rotation, lossy scale).
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            return bounds.ClosestPoint(position);
        }

        /// <summary>
        /// Rotation grows the box to the axis-aligned box around it, where Unity tests the rotated
        /// box itself. A unit cube turned 45° about Y gives size about 1.414 on X and Z.
        /// </summary>
        protected Bounds WorldBox(Vector3 center, Vector3 size)
        {
            Transform t = transform;
            Vector3 scale = t.lossyScale;
            Quaternion rot = t.rotation;
            Vector3 c = t.position + rot * Vector3.Scale(center, scale);
            Vector3 e = Vector3.Scale(size * 0.5f, scale);
            Vector3 ax = rot * new Vector3(e.x, 0f, 0f), ay = rot * new Vector3(0f, e.y, 0f), az = rot * new Vector3(0f, 0f, e.z);
            Vector3 ext = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return new Bounds(c, ext * 2f);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds
        {
            get { return WorldBox(center, size); }
        }
    }

    public class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;

        /// <summary>
        /// A sphere is tested as its bounding cube, so its corners are hit where Unity's sphere
        /// would miss.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
                return new Bounds(transform.position, Vector3.one * (2f * r));
            }
        }
    }

    public struct RaycastHit
    {
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public struct LayerMask
    {
        // The project's layer table (Unity's built-in layers and the user layers the game names).
        private static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Ground", "Checker" };
        private int m_Mask;

        public int value { get { return m_Mask; } }

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(s_Names, layerName);
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        // Enabled colliders on active GameObjects whose layer is in the mask.
        private static IEnumerable<Collider> Colliders(int layerMask)
        {
            foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
            {
                if (c.enabled && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0)
                {
                    yield return c;
                }
            }
        }

        public static RaycastHit[] RaycastAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Colliders(layerMask))
            {
                Bounds b = c.bounds;
                float d;
                // As in Unity, a ray that starts inside a collider does not hit it.
                if (b.IntersectRay(ray, out d) && d <= distance && !b.Contains(ray.origin))
                {
                    hits.Add(new RaycastHit { distance = d, collider = c, normal = FaceNormal(b, ray.GetPoint(d)) });
                }
            }
            return hits.ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1)
        {
            List<Collider> result = new List<Collider>();
            foreach (Collider c in Colliders(layerMask))
            {
                if (c.bounds.SqrDistance(position) <= radius * radius)
                {
                    result.Add(c);
                }
            }
            return result.ToArray();
        }

        // After each physics step: OnTriggerStay to both objects of every overlapping pair of a trigger and a collider that
        // is not one, where one has a rigidbody (on its object or above); colliders of the same rigidbody never meet.
        internal static void SendTriggers()
        {
            List<Collider> all = new List<Collider>(Colliders(-1));
            List<Bounds> boxes = all.ConvertAll(c => c.bounds);
            List<Rigidbody> bodies = all.ConvertAll(Body);
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = 0; j < all.Count && all[i].isTrigger; j++)
                {
                    // Two triggers never meet here, though Unity sends trigger messages between
                    // them when one has a rigidbody. Unity also sends OnTriggerEnter and
                    // OnTriggerExit, which this stub never sends.
                    if (!all[j].isTrigger && bodies[i] != bodies[j] && boxes[i].Intersects(boxes[j]))
                    {
                        all[i].gameObject.SendMessage("OnTriggerStay", all[j], SendMessageOptions.DontRequireReceiver);
                        all[j].gameObject.SendMessage("OnTriggerStay", all[i], SendMessageOptions.DontRequireReceiver);
                    }
                }
            }
        }

        private static Rigidbody Body(Collider c)
        {
            Transform t = c.transform;
            while (t != null && t.GetComponent<Rigidbody>() == null)
            {
                t = t.parent;
            }
            return t != null ? t.GetComponent<Rigidbody>() : null;
        }

        // The outward normal of the box face that the point lies on.
        private static Vector3 FaceNormal(Bounds b, Vector3 p)
        {
            Vector3 local = p - b.center, e = b.extents, n = Vector3.zero;
            float best = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float gap = Math.Abs(e[i] - Math.Abs(local[i]));
                if (gap < best)
                {
                    best = gap;
                    n = Vector3.zero;
                    n[i] = local[i] < 0f ? -1f : 1f;
                }
            }
            return n;
        }
    }
}
