/*
 * Tutorial step that finishes once the camera has turned far enough from where it was when the
 * prompt was clicked. A coroutine on the Tutorial object polls this every frame.
 */
using System.Collections;
using Libs.Unity.Attributes;
using UnityEngine;

public class DragCamera : TutorialStep
{
    [MonoBean]
    protected PersonCamera _camera;

    Vector2 rotation;
    Vector2 last;
    public float Goal = 50;

    protected void OnClick()
    {
        gameObject.SetActiveRecursively(false);
        if (DontHide != null)
            DontHide.SetActiveRecursively(true);
        Chapter.AlwaysShow.SetActiveRecursively(false);
        // Baseline angles. Distance is measured from here and is not summed, so turning back and
        // forth does not add up.
        last.x = _camera.x;
        last.y = _camera.y;
        Tutorial.StartCoroutine(CheckCameraDistance());
    }

    IEnumerator CheckCameraDistance()
    {
        while (true)
        {
            rotation.x = Mathf.Abs(_camera.x - last.x);
            rotation.y = Mathf.Abs(_camera.y - last.y);
            // Example: turning 30 on x and 45 on y gives a magnitude of about 54.1, which exceeds
            // the default Goal of 50.
            if (rotation.magnitude > Goal)
            {
                Finish();
                yield break;
            }
            yield return new WaitForEndOfFrame();
        }
    }
}
