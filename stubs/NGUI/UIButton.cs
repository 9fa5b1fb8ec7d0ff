// Stand-in for NGUI (third-party Unity UI asset): UIButton, which runs its onClick delegates when the OnClick message reaches it.
using System.Collections.Generic;
using UnityEngine;

public class UIButtonColor : MonoBehaviour
{
    public enum State
    {
    }
}

public class UIButton : UIButtonColor
{
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    // As in NGUI: a button is enabled while its collider is; one without a collider follows its own enabled flag.
    public bool isEnabled
    {
        get
        {
            Collider col = GetComponent<Collider>();
            return enabled && (col == null || col.enabled);
        }
        set
        {
            Collider col = GetComponent<Collider>();
            if (col != null)
                col.enabled = value;
            else
                enabled = value;
        }
    }

    void OnClick()
    {
        if (current != null || !isEnabled)
            return;
        current = this;
        try
        {
            EventDelegate.Execute(onClick);
        }
        finally
        {
            current = null;
        }
    }
}
