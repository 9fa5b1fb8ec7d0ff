/*
 * Tutorial step that hides its prompt on click, then finishes on the next block removed from the
 * world and unsubscribes in Finish.
 */
using Libs.Unity.Attributes;
using Voxel;
using Voxel.World;

public class DeleteBlock : TutorialStep
{
    [MonoBean]
    private UnityWorld _world;

    protected void OnClick()
    {
        gameObject.SetActiveRecursively(false);
        Chapter.AlwaysShow.SetActiveRecursively(false);
        // The subscription is removed in Finish, so only the first removal ends the step.
        _world.OnBlockRemoved += OnBlockRemoved;
    }

    private void OnBlockRemoved(UnityWorld unityWorld, UnityWorld.BlockEvent blockEvent)
    {
        Finish();
    }

    public override void Finish(bool delay = true)
    {
        _world.OnBlockRemoved -= OnBlockRemoved;
        base.Finish(delay);
    }
}
