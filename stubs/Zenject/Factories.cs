// Stands in for Zenject's factories: IFactory<...>, the prefab factory behind BindIFactory, PrefabResourceFactory<T>.
using Object = UnityEngine.Object;

namespace Zenject
{
    /// <summary>
    /// Only up to three parameters are declared here, while Zenject's IFactory interfaces take many
    /// more.
    /// </summary>
    public interface IFactory { }
    public interface IFactory<TValue> : IFactory { TValue Create(); }
    public interface IFactory<TParam1, TValue> : IFactory { TValue Create(TParam1 param1); }
    public interface IFactory<TParam1, TParam2, TValue> : IFactory { TValue Create(TParam1 param1, TParam2 param2); }
    public interface IFactory<TParam1, TParam2, TParam3, TValue> : IFactory { TValue Create(TParam1 param1, TParam2 param2, TParam3 param3); }

    /// <summary>Copies its prefab through the container on every Create; Create's arguments are the extra args.</summary>
    internal abstract class PrefabFactory
    {
        private readonly DiContainer container;
        private readonly Object prefab;

        protected PrefabFactory(DiContainer container, Object prefab)
        {
            this.container = container;
            this.prefab = prefab;
        }

        protected T Make<T>(params object[] args) => container.InstantiatePrefabForComponent<T>(prefab, null, args);
    }

    internal class PrefabFactory<T> : PrefabFactory, IFactory<T>
    {
        public PrefabFactory(DiContainer container, Object prefab) : base(container, prefab) { }
        public T Create() => Make<T>();
    }

    internal class PrefabFactory<P1, T> : PrefabFactory, IFactory<P1, T>
    {
        public PrefabFactory(DiContainer container, Object prefab) : base(container, prefab) { }
        public T Create(P1 param1) => Make<T>(param1);
    }

    internal class PrefabFactory<P1, P2, T> : PrefabFactory, IFactory<P1, P2, T>
    {
        public PrefabFactory(DiContainer container, Object prefab) : base(container, prefab) { }
        public T Create(P1 param1, P2 param2) => Make<T>(param1, param2);
    }

    internal class PrefabFactory<P1, P2, P3, T> : PrefabFactory, IFactory<P1, P2, P3, T>
    {
        public PrefabFactory(DiContainer container, Object prefab) : base(container, prefab) { }
        public T Create(P1 param1, P2 param2, P3 param3) => Make<T>(param1, param2, param3);
    }

    /// <summary>Creates T from the prefab at a Resources path (Resources.Load), instantiated through the container.</summary>
    public class PrefabResourceFactory<T> : IFactory<string, T>
    {
        private readonly DiContainer container;

        public PrefabResourceFactory(DiContainer container)
        {
            this.container = container;
        }

        public T Create(string resourcePath) => container.InstantiatePrefabResourceForComponent<T>(resourcePath);
    }
}
