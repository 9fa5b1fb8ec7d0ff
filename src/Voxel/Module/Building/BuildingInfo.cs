/*
 * Building definitions. BuildingInfo holds serialized stats and a raw voxel asset, Init decodes
 * the asset into a BuildingData block grid, and BuildingRepertory finds a definition by name. Size
 * and FastBuildCost read Data, so Init must run first. Before that, Size throws a
 * NullReferenceException and FastBuildCost returns 999999.
 */
using System;
using System.Collections.Generic;
using Libs;
using UnityEngine;
using Voxel.Math;

namespace Voxel.Module.Building
{
    public class BuildingData
    {
        public byte[,,] Blocks;
        public int Count;

        public BuildingData(byte[,,] data)
        {
            Blocks = data;
            Count = CalcCounts(data);
        }

        /// <summary>
        /// Counts the non-zero cells and treats 0 as empty. For example, a 2x2x2 grid with three
        /// non-zero bytes gives 3.
        /// </summary>
        public static int CalcCounts(byte[,,] data)
        {
            var counts = 0;
            for (var x = 0; x < data.GetLength(0); x++)
            {
                for (var y = 0; y < data.GetLength(1); y++)
                {
                    for (var z = 0; z < data.GetLength(2); z++)
                    {
                        var b = data[x, y, z];
                        if (b == 0) continue;

                        counts++;
                    }
                }
            }
            return counts;
        }
    }

    [Serializable]
    public class BuildingInfo
    {
        public string BuildingName;
        public string BuildingType;
        public int Level;
        public int LevelNum;
        public int MaxNum;
        public int CostGold;
        public int CostGem;
        public int GainExp;
        public int GainGold;
        public int GainGem;
        public int BuyPrice;
        public TextAsset RawBytes;
        /// <summary>
        /// Copied from Data.Count by Init and zero until then.
        /// </summary>
        public int Count;
        public BuildingData Data;

        public BuildingInfo(string buildingName, string buildingType, int level, int maxNum, int levelNum, int costGold, int costGem, int gainExp, int gainGold, int gainGem, int buyPrice, TextAsset rawBytes)
        {
            BuildingName = buildingName;
            BuildingType = buildingType;
            Level = level;
            MaxNum = maxNum;
            LevelNum = levelNum;
            CostGold = costGold;
            CostGem = costGem;
            GainExp = gainExp;
            GainGold = gainGold;
            GainGem = gainGem;
            BuyPrice = buyPrice;
            RawBytes = rawBytes;
        }

        public int FastBuildCost
        {
            get
            {
                if (Data == null) return 999999;
                // Ten per non-empty block, so 37 blocks cost 370.
                return Mathf.CeilToInt(Data.Count*10f);
            }
        }

        public Vector3i Size
        {
            get
            {
                return new Vector3i(Data.Blocks.GetLength(0), Data.Blocks.GetLength(1), Data.Blocks.GetLength(2));
            }
        }

        /// <summary>
        /// Decodes RawBytes with LoadFastVolume. Calling it again rebuilds Data from the asset.
        /// </summary>
        public void Init()
        {
            Data = new BuildingData(VoxUtils.LoadFastVolume(RawBytes.bytes));

            Count = Data.Count;
        }
    }

    [Serializable]
    public class BuildingRepertory
    {
        public List<BuildingInfo> Buildings = new List<BuildingInfo>();

        public BuildingInfo this[string name]
        {
            get
            {
                // Linear search that returns the first exact name match, or null when nothing
                // matches.
                return Buildings.Find(info => info.BuildingName == name);
            }
        }
    }
}
