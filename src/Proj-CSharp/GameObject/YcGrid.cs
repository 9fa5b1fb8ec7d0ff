/*
 * Fills an NGUI UIGrid with one prefab instance per string, reusing existing children and creating
 * more as needed. Each instance is filled by the loader registered in PrefabLoader.Loaders under
 * the prefab's name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
[RequireComponent(typeof(UIGrid))]
public class YcGrid : MonoBehaviour
{
    private UIGrid _grid;
    public GameObject prefab;
    public TextAsset List;
    public string Data;
    // Use this for initialization
    void Start()
    {
        _grid = GetComponent<UIGrid>();
        if (List != null)
        {
            // Split() with no arguments breaks on whitespace and keeps empty entries, so the text
            // "a b\n" yields "a", "b" and "", three items.
            UpdateList(List.text.Split());
        }

    }

    GameObject GetItemObject(int i)
    {
        GameObject obj;
        if (i >= _grid.GetChildList().size)
        {
            obj = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
            _grid.AddChild(obj.transform);
        }
        else
        {
            obj = _grid.GetChild(i).gameObject;
        }

        return obj;
    }

    public void UpdateList(IList<string> items)
    {
        // Every child is hidden and scaled to zero first, so children beyond the new item count
        // stay hidden.
        foreach (var item in _grid.GetChildList())
        {
            item.gameObject.SetActiveRecursively(false);
            item.localScale = Vector3.zero;
        }
        for (int i = 0; i < items.Count; ++i)
        {
            var item = items[i];
            var obj = GetItemObject(i);
            obj.transform.localScale = Vector3.one;
            PrefabLoader.Loaders[prefab.name](obj, item);
            obj.SetActiveRecursively(true);
        }
    }
}
