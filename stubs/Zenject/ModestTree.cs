// Stands in for Zenject's ModestTree helpers: IndexOf on lists and arrays.
using System.Collections.Generic;

namespace ModestTree
{
    public static class LinqExtensions
    {
        /// <summary>Index of the first element equal to item, or -1.</summary>
        public static int IndexOf<T>(this IList<T> list, T item)
        {
            var comparer = EqualityComparer<T>.Default;
            for (var i = 0; i < list.Count; i++)
                if (comparer.Equals(list[i], item))
                    return i;
            return -1;
        }
    }
}
