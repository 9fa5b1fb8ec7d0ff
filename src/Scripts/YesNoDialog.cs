using System;
using UnityEngine;

// A panel with a question and two buttons; each button hides it and runs its answer.
public class YesNoDialog : MonoBehaviour
{
    public UILabel Label;
    public UIButton Yes;
    public UIButton No;

    Action _onYes;
    Action _onNo;

    void Awake()
    {
        Yes.onClick.Add(new EventDelegate(() => Answer(_onYes)));
        No.onClick.Add(new EventDelegate(() => Answer(_onNo)));
    }

    public void Show(string text, Action onYes, Action onNo)
    {
        _onYes = onYes;
        _onNo = onNo;
        gameObject.SetActiveRecursively(true);
        Label.text = text;
    }

    void Answer(Action action)
    {
        gameObject.SetActiveRecursively(false);
        if (action != null)
        {
            action();
        }
    }
}
