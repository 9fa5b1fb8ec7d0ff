/*
 * MonoBehaviour base with a thread-safe action queue that is drained each LateUpdate, coroutine
 * helpers for repeating and time-sliced work, and field and property injection in Awake. The
 * generic YcBehaviour<T> creates a Script object, sets it up in Awake and forwards the Unity
 * lifecycle callbacks to whichever Script delegates are set. SimpleComponent disables itself right
 * after Awake, so it gets no Update or LateUpdate calls and does not drain its queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using MyDebuger;
using UnityEngine;
using Debuger = MyDebuger.Debuger;

namespace Libs
{
    public class YcBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Shared by all instances. The first instance to Awake stores its root transform here, and
        /// later instances leave it unchanged.
        /// </summary>
        public static Transform Root;

        private readonly Queue<Action> _runnable = new Queue<Action>();

        /// <summary>
        /// Can be called from any thread. Tasks run later on the main thread during LateUpdate, in
        /// the order they were queued.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Invoke(Action task)
        {
            lock (_runnable)
            {
                _runnable.Enqueue(task);
            }
        }
        
        public void TimeTask(float sec, Func<bool> task)
        {
            StartCoroutine(_TimeTask(sec, task));
        }

        /// <summary>
        /// Runs task at once, then every sec seconds for as long as it returns true. The first
        /// false ends the coroutine.
        /// </summary>
        private IEnumerator _TimeTask(float sec, Func<bool> task)
        {
            while (task())
            {
                yield return new WaitForSeconds(sec);
            }
        }


        /// <summary>
        /// Holds the lock for the whole batch, so Invoke calls from other threads block until it
        /// finishes. An action that calls Invoke on this thread can take the lock again and runs in
        /// this same pass. An exception from an action is logged and the loop moves on.
        /// </summary>
        private void RunActions()
        {
            lock (_runnable)
            {
                while (_runnable.Count != 0)
                {
                    var action = _runnable.Dequeue();
                    try
                    {
                        if (action != null) action();
                    }
                    catch (Exception e)
                    {
                        if (action != null)
                            Debuger.LogError("Action!:" + action + "   " + e);
                    }
                }
            }
        }
        /// <summary>
        /// Calls action for each item and yields one frame once more than ticks have passed since
        /// the last yield. DateTime ticks are 100 ns, so the default 100000 gives a 10 ms budget.
        /// The item that crosses the budget still finishes before the yield. This only advances
        /// when run through StartCoroutine.
        /// </summary>
        public IEnumerator RunTaskList<T>(Action<T> action, List<T> datas, long ticks = 100000)
        {
            var start = DateTime.Now.Ticks;
            for (var i = 0; i < datas.Count; i++)
            {
                action(datas[i]);
                if (DateTime.Now.Ticks - start > ticks)
                {
                    yield return null;
                    start = DateTime.Now.Ticks;
                }
            }
        }

        protected virtual void Awake()
        {
            if (Root == null)
            {
                Root = transform.root;
            }
            UnityUtils.InjectFields(this);
            UnityUtils.InjectProperties(this);
        }

        protected virtual void LateUpdate()
        {
            RunActions();
        }

        /// <summary>
        /// Times action in milliseconds. If it runs longer than time, this logs the type and the
        /// duration, or, when error is set, logs them wrapped in an Exception.
        /// </summary>
        protected void Call(Action action, int time = 3, bool error = false)
        {
            var watch = Stopwatch.StartNew();
            action();
            if (watch.ElapsedMilliseconds > time && !error)
            {
                Debuger.Log(string.Format(" {0}: {1}ms", GetType(), watch.ElapsedMilliseconds));
                return;
            }
            if (watch.ElapsedMilliseconds > time)
            {
                try
                {
                    throw new Exception(string.Format(" {0}: {1}ms", GetType(), watch.ElapsedMilliseconds));
                }
                catch (Exception e)
                {
                  Debuger.Log(e);
                }
            }
        }
    }

    public abstract class YcBehaviour<T> : YcBehaviour where T : Script, new()
    {
        [HideInInspector] public T Script;


        /// <summary>
        /// Script exists from construction, so it can be used before Awake. Init runs on it again
        /// in Awake.
        /// </summary>
        protected YcBehaviour()
        {
            Script = new T();
            Script.Init();
        }

        /// <summary>
        /// Order matters: Init runs and M is set before base.Awake injects fields, and the Script's
        /// own Awake delegate runs last.
        /// </summary>
        protected override void Awake()
        {
            Script.Init();
            Script.M = this;
            base.Awake();

            if (Script.Awake != null) Script.Awake();
        }

        protected virtual void Start()
        {
            if (Script.Start != null) Script.Start();
        }

        protected virtual void Update()
        {
            if (Script.Update != null) Script.Update();
        }

        /// <summary>
        /// Queued Invoke actions run before the Script's LateUpdate delegate.
        /// </summary>
        protected override void LateUpdate()
        {
            base.LateUpdate();
            if (Script.LateUpdate != null) Script.LateUpdate();
        }

        protected void OnDestroy()
        {
            if (Script.OnDestroy != null) Script.OnDestroy();
        }
    }

    public abstract class YcCom : Script
    {
        protected YcCom()
        {
            Start += () => { M.enabled = false; };
        }
    }

    public class SimpleComponent : YcBehaviour
    {
        protected override void Awake()
        {
            base.Awake();
            enabled = false;
        }
    }
}
