/*
 * Declares an empty interface with no members to implement.
 */
namespace Voxel.World.Manager
{
    public interface IManager
    {
    }
}
