/*
 * Checks the "VOX " magic, skips the version, then reads chunks in file order: each id and content
 * size, MAIN's header alone so its children follow as the next chunks, the first SIZE allocating
 * the array, the first XYZI filling it, and every other chunk skipped by its content size.
 */
using System.IO;
using System.Text;

namespace Voxel.Module.Building
{
    /// <summary>Reads the first model of a MagicaVoxel .vox file.</summary>
    public static class VoxImporter
    {
        /// <summary>Block ids (palette indices) as [x, height, depth]: MagicaVoxel's z is up. chunk is the model's SIZE (x, y, z).</summary>
        public static byte[,,] FromMagica(BinaryReader reader, out int[] chunk)
        {
            chunk = null;
            byte[,,] blocks = null;
            var read = false;
            if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "VOX ")
            {
                throw new InvalidDataException("not a MagicaVoxel file");
            }
            reader.ReadInt32();
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                var id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                var size = reader.ReadInt32();
                // Child-content size is not used; children are read by the loop itself.
                reader.ReadInt32();
                if (id == "SIZE" && chunk == null)
                {
                    chunk = new[] { reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32() };
                    // Axes swapped: a SIZE of (10, 20, 30) gives an array [10, 30, 20].
                    blocks = new byte[chunk[0], chunk[2], chunk[1]];
                }
                else if (id == "XYZI" && !read)
                {
                    read = true;
                    var count = reader.ReadInt32();
                    for (var i = 0; i < count; i++)
                    {
                        var v = reader.ReadBytes(4);
                        // XYZI must follow SIZE, or blocks is still null and this throws; a
                        // coordinate outside SIZE throws too.
                        blocks[v[0], v[2], v[1]] = v[3];
                    }
                }
                else if (id != "MAIN")
                {
                    reader.ReadBytes(size);
                }
            }
            // Null when no SIZE chunk was read; cells not listed stay 0.
            return blocks;
        }
    }
}
