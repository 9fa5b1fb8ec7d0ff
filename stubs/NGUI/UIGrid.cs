// Stand-in for NGUI (third-party Unity UI asset): UIGrid, lists its children in order and lays them out in fixed cells.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive;

    void Start()
    {
        Reposition();
    }

    public BetterList<Transform> GetChildList()
    {
        BetterList<Transform> list = new BetterList<Transform>();
        ListChildren(transform, hideInactive, list);
        return list;
    }

    public Transform GetChild(int index)
    {
        BetterList<Transform> list = GetChildList();
        return index < list.size ? list[index] : null;
    }

    public void AddChild(Transform trans)
    {
        trans.parent = transform;
        Reposition();
    }

    /// <summary>
    /// Unlike NGUI's UIGrid, there is no sorting, pivot or animation, and rows are always
    /// horizontal.
    /// </summary>
    public void Reposition()
    {
        Place(GetChildList(), maxPerLine, cellWidth, cellHeight);
    }

    internal static void ListChildren(Transform parent, bool activeOnly, List<Transform> list)
    {
        for (int i = 0; i < parent.childCount; ++i)
        {
            Transform child = parent.GetChild(i);
            if (!activeOnly || NGUITools.GetActive(child.gameObject))
                list.Add(child);
        }
    }

    // Cell i of rows of perLine cells (0: a single row), rows going down.
    internal static void Place(List<Transform> list, int perLine, float width, float height)
    {
        for (int i = 0; i < list.Count; ++i)
        {
            int x = perLine > 0 ? i % perLine : i;
            int y = perLine > 0 ? i / perLine : 0;
            list[i].localPosition = new Vector3(x * width, -y * height, list[i].localPosition.z);
        }
    }
}
