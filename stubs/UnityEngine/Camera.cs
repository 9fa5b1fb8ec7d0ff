// Stand-in for the Unity engine (UnityEngine): Camera, its screen/world mapping from its transform and the
// Screen size (looks down +Z, screen origin bottom-left, vertical field of view); nothing is rendered.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; } = 60f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; } = 0.3f;
        public int cullingMask { get; set; } = -1;
        public float[] layerCullDistances { get; set; } = new float[32];
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        // The enabled camera tagged "MainCamera", else the first enabled camera.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera c in Object.FindObjectsOfType(typeof(Camera)))
                {
                    if (c.enabled && c.gameObject.activeInHierarchy)
                    {
                        if (c.gameObject.tag == "MainCamera")
                        {
                            return c;
                        }
                        first = first ?? c;
                    }
                }
                return first;
            }
        }

        public Rect pixelRect
        {
            get
            {
                float w = targetTexture != null ? targetTexture.width : Screen.width;
                float h = targetTexture != null ? targetTexture.height : Screen.height;
                Rect r = rect;
                return new Rect(r.x * w, r.y * h, r.width * w, r.height * h);
            }
        }

        public float aspect
        {
            get
            {
                Rect p = pixelRect;
                return p.height > 0f ? p.width / p.height : 1f;
            }
        }

        // Half extents of the view at distance 1 (perspective) or of the box (orthographic).
        private Vector2 HalfView()
        {
            float h = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(h * aspect, h);
        }

        private Vector2 ScreenToNdc(Vector3 position)
        {
            Rect p = pixelRect;
            return new Vector2((position.x - p.x) / p.width * 2f - 1f, (position.y - p.y) / p.height * 2f - 1f);
        }

        private Vector3 CameraToWorld(Vector3 local)
        {
            return transform.position + transform.rotation * local;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector2 n = ScreenToNdc(position), half = HalfView();
            if (orthographic)
            {
                return new Ray(CameraToWorld(new Vector3(n.x * half.x, n.y * half.y, nearClipPlane)), transform.rotation * Vector3.forward);
            }
            Vector3 dir = new Vector3(n.x * half.x, n.y * half.y, 1f);
            return new Ray(CameraToWorld(dir * nearClipPlane), transform.rotation * dir);
        }

        // position.z is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector2 n = ScreenToNdc(position), half = HalfView();
            float scale = orthographic ? 1f : position.z;
            return CameraToWorld(new Vector3(n.x * half.x * scale, n.y * half.y * scale, position.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfView();
            float scale = orthographic ? 1f : local.z;
            Rect p = pixelRect;
            float nx = local.x / (half.x * scale), ny = local.y / (half.y * scale);
            return new Vector3(p.x + (nx + 1f) * 0.5f * p.width, p.y + (ny + 1f) * 0.5f * p.height, local.z);
        }

        public void SetReplacementShader(Shader shader, string replacementTag)
        {
        }

        public void Render()
        {
        }

        // Nothing is drawn here, so the cubemap keeps its pixels and the call reports failure, as Unity does
        // when it cannot render.
        public bool RenderToCubemap(Cubemap cubemap)
        {
            return false;
        }
    }
}
