/*
 * Declares serializable UI event values for confirming or cancelling a teleport.
 */
using System;

using jalriNor.Legion.Events;

[Serializable]
public enum UIEvents
{
    TeleportGo, TeleportCancle
}
