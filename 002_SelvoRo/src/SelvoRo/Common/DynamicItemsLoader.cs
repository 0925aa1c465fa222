/*
 * Keeps a window of list items loaded around a current index and frees those far from it. Handle
 * first loads every item within keepItems of the index, then frees every item further than
 * cacheItems away. Items between the two distances are left as they are, so they stay loaded if
 * they already were.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SelvoRo.Common
{
    public class DynamicItemsLoader<TItem> where TItem : ILoadingItem
    {
        private int keepItems;
        private int cacheItems;
        private List<TItem> loadingItems;

        public DynamicItemsLoader(List<TItem> loadingItems, int keepItems, int cacheItems)
        {
            this.loadingItems = loadingItems;
            this.cacheItems = cacheItems;
            // keepItems is clamped into 0..cacheItems so the loaded window never reaches past the
            // kept window and gets freed in the same Handle call.
            this.keepItems = Mathf.Clamp(keepItems, 0, cacheItems);
        }

        public void Handle(int currentItem)
        {
            KeepItems(currentItem);
            FreeItems(currentItem);
        }

        private void KeepItems(int currentItem)
        {
            var max = Mathf.Clamp(loadingItems.Count - 1, 0, loadingItems.Count);
            var min = 0;

            int from = Mathf.Clamp(currentItem - keepItems, min, max);
            int to = Mathf.Clamp(currentItem + keepItems, min, max);

            for (var i = from; i <= to; ++i)
            {
                loadingItems[i].Load();
            }
        }

        private void FreeItems(int currentItem)
        {
            var max = Mathf.Clamp(loadingItems.Count - 1, 0, loadingItems.Count);
            var min = 0;

            // Example: 10 items, current 5, cacheItems 2 gives from 3 and to 7, so items 0 to 2
            // and 8 to 9 are freed.
            int from = Mathf.Clamp(currentItem - cacheItems, min, max);
            int to = Mathf.Clamp(currentItem + cacheItems, min, max);

            for (var i = min; i < from; ++i)
            {
                loadingItems[i].Free();
            }

            for (var i = to + 1; i <= max; ++i)
            {
                loadingItems[i].Free();
            }
        }
    }
}
