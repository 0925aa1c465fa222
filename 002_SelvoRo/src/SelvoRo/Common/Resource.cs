/*
 * Base for disposable wrappers around loaded content. Dispose destroys the content if it is a
 * Unity object, or destroys each element if it is a collection whose single generic argument
 * derives from UnityEngine.Object; other content is left alone.
 */
using System;
using System.Collections;
using UnityEngine;

namespace SelvoRo.Common
{
    public abstract class Resource<TContent> : IDisposable where TContent : class
    {
        public readonly TContent Content;

        protected Resource(TContent content)
        {
            this.Content = content;
        }

        public void Dispose()
        {
            if (this.Content is UnityEngine.Object asUnityObject)
            {
                // allowDestroyingAssets true lets this remove loaded assets as well as scene
                // instances.
                UnityEngine.Object.DestroyImmediate(asUnityObject, true);
                return;
            }

            if (this.Content is IEnumerable enumerable)
            {
                var type = typeof(TContent);
                if(!type.IsGenericType || type.GenericTypeArguments.Length != 1 || !type.GenericTypeArguments[0].IsSubclassOf(typeof(UnityEngine.Object)))
                    return;
                
                foreach (var item in enumerable)
                {
                    UnityEngine.Object.Destroy(item as UnityEngine.Object);
                }
            }
        }
    }
}
