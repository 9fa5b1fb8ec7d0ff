/*
 * Holds five equipment slots and the index of the one in hand, with Item.Hand marking an empty
 * slot. Each slot is stored in Pref as Item.ToString text under Equip0 to Equip4. Start loads the
 * slots one frame late through the indexer, and only then hooks Save to EquipChanged, so loading
 * does not rewrite them. The indexer keeps each item in at most one slot, and every assignment
 * also leaves building mode, which raises OnHandChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Libs;
using Libs.Unity.Attributes;
using UnityEngine;

public class Equip : YcBehaviour
{
    public event Action<int, Item> EquipChanged;
    public event Action<int, Item> OnHandChanged;
    [MonoBean]
    PrefabManager _prefabManager;


    IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();
        for (int i = 0; i < 5; i++)
        {
            // A slot with no saved value defaults to the text of i+1, so slot 0 gets "1" and slot
            // 4 gets "5".
            var item = Item.FromString(Pref.GetString("Equip" + i, (i + 1).ToString()));

            if (item is PlantItem)
            {
                // Plant ids are re-resolved from the stored name to the matching prefab's current
                // Id; if no prefab matches, the loaded id is kept.
                var plant = _prefabManager.Plants.Find((p) => p.Name == item.Info.MetaInfoStr);
                if (plant != null) item.Info.MetaInfo = plant.Id;
            }
            this[i] = item;

        }
        EquipChanged += (i, item) => Save();
        // Turns off the component's per-frame callbacks once loading is done.
        enabled = false;
    }

    


    void Save()
    {
        Pref.SetString("Equip0", items[0].ToString());
        Pref.SetString("Equip1", items[1].ToString());
        Pref.SetString("Equip2", items[2].ToString());
        Pref.SetString("Equip3", items[3].ToString());
        Pref.SetString("Equip4", items[4].ToString());
    }
    public Item OnHandItem
    {
        get
        {
            // While building, the hand counts as empty whatever the selected slot holds.
            if (InBuilding)
            {
                return Item.Hand;
            }
            return this[OnHand];
        }
    }

    private List<Item> items = new List<Item>(new Item[] { Item.Hand, Item.Hand, Item.Hand, Item.Hand, Item.Hand });

    private int onHand = 0;
    public int OnHand
    {
        get
        {
            return onHand;
        }
        set
        {
            // Not range-checked: a value outside 0..4 throws from the OnHandItem read in this
            // setter unless InBuilding is set.
            onHand = value;
            if (OnHandChanged != null)
            {
                OnHandChanged(onHand, OnHandItem);
            }
        }
    }


    public bool _inBuilding = false;


    public bool InBuilding
    {
        get { return _inBuilding; }
        set
        {
            _inBuilding = value;
            if (OnHandChanged != null)
            {
                OnHandChanged(onHand, OnHandItem);
            }
        }
    }


    public Item this[int i]
    {
        get
        {
            return items[i];
        }
        set
        {
            InBuilding = false;
            // Reassigning the same item does nothing more, though InBuilding has already been
            // cleared and OnHandChanged raised.
            if (Equals(items[i].Info, value.Info))
            {
                return;
            }
            if (Equals(value.Info, Item.Hand.Info))
            {
                items[i] = Item.Hand;
                if (EquipChanged != null)
                {
                    EquipChanged(i, value);
                }
                return;
            }

            // Clears any other slot holding the same item through this indexer, so each clearing
            // raises its own EquipChanged. Example: with A in slot 0, this[2] = A leaves slot 0 as
            // Hand and slot 2 as A, with two events.
            for (int j = 0; j < items.Count; j++)
            {
                if (Equals(items[j].Info, value.Info))
                {
                    this[j] = Item.Hand;
                }
            }
            items[i] = value;
            if (EquipChanged != null)
            {
                EquipChanged(i, value);
            }
        }
    }
}
