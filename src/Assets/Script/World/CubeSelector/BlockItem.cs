/*
 * A block item identified by its numeric id; its count comes from the backpack's per-block counts.
 */
using System;

[Serializable]
public class BlockItem:Item
{
    public BlockItem() { }

    /// <summary>
    /// Returns the bare id, which Item.FromString parses back into a BlockItem.
    /// </summary>
    public override string ToString()
    {
        return Info.MetaInfo.ToString();
    }
    public override int Count(Player player)
    {
        return player.Backpack.BlockCounts[Info.MetaInfo];
    }

    public override bool Use(Player player)
    {
        return player.Backpack.UseItem(this,1);
    }
}
