/*
 * Runs one chapter as a chain of steps. Awake links each step's OnFinish to the next step's Play
 * and the last one to this chapter's Finish. Play marks the chapter current for skipping and skips
 * chapters already marked finished under their object name. Finishing stores that mark.
 */
using System;
using Libs;
using UnityEngine;

public class TutorialChapter : YcBehaviour
{
    public Tutorial Tutorial;
    public GameObject AlwaysShow;
    public TutorialStep[] Steps;

    public Action OnFinish;
    public TutorialStep Current;

    protected override void Awake()
    {
        base.Awake();
        // Tutorial must already be assigned, because it is copied into every step. Assumes at
        // least one step.
        for (int i = 0; i < Steps.Length - 1; i++)
        {
            Steps[i].Chapter = this;
            Steps[i].Tutorial = Tutorial;
            Steps[i].OnFinish += Steps[i + 1].Play;
        }
        Steps[Steps.Length - 1].Tutorial = Tutorial;
        Steps[Steps.Length - 1].Chapter = this;
        Steps[Steps.Length - 1].OnFinish += Finish;

        // The finished mark is keyed by the chapter object's name, so two chapters with the same
        // name share it.
        OnFinish += () => Pref.SetInt(string.Format("{0}_Finished", gameObject.name), 1);
    }

    public void Play()
    {
        Tutorial.Current = this;
        if (IsFinished())
        {
            // An already finished chapter passes control straight on through OnFinish.
            Finish();
            return;
        }
        gameObject.SetActiveRecursively(true);
        if (AlwaysShow != null)
            AlwaysShow.SetActiveRecursively(true);
        Steps[0].Play();
    }

    public void Finish()
    {
        gameObject.SetActiveRecursively(false);
        AlwaysShow.SetActiveRecursively(false);
        if (OnFinish != null)
            OnFinish();
    }

    public void Skip()
    {
        Debug.Log("dev--点击跳过按钮");
        // Finishes the current step at once, which continues the chain to the next step.
        Current.Finish(false);
    }

    public bool IsFinished()
    {
        return Pref.GetInt(string.Format("{0}_Finished", gameObject.name), 0) != 0;
    }

    public void Clear()
    {
        Pref.SetInt(string.Format("{0}_Finished", gameObject.name), 0);
        // Also resets each step's finished mark, so the whole chapter replays.
        foreach (var step in Steps)
            step.Clear();
    }
}
