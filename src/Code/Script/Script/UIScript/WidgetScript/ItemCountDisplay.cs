/*
 * Shows the backpack count of the item assigned to this label. Block items listen to
 * BlockCountChanged and match by MetaInfo id, Plant and Animal items listen to ItemCountChanged
 * and match by MetaInfoStr, and Hand or no item leaves the label empty. Before Start, the Item
 * setter only stores the value and Start does the subscribing; after that the setter swaps
 * subscriptions itself, and OnDestroy removes the one matching the current item.
 */
using System.Linq;
using UnityEngine;
using Libs.Unity.Attributes;
using Libs;
using MyDebuger;
using Voxel.World;

public class ItemCountDisplay : YcBehaviour
{

    [MonoBean]
    Player player;
    Item item;
    UILabel text;
    /// <summary>
    /// Stays true until Start ends; while it is true, the setter does not touch the label or the
    /// events, because the label has not been fetched yet.
    /// </summary>
    bool _beforeStart = true;


    public Item Item
    {
        get
        {
            return item;
        }
        set
        {
            // The old item's handler is removed before the new item is stored, so the label
            // listens to one source at a time; Hand never subscribed, so nothing is removed for
            // it.
            if (!_beforeStart && item != null)
            {
                switch (item.Info.Type)
                {
                    case "Block":
                        player.Backpack.BlockCountChanged -= UpdateBlockCount;
                        break;
                    case "Plant":
                    case "Animal":
                        player.Backpack.ItemCountChanged -= UpdateItemCount;
                        break;
                    case "Hand":
                        break;
                }
            }
            item = value;
            // Types other than Block, Hand, Plant and Animal subscribe to nothing and leave the
            // text unchanged.
            if (!_beforeStart)
            {
                if (item != null)
                {
                    switch (item.Info.Type)
                    {
                        case "Block":
                            player.Backpack.BlockCountChanged += UpdateBlockCount;
                            FocusUpdate();
                            break;
                        case "Hand":
                            text.text = string.Empty;
                            break;
                        case "Plant":
                        case "Animal":
                            {
                                player.Backpack.ItemCountChanged += UpdateItemCount;
                                FocusUpdate();
                            }
                            break;
                    }
                }
                else
                {
                    text.text = string.Empty;
                }
            }
        }
    }

    private void UpdateItemCount(Item target, int count)
    {
        if (Item != null || Item == Item.Hand)
        {
            // All items share ItemCountChanged, so only events whose MetaInfoStr equals this
            // item's update the text.
            if (target.Info.MetaInfoStr == Item.Info.MetaInfoStr)
            {
                text.text = count + string.Empty;
            }
        }
        else
        {
            text.text = string.Empty;
        }
    }

    public void Start()
    {
        text = GetComponent<UILabel>();
        text.text = string.Empty;
        // This repeats the setter's subscribe step for an Item that was assigned before Start ran.
        if (Item != null && Item.Info.Type == "Block")
        {
            player.Backpack.BlockCountChanged += UpdateBlockCount;
            FocusUpdate();
        }
        else if (Item != null && (Item.Info.Type == "Plant" || Item.Info.Type == "Animal"))
        {
            player.Backpack.ItemCountChanged += UpdateItemCount;
            FocusUpdate();
        }
        _beforeStart = false;
    }

    /// <summary>
    /// Reads the current count with Item.Count(player) and passes it through the same handler an
    /// event would use: Blocks by MetaInfo id, any other type with the item itself.
    /// </summary>
    public void FocusUpdate()
    {
        if (Item != null)
        {
            if (Item.Info.Type == "Block")
            {
                UpdateBlockCount(Item.Info.MetaInfo, Item.Count(player));
            }
            else
            {
                UpdateItemCount(Item, Item.Count(player));
            }
        }
        else
        {
            text.text = string.Empty;
        }
    }

    void UpdateBlockCount(int id, int count)
    {
        if (Item != null)
        {
            // Block events carry an id, and only the one equal to this item's MetaInfo is shown.
            if (item.Info.MetaInfo == id)
            {
                text.text = count + string.Empty;
            }
        }
        else
        {
            text.text = string.Empty;
        }
    }

    public void OnDestroy()
    {
        // Unsubscribes according to the current Item's type, matching what the setter or Start
        // subscribed.
        if (Item != null && Item.Info.Type == "Block")
        {
            player.Backpack.BlockCountChanged -= UpdateBlockCount;
        }
        else if (Item != null && (Item.Info.Type == "Plant" || Item.Info.Type == "Animal"))
        {
            player.Backpack.ItemCountChanged -= UpdateItemCount;
        }
    }
}
