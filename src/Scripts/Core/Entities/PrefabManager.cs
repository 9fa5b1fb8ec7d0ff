/*
 * Links plant block definitions to mesh models. For each plant, InitPlantsPrefab scans every model
 * group in Meshes and collects the ids of meshes whose name equals the plant's Name into ModelId.
 * Projector plants also gain one fixed named mesh per group. Each plant's State is then written to
 * its BlockDef entry, and plants with any ids get a BlockPrefab built from them. GetName maps
 * known prefab names to display names.
 */
using UnityEngine;
using System.Collections.Generic;
using Voxel.World.Block;

public class PrefabManager : MonoBehaviour 
{

    [System.Serializable]
    public class Plant
    {
        /// <summary>
        /// Index into both BlockDef.List and BlockDef.Prefabs, so it must be in range for both.
        /// </summary>
        public int Id;
        public bool Projector = false;
        public string Name ;
        [HideInInspector]
        public List<int> ModelId = new List<int>();
        public Voxel.World.BlockState State = Voxel.World.BlockState.Render;
    }
    public NativeMesh Meshes;
    public List<Plant> Plants;

    public void InitPlantsPrefab() 
    {
        for ( int i = 0; i < Plants.Count; i++)
        {
            Plant plant = Plants[i];
            for ( int j = 0; j < Meshes.Models.Count; j++)
            {
                NativeMesh.MeshConfig mc = Meshes.Models[j];
                for (var index = 0; index < mc.Mesh.Count;index++ )
                {
                    var meshInfo = mc.Mesh[index];
                    if (meshInfo.Name == plant.Name)
                    {
                        plant.ModelId.Add(meshInfo.Id);
                    }
                }
                // The count is cumulative, so once a Projector plant matches in any group, every
                // later group adds its projector mesh, even where the plant itself matched
                // nothing.
                if (plant.ModelId .Count != 0 && plant.Projector  )
                {
                    NativeMesh.MeshInfo info = mc.Mesh.Find(_info => _info.Name == "touying01");
                    if (info != null)
                        plant.ModelId.Add(info.Id);
                }
            }
            BlockDef.List[plant.Id].State = plant.State;
            if (plant.ModelId.Count > 0)
            {
                BlockDef.Prefabs[plant.Id] = new BlockPrefab()
                {
                    modelCount = plant.ModelId.Count,
                    models = plant.ModelId.ToArray(),
                   uv = new float[12],
                };

            }

               
        }

    }


    /// <summary>
    /// Names not in the table are returned unchanged.
    /// </summary>
    public string GetName(string prefabName)
    {
        switch (prefabName)
        {
            case "xiong":
                return "熊";
            case "mao":
                return "猫";
            case "niu":
                return "牛";
            case "ji":
                return "鸡";
            case "lu":
                return "鹿";
            case "yazi":
                return "鸭子";
            case "changjinglu":
                return "长颈鹿";
            case "tuzi":
                return "兔子";
            case "hema":
                return "河马";
            case "ma":
                return "马";
            case "shizi":
                return "狮子";
            case "zhu":
                return "猪";
            case "xiniu":
                return "犀牛";
            case "yang":
                return "羊";
            case "lang":
                return "狼";
            case "baozi":
                return "豹子";
            default:
                return prefabName;
        }
    }
}
