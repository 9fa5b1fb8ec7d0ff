/*
 * Object pool over its child holders: Awake fills each holder, Obtain hands out the first pooled
 * copy under the holder with a matching name, and Release puts a copy back under that holder,
 * reset and inactive.
 */
using UnityEngine;

public class GameObjectManager : SingletonScript<GameObjectManager>
{
    public override void Awake()
    {
        base.Awake();
        LoadGameObjects();
    }
    private void LoadGameObjects()
    {
        GameObjectItem[] items = GetComponentsInChildren<GameObjectItem>();
        for (int i = 0; i < items.Length; ++i)
        {
            items[i].LoadGo();
        }
    }
    public GameObject Obtain(string name)
    {
        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform child = transform.GetChild(i);
            if (child.gameObject.name.Equals(name)&&child.childCount>0)
            {
                // The copy stays child 0 until the caller moves it, so calling Obtain again
                // without reparenting returns the same object.
                child.GetChild(0).gameObject.SetActiveRecursively(true);
                return child.GetChild(0).gameObject;
            }
        }
        // Returns null when no holder has that name or its pool is empty.
        return null;
    }
    public void Release(GameObject go)
    {
        if (go)
        {
            for (int i = 0; i < transform.childCount; ++i)
            {
                Transform child = transform.GetChild(i);
                // Matching by name works because LoadGo names each copy after its holder.
                if (child.gameObject.name.Equals(go.name))
                {
                    go.transform.parent = child;
                    go.transform.eulerAngles = Vector3.zero;
                    go.transform.position = new Vector3(-10000, -10000, -10000);
                    go.SetActiveRecursively(false);
                }
            }
        }
    }
}
