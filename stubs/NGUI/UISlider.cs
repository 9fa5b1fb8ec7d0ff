// Stand-in for NGUI (third-party Unity UI asset): UISlider, a progress bar that a press or a drag on its collider sets to
// the touch's place along the bar (the foreground widget's width, left to right).
using UnityEngine;

public class UISlider : UIProgressBar
{
    void OnPress(bool pressed)
    {
        if (pressed)
            OnDrag(Vector2.zero);
    }

    /// <summary>
    /// Left to right only; NGUI follows the fill direction.
    /// </summary>
    void OnDrag(Vector2 delta)
    {
        Transform fg = foregroundWidget.transform;
        Vector3 left = UICamera.currentCamera.WorldToScreenPoint(fg.TransformPoint(new Vector3(-foregroundWidget.width / 2f, 0f, 0f)));
        Vector3 right = UICamera.currentCamera.WorldToScreenPoint(fg.TransformPoint(new Vector3(foregroundWidget.width / 2f, 0f, 0f)));
        value = (UICamera.currentTouch.pos.x - left.x) / (right.x - left.x);
    }
}
