/*
 * On click, reads the price from the FinishCost label text and opens the coin shop if gold is
 * short. Otherwise it pays, finishes the nearby building and reports a quick build.
 */
using UnityEngine;
using Libs.Unity.Attributes;

[RequireComponent (typeof (UIButton))]
public class FinishBuildingButton : Libs.YcBehaviour
{
	[MonoBean]
	ShopPanel _shopPanel;
	[MonoBean]
	BuildingManager manager;
	[MonoBean]
	Player player;

	public UILabel FinishCost;


	public void Start ()
	{
		GetComponent<UIButton> ().onClick.Add (new EventDelegate (() =>
		{
			// int.Parse throws if the label is not a plain integer.
			var cost = int.Parse (FinishCost.text);
			if (player.Backpack.Gold < cost) {
				_shopPanel.ShowCoin ();
			} else {
				player.Backpack.Gold -= cost;
				manager.FinishBuilding (manager.NearBuilding);

				DailyQuest.Instance.QuickBuild ();
			}
		}));
	}
}
