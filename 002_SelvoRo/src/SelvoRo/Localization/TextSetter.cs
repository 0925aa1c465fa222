/*
 * Puts the localized text for a key into a TMP_Text and refreshes it whenever LocalizationService
 * finishes a language switch. Construct fills the text at once if texts are ready and always
 * subscribes for later switches. SetIndex changes the key and refreshes straight away.
 * SetText(string) writes raw text that the next language change will overwrite. SetIndexFormat
 * formats the localized text with arguments, but that result is not kept across later switches,
 * because InitText rereads only index.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Zenject;

namespace SelvoRo.Localization
{
    public class TextSetter : MonoBehaviour
    {
        [SerializeField]
        private string index;
        private bool _needLocalise = true;

        [SerializeField]
        private TMP_Text textComponent;

        private LocalizationService _localizationService;

        [Inject]
        private void Construct(LocalizationService localizationService)
        {
            _localizationService = localizationService;

            if (_needLocalise && _localizationService.LocalizationReady)
            {
                InitText();
            }

            _localizationService.LocalizationChanged.AddListener(InitText);
        }

        public void SetIndex(string newIndex)
        {
            index = newIndex;
            SetText();
        }

        public void SetText(string text)
        {
            textComponent.text = text;
        }
        
        public void SetIndexFormat(string format, params object[] args)
        {
            SetText(format, args);
        }

        /// <summary>
        /// The parameter has a default, so this method fits the LocalizationChanged listener and
        /// can also be called with no argument. When the serialized textComponent is empty, it
        /// falls back to a TextMeshProUGUI on the same object.
        /// </summary>
        private void InitText(LocalizationItem newLanguage = null)
        {
            _needLocalise = false;
            if (textComponent == null)
            {
                textComponent = GetComponent<TextMeshProUGUI>();
            }

            SetText();
        }

        private void SetText()
        {
            textComponent.text = _localizationService.GetText(index);
        }

        private void SetText(string index, params object[] args)
        {
            // An empty key or no arguments leaves the current text unchanged. A key missing from
            // the table yields string.Format("", args), which is an empty string.
            if (string.IsNullOrEmpty(index) || args.Length == 0)
                return;

            string text = _localizationService.GetText(index);
            textComponent.text = string.Format(text, args);
        }

        private void OnDestroy()
        {
            _localizationService?.LocalizationChanged.RemoveListener(InitText);
        }
    }
}
