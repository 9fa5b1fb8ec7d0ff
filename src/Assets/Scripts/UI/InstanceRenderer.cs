/*
 * Draws many copies of one template mesh as a single combined Mesh on this object's MeshFilter.
 * Awake appends nine copies through AddMesh, which stacks each copy's vertices after the previous
 * ones and offsets its triangle indices. Transform moves one copy by shifting its vertex range in
 * both the list data and the cached vertex array, and Update pushes that array to the mesh.
 * Instance must be assigned before Awake runs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class InstanceRenderer : MonoBehaviour
{
    public interface IMeshInstance
    {
        InstanceRenderer Renderer { get; }
        int Index { get; set; }
        event Action OnDestory;
        event Action<int, Vector3> OnPositionChanged;
        event Action<int, Vector3> OnRotationChanged;
        event Action<int, Vector3> OnScaleChanged;
        event Action<int, Vector3> OnVerticesChanged;
    }
    class MeshData
    {
        public List<Vector3> vertices = new List<Vector3>();
        public List<Vector3> normals = new List<Vector3>();
        public List<Vector4> tangents = new List<Vector4>();
        public List<int> triangles = new List<int>();
        public List<Vector2> uv = new List<Vector2>();
        public List<Vector2> uv1 = new List<Vector2>();
        public List<Color> colors = new List<Color>();
    }

    class InstanceData
    {
        List<IMeshInstance> _instances = new List<IMeshInstance>();
    }

    /// <summary>
    /// Vertices are assigned before triangles so that every new index already points at an existing
    /// vertex when the triangle array is set; vertices keeps a separate copy for Transform to edit.
    /// </summary>
    private void UpdateAllData()
    {
        combinedMesh.vertices = _data.vertices.ToArray();
        combinedMesh.triangles = _data.triangles.ToArray();
        combinedMesh.uv = _data.uv.ToArray();
        combinedMesh.uv1 = _data.uv1.ToArray();
        combinedMesh.colors = _data.colors.ToArray();

        vertices = combinedMesh.vertices.ToArray();
        combinedMesh.RecalculateBounds();
    }

    private void UpdatePosition()
    {
        combinedMesh.vertices = vertices;
    }

    Mesh combinedMesh;
    Vector3[] vertices;
    public Mesh Instance;

    public int DefaultSize;

    public int Count;

    void Awake()
    {
        combinedMesh = new Mesh();
        _data = new MeshData();

        Count = 0;
        // Add DefaultSpace
        for (int i = 0; i < 9; i++)
            AddMesh();

        var filter = GetComponent<MeshFilter>();

        filter.sharedMesh = combinedMesh;
    }

    /// <summary>
    /// Each copy's indices are shifted by the vertex count before it; with a 24-vertex template,
    /// the third copy occupies vertices 48..71 and its index 5 becomes 53.
    /// </summary>
    void AddMesh()
    {
        int[] triangles  = new int[Instance.triangles.Length];
        System.Array.Copy(Instance.triangles, triangles, triangles.Length);

        for (int j = 0; j < triangles.Length; j++)
        {
            triangles[j] += _data.vertices.Count;
        }
        _data.triangles.AddRange(triangles);

        _data.vertices.AddRange(Instance.vertices);

        _data.normals.AddRange(Instance.normals);
        _data.tangents.AddRange(Instance.tangents);

        _data.uv.AddRange(Instance.uv);
        _data.uv1.AddRange(Instance.uv1);
        _data.colors.AddRange(Instance.colors);
        _dirty = true;

        UpdateAllData();
        Count++;
    }

    public void Transform(int instance, Vector3 offset)
    {
        // Copy n owns vertices n*vertexCount through (n+1)*vertexCount-1; an index at or past
        // Count makes the list indexer throw ArgumentOutOfRangeException.
        int vstart = instance * Instance.vertexCount;
        int vend = vstart + Instance.vertexCount;
        for (int i = vstart;i<vend;i++)
        {
            _data.vertices[i] += offset;
            vertices[i] += offset;
        }
        _dirty = true;
    }


    bool _dirty = false;
    MeshData _data;
    InstanceData _instanceData;
    /// <summary>
    /// Uploads the cached vertices when _dirty is set, then sets _dirty again, so the upload
    /// happens every frame.
    /// </summary>
    void Update()
    {
        if (_dirty)
        {
            UpdatePosition();
            _dirty = false;
        }
        _dirty = true;
    }

    public void Add(IMeshInstance instance)
    {

    }
}
