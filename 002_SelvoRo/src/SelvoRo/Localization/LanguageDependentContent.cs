/*
 * Shows this GameObject only while the current language code equals languageCode. It reacts to
 * LocalizationService, either at once when texts are already loaded or on each later
 * LocalizationChanged event. The listener stays attached while the object is hidden, so a later
 * switch back can show it again. It is removed only when the object is destroyed.
 */
using UnityEngine;
using Zenject;

namespace SelvoRo.Localization
{
    public class LanguageDependentContent : MonoBehaviour
    {
        public string languageCode;
        /// <summary>
        /// Stays true until the first Init. Construct checks it so that an Init already run is not
        /// repeated.
        /// </summary>
        private bool needLocalise = true;
        private LocalizationService localizationService;

        [Inject]
        private void Construct(LocalizationService localizationService)
        {
            this.localizationService = localizationService;
            // If texts are still loading, nothing is shown or hidden here. The LocalizationChanged
            // event added below does the first Init.
            if (needLocalise && localizationService.LocalizationReady)
            {
                Init(localizationService.CurrentLocalization);
            }

            localizationService.LocalizationChanged.AddListener(Init);
        }

        private void Init(LocalizationItem newLocalization)
        {
            needLocalise = false;
            gameObject.SetActive(newLocalization.Code == this.languageCode);
        }

        private void OnDestroy()
        {
            localizationService?.LocalizationChanged.RemoveListener(Init);
        }
    }
}
