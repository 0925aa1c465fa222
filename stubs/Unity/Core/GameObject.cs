// Stand-in for the Unity engine's GameObject: components, activity, lookups and the lifecycle it drives.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool asset; // a prefab/asset root: lives outside the scene, gets no lifecycle calls
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false) { }
        public GameObject(string name, params Type[] components) : this(name, false) { foreach (var t in components) AddComponent(t); }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            this.asset = asset;
            // Each object here starts with a RectTransform as its first component, whereas Unity
            // gives ordinary objects a plain Transform and uses RectTransform only for UI objects.
            var t = new RectTransform();
            t.go = this;
            components.Add(t);
            if (!asset) HeadlessPlayer.roots.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => !destroyed && active && (transform.parent ? transform.parent.gameObject.activeInHierarchy : true);
        internal bool InScene => !transform.root.gameObject.asset;
        internal bool Live => InScene && activeInHierarchy;
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (active == value || destroyed) return;
            active = value;
            RefreshHierarchy();
        }

        // Brings every behaviour below this object in line with its activity (Awake/OnEnable/OnDisable).
        internal void RefreshHierarchy()
        {
            foreach (var c in components.ToArray()) if (c is Behaviour b) b.Refresh();
            foreach (var child in transform.children.ToArray()) child.gameObject.RefreshHierarchy();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return transform;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var need in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (need != null && !GetComponent(need) && !need.IsAbstract) AddComponent(need);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            if (c is Behaviour b) b.Refresh();
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c));
        public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(type.IsInstanceOfType).ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(components.OfType<T>()); }

        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => Below(type, includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Below(typeof(T), includeInactive).Cast<T>().ToArray();
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => Below(type, includeInactive).ToArray();

        public T GetComponentInParent<T>(bool includeInactive = false) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component GetComponentInParent(Type type, bool includeInactive = false) => Above(type, includeInactive).FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => Above(typeof(T), includeInactive).Cast<T>().ToArray();

        /// <summary>The object itself is always searched; includeInactive decides which children are.</summary>
        IEnumerable<Component> Below(Type type, bool includeInactive)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) yield return c;
            foreach (var ch in transform.children.ToArray())
                if (includeInactive || ch.gameObject.activeSelf)
                    foreach (var c in ch.gameObject.Below(type, includeInactive)) yield return c;
        }

        IEnumerable<Component> Above(Type type, bool includeInactive)
        {
            for (var t = transform; t; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    foreach (var c in t.gameObject.components) if (type.IsInstanceOfType(c)) yield return c;
        }

        public static GameObject Find(string name)
        {
            foreach (var r in HeadlessPlayer.roots.ToArray())
            {
                if (!r.activeInHierarchy) continue;
                if (name.Contains('/')) { var t = r.name == name.Split('/')[0] ? r.transform.Find(name.Substring(name.IndexOf('/') + 1)) : null; if (t && t.gameObject.activeInHierarchy) return t.gameObject; continue; }
                foreach (var t in r.GetComponentsInChildren<Transform>()) if (t.name == name) return t.gameObject;
            }
            return null;
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            var wasLive = Live;
            foreach (var ch in transform.children.ToArray()) ch.gameObject.DestroyNow();
            foreach (var c in components.ToArray().Reverse()) if (c is Behaviour b) b.Teardown(wasLive);
            destroyed = true;
            foreach (var c in components) c.destroyed = true;
            var p = transform.parent;
            if (p) p.children.Remove(transform); else HeadlessPlayer.roots.Remove(this);
            transform.parentT = null;
        }
    }
}
