/*
 * Loads voxel volumes as byte[x,y,z] grids of block ids, where 0 means empty. LoadVolume(string)
 * reads a file from StreamingAssets and imports it through VoxImporter.FromMagica. ReadReflects
 * then builds an id remapping table from a matching XML file plus identity entries for each
 * unmapped id, and Apply rewrites the grid through that table. LoadFastVolume instead decodes a
 * compact format of per-id coordinate lists, and WriteReflects saves a remapping table as XML.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using MyDebuger;
using UnityEngine;
using Debuger = MyDebuger.Debuger;

namespace Voxel.Module.Building
{
    public class VoxUtils
    {
        /// <summary>
        /// One remapping entry: Apply rewrites cells holding real to current.
        /// </summary>
        public class BlockReflect
        {
            public byte current;
            public byte real;
        }

        /// <summary>
        /// The XML path is the given name plus .xml, so house.vox reads house.vox.xml. A missing or
        /// unreadable file is only logged, which leaves the list empty, and each non-zero id then
        /// maps to itself.
        /// </summary>
        public static BlockReflect[] ReadReflects(string name, byte[,,] blocks)
        {
            var lis = new List<BlockReflect>();
            try
            {
                MemoryStream outStream;
                // On Android, StreamingAssets files sit inside the APK and File cannot read them,
                // so they are fetched through WWW and waited on until done.
                if (Application.platform == RuntimePlatform.Android)
                {
                    var path1 = Path.Combine(Application.streamingAssetsPath, name + ".xml");
                    var www = new WWW(path1);
                    while (!www.isDone) { }
                    outStream = new MemoryStream(www.bytes);
                    www.Dispose();
                }
                else
                {
                    var path = Path.Combine(Application.streamingAssetsPath, name + ".xml");
                    outStream = new MemoryStream(File.ReadAllBytes(path));
                }
                var xs = new XmlSerializer(typeof(BlockReflect[]));
                var data = xs.Deserialize(outStream) as BlockReflect[];
                if (data != null) lis.AddRange(data);
                outStream.Close();
            }
            catch (Exception e)
            {
                Debuger.Log(e);
            }

            for (int i = 0; i < blocks.GetLength(0); i++)
            {
                for (int j = 0; j < blocks.GetLength(1); j++)
                {
                    for (int k = 0; k < blocks.GetLength(2); k++)
                    {
                        var id = blocks[i, j, k];
                        if (id == 0) continue;
                        // Adds an identity entry for any id that no XML entry covers, so Apply
                        // finds every id in blocks. Each cell costs one pass over the list.
                        var unlisted = true;
                        for (var l = 0; l < lis.Count; l++)
                        {
                            if (lis[l].real == id)
                            {
                                unlisted = false;
                                break;
                            }
                        }
                        if (unlisted)
                        {
                            lis.Add(new BlockReflect { current = id, real = id });
                        }
                    }
                }
            }

            return lis.ToArray();
        }

        public static void Apply(BlockReflect[] reflects, byte[,,] blocks)
        {
            // A later entry with the same real id overwrites an earlier one. A cell id with no
            // entry throws KeyNotFoundException, but ReadReflects output covers every id of the
            // grid it scanned.
            var table = new Dictionary<byte, byte>();
            foreach (var reflect in reflects)
            {
                table[reflect.real] = reflect.current;
            }
            // Keeps empty cells empty even if the XML maps id 0.
            table[0] = 0;
            for (int i = 0; i < blocks.GetLength(0); i++)
            {
                for (int j = 0; j < blocks.GetLength(1); j++)
                {
                    for (int k = 0; k < blocks.GetLength(2); k++)
                    {
                        blocks[i, j, k] = table[blocks[i, j, k]];
                    }
                }
            }
        }

        /// <summary>
        /// Writes name.xml relative to the working directory, not to StreamingAssets, and replaces
        /// any existing file.
        /// </summary>
        public void WriteReflects(string name, BlockReflect[] reflects)
        {
            using (var writer = new FileStream(name + ".xml", FileMode.Create))
            {
                var xml = new XmlSerializer(typeof(BlockReflect[]));
                xml.Serialize(writer, reflects);
            }
        }

        public static byte[,,] LoadVolume(byte[] bytes)
        {

            int[] chunk;
            using (var inputStream = new MemoryStream(bytes))
            {
                // Only the volume is returned, and the chunk output is dropped.
                return VoxImporter.FromMagica(new BinaryReader(inputStream), out chunk);
            }
        }
        /// <summary>
        /// Format: three size bytes (x, y, z) and a key-count byte. Then, for each key, one id
        /// byte, a 4-byte count in the machine's byte order, and count x,y,z triples. For example,
        /// 2,1,1,1,5,1,0,0,0,1,0,0 on a little-endian machine sets cell (1,0,0) to 5 in a 2x1x1
        /// grid. Each dimension and the number of keys are at most 255, and unlisted cells stay 0.
        /// </summary>
        public static byte[,,] LoadFastVolume(byte[] bytes)
        {
            byte[,,] origins;
            var ipos = 0;
            var sizeX = bytes[ipos++];
            var sizeY = bytes[ipos++];
            var sizeZ = bytes[ipos++];
            var countKeys = bytes[ipos++];
            origins = new byte[sizeX, sizeY, sizeZ];
            for (var i = 0; i < countKeys; i++)
            {
                var key = bytes[ipos++];
                var countBytes = new[] { bytes[ipos++], bytes[ipos++], bytes[ipos++], bytes[ipos++] };
                var count = BitConverter.ToInt32(countBytes, 0);
                for (var j = 0; j < count; j++)
                {
                    var x = bytes[ipos++];
                    var y = bytes[ipos++];
                    var z = bytes[ipos++];
                    origins[x, y, z] = key;
                }
            }
            return origins;
        }

        public static byte[,,] LoadVolume(string vox)
        {
            var sw = Stopwatch.StartNew();
            byte[] bytes;
            if (Application.platform == RuntimePlatform.Android)
            {
                var path1 = Path.Combine(Application.streamingAssetsPath, vox);
                var www = new WWW(path1);
                while (!www.isDone) { }
                bytes = www.bytes;
                www.Dispose();
            }
            else
            {
                var path = Path.Combine(Application.streamingAssetsPath, vox);
                bytes = File.ReadAllBytes(path);
            }

            // Remapping runs after import, so callers get ids already translated by the XML table.
            var data = LoadVolume(bytes);
            var reflects = ReadReflects(vox, data);
            Apply(reflects, data);
            sw.Stop();
            // Logs elapsed Stopwatch ticks, not milliseconds.
            Debuger.LogWarning(sw.ElapsedTicks);
            Debuger.LogWarning("----");
            return data;
        }
    }
}
