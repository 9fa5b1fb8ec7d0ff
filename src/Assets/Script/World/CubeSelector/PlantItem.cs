/*
 * A plant item whose use consumes one unit from the player's backpack.
 */
using System;

[Serializable]
public class PlantItem : Item
{
    public PlantItem() { }
    public override bool Use(Player player)
    {
        return player.Backpack.UseItem(this, 1);
    }

}
