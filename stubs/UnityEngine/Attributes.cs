// Stand-in for the Unity engine (UnityEngine): the script attributes the game uses.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type Type;

        public RequireComponent(Type requiredComponent)
        {
            Type = requiredComponent;
        }
    }

    public sealed class AddComponentMenu : Attribute
    {
        /// <summary>
        /// Ignored here; Unity puts the script under this Component menu path.
        /// </summary>
        public AddComponentMenu(string menuName)
        {
        }
    }

    public sealed class HideInInspector : Attribute
    {
    }

    public sealed class SerializeField : Attribute
    {
    }

    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
