/*
 * Holds a static instance whose TimeProfiler table Profiler fills. If several exist, the last one
 * to run Awake becomes Instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnityDebugInfo : MonoBehaviour
{
    public static UnityDebugInfo Instance;

    public Dictionary<string, string> TimeProfiler = new Dictionary<string, string>();

    public void Awake()
    {
        Instance = this;
    }
}
