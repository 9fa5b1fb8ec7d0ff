// Stand-in for the Unity engine (UnityEngine): coroutines and the yield instructions they wait on.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A Coroutine runs its routine up to the first yield as soon as it starts, then waits until
    /// Ready accepts what it yielded in the current phase. Fixed-update and end-of-frame waits go
    /// on in their own phases. Another coroutine or an AsyncOperation goes on in Update once it is
    /// done. Anything else goes on in a later frame's Update, and WaitForSeconds also waits until
    /// its seconds have passed on Time.time.
    /// </summary>
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Phase
        {
            Fixed,
            Update,
            EndOfFrame
        }

        internal readonly MonoBehaviour owner;
        internal readonly string method;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        float until;
        int frame;

        Coroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            this.owner = owner;
            this.method = method;
            stack.Push(routine);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError(string.Format("Coroutine couldn't be started because the game object '{0}' is inactive!", owner.name));
                return null;
            }
            var c = new Coroutine(owner, routine, method);
            Host.Coroutines.Add(c);
            c.Step();
            return c;
        }

        // Whether what the coroutine yielded lets it go on in this phase of the frame.
        internal bool Ready(Phase phase)
        {
            if (wait is WaitForFixedUpdate) return phase == Phase.Fixed;
            if (wait is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            if (phase != Phase.Update) return false;
            var other = wait as Coroutine;
            if (other != null) return other.done;
            var op = wait as AsyncOperation;
            if (op != null) return op.isDone;
            var seconds = wait as WaitForSeconds;
            return frame < Time.frameCount && (seconds == null || Time.time >= until);
        }

        // Runs the routine to its next yield; a yielded IEnumerator runs nested until it ends.
        internal void Step()
        {
            while (!done)
            {
                var top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    done = stack.Count == 0;
                    continue;
                }
                var nested = top.Current as IEnumerator;
                if (nested != null)
                {
                    stack.Push(nested);
                    continue;
                }
                wait = top.Current;
                frame = Time.frameCount;
                var seconds = wait as WaitForSeconds;
                if (seconds != null) until = Time.time + seconds.seconds;
                return;
            }
        }
    }
}
