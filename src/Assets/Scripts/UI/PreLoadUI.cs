/*
 * On its first Update, sets this hierarchy's active state to Visible, then disables itself.
 */
using UnityEngine;

public class PreLoadUI : MonoBehaviour
{
    public bool Visible =false;

    void Update()
    {
        gameObject.SetActiveRecursively(Visible);
        enabled = false;
    }
}
