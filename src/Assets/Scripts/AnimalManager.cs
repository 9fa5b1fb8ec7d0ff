using System;
using System.Collections.Generic;
using UnityEngine;
using Voxel;
using Voxel.World;
using Object = UnityEngine.Object;

using Random = UnityEngine.Random;

public class AnimalManager : MonoBehaviour
{

	/// <summary>
	/// Names only, set in the inspector.
	/// </summary>
	public List<string> animals;
}
