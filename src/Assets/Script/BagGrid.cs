/*
 * Fills a UITable with one prefab instance for each string in a list, so the grid shows exactly
 * that many active children. Start copies the four inspector arrays into list under their own
 * names, so UpdateList(string) works only after Start has run. Each string goes to the loader that
 * PrefabLoader holds under the prefab's name, and that loader sets up the child. Children left
 * over from a longer earlier list are kept but stay hidden.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Ex = System.Exception;

public class BagGrid : Libs.YcBehaviour
{
    UITable _grid;

    public GameObject prefab;

    public bool ShowAll;

    public string[] BASE;

    public string[] BASE2;

    public string[] ANIMAL;

    public string[] PLANT;

    public Dictionary<string,string[]> list=new Dictionary<string, string[]>();

    void Start()
    {
        Debug.Log("trace--BagGrid背包--Start");
        list["BASE"] = BASE;
        list["BASE2"] = BASE2;
        list["ANIMAL"] = ANIMAL;
        list["PLANT"] = PLANT;
        _grid = GetComponent<UITable>();
    }

    /// <summary>
    /// An unknown key makes the dictionary lookup throw before anything changes, so the grid keeps
    /// its old content and the exception is only printed.
    /// </summary>
    public void UpdateList(string filter)
    {
        try
        {
            UpdateList(list[filter]);
        }
        catch (Ex e)
        {
            Console.WriteLine(e);
        }
    }

    public void UpdateList(IList<string> items)
    {
        // Creates only the missing instances: 3 existing children and 5 items create 2 more, while
        // 7 children and 5 items create none.
        for (int i = _grid.children.Count; i < items.Count; i++)
        {
            var t = Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
            // The scale is reset while the object sits under a parent, so the new child keeps a
            // unit local scale whatever scale the prefab had.
            t.transform.parent = transform;
            t.transform.localScale = Vector3.one;
            t.transform.parent = _grid.transform;
        }
        _grid.Reposition();

        // Hides every child first, so any child past items.Count stays hidden once the loop below
        // turns on only the first items.Count.
        NGUITools.SetActiveChildren(_grid.gameObject, false);

        for (int i = 0; i < items.Count; ++i)
        {
            var item = items[i];

            var childObject = _grid.children[i].gameObject;
            // A prefab with no registered loader still gets its children shown, but they are not
            // set up for the item.
            if (PrefabLoader.Loaders.ContainsKey(prefab.name))
            {
                PrefabLoader.Loaders[prefab.name].Invoke(childObject, item);
            }

            childObject.SetActiveRecursively(true);


        }
        _grid.Reposition();
    }

}
