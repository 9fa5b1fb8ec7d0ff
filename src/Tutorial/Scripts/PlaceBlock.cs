/*
 * Tutorial step that hides its prompt on click, then finishes on the next block added to the
 * world.
 */
using Libs.Unity.Attributes;
using Voxel;
using Voxel.World;

public class PlaceBlock : TutorialStep
{
    [MonoBean]
    private UnityWorld _world;

    protected void OnClick()
    {
        gameObject.SetActiveRecursively(false);
        Chapter.AlwaysShow.SetActiveRecursively(false);
        _world.OnBlockAdded += OnBlockAdded;
    }

    private void OnBlockAdded(UnityWorld unityWorld, UnityWorld.BlockEvent blockEvent)
    {
        Finish();
    }

    public override void Finish(bool delay = true)
    {
        // Unsubscribes so later placements do not call Finish again.
        _world.OnBlockAdded -= OnBlockAdded;
        base.Finish(delay);
    }
}
