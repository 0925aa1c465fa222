// Stand-in for the Unity engine's Input, KeyCode, Touch, LayerMask and Physics: they answer what the player's commands did this frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32, Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4,
        Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt,
        LeftAlt, Mouse0 = 323, Mouse1, Mouse2
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressNext = new HashSet<KeyCode>();
        static bool mouseWanted, mouseHeld, mouseDown, mouseUp;
        static Vector3 nextMouse = new Vector3(Screen.width / 2f, Screen.height / 2f);
        static Vector3 mouse = new Vector3(Screen.width / 2f, Screen.height / 2f), lastMouse;
        static Vector2 scrollNext;

        public static Vector3 mousePosition => mouse;
        public static Vector2 mouseScrollDelta { get; private set; }
        // The kiosk's touch screen: a press is also one touch, from its down frame (Began) to its up frame (Ended).
        public static int touchCount => mouseDown || mouseHeld || mouseUp ? 1 : 0;
        public static Touch[] touches => touchCount == 0 ? Array.Empty<Touch>() : new[] { new Touch { position = mouse, deltaPosition = mouseDown ? Vector3.zero : mouse - lastMouse,
            phase = mouseDown ? TouchPhase.Began : mouseUp ? TouchPhase.Ended : mouse != lastMouse ? TouchPhase.Moved : TouchPhase.Stationary } };

        /// <summary>
        /// Only button 0 is tracked, so the right and middle buttons always read false here,
        /// whereas Unity reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
        /// <summary>
        /// Mouse1 and Mouse2 likewise always read false here, unlike Unity.
        /// </summary>
        public static bool GetKey(KeyCode key) => held.Contains(key) || key == KeyCode.Mouse0 && mouseHeld;
        public static bool GetKeyDown(KeyCode key) => down.Contains(key) || key == KeyCode.Mouse0 && mouseDown;

        // Set by the player's commands; they take effect when the next frame starts.
        /// <summary>The left button held (true) or released (false) from the next frame on, the pointer at position.</summary>
        internal static void SetMouse(bool isHeld, Vector3 position) { mouseWanted = isHeld; nextMouse = position; }
        internal static void Scroll(Vector2 delta) => scrollNext += delta;
        /// <summary>Keys down (and held) for the next frame, released on the frame after.</summary>
        internal static void PressKeys(IEnumerable<KeyCode> keys) { foreach (var k in keys) pressNext.Add(k); }

        internal static void BeginFrame()
        {
            lastMouse = mouse; mouse = nextMouse;
            mouseDown = mouseWanted && !mouseHeld;
            mouseUp = !mouseWanted && mouseHeld;
            mouseHeld = mouseWanted;
            mouseScrollDelta = scrollNext; scrollNext = Vector2.zero;
            up.Clear(); up.UnionWith(held.Where(k => !pressNext.Contains(k)));
            down.Clear(); down.UnionWith(pressNext.Where(k => !held.Contains(k)));
            held.Clear(); held.UnionWith(pressNext); pressNext.Clear();
        }

        internal static void EndFrame() { }

        internal static void Clear()
        {
            held.Clear(); down.Clear(); up.Clear(); pressNext.Clear();
            mouseWanted = mouseHeld = mouseDown = mouseUp = false;
            mouseScrollDelta = scrollNext = Vector2.zero;
        }
    }

    [Serializable]
    public struct LayerMask
    {
        [SerializeField] int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int v) => new LayerMask { m_Mask = v };
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static int NameToLayer(string name) { var i = Array.IndexOf(names, name); return i >= 0 ? i : Layers.IndexOf(name) is var j && j >= 0 ? 8 + j : -1; }
        /// <summary>User layers (8 on) in order, as the project's settings would name them.</summary>
        public static readonly List<string> Layers = new List<string>();
    }

    public class Collider : Component { public bool enabled { get; set; } = true; }
    public class BoxCollider : Collider { public Vector3 size { get; set; } = Vector3.one; public Vector3 center { get; set; } }

    /// <summary>Plain physics: a raycast hits the object the `tap` command names, during its press and release frames.</summary>
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5, AllLayers = -1, IgnoreRaycastLayer = 4;
        /// <summary>The world object under the pointer this frame (set by the player's commands), or null.</summary>
        public static GameObject HitObject { get; set; }

        static bool Hit(Ray ray, float maxDistance, int mask, out RaycastHit hit)
        {
            hit = default;
            var go = HitObject;
            if (!go || !go.activeInHierarchy || (mask & 1 << go.layer) == 0) return false;
            var col = go.GetComponent<Collider>();
            // Unity never adds components during a raycast; this stub gives the tested object a
            // BoxCollider if it has no Collider.
            if (!col) col = go.AddComponent<BoxCollider>();
            if (!col.enabled) return false;
            var p = go.transform.position;
            // The hit point is the object's position projected onto the ray, not a surface point,
            // and the collider's size and shape are ignored, unlike Unity's physics.
            var d = Vector3.Dot(p - ray.origin, ray.direction);
            // An object behind the ray's origin still counts as hit here, at its straight-line
            // distance, where Unity would not report it.
            if (d < 0) d = Vector3.Distance(ray.origin, p);
            if (d > maxDistance) return false;
            hit = new RaycastHit { _collider = col, point = ray.GetPoint(d), distance = d, normal = -ray.direction };
            return true;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo) => Hit(ray, float.PositiveInfinity, DefaultRaycastLayers, out hitInfo);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Hit(ray, maxDistance, DefaultRaycastLayers, out hitInfo);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) => Hit(ray, maxDistance, layerMask, out hitInfo);
        public static bool Raycast(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) => Hit(ray, maxDistance, layerMask, out _);
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Hit(new Ray(origin, direction), maxDistance, layerMask, out hitInfo);
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
            => Hit(ray, maxDistance, layerMask, out var h) ? new[] { h } : Array.Empty<RaycastHit>();
    }
}
