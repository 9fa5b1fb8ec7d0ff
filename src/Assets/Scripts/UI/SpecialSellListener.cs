/*
 * Starts the special sale clock whenever the building finish view hides. StartSpecialSell ignores
 * every call after the first recorded start.
 */
using System;
using Libs;
using Libs.Unity.Attributes;
using Libs.Unity;
using UnityEngine;
using Voxel;
using Object = UnityEngine.Object;

public class SpecialSellListener : MonoBehaviour
{
	public BuildingFinishView _finishView;

	void Awake(){
		_finishView.OnHide += CheckSpecialSell;
	}

	void CheckSpecialSell(YcPanel ycPanel){
		SpecialSell.StartSpecialSell();
	}
}
