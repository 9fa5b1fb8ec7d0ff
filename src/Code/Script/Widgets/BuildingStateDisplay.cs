/*
 * Fills a build-progress widget. UpdateHelper shows the Lock building when one with a name is set.
 * Otherwise it shows the manager's nearest building when that building is within MaxDist of the
 * player, and hides the whole object when there is nothing to show. Start also registers a FINISH
 * debug command that completes the nearest building.
 */
using UnityEngine;
using Voxel.Module.Building;
using Libs.Unity.Attributes;

[RequireComponent(typeof(UIWidget))]
public class BuildingStateDisplay : Libs.YcBehaviour
{
    [MonoBean]
    BuildingManager manager;
    [MonoBean]
    Player player;
    public float MaxDist;
    public UILabel TotalBlock;
    public UIProgressBar ProgressBar;
    public UILabel FinishCost;

    UIWidget widget;

    /// <summary>
    /// Pins the display to one building; a null value or an empty Name falls back to the nearest
    /// building.
    /// </summary>
    [HideInInspector]
    public BuildingInstance Lock;
    
    /// <summary>
    /// The building shown last; building is looked up in Repertory again only when this changes.
    /// </summary>
    BuildingInstance current;
    BuildingInfo building;

    void Start()
    {
        widget = GetComponent<UIWidget>();
        manager.NearChanged += (state) =>
        {
        };

        DebugCommand.CommandList["FINISH"] = (str) =>
        {
            manager.FinishBuilding(manager.NearBuilding);
        };
    }

    public void UpdateHelper()
    {
        bool show = true;
        if (Lock == null || string.IsNullOrEmpty(Lock.Name))
        {
            if (manager.NearBuilding != null)
            {
                // MaxDist is compared with the value SqrDistance returns.
                if (manager.NearBuilding.Bounds.SqrDistance(player.Position) < MaxDist)
                {
                    var state = manager.NearBuilding;
                    if (current != state)
                    {
                        current = state;
                        building = manager.Repertory[state.Name];
                    }
                    if (state != null)
                    {
                        int count = building.Count;
                        // rest counts the blocks already placed: with Count 200 and RestBlocks 50,
                        // the label reads "150 / 200" and the bar shows 0.75.
                        int rest = building.Count - state.RestBlocks;
                        TotalBlock.text = string.Format("{0} / {1}", rest, count);
                        ProgressBar.value = rest * 1.0f / count;
                        FinishCost.text = state.FastBuildCost.ToString();
                    }
                }
                else 
                {
                    show = false;
                }
            }
            else
            {
                show = false;
            }
        }
        else 
        {
            current = Lock;
            building = manager.Repertory[Lock.Name];
            if (current != null)
            {
                int count = building.Count;
                int rest = building.Count - current.RestBlocks;
                TotalBlock.text = string.Format("{0} / {1}", rest, count);
                ProgressBar.value = rest * 1.0f / count;
                // A locked building marked Free shows a finish cost of 0.
                if (current.Free)
                {
                    FinishCost.text = 0.ToString();
                }
                else 
                {
                    FinishCost.text = current.FastBuildCost.ToString();
                }
            }
        }
        // Deactivates the whole object, not just the widget, whenever there is no building to
        // show.
        gameObject.SetActiveRecursively(show);
    }
}
