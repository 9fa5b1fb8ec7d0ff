/*
 * Contract for receivers of press, click and double-click touch input.
 */
using UnityEngine;

public interface ITouchControllor
{
    void OnPress(bool isDown);
    void Click();
    void OnDoubleClick();
}
