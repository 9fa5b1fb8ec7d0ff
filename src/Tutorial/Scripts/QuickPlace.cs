/*
 * Tutorial step that makes fast building free and blocks the building button. It then finishes
 * when the building manager reports any building finished. Finish clears the building limit, ends
 * free fast building, and re-enables the remove and building buttons that earlier steps disabled.
 */
using Libs.Unity.Attributes;
using UnityEngine;
using Voxel;
using Voxel.Module.Building;

public class QuickPlace : TutorialStep
{
    [MonoBean]
    private BuildingManager _manager;

    [MonoBean]
    private RemoveButton RemoveButton;

    [MonoBean]
    private FastBuildButton FastBuild;

    public GameObject BuildingButton;

    protected override void OnClick()
    {
        gameObject.SetActiveRecursively(false);
        Chapter.AlwaysShow.SetActiveRecursively(false);
        BuildingButton.GetComponent<UIButton>().isEnabled = false;
        FastBuild.Free = true;
        _manager.OnFinish += OnBuildingFinish;
    }

    private void OnBuildingFinish(BuildingInstance buildingInstance)
    {
        Finish();
    }
    
    public override void Finish(bool delay = true)
    {
        // This clears the selection limit that SelectBuilding may have left in place.
        BuildingManager.Limit = null;
        FastBuild.Free = false;
        _manager.OnFinish -= OnBuildingFinish;
        RemoveButton.GetComponent<UIButton>().isEnabled = true;
        BuildingButton.GetComponent<UIButton>().isEnabled = true;
        base.Finish(delay);
    }
}
