// Stand-in for the Unity engine (UnityEngine): Material and Shader, holding what is set (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        public static int globalMaximumLOD { get; set; } = int.MaxValue;
    }

    public class Material : Object
    {
        private Dictionary<string, float> m_Floats = new Dictionary<string, float>();

        // The Renderer whose own copy this is (see Renderer.material).
        internal Renderer owner;

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
            renderQueue = source.renderQueue;
            m_Floats = new Dictionary<string, float>(source.m_Floats);
            name = source.name;
        }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public int renderQueue { get; set; } = 2000;

        public void SetFloat(string propertyName, float value)
        {
            m_Floats[propertyName] = value;
        }

    }
}
