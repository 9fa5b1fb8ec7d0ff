/*
 * Raises OnShow when enabled and OnHide when disabled, passing itself, so a YcPageContainer can
 * track which page is visible.
 */
using UnityEngine;

public class YcPage : YcGroup
{
    public YcPageContainer Container;
    public System.Action<YcPage> OnShow;
    public System.Action<YcPage> OnHide;
    void OnEnable()
    {
        if (OnShow != null)
            OnShow(this);
    }

    void OnDisable()
    {
        if (OnHide != null)
        {
            OnHide(this);
        }
    }
}
