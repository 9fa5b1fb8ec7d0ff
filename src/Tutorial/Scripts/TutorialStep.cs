/*
 * Base class for a tutorial step. Play shows or hides the configured objects and activates the
 * step's prompt. Finish deactivates the step and raises OnFinish, which plays the next step or
 * finishes the chapter. Completed steps are remembered by object name and skipped on replay.
 */
using System;
using System.Collections;
using Libs;
using UnityEngine;

public class TutorialStep : YcBehaviour
{
    public Tutorial Tutorial;
    public TutorialChapter Chapter;
    public GameObject[] HideObjects;
    public GameObject[] ShowObjects;
    public GameObject DontHide;

    public Action OnFinish;

    protected bool finished = false;

    protected override void Awake()
    {
        base.Awake();
        // Persists completion under the step object's name whenever OnFinish is raised.
        OnFinish += () => Pref.SetInt(string.Format("{0}_Finished", gameObject.name), 1);
    }

    public virtual void Play()
    {
        Debug.Log("dev--TutorialStep--Play");
        // Set before the finished check, so Skip reaches this step even while it passes straight
        // through.
        Chapter.Current = this;
        if (IsFinished())
        {
            Finish();
            return;
        }
        foreach (var o in HideObjects)
            o.SetActiveRecursively(false);
        foreach (var o in ShowObjects)
            o.SetActiveRecursively(true);
        
        Chapter.AlwaysShow.SetActiveRecursively(true);
        gameObject.SetActiveRecursively(true);
    }

    public bool IsFinished()
    {
        return Pref.GetInt(string.Format("{0}_Finished", gameObject.name), 0) != 0;
    }

    public virtual void Finish(bool delay = true)
    {
        Debug.Log("dev--TutorialStep--Finish:"+delay);
        gameObject.SetActiveRecursively(false);
        // Once finished is set, later calls only deactivate the object, so OnFinish is raised at
        // most once for each instance.
        if (!finished)
        {
            // Stops the polling coroutines that steps start on the Tutorial object.
            Tutorial.StopAllCoroutines();
            if (OnFinish != null)
            {
                if(delay)
                    Tutorial.StartCoroutine(FinishDelay(1));
                else
                    OnFinish();
            }
        }
        finished = true;
    }

    IEnumerator FinishDelay(float time)
    {
        yield return new WaitForSeconds(time);
        OnFinish();
    }

    protected virtual void OnClick()
    {
        Debug.Log("dev--TutorialStep--OnClick:" + gameObject.transform.childCount);
        gameObject.SetActiveRecursively(false);
        // The default click ends the step after a one-second pause.
        Finish(true);
    }

    public void Clear()
    {
        Pref.SetInt(string.Format("{0}_Finished", gameObject.name), 0);
    }
}
