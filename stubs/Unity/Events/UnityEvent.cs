// Stand-in for UnityEngine.Events: UnityEvent (0, 1, 2 arguments) with runtime and persistent (inspector) listeners.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    /// <summary>
    /// Each event keeps persistent calls, stored as a target and a method name and looked up by
    /// reflection on each invoke, and runtime delegates. Invoke runs the persistent ones first and
    /// skips null targets, then a snapshot of the runtime ones, logging exceptions so the rest
    /// still run.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        // A persistent listener: the target object and the method name the inspector wired.
        [Serializable]
        internal class PersistentCall { public Object target; public string methodName; }

        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] private List<Delegate> m_Calls = new List<Delegate>();

        internal void AddPersistentListener(Object target, string methodName) =>
            m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });

        internal void CopyPersistentFrom(UnityEventBase source, Func<Object, Object> remap)
        {
            m_PersistentCalls = source.m_PersistentCalls
                .Select(c => new PersistentCall { target = remap(c.target), methodName = c.methodName }).ToList();
        }

        protected void AddCall(Delegate call) { if (call != null) Calls.Add(call); }
        protected void RemoveCall(Delegate call) => Calls.Remove(call);
        private List<Delegate> Calls => m_Calls ??= new List<Delegate>();
        public void RemoveAllListeners() => Calls.Clear();

        protected abstract Type[] ArgumentTypes { get; }

        // Persistent listeners first, then runtime ones; a throwing listener is logged and the rest still run.
        protected void InvokeAll(object[] args)
        {
            foreach (var call in m_PersistentCalls.ToArray())
            {
                if (call.target == null) continue;
                var method = FindMethod(call.target.GetType(), call.methodName, out var withArgs);
                if (method == null) { Debug.LogWarning($"Missing method {call.methodName} on {call.target.name}"); continue; }
                Guard(() => method.Invoke(call.target, withArgs ? args : Array.Empty<object>()));
            }
            foreach (var call in Calls.ToArray()) Guard(() => call.DynamicInvoke(args));
        }

        /// <summary>
        /// A persistent call here gets the event's own arguments or none; Unity can also pass a
        /// value stored with the call.
        /// </summary>
        private MethodInfo FindMethod(Type type, string name, out bool withArgs)
        {
            var argTypes = ArgumentTypes;
            var methods = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.Name == name).ToArray();
            var match = methods.FirstOrDefault(m => m.GetParameters().Length == argTypes.Length && argTypes.Length > 0 &&
                m.GetParameters().Select((p, i) => p.ParameterType.IsAssignableFrom(argTypes[i])).All(b => b));
            withArgs = match != null;
            return match ?? methods.FirstOrDefault(m => m.GetParameters().Length == 0);
        }

        private static void Guard(Action action)
        {
            try { action(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        protected override Type[] ArgumentTypes => Type.EmptyTypes;
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke() => InvokeAll(Array.Empty<object>());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        protected override Type[] ArgumentTypes => new[] { typeof(T0) };
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0) => InvokeAll(new object[] { arg0 });
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        protected override Type[] ArgumentTypes => new[] { typeof(T0), typeof(T1) };
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1) => InvokeAll(new object[] { arg0, arg1 });
    }
}
