/*
 * NGUI panel that raises OnShow on enable and OnHide on disable. Awake subscribes its own virtual
 * Show and Hide first, so subclasses react by overriding them.
 */
using System;
using Libs;
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class YcPanel : YcBehaviour
{
    [HideInInspector]
    public PanelManager Manager;
    [HideInInspector]
    public UIPanel Panel;
    private Transform[] _transforms;
    private bool[] _isActive;
    public event Action<YcPanel> OnShow;
    public event Action<YcPanel> OnHide;


    protected override void Awake()
    {
        base.Awake();
        Panel = GetComponent<UIPanel>();
        // PanelManager subscribes only in its Start, so a panel active at load fires its first
        // OnShow before the manager listens.
        OnShow += Show;
        OnHide += Hide;
    }

    protected virtual void Hide(YcPanel p)
    {
    }

    protected virtual void Show(YcPanel p)
    {
    }

    protected virtual void OnEnable()
    {
        if (OnShow != null)
            OnShow(this);
    }

    protected virtual void OnDisable()
    {
        if (OnHide != null)
        {
            OnHide(this);
        }
    }
}
