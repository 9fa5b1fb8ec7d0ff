/*
 * Wires the attached UIButton's click to Click, which calls Jump on the [MonoBean]
 * PlayerController and then raises OnClickAction.
 */
using System;
using Libs;
using Libs.Unity.Attributes;
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class JumpButton : YcBehaviour {
    [MonoBean]
    private PlayerController _controller;
    private UIButton _button;
    public event Action OnClickAction;
    // Use this for initialization
    public void Start()
    {
        _button = GetComponent<UIButton>();
        _button.onClick.Add(new EventDelegate(Click));
    }
    public void Click()
    {
        {
            MyDebuger.Debuger.Log("Jump");
            _controller.Jump();
            // Listeners run after the jump, and the null check skips them when none are attached.
            if (OnClickAction != null)
                OnClickAction();
        }
    }
}
