/*
 * A list cell that loads its picture from ContentService on demand and shows a loading block
 * meanwhile. It turns the texture into a sprite, optionally resized to the cell, and can
 * optionally scale it so the cell is filled. LoadingState controls the Load/Free cycle: Unloaded,
 * then Loading, then Loaded, and Free returns it to Unloaded. Once the picture is in, it supports
 * integer zoom steps animated with DOTween and drag-to-pan while zoomed. At zoom factor 1, clicks
 * and drags are passed up to the parent hierarchy so an enclosing scroll view still works.
 */
using System;
using System.Threading.Tasks;
using SelvoRo.Common;
using SelvoRo.Content;
using SelvoRo.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;
using DG.Tweening;

namespace SelvoRo.UI
{
    /// <summary>
    /// Элемент списка с изображением
    /// </summary>
    public class ScrollItemWithImage : MonoBehaviour, ILoadingItem, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [SerializeField]
        private Image image;

        [SerializeField]
        private GameObject loadingBlock;

        private ContentService contentService;

        private string imagePath;

        private RectTransform selfRectTransform;

        private IDisposable imageDownloadDisposable;

        private Resource<Texture2D> currentTextureResource;

        private Tweener zoom_tweener;

        public bool IsNeedResize { get; set; }

        public LoadingState LoadingState { get; private set; }

        /// <summary>
        /// Always at least 1. Each step adds one unit to the image's base scale; see UpdateZoom.
        /// </summary>
        public int CurrentZoomFactor { get; private set; } = 1;

        public UnityEvent<int> OnZoomFactorChanged = new UnityEvent<int>();

        public Image Image
        {
            get
            {
                return image;
            }
        }

        [Inject]
        public void Construct(
            ContentService contentService,
            [Inject(Optional = true)] string imagePath,
            [Inject(Optional = true)] bool useScaler
        )
        {
            // The injected value replaces the field's initial true, including when no binding
            // supplies it.
            this.useScaler = useScaler;
            this.contentService = contentService;
            this.imagePath = imagePath;
            this.selfRectTransform = GetComponent<RectTransform>();
            // Records the image's starting position so every zoom change can recenter it there.
            initialImagePosition = image.GetComponent<RectTransform>().anchoredPosition;
        }

        public async void Load()
        {
            // Only an unloaded item starts a load, so repeated calls while loading or loaded do
            // nothing.
            if (LoadingState != LoadingState.Unloaded)
                return;

            LoadingState = LoadingState.Loading;

            // The state is already Loading at this point. With no path, the item stays in Loading,
            // and later Load calls are ignored until Free resets it.
            if (string.IsNullOrEmpty(imagePath)) return;

            imageDownloadDisposable?.Dispose();

            ShowLoading();

            var texture = await contentService.GetTexture(imagePath);
            // Free during the load leaves the item empty.
            if (LoadingState == LoadingState.Unloaded) return;
            HandleLoadedSprite(texture);
        }

        public void Free()
        {
            if (LoadingState == LoadingState.Unloaded)
                return;

            // The sprite, and with IsNeedResize its resized texture, were made for this item by
            // HandleLoadedSprite; the loaded texture itself stays shared in ContentService's cache.
            if (LoadingState == LoadingState.Loaded)
            {
                if (IsNeedResize) Destroy(image.sprite.texture);
                Destroy(image.sprite);
            }

            LoadingState = LoadingState.Unloaded;
            imageDownloadDisposable?.Dispose();
            currentTextureResource?.Dispose();
            HideLoading();
            image.sprite = null;
        }

        private void ShowLoading()
        {
            loadingBlock.SetActive(true);
        }

        private void HideLoading()
        {
            loadingBlock.SetActive(false);
        }

        private void HandleLoadedSprite(Texture2D textureResource)
        {
            if (image == null) return;

            image.transform.localScale = Vector3.one;

            Sprite sprite;
            if (IsNeedResize)
                sprite = textureResource.ResizeTexureProportionSafe((int)selfRectTransform.sizeDelta.x, (int)selfRectTransform.sizeDelta.y).ToSprite();
            else
                sprite = textureResource.ToSprite();

            image.sprite = sprite;

            image.preserveAspect = true;

            // Both ratios are height divided by width. For example, a 200×100 cell gives 0.5, and
            // a 100×100 texture gives 1.
            float imageProportion = selfRectTransform.sizeDelta.y / selfRectTransform.sizeDelta.x;
            float textureProportion = (float)sprite.texture.height / (float)sprite.texture.width;

            if (useScaler)
            {
                // Both branches reduce to the larger proportion divided by the smaller, so the
                // result is never below 1. With the 200×100 cell and the 100×100 texture:
                // heightDiffrence = 200·100/100 − 100 = 100, and fillScale = 1 + 100/100 = 2.
                float fillScale = 1f;
                if (imageProportion < textureProportion)
                // Идет обрезка снизу. Высота текстуры должна стать равной высоте image
                {

                    float heightDiffrence = (selfRectTransform.sizeDelta.x * sprite.texture.height / selfRectTransform.sizeDelta.y) - sprite.texture.width;
                    fillScale += heightDiffrence / sprite.texture.width;
                }
                else
                // Идет обрезка по бокам. Ширина текстуры должна стать равной ширине image
                {
                    float widthDifference = (selfRectTransform.sizeDelta.y * sprite.texture.width / selfRectTransform.sizeDelta.x) - sprite.texture.height;

                    fillScale += widthDifference / sprite.texture.height;
                }
                image.transform.localScale = image.transform.localScale * fillScale;
            }

            // This fill scale is the base for zooming, so factor 1 means "just filled" rather than
            // a raw scale of 1.
            initialScale = image.transform.localScale.x;

            LoadingState = LoadingState.Loaded;
            HideLoading();
        }

        private void OnDestroy()
        {
            imageDownloadDisposable?.Dispose();
            currentTextureResource?.Dispose();
        }

        public async Task ZoomIn()
        {
            CurrentZoomFactor++;
            OnZoomFactorChanged.Invoke(CurrentZoomFactor);
            await UpdateZoom();
        }
        public async Task ZoomOut()
        {
            // Factor 1 is the floor. ZoomIn has no matching cap, and each call adds one.
            if (CurrentZoomFactor == 1)
                return;
            CurrentZoomFactor--;
            OnZoomFactorChanged.Invoke(CurrentZoomFactor);
            await UpdateZoom();
        }

        public async Task ZoomOutFull()
        {
            if (CurrentZoomFactor == 1)
                return;
            CurrentZoomFactor = 1;
            OnZoomFactorChanged.Invoke(CurrentZoomFactor);

            await UpdateZoom();
        }

        private async Task UpdateZoom()
        {
            // Every zoom change also slides the image back to its starting position, dropping any
            // pan offset.
            RectTransform image_Rect = image.GetComponent<RectTransform>();
            image_Rect.DOAnchorPos(initialImagePosition, 0.5f).SetEase(Ease.InOutSine);

            
            // Killing the previous scale tween lets a quick second zoom take over instead of
            // running alongside it.
            zoom_tweener?.Kill();

            // For example, with initialScale 2 and CurrentZoomFactor 3, the target scale is 2 + 2
            // = 4 on every axis.
            Vector3 scale = (initialScale + (CurrentZoomFactor - 1)) * Vector3.one;
            zoom_tweener = image.transform.DOScale(scale, 0.5f).SetEase(Ease.InOutSine);
            

            // Polls every 10 ms until the tween finishes or is killed, so callers can await the
            // animation.
            while (zoom_tweener.IsActive() && zoom_tweener.IsPlaying())
            {
                await Task.Delay(10);
            }
        }

        Vector2 initialImagePosition;

        public async void OnPointerClick(PointerEventData eventData)
        {
            // A pointer release that ends a drag also arrives here; it is ignored so panning does
            // not reset the zoom.
            if (eventData.dragging)
                return;
            await ZoomOutFull();
            // Zoom is reset first, then the click is re-sent upward from the parent so handlers
            // above this item still receive it.
            ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.pointerClickHandler);
        }

        bool useScaler = true;
        Vector2 dragStartPosition;
        Vector2 dragStartImagePosition;
        float initialScale;

        public void OnDrag(PointerEventData eventData)
        {
            if (CurrentZoomFactor == 1)
            {
                // When not zoomed, the drag belongs to the parent, such as a scroll view, so this
                // item forwards it.
                ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.dragHandler);
                return;
            }

            RectTransform image_Rect = image.GetComponent<RectTransform>();
            // Pans by the pointer's movement since OnBeginDrag. For example, if the drag starts at
            // (100,100) with the image at (0,0), the pointer at (130,90) places it at (30,−10).
            Vector2 newPos = dragStartImagePosition + (eventData.position - dragStartPosition);
            image_Rect.anchoredPosition = newPos;
        }
        public void OnBeginDrag(PointerEventData eventData)
        {
            if (CurrentZoomFactor == 1)
            {
                ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.beginDragHandler);
                return;
            }
            RectTransform image_Rect = image.GetComponent<RectTransform>();

            // The start points stored here are the base for every OnDrag offset during this drag.
            dragStartPosition = eventData.position;
            dragStartImagePosition = image_Rect.anchoredPosition;
        }
        public void OnEndDrag(PointerEventData eventData)
        {
            if (CurrentZoomFactor == 1)
            {
                ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.endDragHandler);
                return;
            }
        }
    }
}
