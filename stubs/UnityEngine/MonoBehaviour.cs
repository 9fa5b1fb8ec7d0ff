// Stand-in for the Unity engine (UnityEngine): MonoBehaviour, the base of the game's scripts (message state and coroutine calls).
using System.Collections;
using System.Linq;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnableCalled, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutine.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            var routine = Host.FindMethod(GetType(), methodName) == null ? null : Host.Call(this, methodName) as IEnumerator;
            if (routine != null) return Coroutine.Start(this, routine, methodName);
            Debug.LogError(string.Format("Coroutine '{0}' couldn't be started!", methodName));
            return null;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (var c in Host.Coroutines.Where(c => ReferenceEquals(c.owner, this) && c.method == methodName)) c.done = true;
        }

        public void StopAllCoroutines()
        {
            foreach (var c in Host.Coroutines.Where(c => ReferenceEquals(c.owner, this))) c.done = true;
        }
    }
}
