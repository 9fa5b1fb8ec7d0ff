// Stand-in for NGUI (third-party Unity UI asset): UIPopupList, its items and selected value; a new value runs onChange.
using System.Collections.Generic;
using UnityEngine;

public class UIPopupList : MonoBehaviour
{
    public static UIPopupList current;

    public List<string> items = new List<string>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField]
    string mSelectedItem;

    public string value
    {
        get { return mSelectedItem; }
        set
        {
            mSelectedItem = value;
            if (value == null)
                return;
            UIPopupList old = current;
            current = this;
            try
            {
                EventDelegate.Execute(onChange);
            }
            finally
            {
                current = old;
            }
        }
    }
}
