// Stands in for Zenject's DiContainer: bindings, resolution, constructor/member injection and prefab instantiation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
    }

    /// <summary>One binding: its contracts share it, so AsSingle gives one instance to all of them.</summary>
    internal class Binding
    {
        internal Type Concrete;
        internal Func<object> Create;
        internal bool Single, IsNonLazy, Built, Building;
        internal object Instance;
    }

    public class DiContainer
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<Type, List<MemberInfo>> injectables = new Dictionary<Type, List<MemberInfo>>();
        private readonly Dictionary<Type, List<Binding>> bindings = new Dictionary<Type, List<Binding>>();
        private readonly List<Binding> order = new List<Binding>();

        /// <summary>The context object that FromNewComponentOnRoot adds components to (SceneContext sets it).</summary>
        internal GameObject Root;

        public DiContainer()
        {
            BindInstance(this);
        }

        // ---- Binding ----

        public ConcreteBinder Bind<T>() => new ConcreteBinder(this, Add(typeof(T), typeof(T)));

        public ConcreteBinder BindInterfacesAndSelfTo<T>() =>
            new ConcreteBinder(this, Add(typeof(T), typeof(T).GetInterfaces().Append(typeof(T)).ToArray()));

        public void BindInstance<T>(T instance) => BindInstanceOf(typeof(T), instance);

        public void BindInstances(params object[] instances)
        {
            foreach (var instance in instances)
            {
                if (instance == null)
                    throw new ZenjectException("BindInstances was given a null instance");
                BindInstanceOf(instance.GetType(), instance);
            }
        }

        private void BindInstanceOf(Type type, object instance)
        {
            var binding = Add(type, type);
            binding.Single = binding.Built = true;
            binding.Instance = instance;
        }

        public FactoryBinder BindIFactory<TContract>() => new FactoryBinder(this, typeof(IFactory<TContract>));
        public FactoryBinder BindIFactory<TParam1, TContract>() => new FactoryBinder(this, typeof(IFactory<TParam1, TContract>));
        public FactoryBinder BindIFactory<TParam1, TParam2, TContract>() => new FactoryBinder(this, typeof(IFactory<TParam1, TParam2, TContract>));
        public FactoryBinder BindIFactory<TParam1, TParam2, TParam3, TContract>() => new FactoryBinder(this, typeof(IFactory<TParam1, TParam2, TParam3, TContract>));

        internal Binding Add(Type concrete, params Type[] contracts)
        {
            var binding = new Binding { Concrete = concrete };
            binding.Create = () => Instantiate(concrete, null);
            foreach (var contract in contracts)
            {
                if (!bindings.TryGetValue(contract, out var list))
                    bindings[contract] = list = new List<Binding>();
                list.Add(binding);
            }
            order.Add(binding);
            return binding;
        }

        // ---- Resolution ----

        public T Resolve<T>() => (T)Resolve(typeof(T), "Resolve<" + typeof(T).Name + ">");

        public object Resolve(Type type, string requester)
        {
            if (TryResolve(type, requester, out var value))
                return value;
            throw new ZenjectException($"Unable to resolve '{type}' for {requester}: nothing is bound to it");
        }

        private bool TryResolve(Type type, string requester, out object value)
        {
            value = null;
            // A List<T> dependency is looked up as a binding of List<T> itself, unlike Zenject,
            // which fills such a list with every instance bound to T.
            if (!bindings.TryGetValue(type, out var list))
                return false;
            if (list.Count > 1)
                throw new ZenjectException($"Found {list.Count} bindings of '{type}' for {requester}; expected one");
            value = Get(list[0]);
            return true;
        }

        /// <summary>Every instance bound to the contract, in binding order.</summary>
        public List<object> ResolveAll(Type type) =>
            bindings.TryGetValue(type, out var list) ? list.Select(Get).ToList() : new List<object>();

        /// <summary>Builds every NonLazy binding, in binding order.</summary>
        public void ResolveNonLazy()
        {
            foreach (var binding in order.Where(b => b.IsNonLazy).ToList())
                Get(binding);
        }

        private object Get(Binding binding)
        {
            if (binding.Built)
                return binding.Instance;
            if (binding.Building)
                throw new ZenjectException($"Circular dependency while building '{binding.Concrete}'");
            binding.Building = true;
            try
            {
                var instance = binding.Create();
                if (binding.Single)
                {
                    binding.Instance = instance;
                    binding.Built = true;
                }
                return instance;
            }
            finally
            {
                binding.Building = false;
            }
        }

        // ---- Injection ----

        /// <summary>Builds a plain class: constructor injection, then its [Inject] members. Extra args match by type, in order.</summary>
        public object Instantiate(Type type, IEnumerable<object> extraArgs)
        {
            var args = Args(extraArgs);
            var ctors = type.GetConstructors();
            if (ctors.Length == 0)
                ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic);
            var ctor = ctors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), true))
                       ?? ctors.OrderBy(c => c.GetParameters().Length).FirstOrDefault();
            if (ctor == null)
                throw new ZenjectException($"'{type}' has no constructor to build it with");
            var instance = Call(() => ctor.Invoke(Parameters(ctor, args, type.Name + " constructor")));
            // Extra args that no parameter or member took are dropped without error, unlike
            // Zenject, which throws when unnecessary parameters are passed.
            InjectMembers(instance, args);
            return instance;
        }

        /// <summary>Fills the [Inject] fields and properties (base classes first), then calls the [Inject] methods (base first).</summary>
        public void Inject(object target, IEnumerable<object> extraArgs = null) => InjectMembers(target, Args(extraArgs));

        private void InjectMembers(object target, List<object> args)
        {
            var name = target.GetType().Name;
            foreach (var member in Injectables(target.GetType()))
            {
                var optional = member.GetCustomAttribute<InjectAttribute>(true).Optional;
                switch (member)
                {
                    case FieldInfo field:
                        if (Value(field.FieldType, optional, args, $"field '{field.Name}' of {name}", out var fv))
                            field.SetValue(target, fv);
                        break;
                    case PropertyInfo property:
                        if (Value(property.PropertyType, optional, args, $"property '{property.Name}' of {name}", out var pv))
                            property.SetValue(target, pv);
                        break;
                    case MethodInfo method:
                        var values = Parameters(method, args, $"method '{method.Name}' of {name}");
                        Call(() => method.Invoke(target, values));
                        break;
                }
            }
        }

        private static List<MemberInfo> Injectables(Type type)
        {
            lock (injectables)
            {
                if (injectables.TryGetValue(type, out var list))
                    return list;
                var chain = new List<Type>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    chain.Insert(0, t);
                bool Marked(MemberInfo m) => m.IsDefined(typeof(InjectAttribute), true);
                list = chain.SelectMany(t => t.GetFields(Members).Where(Marked).Cast<MemberInfo>()
                        .Concat(t.GetProperties(Members).Where(p => p.CanWrite && Marked(p))))
                    .Concat(chain.SelectMany(t => t.GetMethods(Members).Where(Marked)))
                    .ToList();
                return injectables[type] = list;
            }
        }

        private object[] Parameters(MethodBase method, List<object> args, string requester)
        {
            return method.GetParameters().Select(p =>
            {
                var optional = p.GetCustomAttribute<InjectAttribute>(true)?.Optional ?? false;
                if (Value(p.ParameterType, optional, args, $"parameter '{p.Name}' of {requester}", out var value))
                    return value;
                if (p.HasDefaultValue)
                    return p.DefaultValue;
                return p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null;
            }).ToArray();
        }

        /// <summary>The first unused extra arg of the type, else the container's binding; false when optional and unbound.</summary>
        private bool Value(Type type, bool optional, List<object> args, string requester, out object value)
        {
            var index = args.FindIndex(type.IsInstanceOfType);
            if (index >= 0)
            {
                value = args[index];
                args.RemoveAt(index);
                return true;
            }
            if (TryResolve(type, requester, out value))
                return true;
            if (optional)
                return false;
            throw new ZenjectException($"Unable to resolve '{type}' for {requester}: nothing is bound to it");
        }

        private static List<object> Args(IEnumerable<object> extraArgs) =>
            extraArgs?.Where(a => a != null).ToList() ?? new List<object>();

        private static object Call(Func<object> invoke)
        {
            try
            {
                return invoke();
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        // ---- Prefabs ----

        public GameObject InstantiatePrefab(Object prefab, Transform parentTransform) =>
            (GameObject)InstantiatePrefab(null, prefab, parentTransform, null);

        public T InstantiatePrefabForComponent<T>(Object prefab, Transform parentTransform) =>
            (T)InstantiatePrefab(typeof(T), prefab, parentTransform, null);

        public T InstantiatePrefabForComponent<T>(Object prefab, Transform parentTransform, IEnumerable<object> extraArgs) =>
            (T)InstantiatePrefab(typeof(T), prefab, parentTransform, extraArgs);

        /// <summary>Loads the prefab with Resources.Load (asking for T's component when T is one) and instantiates it.</summary>
        public T InstantiatePrefabResourceForComponent<T>(string resourcePath)
        {
            var prefab = typeof(Component).IsAssignableFrom(typeof(T))
                ? Resources.Load(resourcePath, typeof(T))
                : Resources.Load<GameObject>(resourcePath);
            if (prefab == null)
                throw new ZenjectException($"No prefab for '{typeof(T)}' at Resources path '{resourcePath}'");
            return (T)InstantiatePrefab(typeof(T), prefab, null, null);
        }

        /// <summary>
        /// Copies the prefab inactive, injects every MonoBehaviour of the copy (children first; the extra args go to the
        /// component of the asked type), then gives the copy the prefab's active state, so [Inject] runs before Awake.
        /// Returns the first component of the type in the hierarchy (the root object when type is null).
        /// </summary>
        internal object InstantiatePrefab(Type componentType, Object prefab, Transform parent, IEnumerable<object> extraArgs)
        {
            if (prefab == null)
                throw new ZenjectException($"Null prefab given to instantiate '{componentType}'");
            var source = prefab as GameObject ?? ((Component)prefab).gameObject;
            var holder = new GameObject("ZenjectHolder");
            holder.SetActive(false);
            var copy = Object.Instantiate(source, holder.transform);
            var active = copy.activeSelf;
            copy.SetActive(false);
            copy.transform.SetParent(parent, false);
            Object.DestroyImmediate(holder);

            Component target = null;
            if (componentType != null)
            {
                target = copy.GetComponentsInChildren<Component>(true).FirstOrDefault(componentType.IsInstanceOfType);
                if (target == null)
                    throw new ZenjectException($"Prefab '{source.name}' has no component '{componentType}'");
            }
            foreach (var behaviour in Behaviours(copy))
                Inject(behaviour, ReferenceEquals(behaviour, target) ? extraArgs : null);
            copy.SetActive(active);
            return componentType == null ? copy : target;
        }

        /// <summary>Every MonoBehaviour under the object, inactive ones included, children before their parents.</summary>
        internal static List<MonoBehaviour> Behaviours(GameObject root)
        {
            var list = new List<MonoBehaviour>();
            void Collect(Transform t)
            {
                foreach (Transform child in t)
                    Collect(child);
                list.AddRange(t.GetComponents<MonoBehaviour>().Where(b => b != null));
            }
            Collect(root.transform);
            return list;
        }

        internal Component AddComponentOnRoot(Type type)
        {
            if (Root == null)
                throw new ZenjectException($"FromNewComponentOnRoot for '{type}' needs a context object");
            var component = Root.AddComponent(type);
            Inject(component);
            return component;
        }
    }

    /// <summary>Returned by Bind and BindInterfacesAndSelfTo.</summary>
    public class ConcreteBinder : ScopeBinder
    {
        internal ConcreteBinder(DiContainer container, Binding binding) : base(container, binding) { }

        public ScopeBinder FromComponentInNewPrefab(Object prefab)
        {
            var type = Binding.Concrete;
            Binding.Create = () => Container.InstantiatePrefab(type, prefab, null, null);
            return this;
        }

        public ScopeBinder FromNewComponentOnRoot()
        {
            var type = Binding.Concrete;
            Binding.Create = () => Container.AddComponentOnRoot(type);
            return this;
        }
    }

    public class ScopeBinder : NonLazyBinder
    {
        internal ScopeBinder(DiContainer container, Binding binding) : base(container, binding) { }

        public NonLazyBinder AsSingle()
        {
            Binding.Single = true;
            return this;
        }
    }

    public class NonLazyBinder
    {
        internal readonly DiContainer Container;
        internal readonly Binding Binding;

        internal NonLazyBinder(DiContainer container, Binding binding)
        {
            Container = container;
            Binding = binding;
        }

        public void NonLazy() => Binding.IsNonLazy = true;
    }

    /// <summary>Returned by BindIFactory: the factory itself is one shared instance.</summary>
    public class FactoryBinder
    {
        private static readonly Type[] prefabFactories =
            { typeof(PrefabFactory<>), typeof(PrefabFactory<,>), typeof(PrefabFactory<,,>), typeof(PrefabFactory<,,,>) };
        private readonly DiContainer container;
        private readonly Binding binding;

        internal FactoryBinder(DiContainer container, Type factoryType)
        {
            this.container = container;
            binding = container.Add(factoryType, factoryType);
            binding.Single = true;
        }

        /// <summary>Each Create copies the prefab through the container, with Create's arguments as extra args.</summary>
        public void FromComponentInNewPrefab(Object prefab)
        {
            var arguments = binding.Concrete.GetGenericArguments();
            var type = prefabFactories[arguments.Length - 1].MakeGenericType(arguments);
            binding.Create = () => Activator.CreateInstance(type, container, prefab);
        }

        /// <summary>
        /// TFactory has no constraint here, so any type can be bound as the factory. In Zenject,
        /// FromFactory requires a type that implements the factory interface of the contract.
        /// </summary>
        public void FromFactory<TFactory>()
        {
            binding.Create = () => container.Instantiate(typeof(TFactory), null);
        }
    }
}
