// Stand-in for the Unity engine (UnityEngine): the Android bridge (AndroidJavaObject, AndroidJavaClass, AndroidJNI,
// AndroidJNIHelper). There is no Java VM: this is a plain stand-in of the phone's Java side. Calls are accepted
// and recorded, static fields are kept, answers are Java defaults. The ad SDK (org.roid.sharp.ILBridge) reports
// every rewarded video as watched by sending VideoLoader.rewardFunction to the GameObject named
// VideoLoader.rewardObject; its store ("pay") answers unpaid unless a test sets StorePaid.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct jvalue
    {
    }

    public class AndroidJavaObject : IDisposable
    {
        private const string Bridge = "org.roid.sharp.ILBridge";
        private const string VideoLoader = "org.roid.oms.media.VideoLoader";
        private static readonly Dictionary<string, object> s_Statics = new Dictionary<string, object>();

        // Host-facing (not Unity): "class.method" of every call that reached the Java side, in order.
        public static readonly List<string> Calls = new List<string>();

        // Host-facing (not Unity), for tests only: makes the store answer paid. The engine never sets it.
        public static bool StorePaid;

        protected readonly string m_ClassName;

        public AndroidJavaObject(string className, params object[] args)
        {
            m_ClassName = className;
        }

        public void Call(string methodName, params object[] args)
        {
            Call<object>(methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Answer<T>(methodName);
        }

        public IntPtr GetRawClass()
        {
            return IntPtr.Zero;
        }

        public IntPtr GetRawObject()
        {
            return IntPtr.Zero;
        }

        public void Dispose()
        {
        }

        protected T Answer<T>(string methodName)
        {
            Calls.Add(m_ClassName + "." + methodName);
            if (m_ClassName == Bridge && methodName == "mediaLoadVideo")
            {
                GameObject target = GameObject.Find(StaticField(VideoLoader, "rewardObject") as string ?? string.Empty);
                string function = StaticField(VideoLoader, "rewardFunction") as string;
                if (target != null && !string.IsNullOrEmpty(function))
                {
                    target.SendMessage(function);
                }
            }
            if (m_ClassName == Bridge && methodName == "pay" && typeof(T) == typeof(bool))
            {
                return (T)(object)StorePaid;
            }
            return NewDefault<T>();
        }

        // A Java object answer is a fresh stand-in object; anything else is the Java default.
        protected static T NewDefault<T>()
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("java.lang.Object") : default(T);
        }

        protected static object StaticField(string className, string fieldName)
        {
            object value;
            return s_Statics.TryGetValue(className + "." + fieldName, out value) ? value : null;
        }

        protected static void SetStaticField(string className, string fieldName, object value)
        {
            s_Statics[className + "." + fieldName] = value;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
            : base(className)
        {
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Answer<object>(methodName);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Answer<T>(methodName);
        }

        public T GetStatic<T>(string fieldName)
        {
            object value = StaticField(m_ClassName, fieldName);
            if (value == null)
            {
                value = NewDefault<T>();
                SetStaticField(m_ClassName, fieldName, value);
            }
            return (T)value;
        }

        public void SetStatic<T>(string fieldName, T val)
        {
            SetStaticField(m_ClassName, fieldName, val);
        }
    }

    public static class AndroidJNIHelper
    {
        public static IntPtr GetMethodID(IntPtr javaClass, string methodName, string signature)
        {
            return IntPtr.Zero;
        }

        public static jvalue[] CreateJNIArgArray(object[] args)
        {
            return new jvalue[args.Length];
        }
    }

    public static class AndroidJNI
    {
        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args)
        {
            return IntPtr.Zero;
        }
    }
}
