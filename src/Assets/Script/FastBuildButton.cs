/*
 * Provides an instant build button. Update keeps the cost and price label in step with the
 * building selected on the map. A click re-checks the cost and, if both gem and gold suffice,
 * builds and finishes at once. Otherwise it opens the coin shop.
 */
using UnityEngine;
using Libs.Unity.Attributes;
using Voxel.Module.Building;

[RequireComponent (typeof (UIButton))]
public class FastBuildButton : Libs.YcBehaviour
{
	public bool Free;
	[MonoBean]
	Player _player;
	[MonoBean]
	BuildingMap map;
	[MonoBean]
	ShopPanel panel;
	[MonoBean]
	BuildingManager _manager;

	public UILabel Price;

	BuildingInfo current;

	public class Cost
	{
		public int Coin;
		public int Gem;
	}

	Cost cost;

	void Start ()
	{
		Debug.Log ("dev--FastBuildButton--Start");
		GetComponent<UIButton> ().onClick.Add (new EventDelegate (OnClickEvent));


		transform.Find ("Label").GetComponent<UILabel> ().text = "立即建造";
	}

	void OnClickEvent ()
	{
		Debug.Log ("dev--FastBuildButton--OnClickEvent");
		UpdateBuilding ();
		if (_player.Backpack.Gem >= cost.Gem && _player.Backpack.Gold >= cost.Coin) {

			// Gold and gems are deducted only when Build returns a building.
			var i = map.Build (true);
			if (i != null) {
				_manager.FinishBuilding (i);
				Free = false;
				_player.Backpack.Gem -= cost.Gem;
				_player.Backpack.Gold -= cost.Coin;

				DailyQuest.Instance.QuickBuild ();
			}
		} else {
			panel.ShowCoin ();
		}
	}


	/// <summary>
	/// The cost is recomputed only when the selected building reference changes. When Free is set
	/// it is zero. Otherwise, for example, CostGold 100 plus FastBuildCost 50 shows 150 coins.
	/// </summary>
	void UpdateBuilding ()
	{
		if (current != map.Building) {
			current = map.Building;
			if (Free) {
				cost = new Cost ();
			} else {
				cost = new Cost () {
					Coin = map.Building.CostGold + map.Building.FastBuildCost,
					Gem = map.Building.CostGem
				};
			}
			Price.text = string.Format ("[金币] {0}", cost.Coin);
		}
	}

	void Update ()
	{
		UpdateBuilding ();
	}
}
