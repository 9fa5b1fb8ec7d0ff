// Stand-in for NGUI (third-party Unity UI asset): UIProgressBar, keeps a value in 0..1 and runs onChange when it starts and at each change.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    public static UIProgressBar current;

    public UIWidget foregroundWidget;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField]
    float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set
        {
            float val = Mathf.Clamp01(value);
            if (mValue == val)
                return;
            mValue = val;
            if (NGUITools.GetActive(this))
                Start();
        }
    }

    // As in NGUI, onChange runs once when the bar starts, then at each change while it is active.
    void Start()
    {
        if (current != null)
            return;
        current = this;
        try
        {
            EventDelegate.Execute(onChange);
        }
        finally
        {
            current = null;
        }
    }
}
