// Stand-in for the Unity engine (UnityEngine): Mesh, holding vertex data and triangles (nothing is drawn).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector4[] m_Tangents = new Vector4[0];
        private Vector2[] m_Uv = new Vector2[0];
        private Vector2[] m_Uv1 = new Vector2[0];
        private Color[] m_Colors = new Color[0];
        private List<int[]> m_SubMeshes = new List<int[]> { new int[0] };

        // The MeshFilter whose own copy this is (see MeshFilter.mesh).
        internal MeshFilter owner;

        // Unity hands out and takes copies of the arrays.
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); } }
        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } }
        public Vector4[] tangents { get { return (Vector4[])m_Tangents.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = (Vector2[])value.Clone(); } }
        public Vector2[] uv1 { get { return (Vector2[])m_Uv1.Clone(); } set { m_Uv1 = (Vector2[])value.Clone(); } }
        public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = (Color[])value.Clone(); } }
        public Bounds bounds { get; set; }
        public int vertexCount { get { return m_Vertices.Length; } }

        public int subMeshCount
        {
            get { return m_SubMeshes.Count; }
            set
            {
                while (m_SubMeshes.Count < value)
                {
                    m_SubMeshes.Add(new int[0]);
                }
                m_SubMeshes.RemoveRange(value, m_SubMeshes.Count - value);
            }
        }

        // All submeshes' triangles; setting it makes one submesh and, as in Unity, recalculates the bounds.
        public int[] triangles
        {
            get { return m_SubMeshes.SelectMany(t => t).ToArray(); }
            set
            {
                m_SubMeshes = new List<int[]> { (int[])value.Clone() };
                RecalculateBounds();
            }
        }

        public void SetTriangles(int[] triangles, int submesh)
        {
            // An out-of-range submesh index throws ArgumentOutOfRangeException from the list here,
            // unlike Unity, which logs an error; nor are the indices checked against the vertex
            // count, as Unity checks them.
            m_SubMeshes[submesh] = (int[])triangles.Clone();
            RecalculateBounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                bounds = new Bounds();
                return;
            }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices)
            {
                b.Encapsulate(v);
            }
            bounds = b;
        }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Uv = new Vector2[0];
            m_Uv1 = new Vector2[0];
            m_Colors = new Color[0];
            m_SubMeshes = m_SubMeshes.Select(t => new int[0]).ToList();
            bounds = new Bounds();
        }

        internal Mesh Copy()
        {
            Mesh copy = new Mesh();
            copy.m_Vertices = m_Vertices;
            copy.m_Uv = m_Uv;
            copy.m_Uv1 = m_Uv1;
            copy.m_Colors = m_Colors;
            copy.m_SubMeshes = new List<int[]>(m_SubMeshes);
            copy.bounds = bounds;
            copy.name = name + " Instance";
            return copy;
        }
    }
}
