/*
 * Shows a platform ad in the Ad rectangle 0.3 seconds after this object is enabled, and hides it
 * when the object is disabled.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class UIAd: MonoBehaviour
{
    public Rect Ad;

    void OnEnable()
    {
        StartCoroutine(ShowAdDelay(0.3f));
    }

    IEnumerator ShowAdDelay(float time)
    {
        yield return new WaitForSeconds(time);
        if (Platform.ShowAd != null)
            Platform.ShowAd(Ad);
    }
    void OnDisable()
    {
        // Cancels a pending delayed show so it cannot fire after the hide.
        StopAllCoroutines();  
        if (Platform.HideAd != null)
            Platform.HideAd();
    }
}
