/*
 * Runs debug console commands typed into a label, looking each one up in a static table shared by
 * all instances.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class DebugCommand : MonoBehaviour
{
    public UILabel Label;
    public DebugCommand()
    {

    }

    public static Dictionary<string, Action<string>> CommandList = new Dictionary<string, Action<string>>();

    public void Apply()
    {
        try
        {
            string command = Label.text;
            // The first space-separated word selects the handler, which receives the whole text:
            // "LOG x" calls the LOG entry with "LOG x". An unknown word does nothing.
            string key = command.Split(' ')[0];
            if (CommandList.ContainsKey(key))
            {
                CommandList[key](command);
            }
        }
        catch (Exception e)
        {
            MyDebuger.Debuger.LogError(e);
        }
    }
}
