/*
 * Tutorial step that limits building selection to TargetBuilding while it runs. It finishes when
 * that building is shown on the building map.
 */
using Libs.Unity.Attributes;
using UnityEngine;
using Voxel;
using Voxel.Module.Building;

public class SelectBuilding : TutorialStep
{
    public GameObject Panel;
    public bool UnlockLimit ;

    public string TargetBuilding = "WorkShop";

    [MonoBean]
    private BuildingMap _buildingMap;

    protected void OnClick()
    {
        gameObject.SetActiveRecursively(false);
        Chapter.AlwaysShow.SetActiveRecursively(false);
        _buildingMap.OnShowBuilding += OnShowBuilding;
    }

    private void OnShowBuilding(BuildingInfo info)
    {
        if (info.BuildingName == TargetBuilding)
        {
            Finish();
        }
    }


    public override void Play()
    {
        base.Play();
        // The static predicate keeps only TargetBuilding selectable, from the moment the step
        // plays.
        BuildingManager.Limit = info => info.BuildingName == TargetBuilding;
    }

    public override void Finish(bool delay = true)
    {
        // Without UnlockLimit, the restriction stays active past this step.
        if(UnlockLimit)
            BuildingManager.Limit = null;
        _buildingMap.OnShowBuilding -= OnShowBuilding;
        // Always finishes without the one-second delay.
        base.Finish(false);
    }
}
