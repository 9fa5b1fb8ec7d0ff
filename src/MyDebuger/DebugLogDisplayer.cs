/*
 * Shows captured log messages in three text lists, one each for info, warnings and errors, with
 * only the panel matching Current visible. Awake subscribes to DebugMessage's event and then
 * replays the messages DebugMessage has already stored, so entries logged before this object
 * existed still appear. OnDestroy unsubscribes, and the constructor adds a LOG command that
 * toggles this object.
 */
using System;
using UnityEngine;

public class DebugLogDisplayer : MonoBehaviour
{
    public enum Type
    {
        Log,Warning,Error
    }
    public Type Current;
    public UITextList InfoList;
    public GameObject InfoPanel;
    public UITextList WarningList;
    public GameObject WarningPanel;
    public UITextList ErrorList;
    public GameObject ErrorPanel;
    private int i;
    public DebugLogDisplayer()
    {
        // Registered in the constructor, not in Awake. A later instance overwrites the same key,
        // so LOG toggles the most recently constructed one.
        DebugCommand.CommandList["LOG"] = ShowLogBox;
    }

    void Awake()
    {
        DebugMessage.CustomHandle += OnNewLog;
        for (int i = 0; i < DebugMessage.Info.Count; i++)
        {
            DebugMessage.LogMessage temp = DebugMessage.Info[i];
            InfoList.Add(string.Format("{0}\n{1}", temp.Condition, temp.StackTrace));
        }
        for (int i = 0; i < DebugMessage.Warning.Count; i++)
        {
            DebugMessage.LogMessage temp = DebugMessage.Warning[i];
            WarningList.Add(string.Format("{0}\n{1}", temp.Condition, temp.StackTrace));

        }

        for (int i = 0; i < DebugMessage.Error.Count; i++)
        {
            DebugMessage.LogMessage temp = DebugMessage.Error[i];
            ErrorList.Add(string.Format("{0}\n{1}", temp.Condition, temp.StackTrace));
        }
    }

    // Use this for initialization
    void Start()
    {
        MyDebuger.Debuger.LogWarning("StartLog");

    }
    private void OnNewLog(string condition, string stackTrace, LogType type)
    {
        string msg = condition + "\n" + stackTrace;
        // Uses the same type-to-category mapping as DebugMessage.Handler, so live messages land in
        // the list their replayed counterparts would.
        switch (type)
        {
            case LogType.Assert:
            case LogType.Exception:
            case LogType.Error:
                {
                    ErrorList.Add(msg);
                }
                break;
            case LogType.Warning:
                {
                    WarningList.Add(msg);
                }
                break;
            default:
            {
                InfoList.Add(msg);
            }
                break;
        }
    }


    void ShowLogBox(string command)
    {
        base.gameObject.SetActiveRecursively(!base.gameObject.active);
    }

    void Update()
    {
        // Re-applied every frame, so setting Current through Log, Waring or Error switches panels
        // on the next Update.
        InfoPanel.SetActiveRecursively(this.Current == Type.Log);
        WarningPanel.SetActiveRecursively(this.Current == Type.Warning);
        ErrorPanel.SetActiveRecursively(this.Current == Type.Error);

    }
    public void Waring()
    {
        this.Current = Type.Warning;
    }
    public void Log()
    {
        this.Current = Type.Log;
    }
    public void Error()
    {
        this.Current = Type.Error;
    }

    void OnDestroy()
    {
        // Removes the handler from the static event so that DebugMessage stops calling into this
        // destroyed component.
        DebugMessage.CustomHandle -= OnNewLog;
    }
}
