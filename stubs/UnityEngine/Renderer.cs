// Stand-in for the Unity engine (UnityEngine): renderer components (Renderer, MeshRenderer, SkinnedMeshRenderer,
// MeshFilter, ParticleSystem) holding their materials and meshes; nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material m_Material;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return m_Material; }
        }

        // As in Unity, the first read gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (m_Material != null && m_Material.owner != this)
                {
                    m_Material = new Material(m_Material) { name = m_Material.name + " (Instance)", owner = this };
                }
                return m_Material;
            }
            set
            {
                m_Material = value;
                if (value != null)
                {
                    value.owner = this;
                }
            }
        }

        // Nothing is culled here: an enabled renderer on an active object counts as seen.
        public bool isVisible
        {
            get { return enabled && gameObject.activeInHierarchy; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
    }

    public sealed class MeshFilter : Component
    {
        private Mesh m_Mesh;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }

        // As in Unity, the first read gives this filter its own copy of the shared mesh (or a new empty one).
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null || m_Mesh.owner != this)
                {
                    m_Mesh = m_Mesh != null ? m_Mesh.Copy() : new Mesh();
                    m_Mesh.owner = this;
                }
                return m_Mesh;
            }
            set
            {
                m_Mesh = value;
                if (value != null)
                {
                    value.owner = this;
                }
            }
        }
    }
}
