using System;
using UnityEngine;

/// <summary>
/// InputControllor.Click stops at the first ClickAction returning true. The int is the hit's index
/// in the nearest-first hit list.
/// </summary>
public class InteractAble : MonoBehaviour
{
    /// <summary>
    /// 选择时的行为 返回 true 后继续冒泡
    /// </summary>
    public Func<GameObject, int, bool> SelectAction;
    /// <summary>
    /// 点击时的行为 返回 true 后继续冒泡
    /// </summary>
    public Func<GameObject, int, bool> ClickAction;
    /// <summary>
    /// 长按时的行为 返回 true 后继续冒泡
    /// </summary>
    public Func<GameObject, int, bool> HoldAction;
}
