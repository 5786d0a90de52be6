// Stand-in for the Unity engine API: enums and attributes.
using System;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { DontSave = 4, NotEditable = 8 }

    public enum PrimitiveType { Sphere = 0 }
    public enum Space { Self = 1 }
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3 }
    public enum WrapMode { Default = 0, Loop = 2, PingPong = 4, ClampForever = 8 }
    public enum AnimationCullingType { BasedOnRenderers = 1 }

    public enum KeyCode
    {
        Return = 13, Escape = 27, Space = 32, Alpha0 = 48, Alpha1 = 49,
        A = 97, C = 99, D = 100, E = 101, S = 115, W = 119,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    /// <summary>
    /// AddComponent in this stub ignores this attribute and adds nothing, whereas Unity adds the
    /// required components first.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
    }
}
