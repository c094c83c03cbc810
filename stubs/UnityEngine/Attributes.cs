// Stand-in for Unity's inspector attributes (SerializeField, Header, RequireComponent) and the engine enums
// the game names (KeyCode, TextureFormat, NetworkReachability,
// SystemLanguage, ApplicationInstallMode, WrapMode). Markers only;
// the engine reads SerializeField when it copies objects.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    // Unity's key codes for the keys the game reads.
    public enum KeyCode
    {
        Escape = 27, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        RightShift = 303, LeftShift = 304
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum ApplicationInstallMode { Store = 1 }

    public enum WrapMode { Loop = 2 }

    public enum SystemLanguage { English = 10 }
}
