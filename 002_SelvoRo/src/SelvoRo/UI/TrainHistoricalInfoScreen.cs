/*
 * Displays the current exhibit's history text and historical photos in a scrollable panel with a
 * close button. Show reads both from the exhibits service on every call. Hide fades the panel's
 * CanvasGroup to transparent and then deactivates the GameObject.
 */
using DG.Tweening;
using SelvoRo.Common;
using SelvoRo.Exhibits;
using SelvoRo.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SelvoRo.UI
{
    public class TrainHistoricalInfoScreen : MonoBehaviour
    {
        private ExhibitsService exhibitsService;

        [SerializeField] private Button closeButton;
        [SerializeField] private PhotoCarousel carousel;
        [SerializeField] private TMP_Text text;
        [SerializeField] private ScrollRect scrollRect;

        private ResourceService resourceService;

        [Inject]
        public void Construct(ExhibitsService exhibitsService, ResourceService resourceService)
        {
            this.exhibitsService = exhibitsService;
            this.resourceService = resourceService;
            closeButton.onClick.AddListener(Hide);
            carousel.IsFullRes = false;
        }

        public void Show()
        {
            text.SetText(exhibitsService.CurrentExhibit.History);
            // The layout is rebuilt right after the text changes so the scroll content already has
            // the new text's height when the scroll position is reset. Without this, the reset
            // would use the previous text's size.
            Canvas.ForceUpdateCanvases();
            LayoutRebuilder.ForceRebuildLayoutImmediate(scrollRect.content);
            scrollRect.ScrollListToStart();
            UpdateImages();
        }

        public void Hide()
        {
            float alpha = 1f;
            // A local value is tweened from 1 to 0 over 0.5 seconds and copied to the CanvasGroup
            // on each update. The object is deactivated only when the fade completes.
            DOTween.To(() => alpha, (v) => alpha = v, 0f, 0.5f).
                OnUpdate(() => {
                    gameObject.GetComponent<CanvasGroup>().alpha = alpha;
                }).OnComplete(()=> gameObject.SetActive(false));
        }

        private void UpdateImages()
        {
            carousel.Clear();
            var photos = exhibitsService.CurrentExhibit.HistoricalPhotosInfos;
            // When there are no historical photos, the carousel stays cleared and hidden.
            carousel.gameObject.SetActive(photos.Length > 0);
            if (photos.Length > 0)
                carousel.Fill(photos);
        }
    }
}
