/*
 * Shows a web page in an embedded web view, with a back button that returns to the previous
 * screen. The page is chosen on each show from the current localization code. URL changes reported
 * by the web view are stored in a static field shared by every instance, keeping only values that
 * start with "http". Hiding or destroying the screen also hides the web view.
 */
using DG.Tweening;
using SelvoRo.Localization;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace SelvoRo.UI
{
    public class ArchiveDoscScreen : BaseScreen
    {
        [SerializeField] private Button backBtn;

        [SerializeField] private ExternalWebView webView;

        [SerializeField] private string ruUrl;
        [SerializeField] private string enUrl;

        private LocalizationService localizationService;
        /// <summary>
        /// Static, so it is shared by every instance of this screen; it is overwritten on each show
        /// and on each accepted URL change.
        /// </summary>
        private static string currentUrl;

        [Inject]
        public void Construct(ScreensService screensService, LocalizationService localizationService)
        {


            this.localizationService = localizationService;

            backBtn.onClick.AddListener(
                () =>
                {
                    screensService.GoToPreviousScreen();
                });

            webView.OnUrlChanged.AddListener((url) =>
            {

                // Null values and values not beginning with "http" (for example "about:blank")
                // leave the stored URL as it was.
                if (url == null || !url.StartsWith("http")) return;

                currentUrl = url;
            });
        }

        private string GetCurrentUrl()
        {
            // Only the exact code "ru" picks ruUrl; every other code falls back to enUrl.
            return localizationService.CurrentLocalization.Code == "ru" ? ruUrl : enUrl;
        }

        protected override System.Threading.Tasks.Task PreShow()
        {
            currentUrl = GetCurrentUrl();
            backBtn.gameObject.SetActive(true);
            // The localization code is passed along with the URL it selected.
            webView.Show(currentUrl, localizationService.CurrentLocalization.Code);

            return System.Threading.Tasks.Task.CompletedTask;
        }

        public override System.Threading.Tasks.Task Hide()
        {
            webView.Hide();
            return base.Hide();
        }

        private void OnDestroy()
        {
            // Hides the web view even when the screen is destroyed without going through Hide.
            webView.Hide();
        }
   
        public override bool Close()
        {
            return true;
        }
      
    }
}
