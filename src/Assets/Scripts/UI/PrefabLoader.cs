/*
 * Replaces its own GameObject with a copy of Prefab. Awake instantiates the copy with the same
 * position, rotation, parent, scale, tag and layer. Start destroys this object and sets the copy's
 * active state from Active.
 */
using System;
using System.Collections.Generic;
using Libs;
using UnityEngine;

[AddComponentMenu("Utils/PrefabLoader")]
public class PrefabLoader : YcBehaviour
{
    private GameObject obj;
    /// <summary>
    /// Shared by every instance; SetLoader replaces an entry, while SetLoaderOnce keeps the first
    /// one registered for a name.
    /// </summary>
    public static Dictionary<string, Action<GameObject, string>> Loaders = new Dictionary<string, Action<GameObject, string>>();
    public GameObject Prefab;
    public bool Active = true;
    public static void SetLoader(string name, Action<GameObject, string> method)
    {
        Loaders[name] = method;
    }

    public static void SetLoaderOnce(string name, Action<GameObject, string> method)
    {
        if (!Loaders.ContainsKey(name))
            Loaders[name] = method;
    }

    public static void AddLoader(string name, Action<GameObject, string> method)
    {
    }


    protected override void Awake()
    {
        base.Awake();
        obj = Instantiate(Prefab, this.transform.position, this.transform.rotation) as GameObject;
        // Copying the prefab's name keeps the (Clone) suffix off.
        obj.name = Prefab.name;
        obj.transform.parent = this.transform.parent;
        obj.transform.localScale = this.transform.localScale;
        obj.tag = this.tag;
        obj.layer = this.gameObject.layer;
    }

    public void Start()
    {
        // Destroy takes effect at the end of the frame, so gameObject.name is still readable on
        // the next line.
        GameObject.Destroy(gameObject);
        Console.WriteLine(gameObject.name);
        obj.SetActiveRecursively(Active);
    }
}
