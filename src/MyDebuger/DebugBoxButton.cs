/*
 * Toggles the DebugBox object and its children on or off whenever the UIButton on this object is
 * clicked.
 */
using UnityEngine;

public class DebugBoxButton : MonoBehaviour
{
    public GameObject DebugBox;
    void Awake()
    {
        GetComponent<UIButton>().onClick.Add(new EventDelegate(new EventDelegate.Callback(Click)));
    }

    public void Click()
    {
        DebugBox.SetActiveRecursively(!DebugBox.active);
    }


}
