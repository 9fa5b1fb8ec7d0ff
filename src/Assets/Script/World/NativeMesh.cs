using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>The block models (plants and their shadows) known to the world, numbered for the native block prefabs.</summary>
public class NativeMesh : MonoBehaviour
{
    public List<MeshConfig> Models = new List<MeshConfig>();

    public void Init()
    {
        var id = 0;
        foreach (var config in Models)
        {
            foreach (var info in config.Mesh)
            {
                info.Id = id++;
            }
        }
    }

    [Serializable]
    public class MeshConfig
    {
        public List<MeshInfo> Mesh = new List<MeshInfo>();
    }

    [Serializable]
    public class MeshInfo
    {
        public string Name;
        public int Id;
    }
}
