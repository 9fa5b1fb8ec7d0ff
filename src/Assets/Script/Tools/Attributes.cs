using System;

namespace Libs.Unity.Attributes
{
    // Filled by UnityUtils.InjectFields/InjectProperties in YcBehaviour.Awake: by type (or Component) from under
    // YcBehaviour.Root, or, with a Name, the Transform of that name.
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class MonoBeanAttribute : Attribute
    {
        public string Name;
        public Type Component;
    }

    // Marks a field kept in Pref by its owner.
    [AttributeUsage(AttributeTargets.Field)]
    public class PersistentAttribute : Attribute
    {
    }
}
