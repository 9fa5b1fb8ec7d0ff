// Stand-in for the Unity engine (UnityEngine): GameObject (components, active flags, Find, SendMessage) and SendMessageOptions.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfFlag = true, keep, prefab, dying;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { go = this };
            components.Add(transform);
            Host.Objects.Add(this);
        }

        public Transform transform { get; private set; }

        public GameObject gameObject
        {
            get { return this; }
        }

        /// <summary>
        /// Any int is kept here; Unity accepts only layers 0 to 31 and logs an error for others.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here; Unity throws when the tag is not defined in the Tag
        /// Manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public bool activeSelf
        {
            get { return activeSelfFlag; }
        }

        public bool activeInHierarchy
        {
            get { return activeSelfFlag && !dying && ((object)transform.parentT == null || transform.parentT.go.activeInHierarchy); }
        }

        [Obsolete("use activeSelf/activeInHierarchy")]
        public bool active
        {
            get { return activeInHierarchy; }
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfFlag) return;
            bool was = activeInHierarchy;
            activeSelfFlag = value;
            if (!was) Host.Activate(this);
            else if (!value) Host.Deactivate(this);
        }

        [Obsolete("use SetActive")]
        public void SetActiveRecursively(bool state)
        {
            bool was = activeInHierarchy;
            foreach (var t in GetComponentsInChildren<Transform>(true)) t.go.activeSelfFlag = state;
            if (state) Host.Activate(this);
            else if (was) Host.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (typeof(Component).IsAssignableFrom(r.Type) && !r.Type.IsAbstract && GetComponent(r.Type) == null) AddComponent(r.Type);
            }
            var c = Attach(componentType);
            var b = c as MonoBehaviour;
            if (b != null) Host.Refresh(b);
            return c;
        }

        internal Component Attach(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            var b = c as MonoBehaviour;
            if (b != null) Host.Behaviours.Add(b);
            return c;
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            if (includeInactive || activeInHierarchy) Collect(type, includeInactive, list);
            return list.ToArray();
        }

        void Collect(Type type, bool includeInactive, List<Component> list)
        {
            list.AddRange(components.Where(type.IsInstanceOfType));
            foreach (var child in transform.children)
            {
                if (includeInactive || child.go.activeSelfFlag) child.go.Collect(type, includeInactive, list);
            }
        }

        public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (var b in components.OfType<MonoBehaviour>().ToArray())
                {
                    if (Host.FindMethod(b.GetType(), methodName) == null) continue;
                    received = true;
                    Host.Call(b, methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError(string.Format("SendMessage {0} has no receiver!", methodName));
            }
        }

        // Finds an active GameObject by name, or by a path "a/b" below it ("/a/b": a is a root).
        public static GameObject Find(string name)
        {
            bool rooted = name.StartsWith("/");
            var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
            foreach (var go in Host.Objects.ToArray())
            {
                if (go.name != parts[0] || !go.activeInHierarchy || rooted && (object)go.transform.parentT != null) continue;
                var found = parts.Length == 1 ? go.transform : go.transform.Find(parts[1]);
                if (found != null && found.go.activeInHierarchy) return found.go;
            }
            return null;
        }

        // Builds a copy of this hierarchy (not yet woken); map takes every original object to its copy.
        internal GameObject CopyTree(Dictionary<Object, Object> map)
        {
            var copy = new GameObject(name) { layer = layer, tag = tag, activeSelfFlag = activeSelfFlag };
            var t = copy.transform;
            t.localPosition = transform.localPosition;
            t.localRotation = transform.localRotation;
            t.localScale = transform.localScale;
            map[this] = copy;
            map[transform] = t;
            foreach (var c in components)
            {
                if (!(c is Transform)) map[c] = copy.Attach(c.GetType());
            }
            foreach (var child in transform.children)
            {
                var ct = child.go.CopyTree(map).transform;
                ct.parentT = t;
                t.children.Add(ct);
            }
            return copy;
        }
    }
}
