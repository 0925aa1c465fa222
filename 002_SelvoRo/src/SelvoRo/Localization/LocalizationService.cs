/*
 * Holds the current language and its text table, and tells listeners when a switch finishes.
 * Setting CurrentLocalization clears LocalizationReady, loads the texts for the new code from
 * LocalStorageService, and then raises LocalizationChanged. Components such as TextSetter and
 * LanguageDependentContent either read the texts at once when LocalizationReady is true or wait
 * for the event. Loading is asynchronous, so the setter returns before the texts arrive. A switch
 * that has been overtaken by a newer one does not touch the table and does not raise the event.
 */
using System;
using System.Linq;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Threading.Tasks;
using SelvoRo.Common;

namespace SelvoRo.Localization
{
    public class LocalizationService
    {
        public readonly UnityEvent<LocalizationItem> LocalizationChanged = new UnityEvent<LocalizationItem>();

        /// <summary>
        /// Maps a text key to its text for the current language. ParseCurrent replaces the whole
        /// dictionary rather than editing it.
        /// </summary>
        private Dictionary<string, string> textsNodes = new Dictionary<string, string>();
        private LocalizationItem currentLocalization;
        private readonly LocalStorageService localStorage;
        private readonly LocalizationRepository localizationRepository;
        public bool LocalizationReady { get; private set; }
        public LocalizationItem[] AvailableLanguages => localizationRepository.Items;
        public LocalizationItem CurrentLocalization
        {
            get => currentLocalization;
            set => SetCurrentLocalization(value);
        }

        public LocalizationService(LocalStorageService localStorage, LocalizationRepository localizationRepository)
        {
            this.localStorage = localStorage;
            this.localizationRepository = localizationRepository;
            // Starts loading "ru" as soon as the service is built. GetLanguageItem gives null if
            // the repository has no item with that code.
            CurrentLocalization = GetLanguageItem("ru");
        }

        public LocalizationItem GetLanguageItem(string code)
        {
            // Linear search by exact, case-sensitive code. It returns the first match, or null
            // when no item matches.
            return AvailableLanguages.ToList().Find(item => item.Code == code);
        }

        public string GetText(string textIndex)
        {
            // A null or empty key, or a key missing from the current table, gives an empty string
            // rather than an error.
            if (string.IsNullOrEmpty(textIndex) || !textsNodes.TryGetValue(textIndex, out string text))
            {
                return string.Empty;
            }
            else
            {
                return text;
            }
        }

        /// <summary>
        /// Runs as async void, so callers cannot await it. For example, setting "en" and then "ru"
        /// before the "en" texts arrive drops the "en" table, and only the "ru" run raises the
        /// event and sets LocalizationReady.
        /// </summary>
        private async void SetCurrentLocalization(LocalizationItem value)
        {
            LocalizationReady = false;
            currentLocalization = value;
            await ParseCurrent();
            // A later switch owns the texts and the event.
            if (currentLocalization != value) return;
            LocalizationChanged.Invoke(currentLocalization);
            Logger.Log(this, "Localization changed to " + CurrentLocalization.Code);
            LocalizationReady = true;
        }

        private async Task ParseCurrent()
        {
            // Replaces the whole table, so texts from the previous language never remain; a table
            // that arrives after a later switch is dropped.
            var localization = CurrentLocalization;
            var texts = await localStorage.LoadLocalization(localization.Code);
            if (localization == CurrentLocalization) textsNodes = texts;
        }
    }
}
