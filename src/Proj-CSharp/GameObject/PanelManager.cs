/*
 * Keeps at most one child YcPanel shown: showing one deactivates the rest and records it as
 * Current. While any panel is Current, GameMain is scaled to zero and the PersonCamera's Camera is
 * disabled.
 */
using Libs;
using Libs.Unity.Attributes;
using UnityEngine;

public class PanelManager : YcBehaviour
{
    [MonoBean] private PersonCamera Camera;
    public GameObject GameMain;
    public YcPanel[] Panels;
    public YcPanel Current;

    protected override void Awake()
    {
        base.Awake();
        Panels = GetComponentsInChildren<YcPanel>(true);
        transform.localScale = Vector3.one;
    }
    void Start()
    {
        foreach (var panel in Panels)
        {
            panel.Manager = this;
            panel.OnShow += PanelOnShow;
            panel.OnHide += PanelOnHide;
        }
    }

    private void PanelOnHide(YcPanel p)
    {
        if (Current == p)
        {
            Current = null;
        }
        UpdateState();
    }

    private void PanelOnShow(YcPanel p)
    {
        foreach (var panel in Panels)
        {
            if (panel != p)
            {
                panel.gameObject.SetActiveRecursively(false);
            }
        }
        // Current is set after the loop because deactivating the old panel fires PanelOnHide,
        // which would otherwise null out the new value.
        Current = p;
        UpdateState();
    }

    private void UpdateState()
    {
        GameMain.transform.localScale = Current == null ? Vector3.one : Vector3.zero;
        Camera.GetComponent<Camera>().enabled = Current == null;
    }

}
