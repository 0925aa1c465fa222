/*
 * Shows a point-of-interest panel that slides from hidePosition to centerPosition while fading in,
 * filled with a name and either a photo carousel with per-photo captions or a plain description.
 * Opening and closing each run a 0-to-1 tween and kill any running one, so only one animation
 * drives the panel. IsOpened becomes true only when the open animation completes, so ClosePanel
 * called earlier does nothing. Closing clears the carousel, raises OnClose at its start, and
 * either snaps the panel hidden or animates it out and then deactivates it.
 */
using System.Threading.Tasks;
using SelvoRo.Common;
using SelvoRo.Excursions;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace SelvoRo.UI
{
    public class POIInfoPanel : MonoBehaviour
    {

        [SerializeField] private RectTransform mainPanel;
        [SerializeField] private TMP_Text nameText;

        [SerializeField] private PhotoCarousel photoCarousel;
        [SerializeField] private TMP_Text descriptionText;
        [SerializeField] private TMP_Text descriptionText2;

        [SerializeField] private Transform fullPanel;
        
        [SerializeField] private Button closeButton;
        [SerializeField] private  Button blocker;
        
        [Header("Durations"), SerializeField] private float animationDuration = 1.0f;
        [SerializeField] private float resizeAnimationDuration = 0.1f;
        
        [Header("Positions"), SerializeField] private Vector2 hidePosition;
        [SerializeField] private Vector2 centerPosition;

        [Header("Other"), SerializeField] private CanvasGroup canvasGroup;

        /// <summary>
        /// Photos of the POI being shown; UpdatePhotoDescription indexes it by carousel page.
        /// </summary>
        private PhotoInfo[] photoInfos;

        public bool IsOpened { get; private set; }
        
        public UnityEvent OnOpen = new UnityEvent();
        public UnityEvent OnClose = new UnityEvent();

        private DG.Tweening.Tween animationTween;

        [Inject]
        public void Construct()
        {
            closeButton.onClick.AddListener(()=> ClosePanel());
            blocker.onClick.AddListener(()=> ClosePanel());
            // The carousel in this panel loads the regular photo paths, not the full-resolution
            // ones.
            photoCarousel.IsFullRes = false;
        }

        public void OpenPanel(ExhibitPOIInfo poiInfo)
        {
            blocker.gameObject.SetActive(true);
            photoCarousel.Clear();
            gameObject.SetActive(true);
            canvasGroup.alpha = 1.0f;
            canvasGroup.interactable = canvasGroup.blocksRaycasts = true;

            nameText.text = poiInfo.FullName;

            photoInfos = poiInfo.Photos;

            if (poiInfo.IsShowPhotos())
            {
                fullPanel.gameObject.SetActive(true);
                
                descriptionText2.gameObject.SetActive(false);

                // One listener at a time: the one from an earlier open is replaced.
                photoCarousel.OnShowItem.RemoveAllListeners();
                photoCarousel.OnShowItem.AddListener(index =>
                {
                    UpdatePhotoDescription(index);
                });

                photoCarousel.gameObject.SetActive(true);
                // Not awaited: the carousel is filled about 100 ms later, after the rest of
                // OpenPanel has run.
                FillPhotosDelayed(poiInfo);
                // Shows the first photo's caption at once, before the carousel is filled; it
                // indexes photoInfos[0], so Photos must hold at least one entry here.
                UpdatePhotoDescription(0, true);
            }
            else
            {
                fullPanel.gameObject.SetActive(false);
                
                descriptionText2.gameObject.SetActive(true);

                photoCarousel.gameObject.SetActive(false);

                descriptionText.gameObject.SetActive(true);
                // Without photos the POI description goes to the second text field.
                descriptionText2.text = poiInfo.Description;
            }

            gameObject.SetActive(true);
            animationTween?.Kill();
            
            var alpha = 0f;
            var startPosition = hidePosition;
            var endPosition = centerPosition;
            // Alpha tweens from 0 to 1; each update lerps the panel position and sets the canvas
            // alpha, so at 0.5 the panel is halfway in and half opaque.
            animationTween = DG.Tweening.DOTween.To(() => alpha, a => alpha = a, 1, animationDuration);
            animationTween.onUpdate += () =>
            {
                mainPanel.anchoredPosition = Vector2.Lerp(startPosition, endPosition, alpha);
                canvasGroup.alpha = alpha;
            };
            animationTween.onComplete += () =>
            {
                IsOpened = true;
                OnOpen.Invoke();
            };
        }
        
        private async void FillPhotosDelayed(ExhibitPOIInfo poiInfo)
        {
            // Active only when Photos is non-null and non-empty.
            photoCarousel.gameObject.SetActive(poiInfo.Photos is { Length: > 0 });

            await Task.Delay(100);

            photoCarousel.Fill(poiInfo.Photos);
        }

        public void ClosePanel(bool immediately = false)
        {
            // Does nothing until the open animation has completed, and nothing on a second call.
            if (!IsOpened) return;
            
            IsOpened = false;
            photoCarousel.Clear();
            if (immediately)
            {
                animationTween?.Kill();
                canvasGroup.alpha = 0f;
                canvasGroup.interactable = canvasGroup.blocksRaycasts = false;
                
                mainPanel.anchoredPosition = hidePosition;
                OnClose.Invoke();
                gameObject.SetActive(false);
            }
            else
            {
                animationTween?.Kill();
                // OnClose fires at the start of the animated close, before the panel moves.
                OnClose.Invoke();

                var alpha = 0f;
                var startPosition = centerPosition;
                var endPosition = hidePosition;
                animationTween = DG.Tweening.DOTween.To(() => alpha, a => alpha = a, 1, animationDuration);
                animationTween.onUpdate += () =>
                {
                    mainPanel.anchoredPosition = Vector2.Lerp(startPosition, endPosition, alpha);
                    // Alpha is reversed, so the canvas fades from 1 to 0 as the panel moves out.
                    canvasGroup.alpha = 1 - alpha;
                };
                // The panel deactivates only when the close animation finishes.
                animationTween.onComplete += () => { gameObject.SetActive(false); };
            }
        }

        private void UpdatePhotoDescription(int index, bool isStart = false)
        {
            descriptionText.text = photoInfos[index].Description;
        }

    }
}
