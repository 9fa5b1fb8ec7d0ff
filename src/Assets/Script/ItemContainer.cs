/*
 * Draws an Item as a UISprite. Assigning Current redraws at once through UpdateItem.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Voxel.World;

public class ItemContainer : MonoBehaviour
{
	private Item current;

	public Item Current {
		get{ return current; }
		set { 
			current = value;
			UpdateItem ();

		}
	}

	UISprite sprite;
	public List<Material> Materials;

	void Awake ()
	{
		sprite = GetComponent<UISprite> ();
		if (Current != null) {
			UpdateItem ();
		}
	}


	/// <summary>
	/// A null item hides the sprite. Animal and Plant use MetaInfoStr as the sprite name, and Hand
	/// hides it. Any other type keeps the previous sprite name, still enabled.
	/// </summary>
	public void UpdateItem ()
	{
		if (Current == null) {
			sprite.enabled = false;
			return;
		}
		sprite.enabled = true;
		switch (Current.Info.Type) {
		case "Block":
			// A failed lookup is logged and the previous sprite name kept.
			try {
				var info = Voxel.World.Block.BlockDef.List [Current.Info.MetaInfo];
				if (info.Name != null) {
					sprite.spriteName = info.Name;
				}
			} catch (Exception e) {
				MyDebuger.Debuger.LogError (e);
				MyDebuger.Debuger.Log (Current.Info.MetaInfo);
			}
			// This MetaInfo value overrides whatever the lookup chose.
			if (Current.Info.MetaInfo == 200) {
				sprite.spriteName = "shanlan01";
			}
			break;
		case "Animal":
			sprite.spriteName = Current.Info.MetaInfoStr;
			break;
			
		case "Plant":
			sprite.spriteName = Current.Info.MetaInfoStr;
			break;
		case "Hand":
			sprite.enabled = false;
			break;
		}
	}

	void Update ()
	{
	
	}
}
