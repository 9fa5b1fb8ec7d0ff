// Stand-in for the Unity engine (UnityEngine): Object, the base of every engine object (destroyed objects compare equal to null; Instantiate, Destroy, DontDestroyOnLoad).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    public class Object
    {
        string _name = "";
        internal bool destroyed;

        public string name
        {
            get { var c = this as Component; return c != null ? c.go.name : _name; }
            set { var c = this as Component; if (c != null) c.go.name = value; else _name = value; }
        }

        static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            var o = other as Object;
            return (other == null || !ReferenceEquals(o, null)) && this == o;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return destroyed ? "null" : string.Format("{0} ({1})", name, GetType().FullName);
        }

        public static void Destroy(Object obj)
        {
            if (obj) Host.Doomed.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var c = target as Component;
            var go = c != null ? c.go : target as GameObject;
            if (go != null) go.keep = true;
        }

        // Every component of that type on an active GameObject.
        public static Object[] FindObjectsOfType(Type type)
        {
            // Only components are searched here, so asking for GameObject gives an empty array,
            // unlike Unity, where FindObjectsOfType(typeof(GameObject)) returns the active
            // GameObjects.
            return Host.Objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components).Where(type.IsInstanceOfType).ToArray<Object>();
        }

        public static Object Instantiate(Object original)
        {
            return Clone(original, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Clone(original, t =>
            {
                t.position = position;
                t.rotation = rotation;
            });
        }

        // Deep clone of a GameObject hierarchy: serialized fields copied, references into the hierarchy remapped.
        static Object Clone(Object original, Action<Transform> place)
        {
            var comp = original as Component;
            var src = comp != null ? comp.go : original as GameObject;
            if (src == null)
            {
                // An original that is neither a GameObject nor a component is copied with
                // MemberwiseClone, so its reference fields, such as a Material's float table, stay
                // shared with the original, unlike Unity, which makes an independent copy.
                var copy = (Object)original.MemberwiseClone();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var root = src.CopyTree(map);
            root.name = src.name + "(Clone)";
            if (src.prefab) root.activeSelfFlag = true;
            foreach (var pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map, 0);
                var b = pair.Key as Behaviour;
                if (b != null) ((Behaviour)pair.Value).enabledFlag = b.enabledFlag;
            }
            if (place != null) place(root.transform);
            Host.Activate(root);
            return map[original];
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            for (var t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!engine && (f.IsInitOnly || f.IsNotSerialized || !f.IsPublic && !f.IsDefined(typeof(SerializeField), true))) continue;
                    object value;
                    if (CopyValue(f.GetValue(from), map, engine, depth, out value)) f.SetValue(to, value);
                }
            }
        }

        // Unity's serialization rules: engine objects are remapped, arrays, lists and [Serializable] classes deep-copied, anything else left as the new instance made it.
        static bool CopyValue(object v, Dictionary<Object, Object> map, bool shallow, int depth, out object result)
        {
            result = v;
            var o = v as Object;
            if (!ReferenceEquals(o, null))
            {
                Object mapped;
                if (map.TryGetValue(o, out mapped)) result = mapped;
                return true;
            }
            // Any struct is copied whole here, its private and unmarked fields included, whereas
            // Unity carries over only the serialized fields of a [Serializable] struct.
            if (v == null || shallow || v is string || v.GetType().IsValueType) return true;
            var type = v.GetType();
            if (depth > 7) return false;
            var array = v as Array;
            if (array != null)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object e;
                    if (CopyValue(array.GetValue(i), map, false, depth + 1, out e)) copy.SetValue(e, i);
                }
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in (IList)v)
                {
                    object e;
                    copy.Add(CopyValue(item, map, false, depth + 1, out e) ? e : null);
                }
                result = copy;
                return true;
            }
            if (!type.IsSerializable || type.Assembly == typeof(object).Assembly || typeof(Delegate).IsAssignableFrom(type)) return false;
            result = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : FormatterServices.GetUninitializedObject(type);
            CopyFields(v, result, map, depth + 1);
            return true;
        }
    }

    public class UnityException : SystemException
    {
        public UnityException(string message) : base(message)
        {
        }
    }

    public class MissingReferenceException : SystemException
    {
        public MissingReferenceException(string message) : base(message)
        {
        }
    }
}
