/*
 * Declares world lifecycle event values for start, load and save.
 */
using UnityEngine;

using jalriNor.Devs;
using jalriNor.Legion.Events;
public enum WorldEvent
{
    WorldStart, WorldLoad, WorldSave
}
