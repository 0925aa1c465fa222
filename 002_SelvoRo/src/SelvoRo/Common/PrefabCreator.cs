/*
 * Instantiates prefabs through a Zenject DiContainer so the new objects receive their injections,
 * with overloads returning either the GameObject or a component of type T. CreateEmpty differs: it
 * builds a plain new GameObject that the container never injects into.
 */
using System;
using System.Collections.Generic;
using Zenject;
using Object = UnityEngine.Object;
using GameObject = UnityEngine.GameObject;
using Transform = UnityEngine.Transform;

namespace SelvoRo.Common
{
    public class PrefabCreator
    {
        private readonly DiContainer diContainer;

        public PrefabCreator(DiContainer diContainer)
        {
            this.diContainer = diContainer;
        }

        public GameObject Create(Object prefab, Transform parent)
        {
            return diContainer.InstantiatePrefab(prefab, parent);
        }

        public T Create<T>(Object prefab, Transform parent)
        {
            return diContainer.InstantiatePrefabForComponent<T>(prefab, parent);
        }

        /// <summary>
        /// Unlike the params overload, prefab here is any Object, T is unconstrained, and args
        /// arrive as a ready sequence.
        /// </summary>
        public T Create<T>(Object prefab, Transform parent, IEnumerable<object> args)
        {
            return diContainer.InstantiatePrefabForComponent<T>(prefab, parent, args);
        }

        /// <summary>
        /// Instantiates a copy of the component's prefab; the extra args are injection arguments.
        /// </summary>
        public T Create<T>(T prefab, Transform parent = null, params object[] args) where T : Object
        {
            return diContainer.InstantiatePrefabForComponent<T>(prefab, parent, args);
        }

        /// <summary>
        /// The new object lands in the active scene with no parent.
        /// </summary>
        public GameObject CreateEmpty(string name)
        {
            return new GameObject(name);
        }
    }
}
