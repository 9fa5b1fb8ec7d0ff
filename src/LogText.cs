/*
 * Mirrors Unity log messages into the UILabel on this object, newest first.
 */
using UnityEngine;

public class LogText : MonoBehaviour
{
    string output;
    string stack;

    // Register the LogCallback delegate
    void Awake()
    {
        Application.RegisterLogCallback(HandleLog);
    }

    void Update()
    {
    }

    /// <summary>
    /// Log callback
    /// </summary>
    void HandleLog(string logString, string stackTrace, LogType type)
    {
        
        output = logString + "\n" + output;
        stack = stackTrace;
        // Past 2000 characters the history is dropped, keeping only the newest message.
        if (output.Length > 2000)
        {
            output = logString;
        }
        
        if (type != LogType.Log)
        {
            // Non-Log types get their stack trace, wrapped in red color tags, inserted right after
            // the newest message at the start of output.
            output = output.Insert(logString.Length, "[FF0000]"+ stackTrace + "[-]");
        }
        
        GetComponent<UILabel>().text = output;
    }
}
