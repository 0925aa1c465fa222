// Stand-in for the Unity engine's Component, Behaviour, MonoBehaviour (messages, coroutines) and ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
        public bool CompareTag(string t) => go.tag == t;
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => go.GetComponents(results);
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => go.GetComponentInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => go.GetComponentsInChildren(includeInactive, results);
        public void GetComponentsInChildren<T>(List<T> results) => go.GetComponentsInChildren(results);
        public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => go.GetComponentsInParent<T>(includeInactive);

        internal void DestroyComponentNow()
        {
            // Destroying the Transform here destroys the whole GameObject, unlike Unity, which
            // refuses to destroy a Transform and logs an error instead.
            if (this is Transform) { go.DestroyNow(); return; }
            if (this is Behaviour b) b.Teardown(go.Live);
            go.components.Remove(this);
            destroyed = true;
        }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;
        public bool enabled { get => _enabled; set { if (_enabled == value) return; _enabled = value; Refresh(); } }
        public bool isActiveAndEnabled => _enabled && go != null && go.activeInHierarchy && !destroyed;
        internal virtual void Refresh() { }
        internal virtual void Teardown(bool wasLive) { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnabled, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        // Unity messages found by name on the script's class hierarchy.
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo Message(Type t, string name)
        {
            lock (messages)
            {
                if (messages.TryGetValue((t, name), out var m)) return m;
                for (var c = t; m == null && c != null && c != typeof(MonoBehaviour); c = c.BaseType)
                    m = c.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                return messages[(t, name)] = m;
            }
        }

        internal object Send(string message)
        {
            var m = Message(GetType(), message);
            if (m == null) return null;
            try { return m.Invoke(this, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, this); }
            catch (Exception e) { Debug.LogException(e, this); }
            return null;
        }

        internal override void Refresh()
        {
            if (destroyed || go == null || !go.Live) { if (onEnabled) { onEnabled = false; StopAllCoroutinesOnDisable(); Send("OnDisable"); } return; }
            if (!awoken)
            {
                awoken = true;
                HeadlessPlayer.behaviours.Add(this);
                Send("Awake");
                if (destroyed || !go.Live) return;
            }
            if (_enabled && !onEnabled) { onEnabled = true; Send("OnEnable"); }
            else if (!_enabled && onEnabled) { onEnabled = false; Send("OnDisable"); }
        }

        void StopAllCoroutinesOnDisable() { if (!go.activeInHierarchy || destroyed) StopAllCoroutines(); }

        internal override void Teardown(bool wasLive)
        {
            if (onEnabled) { onEnabled = false; Send("OnDisable"); }
            StopAllCoroutines();
            if (awoken) Send("OnDestroy");
            HeadlessPlayer.behaviours.Remove(this);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (go == null || !go.Live) { Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!"); return null; }
            var c = new Coroutine(this, routine);
            coroutines.Add(c);
            c.Advance();
            return c;
        }

        /// <summary>
        /// Only the overloads taking a Coroutine handle exist here; Unity also offers
        /// StartCoroutine and StopCoroutine by method name and by IEnumerator.
        /// </summary>
        public void StopCoroutine(Coroutine routine) { if (routine != null) { routine.done = true; coroutines.Remove(routine); } }
        public void StopAllCoroutines() { foreach (var c in coroutines.ToArray()) StopCoroutine(c); }


    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }

    // A running coroutine: a stack of nested enumerators advanced by the player each frame.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, endOfFrame;
        internal double resumeAt;
        internal int resumeFrame;
        internal Coroutine waitFor;
        internal AsyncOperation waitOp;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        internal bool Due => !done && Time.timeD >= resumeAt && Time.frameCount >= resumeFrame && (waitFor == null || waitFor.done) && (waitOp == null || waitOp.isDone);

        internal void Advance()
        {
            endOfFrame = false; waitFor = null; waitOp = null;
            while (stack.Count > 0)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, owner); Finish(); return; }
                if (!more) { stack.Pop(); continue; }
                switch (top.Current)
                {
                    case WaitForSeconds w: resumeAt = Time.timeD + w.seconds; return;
                    case WaitForEndOfFrame _: endOfFrame = true; return;
                    case Coroutine c: waitFor = c; return;
                    case AsyncOperation op: waitOp = op; return;
                    case IEnumerator nested: stack.Push(nested); continue;
                    default: resumeFrame = Time.frameCount + 1; return;
                }
            }
            Finish();
        }

        void Finish() { done = true; owner.coroutines.Remove(this); }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            // An exception thrown by Awake or OnEnable leaves CreateInstance wrapped in a
            // TargetInvocationException in this stub, unlike Unity, which logs such exceptions
            // instead.
            MonoBehaviour.Message(type, "Awake")?.Invoke(so, null);
            MonoBehaviour.Message(type, "OnEnable")?.Invoke(so, null);
            return so;
        }
    }
}
