using System;
using UnityEngine;

/// <summary>Passes on the trigger contacts of its collider.</summary>
public class FrontCheck : MonoBehaviour
{
    public event Action<Collider> TriggerStay;

    void OnTriggerStay(Collider other)
    {
        if (TriggerStay != null)
        {
            TriggerStay(other);
        }
    }
}
