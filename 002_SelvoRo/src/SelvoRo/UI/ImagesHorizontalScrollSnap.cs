/*
 * Extends a horizontal scroll-snap with image pages built from file paths, one pagination circle
 * per page, zoom buttons, and a DynamicItemsLoader that is told the current page. Init must run
 * before AddImageItem, because AddImageItem calls loader.Handle. Update polls CurrentPage every
 * frame and, when it differs from the last shown index, ChangeCurrentPage updates the loader and
 * raises OnShowItem with the new index. Paging through NextScreen or PreviousScreen first zooms
 * the shown item fully out.
 */
using System.Collections.Generic;
using SelvoRo.Common;
using SelvoRo.Utils;
using Zenject;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace SelvoRo.UI
{
    public class ImagesHorizontalScrollSnap : HorizontalScrollSnap
    {
        [SerializeField] private bool useScaler = true;

        /// <summary>
        /// Passed to the DynamicItemsLoader in Init; the inspector limits it to 0..10.
        /// </summary>
        [Range(0, 10)]
        [SerializeField] protected int keepItemsBySide;

        [Range(0, 10)]
        [SerializeField] protected int cacheItemsBySide;

        [SerializeField] private bool isNeedResizeItems;

        [SerializeField] private bool controlPagination = true;

        [SerializeField] private Button zoomOutButton;
        [SerializeField] private Button zoomInButton;

        [SerializeField] private ScrollItemWithImage scrollItemWithImagePrefab;
        [SerializeField] private PageCircle pagesCirclePrefab;

        private readonly List<ScrollItemWithImage> items = new List<ScrollItemWithImage>();
        private readonly List<PageCircle> pageCircles = new List<PageCircle>();

        private PrefabCreator prefabCreator;
        /// <summary>
        /// Index of the page last handled; Update compares it with CurrentPage to detect a page
        /// change.
        /// </summary>
        private int currentShownItemIndex;
        private DynamicItemsLoader<ScrollItemWithImage> loader;
        private float initialPageCircleWidth;
        /// <summary>
        /// Raised with the new page index after each page change; POIInfoPanel uses it to swap the
        /// photo caption.
        /// </summary>
        public UnityEvent<int> OnShowItem = new UnityEvent<int>();

        public PageCircle PagesCirclePrefab => pagesCirclePrefab;

        [Inject]
        public void Construct(PrefabCreator prefabCreator)
        {
            this.prefabCreator = prefabCreator;
            // Read from the prefab so SetupPagination can restore circle widths after a layout
            // that stretched them.
            initialPageCircleWidth = PagesCirclePrefab.GetComponent<RectTransform>().rect.width;
            
            // Zoom-out starts disabled because a fresh item is not zoomed.
            if (zoomOutButton != null) zoomOutButton.interactable = false;
        }

        public void AddImageItem(string imagePath)
        {
            // Null or empty paths add neither an item nor a circle, so the item and circle lists
            // stay the same length.
            if (string.IsNullOrEmpty(imagePath)) return;

            var newItem = prefabCreator.Create(scrollItemWithImagePrefab, null, imagePath, useScaler);
            items.Add(newItem);

            newItem.gameObject.SetActive(true);
            AddChild(newItem.gameObject);
            newItem.transform.localPosition = Vector3.zero;
            newItem.transform.localScale = Vector3.one;
            newItem.GetComponent<RectTransform>().pivot = Vector2.one / 2;

            newItem.IsNeedResize = isNeedResizeItems;
            // Zoom-out is enabled for any factor other than 1; zoom-in stays enabled while the
            // factor is at most 3, so a factor of 4 disables it.
            newItem.OnZoomFactorChanged.AddListener(
                value =>
               {
                   zoomOutButton.interactable = !(value == 1);
                   zoomInButton.interactable = value <= 3;
               });

            var newPageCircle = prefabCreator.Create(pagesCirclePrefab);
            newPageCircle.transform.SetParent(Pagination.transform);
            newPageCircle.transform.localScale = new Vector3(1, 1, 1);

            pageCircles.Add(newPageCircle);

            // Needs the loader from Init; the current page is handled again after each addition.
            loader.Handle(CurrentPage);
        }

        public void ClearImageItems()
        {
            // Only the item on the currently shown page is freed before every item is destroyed.
            if (items.Count != 0) items[currentShownItemIndex].Free();

            currentShownItemIndex = 0;

            // Detaches the pages from the scroll-snap before their GameObjects are destroyed.
            RemoveAllChildren(out var children);

            items.DestroyGameObjects();
            pageCircles.DestroyGameObjects();
        }

        public ScrollItemWithImage GetScrollItem()
        {
            return items[CurrentPage];
        }

        /// <summary>
        /// Fits the pagination row to this control's width. After a layout rebuild, if the row is
        /// wider than the control (say 1200 against 1000), the layout group takes over and
        /// stretches the circles to share the control's width and the size fitter is turned off.
        /// Otherwise the fitter sizes the row and every circle gets its prefab width back.
        /// </summary>
        public void SetupPagination()
        {
            if (controlPagination)
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(Pagination.GetComponent<RectTransform>());
                var isResize = Pagination.GetComponent<RectTransform>().rect.size.x > GetComponent<RectTransform>().rect.size.x;

                Pagination.GetComponent<HorizontalLayoutGroup>().childControlWidth = isResize;
                Pagination.GetComponent<HorizontalLayoutGroup>().childForceExpandWidth = isResize;
                Pagination.GetComponent<HorizontalLayoutGroup>().childScaleWidth = isResize;
                Pagination.GetComponent<ContentSizeFitter>().enabled = !isResize;

                if (isResize)
                {
                    var sizeDelta = Pagination.GetComponent<RectTransform>().sizeDelta;
                    sizeDelta.x = GetComponent<RectTransform>().rect.size.x;
                    Pagination.GetComponent<RectTransform>().sizeDelta = sizeDelta;
                }

                // Second rebuild applies the new layout settings before circle widths are
                // restored.
                LayoutRebuilder.ForceRebuildLayoutImmediate(Pagination.GetComponent<RectTransform>());

                if (!isResize)
                {
                    foreach (var pageCircle in pageCircles)
                    {
                        pageCircle.GetComponent<RectTransform>().sizeDelta =
                            new Vector2(
                                initialPageCircleWidth,
                                pageCircle.GetComponent<RectTransform>().sizeDelta.y);
                    }
                }
            }

            // Marks the current page's circle; CurrentPage must be a valid index into pageCircles.
            pageCircles[CurrentPage].GetComponent<Toggle>().isOn = true;
        }

        protected virtual void Init()
        {
            // A new loader is built on every Init from the current keep and cache counts.
            loader = 
                new DynamicItemsLoader<ScrollItemWithImage>(items, keepItemsBySide, cacheItemsBySide);
        }

        protected override void Update()
        {
            base.Update();

            // Skipped while there is no loader (before Init or after Clear) or no items.
            if (loader == null || items.Count == 0 || CurrentPage == currentShownItemIndex) return;

            ChangeCurrentPage();
        }

        public virtual void Clear()
        {
            // The loader is dropped first so Update stops changing pages while the items are being
            // removed.
            loader = null;
            ClearImageItems();
        }

        protected virtual void ChangeCurrentPage()
        {
            // The loader is updated before currentShownItemIndex, so listeners of OnShowItem see
            // the new page already handled.
            loader.Handle(CurrentPage);

            currentShownItemIndex = CurrentPage;

            OnShowItem.Invoke(CurrentPage);
        }

        public async void ZoomIn()
        {
            await items[currentShownItemIndex].ZoomIn();

            // Zoom-out is enabled only after the zoom-in has finished.
            if (zoomOutButton != null) zoomOutButton.interactable = true;
        }

        public async void ZoomOut()
        {
            var currentItem = items[currentShownItemIndex];

            // At factor 2 the zoom-out button is disabled before zooming out; at any other factor
            // it is left as it is.
            if (currentItem.CurrentZoomFactor == 2)
            {
                if (zoomOutButton != null) zoomOutButton.interactable = false;
            }

            await currentItem.ZoomOut();
        }

        /// <summary>
        /// Runs as async void: the base page change happens only after any full zoom-out completes,
        /// and with a factor of 1 it happens at once.
        /// </summary>
        public override async void NextScreen()
        {
            var currentItem = items[currentShownItemIndex];
            
            if (currentItem.CurrentZoomFactor != 1)
                await currentItem.ZoomOutFull();

            base.NextScreen();
        }

        public override async void PreviousScreen()
        {
            var currentItem = items[currentShownItemIndex];

            if (currentItem.CurrentZoomFactor != 1)
                await currentItem.ZoomOutFull();

            base.PreviousScreen();
        }

    }
}
