/*
 * Tutorial step that finishes when the building manager reports any building finished. Finish
 * releases the state display lock that ClickToPut set on the tutorial building.
 */
using Libs.Unity.Attributes;
using Voxel;
using Voxel.Module.Building;

public class UseQuickBuild : TutorialStep
{
    [MonoBean]
	private BuildingManager _manager;

    [MonoBean]
    private BuildingStateDisplay Display;

    [MonoBean]
    private FinishBuildingButton QuickBuild;

    [MonoBean]
    private RemoveButton RemoveButton;

    protected override void OnClick()
    {
        gameObject.SetActiveRecursively(false);
        Chapter.AlwaysShow.SetActiveRecursively(false);
        _manager.OnFinish += OnBuildingFinish;
    }

    private void OnBuildingFinish(BuildingInstance buildingInstance)
    {
        Finish();
    }

    public override void Finish(bool delay = true)
    {
        _manager.OnFinish -= OnBuildingFinish;
        // Clearing the lock lets the display follow buildings other than the tutorial one again.
        Display.Lock = null;
        base.Finish(delay);
    }
}
