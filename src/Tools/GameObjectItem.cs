/*
 * Pre-builds a pool of count inactive copies of go as its children; each copy takes this holder's
 * name so GameObjectManager can match it back, and is parked at -10000 on each axis.
 */
using UnityEngine;

public class GameObjectItem : MonoBehaviour
{
    public int count = 0;
    public GameObject go;

    public void LoadGo()
    {
        for (int i = 0; i < count; ++i)
        {
            GameObject newGo = Instantiate(go) as GameObject;
            newGo.name = gameObject.name;
            newGo.transform.parent = transform;
            newGo.transform.eulerAngles = Vector3.zero;
            newGo.transform.position = new Vector3(-10000, -10000, -10000);
            newGo.SetActiveRecursively(false);
        }
    }
}
