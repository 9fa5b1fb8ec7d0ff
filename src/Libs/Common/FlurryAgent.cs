/*
 * Forwards analytics calls from C# to a Java analytics class through Unity's Android JNI bridge. A
 * single shared instance is created the first time Instance is read, and its constructor loads the
 * Java class into cls_FlurryAgent, which most methods call statically. The session calls pass the
 * current Unity activity as an argument, while both logEvent overloads invoke logEvent on that
 * activity object. Each wrapper method checks the static enabled flag and catches any exception,
 * handing it to Logger.E, so a failed Java call does not reach the caller.
 */
using UnityEngine;
using System.Collections.Generic;

using jalriNor.Devs;
using Logger = jalriNor.Devs.Logger;

public class FlurryAgent : System.IDisposable
{
    private static FlurryAgent _instance;

    /// <summary>
    /// When false, the constructor skips loading the Java class and every wrapper returns without
    /// touching it.
    /// </summary>
    private static bool enabled = true;

    public static FlurryAgent Instance
    {
        get
        {
            // Created on first access and kept for the process; Dispose does not clear this
            // reference.
            if (_instance == null)
            {
                _instance = new FlurryAgent();
            }
            return _instance;
        }
    }

    private AndroidJavaClass cls_FlurryAgent;
    public FlurryAgent()
    {
        if (enabled)
            this.cls_FlurryAgent = new AndroidJavaClass("com.flurry.android.FlurryAgent");
    }

    public void onStartSession(string apiKey)
    {
        try
        {
            if (enabled)
            {
                // The activity is fetched on every call, and the using blocks release both Java
                // handles once the call returns.
                using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    this.cls_FlurryAgent.CallStatic("onStartSession", jo, apiKey);
                }
            }
        }
        catch (System.Exception e)
        {
            Logger.E(e);
        }
    }
    public void onEndSession()
    {
        try
        {
            if (enabled)
            {
                using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    this.cls_FlurryAgent.CallStatic("onEndSession", jo);
                }
            }
        }
        catch (System.Exception e)
        {
            Logger.E(e);
        }
    }
    public void logEvent(string eventId)
    {
        try
        {
            if (enabled)
            {
                using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    // Unlike the other wrappers, this invokes logEvent on the activity object, not
                    // on the class loaded in the constructor.
                    jo.Call("logEvent", eventId);
                }
            }
        }
        catch (System.Exception e)
        {
            Logger.E(e);
        }
    }
    public void setContinueSessionMillis(long milliseconds)
    {
        try
        {
            if (enabled)
            {
                this.cls_FlurryAgent.CallStatic("setContinueSessionMillis", milliseconds);
            }
        }
        catch (System.Exception e)
        {
            Logger.E(e);
        }
    }
    public void onError(string errorId, string message, string errorClass)
    {
        try
        {
            if (enabled)
            {
                this.cls_FlurryAgent.CallStatic("onError", errorId, message, errorClass);
            }
        }
        catch (System.Exception e)
        {
            Logger.E(e);
        }
    }
    public void onPageView()
    {
        try
        {
            if (enabled)
            {
                this.cls_FlurryAgent.CallStatic("onPageView");
            }
        }
        catch (System.Exception e)
        {
            Logger.E(e);
        }
    }
    public void setLogEnabled(bool enabled)
    {
        try
        {
            // The parameter shadows the static flag, so the gate names the class explicitly while
            // the parameter value is what reaches Java.
            if (FlurryAgent.enabled)
            {
                this.cls_FlurryAgent.CallStatic("setLogEnabled", enabled);
            }
        }
        catch (System.Exception e)
        {
            Logger.E(e);
        }
    }
    public void setUserID(string userId)
    {
        try
        {
            if (enabled)
            {
                this.cls_FlurryAgent.CallStatic("setUserID", userId);
            }
        }
        catch (System.Exception e)
        {
            Logger.E(e);
        }
    }
    public void setAge(int age)
    {
        try
        {
            if (enabled)
            {
                this.cls_FlurryAgent.CallStatic("setAge", age);
            }
        }
        catch (System.Exception e)
        {
            Logger.E(e);
        }
    }
    public void setReportLocation(bool reportLocation)
    {
        try
        {
            if (enabled)
            {
                this.cls_FlurryAgent.CallStatic("setReportLocation", reportLocation);
            }
        }
        catch (System.Exception e)
        {
            Logger.E(e);
        }
    }
    public void logEvent(string eventId, Dictionary<string, string> parameters)
    {
        try
        {
            if (enabled)
            {
                // Builds a java.util.HashMap by hand so that the dictionary can cross into Java as
                // a single object.
                using (AndroidJavaObject jo = new AndroidJavaObject("java.util.HashMap"))
                {
                    // The put method ID is looked up once and reused for every pair.
                    System.IntPtr methodID = AndroidJNIHelper.GetMethodID(jo.GetRawClass(), "put", "(Ljava/lang/Object;Ljava/lang/Object;)Ljava/lang/Object;");
                    object[] args = new object[2];
                    // A null parameters dictionary throws here and is caught below, so no event is
                    // sent.
                    foreach (var keyVal in parameters)
                    {
                        // Pairs with a null or empty key or value are dropped: {a:1, b:""} reaches
                        // Java as {a=1}.
                        if (string.IsNullOrEmpty(keyVal.Key) || string.IsNullOrEmpty(keyVal.Value))
                        {
                            continue;
                        }
                        // Each key and value becomes a java.lang.String that is released after its
                        // put call; the args array is reused across iterations.
                        using (AndroidJavaObject k = new AndroidJavaObject("java.lang.String", keyVal.Key))
                        using (AndroidJavaObject v = new AndroidJavaObject("java.lang.String", keyVal.Value))
                        {
                            args[0] = k;
                            args[1] = v;
                            AndroidJNI.CallObjectMethod(jo.GetRawObject(), methodID, AndroidJNIHelper.CreateJNIArgArray(args));
                        }
                    }

                    using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                    using (AndroidJavaObject jo2 = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        // Sends the filled map together with the event id through the activity's
                        // logEvent.
                        jo2.Call("logEvent", eventId, jo);
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            Logger.E(e);
        }
    }

    public void Dispose()
    {
        try
        {
            if (enabled)
            {
                // Releases the Java class reference; the Instance singleton still points to this
                // object afterwards.
                cls_FlurryAgent.Dispose();
            }
        }
        catch (System.Exception e)
        {
            Logger.E(e);
        }
    }
}
