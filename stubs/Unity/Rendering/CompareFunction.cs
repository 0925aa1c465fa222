// Stand-in for the Unity engine's UnityEngine.Rendering enums the scripts use.
namespace UnityEngine.Rendering
{
    public enum CompareFunction { Disabled, Never, Less, Equal, LessEqual, Greater, NotEqual, GreaterEqual, Always }
}
