using System;
using UnityEngine;
using Voxel;
using Voxel.World;

/// <summary>The terrain generator that the native plugin calls for each new chunk: rock, soil, grass on noise hills, sand and water at the sea.</summary>
public class GenSurface : MonoBehaviour
{
    const int SeaLevel = 24;
    const int Ground = 28;
    const int Hills = 16;
    // The water block (BlockDef gives it native state 0, drawn with the water sprite).
    const byte Water = 19;
    static FastNoise _noise;

    // A static delegate, so that the plugin's pointer to it stays valid.
    public static readonly DllLoader.Generator GenerateWorld = Generate;

    public void Init()
    {
        _noise = new FastNoise(1337);
        _noise.SetFrequency(0.01f);
    }

    static void Generate(IntPtr ptr, int x, int z)
    {
        var chunk = new Voxel.World.Chunk(ptr);
        for (var i = 0; i < Config.ChunkX; i++)
        {
            for (var k = 0; k < Config.ChunkZ; k++)
            {
                var top = Ground + Mathf.RoundToInt(_noise.GetNoise(x + i, z + k) * Hills);
                for (var y = 0; y <= Mathf.Max(top, SeaLevel); y++)
                {
                    var block = y > top ? Water : y < top - 3 ? BlockInfo.JIYAN : y < top ? BlockInfo.TUDI : top <= SeaLevel ? BlockInfo.SHADI : BlockInfo.CAODI;
                    chunk.SetBlock(i, y, k, (byte)block);
                    chunk.SetState(i, y, k, block == Water ? BlockState.Water | BlockState.RayTracing : BlockState.StateMust);
                }
            }
        }
    }
}
