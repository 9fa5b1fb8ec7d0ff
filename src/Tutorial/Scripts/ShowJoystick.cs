/*
 * Tutorial step that finishes once the player has moved far enough across the ground plane from
 * where they stood when the prompt was clicked. A coroutine on the Tutorial object polls this
 * every frame.
 */
using System.Collections;
using Libs.Unity.Attributes;
using UnityEngine;

public class ShowJoystick : TutorialStep
{
    [MonoBean]
    private Player _player;

    Vector2 last;
    Vector2 dist;
    public float Goal = 20;

    protected void OnClick()
    {
        gameObject.SetActiveRecursively(false);
        Chapter.AlwaysShow.SetActiveRecursively(false);
        if (DontHide != null)
            DontHide.SetActiveRecursively(true);
        last.x = _player.transform.position.x;
        // Ground movement uses world x and z, so height changes do not count.
        last.y = _player.transform.position.z;
        Tutorial.StartCoroutine(CheckMoveDist());
    }

    IEnumerator CheckMoveDist()
    {
        while (true)
        {
            dist.x = Mathf.Abs(_player.transform.position.x - last.x);
            dist.y = Mathf.Abs(_player.transform.position.z - last.y);
            // Uses a strict comparison: offsets of 12 and 16 give exactly 20, which does not
            // exceed the default Goal.
            if (dist.magnitude > Goal)
            {
                Finish();
                yield break;
            }

            yield return new WaitForEndOfFrame();
        }
    }

}
