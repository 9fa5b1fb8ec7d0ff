/*
 * Tracks which child YcPage is Current. Awake gathers all pages, including inactive ones,
 * subscribes to their show and hide callbacks, and picks Default or the first page. Enabling a
 * page later makes it Current.
 */
using Libs;
using UnityEngine;

public class YcPageContainer : YcBehaviour
{
    [HideInInspector]
    public YcPage[] Pages;
    public YcPage Default;
    private YcPage _current;
    public YcPage Current
    {
        get { return _current; }
        set
        {
            // Assigning the same page again skips the UpdateState call passed to Invoke.
            if (_current != value)
            {
                _current = value;
                Invoke(UpdateState);
            }
        }
    }

    protected override void Awake()
    {
        base.Awake();
        Pages = GetComponentsInChildren<YcPage>(true);
        foreach (var currentPage in Pages)
        {
            currentPage.OnShow += OnShow;
            currentPage.OnHide += OnHide;
        }
        // Without a Default, this needs at least one child page, since Pages[0] is read.
        Current = Default != null ? Default : Pages[0];

    }

    private void OnHide(YcPage p)
    {
        UpdateState();
    }

    private void OnShow(YcPage p)
    {
        if (_current != p)
        {
            Current = p;
        }
    }

    void OnEnable()
    {
        if (Default != null)
        {
            Current = Default;
        }
    }

    void OnDisable()
    {
        foreach (var currentPage in Pages)
        {
        }
    }
    private void UpdateState()
    {
        foreach (var currentPage in Pages)
        {
            if (currentPage != _current)
            {
            }
        }
    }
}
