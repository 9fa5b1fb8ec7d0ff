using System;
using System.Collections.Generic;
using UnityEngine;

namespace Libs
{
    // A plain C# part hosted by a YcBehaviour<T>, which runs its actions from the Unity messages.
    public class Script
    {
        // Live scripts by type, for [MonoBean] injection.
        public static readonly Dictionary<Type, List<WeakReference>> ScriptList = new Dictionary<Type, List<WeakReference>>();

        public MonoBehaviour M;
        public Action Awake;
        public Action Start;
        public Action Update;
        public Action LateUpdate;
        public Action OnDestroy;

        /// <summary>
        /// Runs from both the YcBehaviour&lt;T&gt; constructor and its Awake, so the Exists check
        /// keeps one entry per instance. Dead entries are pruned first so the list does not grow
        /// with destroyed scripts.
        /// </summary>
        public void Init()
        {
            List<WeakReference> list;
            if (!ScriptList.TryGetValue(GetType(), out list))
            {
                ScriptList[GetType()] = list = new List<WeakReference>();
            }
            list.RemoveAll(r => !r.IsAlive);
            if (!list.Exists(r => r.Target == this))
            {
                list.Add(new WeakReference(this));
            }
        }
    }
}
