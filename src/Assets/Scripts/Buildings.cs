/*
 * Holds a CSV asset, a building name list, a BuildingRepertory and a serializable per-building
 * record.
 */
using System.Collections.Generic;
using UnityEngine;
using Voxel.Module.Building;
using System;

public class Buildings : MonoBehaviour
{
	public TextAsset Csv;
	public List<string> BuildingList;
	public BuildingRepertory Repertory;
	/// <summary>
	/// One building's row: level, max count, gold and gem cost, and experience and gold gained.
	/// </summary>
	[Serializable]
	public class BuildingConfig
	{
		public string FileName;
		public string BuildingName;
		public string BuildingType;
		public int Level;
		public int MaxNum;
		public int CostGold;
		public int CostGem;
		public int GainExp;
		public int GainGold;
	}
}
