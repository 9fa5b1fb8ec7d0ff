/*
 * On Awake, registers this object with WidgetList and destroys it when registration is refused.
 */
using UnityEngine;

public class ManagedWidget : MonoBehaviour
{
    private void Awake()
    {
        bool success = WidgetList.Insert(gameObject);
        if (!success)
        {
            Destroy(gameObject);
        }
    }
    void Update()
    {
    }
}
