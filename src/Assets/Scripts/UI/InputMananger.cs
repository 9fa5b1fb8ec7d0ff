/*
 * Defines a MonoBehaviour whose Awake does nothing, so attaching it has no effect.
 */
using Voxel.World;
using UnityEngine;
using MyDebuger;

public class InputMananger : MonoBehaviour
{
    void Awake()
    {
    }
}
