/*
 * One placed building as BuildingManager stores and saves it: blueprint name, corner cells From
 * and To, yaw, blocks still to place, and the cells currently offered as placement targets.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Voxel.Math;
using Voxel.Module.Building;

[System.Serializable]
public class BuildingInstance
{
    public string Name;
    public Vector3i From;
    public Vector3i To;
    public int RestBlocks; // 剩余块数
    public int Rotation; // 旋转角度
    public bool Free;
    [SerializeField] public List<Vector3> BuildingCubes = new List<Vector3>();
    public BuildingInstance(BuildingInfo buildingInfo, Vector3i from, Vector3i to, int rotation = 0)
    {
        this.Name = buildingInfo.BuildingName;
        this.RestBlocks = buildingInfo.Count;
        this.From = from;
        this.To = to;
        // The modulo keeps the sign, so 450 is stored as 90 and -90 stays -90.
        this.Rotation = rotation % 360;
    }

    public BuildingInstance() {}

    /// <summary>
    /// Costs ten per remaining block, so 7 left costs 70; a Free building costs 0.
    /// </summary>
    public int FastBuildCost { get { return Free ? 0 : Mathf.CeilToInt(RestBlocks * 10.0f); } }
    
    public Bounds Bounds
    {
        get {
            return new Bounds
            {
                min = From,
                max = To
            };
        }
    }
    public bool Finish
    {
        get { return RestBlocks == 0; }
    }
    [Conditional("UNITY_EDITOR")]
    public void DrawDebug(float time = 0)
    {
    }
}
