/*
 * Keeps pre-instantiated copies of a prefab in two lists, one for objects handed out and one for
 * idle objects. The lists are created in Start, so Instance, Free and Clear all depend on Start
 * having run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabPool : MonoBehaviour
{
    public GameObject prefab;

    private List<GameObject> unused;

    private List<GameObject> used;

    public int initSize = 4;
    public bool canGrow = true;
    public int growSize = 4;

    public void Clear()
    {
        foreach (GameObject obj in unused)
        {
            Destroy(obj);
        }
        foreach (GameObject obj in used)
        {
            Destroy(obj);
        }
        unused.Clear();
        used.Clear();
    }

    // Use this for initialization
    void Start()
    {
        unused = new List<GameObject>(initSize);
        used = new List<GameObject>(initSize);
        Fill(initSize);
    }

    private void Fill(int size)
    {
        for (int i = 0; i < size; i++)
        {
            unused.Add(Instantiate(prefab) as GameObject);
        }
    }

    public GameObject Instance()
    {
        if (unused.Count == 0)
        {
            // When the idle list is empty and growth is off, the method returns null instead of
            // instantiating.
            if (!canGrow) return null;
            Fill(growSize);
        }
        // Takes the last idle object so removal doesn't shift the list. Objects are not activated,
        // deactivated or reset here.
        GameObject obj = unused[unused.Count - 1];
        unused.RemoveAt(unused.Count - 1);
        used.Add(obj);
        return obj;
    }

    public void Free(GameObject obj)
    {
        used.Remove(obj);
        unused.Add(obj);
    }
}
