/*
 * Declares the world settings handed to native code, with strings marshalled as null-terminated
 * ANSI pointers and the generator as a function pointer, plus chunk lifecycle states with fixed
 * values.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public struct WorldConfig
{
    [MarshalAs(UnmanagedType.LPStr)]
    public string persistentDataPath;

    [MarshalAs(UnmanagedType.LPStr)]
    public string worldName;

    [MarshalAs(UnmanagedType.FunctionPtr)]
    public DllLoader.Generator generatorFunc;

    public bool saveTerrain;
}

namespace Voxel.World
{
    public enum ChunkState
    {
        Null = 0,
        Start = 1,
        Ready = 2,
        Working = 3,
        Disposing = 4,
        Disposed = 5,
    }
}
