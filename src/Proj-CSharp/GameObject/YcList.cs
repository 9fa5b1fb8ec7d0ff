/*
 * At Awake, splits Container's width evenly among the child widgets; for example, width 300 across
 * 4 children gives 75 each, with fractions truncated by the int cast.
 */
using UnityEngine;
[RequireComponent(typeof(UIGrid))]
public class YcList : MonoBehaviour
{
    public UIWidget Container;
    void Awake()
    {
        int childs = transform.childCount;
        float width = (float)Container.width / childs;
        for (int i = childs - 1; i >= 0; --i)
        {
            Transform t = transform.GetChild(i);
            UIWidget widget = t.GetComponent<UIWidget>();
            if (widget != null)
                widget.width = (int)width;
        }
    }
}
