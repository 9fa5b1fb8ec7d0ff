/*
 * Tutorial step that polls every frame after its prompt is clicked and finishes as soon as Panel
 * is active.
 */
using System.Collections;
using Libs.Unity.Attributes;
using UnityEngine;
using Voxel;

public class OpenBuildingPanel : TutorialStep
{
    [MonoBean]
	private BuildingManager _manager;

    public GameObject Panel;

    protected void OnClick()
	{
	    gameObject.SetActiveRecursively(false);
        Chapter.AlwaysShow.SetActiveRecursively(false);
        Tutorial.StartCoroutine(CheckPanelOpen());
	}

    IEnumerator CheckPanelOpen()
    {
        while (true)
        {
            if (Panel.active)
            {
                Finish();
                yield break;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    public override void Finish(bool delay = true)
    {
        // Finishing always skips the one-second delay, whatever value is passed for delay.
        Tutorial.StopAllCoroutines();
        base.Finish(false);
    }
}
