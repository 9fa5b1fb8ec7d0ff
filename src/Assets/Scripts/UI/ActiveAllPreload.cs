/*
 * At Start, activates every enabled PreLoadUI under this object, inactive ones included, with
 * IsPreload true during that pass.
 */
using UnityEngine;

public class ActiveAllPreload : MonoBehaviour
{

    public static bool IsPreload = false;

    void Start()
    {
        IsPreload = true;
        var preLoads = GetComponentsInChildren<PreLoadUI>(true);
        foreach(var l in preLoads)
        {
            // PreLoadUI disables itself after its first Update, so only ones that have not yet run
            // are activated.
            if(l.enabled)
                l.gameObject.SetActiveRecursively(true);
        }

        IsPreload = false;
    }

}
