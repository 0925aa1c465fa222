// Stand-in for Unity UI Extensions (UnityEngine.UI.Extensions): the ScrollRect and dictionary extension methods.
using System.Collections.Generic;

namespace UnityEngine.UI.Extensions
{
    public static class ScrollRectExtensions
    {
        public static void ScrollToTop(this ScrollRect scrollRect) => scrollRect.normalizedPosition = new Vector2(0, 1);
    }

    public static class DictionaryExtensions
    {
        public static TValue GetSafe<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default)
            => dictionary.TryGetValue(key, out var value) ? value : defaultValue;
    }
}
