/*
 * Tutorial step that walks through a series of highlighted widgets, one per click, with matching
 * label texts. The click after the last widget finishes the step.
 */
using UnityEngine;

public class ShowBag : TutorialStep
{
    public GameObject Bag;
    public UILabel Label;
    public UIWidget[] steps;
    public string[] texts;
    int n;

    protected void OnClick()
    {
        // With two steps: click 0 shows step 0, click 1 hides step 0 and shows step 1, and click 2
        // finishes.
        if (n >= steps.Length)
        {
            gameObject.SetActiveRecursively(false);
            Chapter.AlwaysShow.SetActiveRecursively(false);
            Finish();
        }
        else
        {
            if (n - 1 >= 0)
            {
                steps[n - 1].alpha = 0;
            }
            // texts must have at least as many entries as steps.
            Label.text = texts[n];
            steps[n].alpha = 1;
        }
        n++;
    }

    public override void Play()
    {
        base.Play();
        foreach (var step in steps)
        {
            // All highlights start hidden. n is not reset here, so the sequence resumes where it
            // left off.
            step.alpha = 0;
        }
    }

    void Awake()
    {
        Debug.Log("dev--ShowBag--Awake");
    }
}
