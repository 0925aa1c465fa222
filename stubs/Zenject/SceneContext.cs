// Stands in for Zenject's scene context, installers, IInitializable and the [Inject]/[InjectOptional] attributes.
//
// How a start program sets up a scene:
//   var scene = new GameObject("Main"); scene.SetActive(false);        // build the scene objects under inactive roots
//   ... add the scene objects and the MonoInstallers under it ...
//   var context = scene.AddComponent<SceneContext>();
//   context.Installers.Add(mainInstaller);                             // MonoInstallers, run in list order
//   context.ScriptableObjectInstallers.Add(repositoryInstaller);       // then the ScriptableObjectInstallers
//   context.Run();          // or context.Run(root1, root2, ...) when the scene has several roots
// Run: installs the bindings into a new container (which is bound to itself), injects every MonoBehaviour under
// the roots (inactive ones too), builds the NonLazy bindings, activates the roots (Awake runs after injection),
// then calls Initialize on every bound IInitializable. FromNewComponentOnRoot adds to the SceneContext's object.
// Afterwards context.Container resolves the bound services (context.Container.Resolve<T>()).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method |
                    AttributeTargets.Parameter | AttributeTargets.Constructor)]
    public class InjectAttribute : Attribute
    {
        /// <summary>When nothing is bound, the member keeps its default instead of failing.</summary>
        public bool Optional { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Parameter)]
    public class InjectOptionalAttribute : InjectAttribute
    {
        public InjectOptionalAttribute()
        {
            Optional = true;
        }
    }

    public interface IInitializable
    {
        void Initialize();
    }

    public abstract class MonoInstaller : MonoBehaviour
    {
        [Inject] protected DiContainer Container { get; set; }

        public virtual void InstallBindings() { }
    }

    public abstract class ScriptableObjectInstaller : ScriptableObject
    {
        [Inject] protected DiContainer Container { get; set; }

        public virtual void InstallBindings() { }
    }

    public abstract class ScriptableObjectInstaller<TDerived> : ScriptableObjectInstaller
        where TDerived : ScriptableObjectInstaller<TDerived> { }

    public class SceneContext : MonoBehaviour
    {
        public List<MonoInstaller> Installers = new List<MonoInstaller>();
        public List<ScriptableObjectInstaller> ScriptableObjectInstallers = new List<ScriptableObjectInstaller>();

        public DiContainer Container { get; private set; }

        /// <summary>Runs the scene: see the top of this file. With no roots given, the SceneContext's own root.</summary>
        public void Run(params GameObject[] sceneRoots)
        {
            Container = new DiContainer { Root = gameObject };
            foreach (var installer in Installers)
            {
                Container.Inject(installer);
                installer.InstallBindings();
            }
            foreach (var installer in ScriptableObjectInstallers)
            {
                Container.Inject(installer);
                installer.InstallBindings();
            }

            var roots = sceneRoots.Length > 0 ? sceneRoots : new[] { transform.root.gameObject };
            var behaviours = new List<MonoBehaviour>();
            foreach (var root in roots)
                behaviours.AddRange(DiContainer.Behaviours(root));
            foreach (var behaviour in behaviours)
                Container.Inject(behaviour);

            Container.ResolveNonLazy();
            foreach (var root in roots)
                root.SetActive(true);
            foreach (IInitializable initializable in Container.ResolveAll(typeof(IInitializable)))
                initializable.Initialize();
        }
    }
}
