/*
 * Static registry that caps live instances per prefab. Awake copies the inspector Widgets into a
 * static array, and Insert matches an object to an entry by name, then accepts or rejects it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WidgetList : MonoBehaviour
{

    [Serializable]
    public class WidgetInfo
    {
        public enum WidgetType
        {
            Panel,
            Dialog,
            CommonWidget
        }
        public GameObject Prefab;
        public bool Singleton = true;
        internal List<WeakReference> gameObjects = new List<WeakReference>();
    }
    public WidgetInfo[] Widgets;

    private static WidgetInfo[] _widgets;
    private void Awake()
    {
        _widgets = Widgets;
    }
    public class UIEventArgs : EventArgs
    {
        public string Target;
    }
    public static bool Insert(GameObject go)
    {
        // Objects are matched by exact name against the prefab's name, and an object with no
        // matching entry throws.
        var widget = Array.Find(_widgets, i => i.Prefab.name == go.name);
        if (widget != null)
        {
            // Unity's overloaded bool conversion treats destroyed objects as false, so entries for
            // destroyed widgets are pruned before counting.
            widget.gameObjects.RemoveAll(r => !(r.Target as GameObject));
            if (widget.Singleton && widget.gameObjects.Count != 0)
            {
                return false;
            }
            else
            {
                widget.gameObjects.Add(new WeakReference(go));
                return true;
            }
        }
        throw new Exception("Unmanaged!");
    }
    public static void Show(GameObject sender, UIEventArgs e)
    {

    }
}
