/*
 * Deactivates the Target object and all its children when this object receives OnClick.
 */
using UnityEngine;

public class ClickToClose : MonoBehaviour
{
    public GameObject Target;
    void OnClick()
    {
        Target.SetActiveRecursively(false);
    }
}
