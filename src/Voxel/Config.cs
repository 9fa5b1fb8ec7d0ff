namespace Voxel
{
    /// <summary>Size of a chunk in cells; chunks are columns over the whole height of the world.</summary>
    public static class Config
    {
        /// <summary>
        /// 16 * 128 * 16 = 32768 cells per chunk.
        /// </summary>
        public const int ChunkX = 16, ChunkY = 128, ChunkZ = 16;
    }
}
