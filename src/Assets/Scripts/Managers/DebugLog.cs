/*
 * Shows a single string on an assigned UI label, replacing whatever it showed before.
 */
using UnityEngine;

public class DebugLog : SingletonScript<DebugLog>
{
    public UILabel lb;

    public void SetLog(string str)
    {
        lb.text = str;
    }
}
