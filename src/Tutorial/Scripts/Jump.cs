/*
 * Tutorial step that finishes the first time the jump button is pressed after its prompt is
 * clicked.
 */
using Libs.Unity.Attributes;

public class Jump : TutorialStep
{
    [MonoBean]
    private JumpButton _jump;

    protected void OnClick()
    {
        gameObject.SetActiveRecursively(false);
        Chapter.AlwaysShow.SetActiveRecursively(false);
        _jump.OnClickAction += FinishAction;
    }

    public void FinishAction()
    {
        Finish();
    }

    public override void Finish(bool delay = true)
    {
        // Unsubscribes so later jumps cannot call Finish again.
        _jump.OnClickAction -= FinishAction;
        base.Finish(delay);
    }

}
