/*
 * Holds material, action and texture lists set in the Inspector, plus helper types for shader
 * setup. Compress turns each listed texture into its compressed GPU form. The nested SpriteTexture
 * loads an image file, compresses it and can assign it as a material's main texture.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class MaterialManager : MonoBehaviour
{
    /// <summary>
    /// Pairs a material with optional callbacks that take that material.
    /// </summary>
    public class MaterialScript
    {
        public Material Material;

        public System.Action<Material> Start;

        public System.Action<Material> Update;
    }

    [System.Serializable]
    public class BlockShader : MaterialScript
    {
        public List<Vector2> Uv = new List<Vector2>();

        public void UpdateUv(Material material)
        {
            for (int i = 0; i < Uv.Count; ++i)
            {
                var uv = Uv[i];
            }
        }
    }


    [System.Serializable]
    public class PBRShader : BlockShader
    {
        public List<Vector3> Pbr;

        public Texture2D pbrTex;

        public void UpdatePbr(Material material)
        {

        }
    }

    public List<Material> Materials;
    public List<System.Action<Material>> Actions;
    public List<Texture2D> Textures;


    public bool Dynamic = false;
    public PBRShader PbrShader;


    void Start()
    {
    }

    private void Compress()
    {
        MyDebuger.Debuger.Log("Com");
        for (int i = 0; i < Textures.Count; ++i)
        {
            var t = Textures[i];
            if (t == null)
            {
                MyDebuger.Debuger.LogError("!!!");
            }
            else
            {

                t.Compress(true);
                // Apply with makeNoLongerReadable true uploads the texture and frees its CPU copy,
                // so it cannot be read or changed from script afterwards.
                t.Apply(false, true);

                MyDebuger.Debuger.Log("Compressed");
            }
        }
    }

    #region ....

    public class SpriteTexture
    {
        private readonly Texture2D tex;


        public SpriteTexture(string filePath)
        {
            byte[] bytes;
            // On Android, files packed inside the APK cannot be read with File, so the bytes are
            // fetched with WWW, spinning on isDone until it completes.
            if (Application.platform == RuntimePlatform.Android)
            {
                WWW www = new WWW(filePath);
                while (!www.isDone) { }
                bytes = www.bytes;
                www.Dispose();
            }
            else
            {
                bytes = File.ReadAllBytes(filePath);
            }
            // LoadImage replaces the 2x2 size with the image's own dimensions.
            tex = new Texture2D(2, 2, TextureFormat.ARGB32, false);
            tex.anisoLevel = 0;
            tex.LoadImage(bytes);
            tex.Compress(true);
            tex.Apply();
        }

        public void UpdateMatrialTex(Material material)
        {
            material.mainTexture = tex;
        }
    }

    #endregion
}
