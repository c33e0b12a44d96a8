// Stand-in for UnityEngine: the attributes scripts put on classes and fields.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;

        /// <summary>
        /// Unity also accepts two or three types here; this stub takes one.
        /// </summary>
        public RequireComponent(Type requiredComponent)
        {
            type = requiredComponent;
        }
    }
}
