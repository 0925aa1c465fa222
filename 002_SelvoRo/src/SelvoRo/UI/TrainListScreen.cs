/*
 * Lists exhibit cards in a horizontal scroll, with a row of category buttons above them. The row
 * holds the groups from ExhibitsService plus a leading "all" category. Building the row also loads
 * the full short-info list into the static currentInfos and fills the cards. Picking a category
 * filters that list by GroupId and rebuilds the cards, and only exhibits that have a 3D model get
 * a card. Clicking a card stores it as the current train in ExhibitsService and opens
 * TrainInfoScreen, passing along the filtered list when a category other than "all" is active. The
 * whole row is rebuilt after a one-second delay whenever the localization changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelvoRo.Common;
using SelvoRo.Exhibits;
using SelvoRo.Localization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Zenject;

namespace SelvoRo.UI
{
    /// <summary>
    /// Класс экрана со списком работ
    /// </summary>
    public class TrainListScreen : BaseScreen
    {
        [Header("Prefabs")]
        [SerializeField]
        private TrainInfoItemButton exhibitCardPrefab;

        [SerializeField]
        private CategoryView categoryPrefab;

        [Header("Buttons")]
        [SerializeField]
        private Button backButton;

        [SerializeField]
        private Button searchButton;

        [Header("Other")]
        [SerializeField]
        private ScrollRect exhibitsScrollRect;
        [SerializeField]
        private ScrollRect categoriesScrollRect;
        [SerializeField]
        private Transform categoriesContent;
        [SerializeField]
        private GameObject loadingPanel;

        private List<ExhibitGroup> currentCategories = new List<ExhibitGroup>();
        /// <summary>
        /// Static, so the list is shared by every instance of this screen and kept after one is
        /// destroyed.
        /// </summary>
        private static ExhibitInfoShort[] currentInfos;
        private ExhibitsService exhibitsService;
        private PrefabCreator prefabFactory;
        private ScreensService screensService;
        private LocalizationService localizationService;

        private CategoryView currentCategoryView;

        /// <summary>
        /// The list currently shown, before the 3D-model filter in RefillExhibits. TrainInfoScreen
        /// receives it when isFiltered is true.
        /// </summary>
        private ExhibitInfoShort[] selectedInfos;
        private bool isFiltered;

        /// <summary>
        /// Конструктор с вызовом инжекции
        /// </summary>
        [Inject]
        public void Construct(
            PrefabCreator prefabFactory,
            ExhibitsService exhibitsService,
            ScreensService screensService, 
            LocalizationService localizationService)
        {
            this.localizationService = localizationService;
            this.prefabFactory = prefabFactory;
            this.exhibitsService = exhibitsService;
            this.screensService = screensService;

            this.backButton.onClick.AddListener(() => screensService.GoToPreviousScreen());
            this.searchButton.onClick.AddListener(() => screensService.GoTo<TrainSearchScreen>());

            // The panel stays visible until RefillExhibits finishes, which happens after the
            // asynchronous CreateButtons below completes.
            this.loadingPanel.gameObject.SetActive(true);

            // Runs without being awaited, so Construct returns before the groups are loaded.
            this.CreateButtons();

            localizationService.LocalizationChanged.AddListener(delegate (LocalizationItem item) 
            { 
                CreateButtons(applyDelay: true); 
            });
        }

        /// <summary>
        /// Закрытие экрана
        /// </summary>
        public override bool Close()
        {
            return true;
        }

        /// <summary>
        /// Заполняет экран работами указанной категории
        /// </summary>
        public void OnCategoryChanged(CategoryView sender)
        {
            // Only the newly chosen view is selected by its own click; the old one has to be
            // cleared here.
            if (currentCategoryView != null)
                currentCategoryView.Deselect();

            loadingPanel.gameObject.SetActive(true);

            selectedInfos = currentInfos;

            //если категория не "все"
            isFiltered = false;
            // "All" is recognized by its localized title, so any group whose name equals that text
            // is also treated as unfiltered.
            if (sender.CurrentInfo.Name != localizationService.GetText("all_title"))
            {
                // Null GroupIds are excluded before comparing with the chosen group's Id.
                selectedInfos = selectedInfos.ToList().Where(exhibitShortInfo => exhibitShortInfo.GroupId != null).Where(exhibitShortInfo => exhibitShortInfo.GroupId == sender.CurrentInfo.Id).ToArray();

                isFiltered = true;
            }

            RefillExhibits(selectedInfos);

            currentCategoryView = sender;

            // Смещаем горизонтальный скроллбар работ в 0
            exhibitsScrollRect.velocity = Vector2.zero;
            // Zeroing velocity first stops any inertial scroll from moving the list away from the
            // start again.
            exhibitsScrollRect.content.anchoredPosition = new Vector2(0, exhibitsScrollRect.content.anchoredPosition.y);
        }

        /// <summary>
        /// Очищает контейнер категорий (Удаляет категории из контейнера)
        /// </summary>
        private void ClearCategories()
        {
            // Destroy is applied to each child, so calling this leaves the container with no
            // category views of its own.
            foreach (Transform oldCategory in categoriesContent)
                Destroy(oldCategory.gameObject);
        }
        /// <summary>
        /// Заполняет меню кнопок (категорий)
        /// </summary>
        private async void CreateButtons(bool applyDelay = false)
        {
            var currentCategoryItems = new List<CategoryView>();

            if (applyDelay)
                await Task.Delay(1000);
            ClearCategories();

            var tempExhibitGroups = await exhibitsService.GetExhibitGroups();

            this.currentCategories = tempExhibitGroups.ToList();

            // The leading "all" entry is a synthetic group made here. It is titled with the
            // localized all_title text and starts selected as the current category.
            var currentCategoryView = this.prefabFactory.Create<CategoryView>(this.categoryPrefab, categoriesContent, new ExhibitGroup { Id = (tempExhibitGroups.Select(group => group.Id).Max() + 1).ToString(), Name = localizationService.GetText("all_title") });
            currentCategoryItems.Add(currentCategoryView);
            currentCategoryView.Select();
            this.currentCategoryView = currentCategoryView;
            currentCategoryView.OnSelected.AddListener(this.OnCategoryChanged);

            foreach (var exhibitGroup in this.currentCategories)
            {
                var view = this.prefabFactory.Create<CategoryView>(this.categoryPrefab, categoriesContent, exhibitGroup);
                currentCategoryItems.Add(view);
                view.OnSelected.AddListener(this.OnCategoryChanged);
            }
            await Task.Delay(1);
            // After a short async pause, the category row is scrolled back to its start.
            categoriesScrollRect.horizontalNormalizedPosition = 0.0f;

            // The full list comes from the service each time categories are rebuilt, which
            // replaces the shared static copy.
            currentInfos = exhibitsService.ShortExhibits.ToArray();

            RefillExhibits(currentInfos);
        }

        /// <summary>
        /// Очищает контейнер работ (Удаляет работы из контейнера)
        /// </summary>
        private void ClearExhibits()
        {
            // Чистим буфер от старых работ
            foreach (Transform oldExhibit in exhibitsScrollRect.content)
                Destroy(oldExhibit.gameObject);
        }

        /// <summary>
        /// Заполняет сроллбар с работами работами
        /// </summary>
        private async void RefillExhibits(ExhibitInfoShort[] selectedInfos)
        {
            ClearExhibits();

            var buttons = new List<TrainInfoItemButton>();

            // Создаем карточки работ
            foreach (var info in selectedInfos.Where(i => this.exhibitsService.GetExhibitById(i.Id).Has3DModel))
            {
                var exhibitCardItem = this.prefabFactory.Create<TrainInfoItemButton>(this.exhibitCardPrefab, exhibitsScrollRect.content);
                exhibitCardItem.Item = info;
                // Each lambda captures that iteration's own info, so every card opens its own
                // exhibit.
                exhibitCardItem.GetComponent<Button>().onClick.AddListener(() => SelectTrainItemInfoHandler(info));
                buttons.Add(exhibitCardItem);
            }

            // Layout is rebuilt before UpdateInfo so the cards have their final sizes when they
            // update.
            LayoutRebuilder.ForceRebuildLayoutImmediate(exhibitsScrollRect.content);

            foreach (var item in buttons)
            {
                item.UpdateInfo();
            }

            await Task.Delay(1);
            // The scrollbar handle size is set after a short pause, and then the loading panel is
            // hidden.
            exhibitsScrollRect.horizontalScrollbar.size = 0.1f;

            loadingPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Вызов экрана конкретной работы
        /// </summary>
        private async void SelectTrainItemInfoHandler(ExhibitInfoShort trainInfoItem)
        {
            if (trainInfoItem == null)
                return;

            exhibitsService.SetCurrentTrainInfo(trainInfoItem);
            var trainInfoScreen = await screensService.GoTo<TrainInfoScreen>();

            // Only a filtered list is handed over; with "all" active, the info screen gets no list
            // from here.
            if (this.isFiltered)
            {
                trainInfoScreen.SetFilteredInfos(selectedInfos);
            }
        }

        /// <summary>
        /// Добавляет функционал перед открытием экрана
        /// </summary>
        protected override Task PreShow()
        {
            // Each time the screen opens, both scroll views return to the start and the scrollbar
            // size is reapplied.
            categoriesScrollRect.horizontalNormalizedPosition = 0.0f;
            exhibitsScrollRect.horizontalScrollbar.size = 0.1f;

            return Task.CompletedTask;
        }
    }
}
