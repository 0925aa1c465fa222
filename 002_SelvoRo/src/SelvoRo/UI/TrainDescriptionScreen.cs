/*
 * Shows an exhibit's full description in a scroll view and fades itself out on back: the
 * CanvasGroup alpha goes from 1 to 0 over half a second, then the object deactivates.
 */
using DG.Tweening;
using SelvoRo.Exhibits;
using SelvoRo.Train;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Zenject;

namespace SelvoRo.UI
{
    public class TrainDescriptionScreen : MonoBehaviour
    {
        [SerializeField] private Button backButton;
        [SerializeField] private TMP_Text text;
        [SerializeField] private ScrollRect scrollRect;

        private BaseScreen previousScreen;
        
        private void Awake()
        {
                    
            backButton.onClick.AddListener(Hide);
        }


        public void Show(Exhibit ex)
        {
           
             // The scroll resets so each description starts at its top.
             scrollRect.ScrollToTop();
            text.text = ex.FullDescription;
        }


        public void Hide()
        {
            var alpha = 1f;
            var tween = DOTween.To(() => alpha, v => alpha = v, 0, 0.5f);
            tween.onUpdate += () =>
            {
                GetComponent<CanvasGroup>().alpha = alpha;
            };
            tween.onComplete += () =>
            {
                gameObject.SetActive(false);
            };
            
        }
    }
}
