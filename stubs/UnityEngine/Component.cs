// Stand-in for the Unity engine (UnityEngine): Component (a part of a GameObject) and Behaviour (a component that can be enabled).
using System;

namespace UnityEngine
{
    /// <summary>
    /// A component reaches its GameObject through go. Once the component is destroyed, gameObject
    /// throws MissingReferenceException, so transform, tag and the GetComponent calls throw as
    /// well.
    /// </summary>
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject
        {
            get
            {
                if (destroyed) throw new MissingReferenceException(string.Format("The object of type '{0}' has been destroyed but you are still trying to access it.", GetType().Name));
                return go;
            }
        }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public string tag
        {
            get { return gameObject.tag; }
            set { gameObject.tag = value; }
        }

        public Renderer renderer
        {
            get { return GetComponent<Renderer>(); }
        }

        public Collider collider
        {
            get { return GetComponent<Collider>(); }
        }

        public Rigidbody rigidbody
        {
            get { return GetComponent<Rigidbody>(); }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            return gameObject.GetComponentsInChildren(type, includeInactive);
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledFlag = true;

        public bool enabled
        {
            get { return enabledFlag; }
            set
            {
                if (value == enabledFlag) return;
                enabledFlag = value;
                var b = this as MonoBehaviour;
                if (b != null && b.awoken) Host.Refresh(b);
            }
        }
    }
}
