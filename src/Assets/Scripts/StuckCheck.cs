/*
 * Raises Stuck when a trigger collider on this object is entered by an object whose name contains
 * PhysicBlock.
 */
using System;
using System.Linq;
using UnityEngine;

public class StuckCheck : MonoBehaviour
{
    public Action Stuck;

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name.Contains("PhysicBlock") && Stuck != null)
            Stuck();
    }
}
