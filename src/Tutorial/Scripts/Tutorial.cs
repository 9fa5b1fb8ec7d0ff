/*
 * Runs the tutorial as a chain of chapters. Awake links each chapter's OnFinish to the next
 * chapter's Play and the last one to Finish. Start hides all chapters and begins play one frame
 * later. Play snapshots the active state of every object under BackupObjects, and Finish restores
 * that snapshot and stores a finished flag that makes later runs end at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class Tutorial : MonoBehaviour
{
    public TutorialChapter[] Chapters;
    public bool DebugMode;
    public GameObject[] BackupObjects;

    public TutorialChapter Current;
    public Dictionary<GameObject, bool> States = new Dictionary<GameObject, bool>();

    void Awake()
    {
        // Assumes at least one chapter. Chapters receive this Tutorial before they are activated,
        // so their Awake can pass it on to their steps.
        for (int i = 0; i < Chapters.Length - 1; i++)
        {
            Chapters[i].Tutorial = this;
            Chapters[i].OnFinish += Chapters[i + 1].Play;
        }
        Chapters[Chapters.Length - 1].Tutorial = this;
        Chapters[Chapters.Length - 1].OnFinish += Finish;
        //激活子节点，让awake执行
        foreach (var tutorialChapter in Chapters)
            tutorialChapter.gameObject.SetActiveRecursively(true);

        Debug.Log("dev--Tutorial--Awake:"+ Chapters.Length);
        // In debug mode, every chapter, step and overall finished flag is reset, so the tutorial
        // replays from the start.
        if (DebugMode)
        {
            foreach (var tutorialChapter in Chapters)
                tutorialChapter.Clear();
            Clear();
        }
    }

    IEnumerator Start()
    {
        Debug.Log("dev--Tutorial--Start:" + Chapters.Length);
        foreach (var chap in Chapters)
        {
            chap.gameObject.SetActiveRecursively(false);
        }
        // Waits a frame after hiding the chapters before the first chapter is played.
        yield return new WaitForEndOfFrame();
        Play();
    }

    public void Play()
    {
        if (IsFinished())
        {
            Finish();
            return;
        }
        States.Clear();
        foreach (var backup in BackupObjects)
        {
            foreach (var trans in backup.GetComponentsInChildren<Transform>(true))
            {
                var child = trans.gameObject;
                // The snapshot includes inactive descendants, so Finish can switch them back off
                // as well as on.
                States[child] = child.active;
            }
        }
        Chapters[0].Play();
    }

    bool IsFinished()
    {
        return Pref.GetInt("TutorialFinished", 0) != 0;
    }

    public void Clear()
    {
        Pref.SetInt("TutorialFinished", 0);
    }

    public void Finish()
    {
        Pref.SetInt("TutorialFinished", 1);
        foreach (var state in States)
            state.Key.SetActiveRecursively(state.Value);
        States.Clear();
        gameObject.SetActiveRecursively(false);
    }

    public void Skip()
    {
        // Skipping finishes only the current step of the current chapter.
        Current.Skip();
    }
}
