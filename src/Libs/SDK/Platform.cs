using System;
using UnityEngine;

// The game's view of the phone: Init fills the delegates for Android, through the ad bridge (org.roid.sharp.ILBridge,
// as GGManager) and the game's own activity (as FlurryAgent.logEvent); Buy is set by ShopPanel.
public static class Platform
{
    // This platform's time is the device clock, so it is always valid.
    public static bool Online = true;

    public static Action MoreGame;
    public static Action Rate;
    public static Action<bool> SetNotification;
    public static Action<Rect> ShowAd;
    public static Action HideAd;
    public static Action ShowFullAd;
    public static Action<int> Buy;

    public static DateTime Now()
    {
        return DateTime.Now;
    }

    public static void Init()
    {
        MoreGame = () => CallActivity("moreGame");
        Rate = () => CallActivity("rate");
        SetNotification = on => CallActivity("setNotification", on);
        // The bridge places its banner itself; the rect is where the UI leaves room for it.
        ShowAd = rect => CallBridge("mediaLoopBanner", true);
        HideAd = () => CallBridge("mediaLoopBanner", false);
        ShowFullAd = () => CallBridge("mediaLoadNative");
    }

    public static void ShowMessage(string message)
    {
        if (FloatNotify.Instance)
        {
            FloatNotify.Instance.ShowNotify(message);
        }
    }

    // Sends an analytics event the first time only.
    public static void LogOnce(string eventId)
    {
        var key = "LogOnce_" + eventId;
        if (PlayerPrefs.HasKey(key))
        {
            return;
        }
        PlayerPrefs.SetInt(key, 1);
        FlurryAgent.Instance.logEvent(eventId);
    }

    static void CallBridge(string method, params object[] args)
    {
        using (var bridge = new AndroidJavaClass("org.roid.sharp.ILBridge"))
        {
            bridge.CallStatic(method, args);
        }
    }

    static void CallActivity(string method, params object[] args)
    {
        using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (var activity = player.GetStatic<AndroidJavaObject>("currentActivity"))
        {
            activity.Call(method, args);
        }
    }
}
