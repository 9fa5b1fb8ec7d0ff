/*
 * The arrays, sized for a capacity, are pinned so their addresses can go to native code as a
 * MeshPtr. After the plugin fills them, ToMesh copies the first vertexCount vertices and
 * elementCount indices into a Unity mesh, or joins a surface and a liquid buffer into one mesh of
 * two sub-meshes. Dispose unpins the arrays, so it must come after the last native write, and the
 * addresses in Ptr are not valid afterwards.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>The buffers that the native PeekMesh fills: vertex positions, uvs and triangle indices.</summary>
public struct MeshPtr
{
    public IntPtr Vertices;
    public IntPtr Uv;
    public IntPtr Indices;
}

/// <summary>Managed mesh buffers for up to a given number of vertices (quads: six indices per four vertices), pinned for the plugin.</summary>
public class RawMeshData : IDisposable
{
    public readonly Vector3[] vertices;
    public readonly Vector2[] uv;
    public readonly int[] triangles;
    public int vertexCount;
    public int elementCount;
    public readonly MeshPtr Ptr;
    readonly GCHandle[] _handles;

    public RawMeshData(int capacity)
    {
        vertices = new Vector3[capacity];
        uv = new Vector2[capacity];
        // There are six indices per four vertices: a capacity of 100 gives 150, and a capacity
        // that is not a multiple of four rounds down, so 102 also gives 150.
        triangles = new int[capacity / 4 * 6];
        vertexCount = capacity;
        elementCount = triangles.Length;
        _handles = new[] { GCHandle.Alloc(vertices, GCHandleType.Pinned), GCHandle.Alloc(uv, GCHandleType.Pinned), GCHandle.Alloc(triangles, GCHandleType.Pinned) };
        Ptr = new MeshPtr { Vertices = _handles[0].AddrOfPinnedObject(), Uv = _handles[1].AddrOfPinnedObject(), Indices = _handles[2].AddrOfPinnedObject() };
    }

    public void ToMesh(Mesh mesh)
    {
        mesh.Clear();
        mesh.vertices = Head(vertices, vertexCount);
        mesh.uv = Head(uv, vertexCount);
        mesh.triangles = Head(triangles, elementCount);
    }

    /// <summary>One mesh of two sub-meshes: the surface, then the liquid.</summary>
    public static void ToMesh(Mesh mesh, RawMeshData surface, RawMeshData liquid)
    {
        var count = surface.vertexCount;
        var vertices = new Vector3[count + liquid.vertexCount];
        var uv = new Vector2[vertices.Length];
        Array.Copy(surface.vertices, vertices, count);
        Array.Copy(liquid.vertices, 0, vertices, count, liquid.vertexCount);
        Array.Copy(surface.uv, uv, count);
        Array.Copy(liquid.uv, 0, uv, count, liquid.vertexCount);
        var triangles = Head(liquid.triangles, liquid.elementCount);
        for (var i = 0; i < triangles.Length; i++)
        {
            // Liquid indices must point past the surface's vertices in the joined array: with 40
            // surface vertices, liquid index 0 becomes 40.
            triangles[i] += count;
        }
        mesh.Clear();
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.subMeshCount = 2;
        mesh.SetTriangles(Head(surface.triangles, surface.elementCount), 0);
        mesh.SetTriangles(triangles, 1);
    }

    public void Dispose()
    {
        for (var i = 0; i < _handles.Length; i++)
        {
            _handles[i].Free();
        }
    }

    static T[] Head<T>(T[] array, int count)
    {
        // Copies the first count entries; a count over the array's length throws.
        var head = new T[count];
        Array.Copy(array, head, count);
        return head;
    }
}
