/*
 * Search screen with an on-screen CanvasKeyboard tied to a text field. Every change to the field
 * re-filters ExhibitsService.ShortExhibits by a case-insensitive substring match on NameSearch or
 * Type, then rebuilds the result cards. An empty field clears the results and shows a prompt.
 * Clicking a card stores it as the current train and navigates to TrainInfoScreen. The keyboard is
 * shown when the field is selected or the screen opens, and hidden when the screen hides.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SelvoRo.Common;
using SelvoRo.Exhibits;
using SelvoRo.Localization;
using TalesFromTheRift;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace SelvoRo.UI
{
    /// <summary>
    /// Класс экрана поиска
    /// </summary>
    public class TrainSearchScreen : BaseScreen
    {
        [Header("Prefabs")]
        [SerializeField]
        private TrainInfoItemButton exhibiCardPrefab;

        [Header("Buttons")]
        [SerializeField]
        private Button backButton;

        [SerializeField]
        private Button clearFieldButton;

        [Header("Other")]
        [SerializeField]
        private TMP_InputField searchInputField;

        [SerializeField]
        private CanvasGroup inputFieldCanvasGroup;

        [SerializeField]
        private TextSetter tipText;

        [SerializeField]
        private Transform exhibitsContent;

        [SerializeField]
        private CanvasKeyboard keyboard;

        private ScreensService screensService;

        private ExhibitsService exhibitsService;

        private IDisposable fadeDisposable;

        private PrefabCreator prefabCreator;

        /// <summary>
        /// Re-reads the service on every access, so each keystroke searches the service's current
        /// list.
        /// </summary>
        private ExhibitInfoShort[] trainsInfos => this.exhibitsService.ShortExhibits.ToArray();

        /// <summary>
        /// Конструктор с вызовом инжекции
        /// </summary>
        [Inject]
        public void Construct(
            ExhibitsService exhibitsService,
            ScreensService screensService,
            PrefabCreator prefabCreator)
        {
            this.screensService = screensService;
            this.exhibitsService = exhibitsService;
            this.prefabCreator = prefabCreator;

            // Получаем объект для ввода
            this.keyboard.inputObject = this.searchInputField.gameObject;

            this.searchInputField.onValueChanged.AddListener(this.OnSearchChanged);

            this.searchInputField.onDeselect.AddListener(_ =>
            {
                // When focus is lost, a field holding text is dimmed to 0.7 alpha, while an empty
                // field stays fully opaque.
                this.inputFieldCanvasGroup.alpha = this.searchInputField.text == string.Empty ? 1 : 0.7f;
            });

            this.searchInputField.onSelect.AddListener(_ =>
            {
                this.inputFieldCanvasGroup.alpha = 1;
                this.keyboard.gameObject.SetActive(true);
            });

            this.backButton.onClick.AddListener(() => screensService.GoToPreviousScreen());
            // Clearing the text raises onValueChanged, which runs the empty-input branch of
            // OnSearchChanged.
            this.clearFieldButton.onClick.AddListener(() => this.searchInputField.text = "");

            this.searchInputField.text = string.Empty;
            this.tipText.SetIndex("enter_exhibit_name");
        }

        /// <summary>
        /// Добавляет функционал перед открытием экрана
        /// </summary>
        protected override Task PreShow()
        {
            this.searchInputField.Select();
            // A synthetic pointer click follows Select so the field is activated for typing as
            // soon as the screen opens.
            this.searchInputField.OnPointerClick(new PointerEventData(EventSystem.current));
            this.keyboard.gameObject.SetActive(true);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Закрытие экрана
        /// </summary>
        public override bool Close()
        {
            return true;
        }

        /// <summary>
        /// Скрытие экрана
        /// </summary>
        public override async Task Hide()
        {
            // The keyboard is hidden before the base hide runs.
            this.keyboard.gameObject.SetActive(false);
            await base.Hide();
        }

        /// <summary>
        /// Обработчик события изменения фильтра поиска
        /// </summary>
        private void OnSearchChanged(string inputValue)
        {
            // The clear button is visible only while the field holds text.
            this.clearFieldButton.gameObject.SetActive(inputValue != string.Empty);

            if (!string.IsNullOrEmpty(inputValue))
            {
                // For example, "loco" matches a NameSearch of "Steam Locomotive", because IndexOf
                // with OrdinalIgnoreCase ignores letter case.
                var result = trainsInfos.Where(exhibitShortInfo =>
                    exhibitShortInfo.NameSearch.IndexOf(inputValue, System.StringComparison.OrdinalIgnoreCase) >= 0 ||
                    exhibitShortInfo.Type.IndexOf(inputValue, System.StringComparison.OrdinalIgnoreCase) >= 0
                ).ToArray();
                if (!result.Any())
                    tipText.SetText("По вашему запросу ничего не найдено");
                else
                    tipText.SetText("");

                this.RefillExhibits(result);

                return;
            }

            // Only empty text reaches this branch and the prompt; a null value does neither.
            if (inputValue == string.Empty)
            {
                this.tipText.SetText("Введите название экспоната");
                this.searchInputField.Select();
                // Passing null clears the cards and creates none.
                this.RefillExhibits(null);
            }
        }

        /// <summary>
        /// Очищает контейнер работ (Удаляет работы из контейнера)
        /// </summary>
        private void ClearExhibits()
        {
            // Чистим буфер от старых работ
            foreach (Transform oldExhibit in exhibitsContent)
                Destroy(oldExhibit.gameObject);
        }

        /// <summary>
        /// Заполняет сроллбар с работами работами/без работ
        /// </summary>
        private void RefillExhibits(ExhibitInfoShort[] exhibits)
        {
            this.ClearExhibits();
            if (exhibits == null)
                return;
            // Создаем карточки работ
            foreach (var info in exhibits)
            {
                var exhibitCardItem = this.prefabCreator.Create<TrainInfoItemButton>(this.exhibiCardPrefab, exhibitsContent);
                exhibitCardItem.Item = info;
                exhibitCardItem.GetComponent<Button>().onClick.AddListener(() => SelectTrainItemInfoHandler(info));
            }

            // The layout is rebuilt before UpdateInfo, so the cards have their sizes when they
            // update.
            LayoutRebuilder.ForceRebuildLayoutImmediate(exhibitsContent.GetComponent<RectTransform>());

            foreach (var item in exhibitsContent.GetComponentsInChildren<TrainInfoItemButton>())
            {
                item.UpdateInfo();
            }
        }

        /// <summary>
        /// Вызов экрана конкретной работы
        /// </summary>
        private void SelectTrainItemInfoHandler(ExhibitInfoShort trainInfoItem)
        {
            if (trainInfoItem == null)
                return;

            exhibitsService.SetCurrentTrainInfo(trainInfoItem);
            // The navigation is started with the default fade and is not awaited.
            screensService.GoTo<TrainInfoScreen>();
        }
    }
}
