/*
 * Describes an inventory item by a type string plus a numeric id or string path, and parses it
 * from text. FromString maps null, empty or "Hand…" strings to the shared Hand item, a bare
 * integer to a BlockItem, and "Type-Value" pairs to AnimalItem, PlantItem or a plain Item.
 * Anything else falls back to Hand. The base Use succeeds without consuming anything, while
 * subclasses override it to spend backpack stock.
 */
using System;
using Libs.Unity.Attributes;
using UnityEngine;

[Serializable]
public class Item
{
    [Serializable]
    public struct ItemInfo
    {
        public string Type;//类型
        public int MetaInfo;//如果为方块时，则为物品ID
        public string MetaInfoStr;//预制路径
    }
    public ItemInfo Info;

    public Item()
    {
    }

    /// <summary>
    /// One shared instance is returned for every hand result, so changing its Info affects all
    /// holders.
    /// </summary>
    public static Item Hand = new Item() { Info = new ItemInfo() { Type = "Hand" } };
    public static Item FromString(string itemStr)
    {
        if (string.IsNullOrEmpty(itemStr) || itemStr.StartsWith("Hand")) return Hand;

        int block;
        if (int.TryParse(itemStr, out block))
        {
            return new BlockItem()
            {
                Info = new ItemInfo()
                {
                    Type = "Block",
                    MetaInfo = block
                }
            };
        }
        // For example, "Plant-seed" splits into two parts and yields a PlantItem with MetaInfoStr
        // "seed"; a string with two or more '-' characters yields more than two parts and returns
        // Hand.
        var info = itemStr.Split("-".ToCharArray());
        Item item = Hand;
        if (info.Length == 2)
        {
            if (info[0] == "Animal")
            {
                item = new AnimalItem()
                {
                    Info = new ItemInfo()
                    {
                        Type = info[0],
                        MetaInfoStr = info[1]
                    }
                };
            }
            else if (info[0] == "Plant")
            {
                return new PlantItem()
                {
                    Info = new ItemInfo()
                    {
                        Type = info[0],
                        MetaInfoStr = info[1]
                    }
                };
            }
            else
            {
                item = new Item()
                {
                    Info = new ItemInfo()
                    {
                        Type = info[0],
                        MetaInfoStr = info[1]
                    }
                };
            }
        }
        return item;
    }

    public override string ToString()
    {
        return Info.Type + "-" + Info.MetaInfoStr;
    }

    /// <summary>
    /// The base count is read from prefs under the MetaInfoStr key, with 0 as the default.
    /// </summary>
    public virtual int Count(Player player)
    {
        return Pref.GetInt(Info.MetaInfoStr, 0);
    }

    public virtual void SetCount(Player player, int count)
    {
        player.Backpack.SetItemCount(this, count);
    }

    public virtual bool Use(Player player)
    {
        return true;
    }
}
