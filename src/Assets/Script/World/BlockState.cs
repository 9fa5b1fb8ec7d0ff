using System;

namespace Voxel.World
{
    /// <summary>What a world cell is, beside its block id. The native plugin reads Solid (collision boxes) and Water (water mesh).</summary>
    [Flags]
    public enum BlockState
    {
        Air = 0,
        StateNull = Air,
        Solid = 1 << 0,
        Render = 1 << 1,
        Plant = 1 << 2,
        Water = 1 << 3,
        Trigger = 1 << 4,
        // Rays pass through the cell.
        RayTracing = 1 << 5,
        // Placed as part of something: a plant or a building.
        InPlant = 1 << 6,
        InBuilding = 1 << 7,
        // A building cell still to be built.
        Ghost = 1 << 8,
        // A ghost cell not shown yet.
        Pending = 1 << 9,
        Finish = 1 << 10,
        Untouchable = 1 << 11,

        // A plain block.
        StateMust = Solid | Render,
        AnyObject = Solid,
        Building = InPlant | InBuilding,
        // A cell that a removal leaves alone.
        BuildingBlock = Ghost,
        // A shown ghost cell, to be built by a tap.
        CanBuild = Ghost | Finish,

        // The names HoldNotifiy tests: a held cell is valid when solid, or drawn and not a building cell still to be built.
        NULL = Air,
        BLACK = Solid,
        HIGHLIGHT = Render,
        LOADING = Ghost,
    }

    public class BlockEventArgs : EventArgs
    {
        public enum BlockEvent
        {
        }
    }
}
