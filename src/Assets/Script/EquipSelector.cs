/*
 * Ties one equip slot, the index in Item, to its icon, count display and hint marker. Start fills
 * these from Equip and subscribes to its events. Selector puts this slot on hand and leaves
 * building mode.
 */
using UnityEngine;
using Libs.Unity.Attributes;
using Libs;

public class EquipSelector : YcBehaviour
{
	[MonoBean]
	protected Equip _equip;
	public int Item;
	public ItemContainer Container;
	public ItemCountDisplay Count;
	public GameObject Hint;

	public void Start ()
	{
		_equip.EquipChanged += (i, item) =>
		{
			// Ignores events for other slots. Count is refreshed only when a Container is set.
			if(i==Item && Container != null)
			{
				Container.Current = item;
				Count.Item = _equip[Item];
			}
		};
		if (Container != null)
		{
			Container.Current = _equip [Item];
			Count.Item = _equip [Item];
		}
		_equip.OnHandChanged += (i, item) =>
		{
			// The hint shows only for the on-hand slot, and never while building.
			Hint.SetActiveRecursively(i==Item&&!_equip.InBuilding);
		};
		Hint.SetActiveRecursively(_equip.OnHand == Item && !_equip.InBuilding);
	}

	public void OnEnable ()
	{
		Invoke (() =>
		{
			Hint.SetActiveRecursively (_equip.OnHand == Item && !_equip.InBuilding);
		});
	}

	public void Selector ()
	{
		MyDebuger.Debuger.Log ("Select Item:" + Item);
		MyDebuger.Debuger.Log (Item.ToString ());
		_equip.OnHand = Item;
		_equip.InBuilding = false;
	}
}
