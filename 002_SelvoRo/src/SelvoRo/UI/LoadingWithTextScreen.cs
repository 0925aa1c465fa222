/*
 * Loading screen whose progress slider animates from 0 to 1 over a random 15 to 20 seconds with
 * OutQuad easing on each show, independent of any real progress. The cancel button raises Cancel
 * and then stops: the cancel button and info text are hidden, the slider is zeroed, any held
 * subscription is disposed, and the screen hides. Hide kills the tween and zeroes the slider after
 * the base screen is deactivated.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DG.Tweening;
using JetBrains.Annotations;
using SelvoRo.Localization;
using SelvoRo.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace SelvoRo.UI
{
    public class LoadingWithTextScreen : BaseScreen
    {
        [SerializeField] private TextSetter loadingText;
        [SerializeField] private TMP_Text rawText;
        [SerializeField] private Button cancelButton;
        [SerializeField] private Slider loadingProgressSlider;

        [SerializeField] private TextSetter loadingInfoText;
        [SerializeField] private string progressLocalizationIndex;

        public UnityEvent Cancel = new UnityEvent();
        
        private List<Component> uiComponents;
        

        private System.IDisposable currentSubscription;
        private Tween loadingTween;

        [Inject]
        [UsedImplicitly]
        protected void Construct()
        {
            cancelButton.onClick.AddListener(() =>
            {
               Cancel.Invoke();
               StopLoading();
            });

         
            // These are the components ResetUI hides, so both start hidden after construction.
            uiComponents = new List<Component>
            {
                cancelButton,
                loadingInfoText
            };
            
            ResetUI();
        }

     

        public override bool Close()
        {
            return true;
        }
        
     
        protected override Task PreShow()
        {
            loadingProgressSlider.value = 0;
            
            // Each show starts a new tween from 0; Random.Range picks the duration, for example
            // 17.3 seconds.
            loadingTween =  DOTween.To(() => loadingProgressSlider.value, val => loadingProgressSlider.value = val,
                1, Random.Range(15f, 20f)).SetEase(Ease.OutQuad);
            
            return Task.CompletedTask;
        }

        public override async Task Hide()
        {
        
            await base.Hide();
            
            // Stopping the tween keeps it from writing the slider while hidden, and the zeroed
            // value makes the next show start empty.
            loadingTween.Kill();
            loadingProgressSlider.value = 0;
        }
        
        private void StopLoading()
        {
            ResetUI();
            // Disposed only when a subscription is held.
            currentSubscription?.Dispose();
            // Hide is started without being awaited.
            Hide();
        }
        

        private void ResetUI()
        {
            uiComponents.SetActiveGameObjects(false);

            loadingProgressSlider.value = 0;
        }
    }
}
