// Stand-in for NGUI (third-party Unity UI asset): UITable, lists its active children in order and lays them out in rows.
using System.Collections.Generic;
using UnityEngine;

public class UITable : MonoBehaviour
{
    public int columns;
    public Vector2 padding = Vector2.zero;
    public bool hideInactive = true;

    List<Transform> mChildren = new List<Transform>();

    // Listed when first asked for and again by Reposition, as in NGUI.
    public List<Transform> children
    {
        get
        {
            if (mChildren.Count == 0)
                UIGrid.ListChildren(transform, hideInactive, mChildren);
            return mChildren;
        }
    }

    void Start()
    {
        Reposition();
    }

    // Every cell is as large as the largest child widget, plus padding.
    public void Reposition()
    {
        // NGUI sizes each column and row on its own; here all cells share one size.
        mChildren.Clear();
        List<Transform> list = children;
        float width = 0f;
        float height = 0f;
        foreach (Transform child in list)
        {
            UIWidget widget = child.GetComponent<UIWidget>();
            if (widget != null)
            {
                width = Mathf.Max(width, widget.width);
                height = Mathf.Max(height, widget.height);
            }
        }
        UIGrid.Place(list, columns, width + padding.x * 2f, height + padding.y * 2f);
    }
}
