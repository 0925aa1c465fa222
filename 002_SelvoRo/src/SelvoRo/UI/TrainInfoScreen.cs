/*
 * Shows one exhibit's detail page: its name, type, photo carousel, short description, and a
 * right-hand panel whose layout depends on which extra material the exhibit has. UpdateExhibitInfo
 * reads the current exhibit, activates one layout, fills that layout's characteristics slot and
 * restarts its animations. The next and previous buttons step through either the full exhibit list
 * or a list given to SetFilteredInfos, wrapping at both ends. Overlay panels open behind a blur,
 * and Close dismisses them one per call. HideMenuItems and ShowMenuItems cross-fade between the
 * menu and a full-photo view through the shared menu_is_shown flag.
 */
using System.Linq;
using System.Threading.Tasks;
using DG.Tweening;
using JetBrains.Annotations;
using ModestTree;
using SelvoRo.Common;
using SelvoRo.Exhibits;
using Src.UI.Screens.Desktop;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Zenject;

namespace SelvoRo.UI
{
    public class TrainInfoScreen: BaseScreen
    {
        /// <summary>
        /// True while the menu items are visible and false in the full-photo view entered by
        /// HideMenuItems. UpdateRightPanel also reads it to decide where the next button goes.
        /// </summary>
        private bool menu_is_shown = true;

        private ExhibitsService exhibitsService;
        private ScreensService screensService;
        private PrefabCreator prefabCreator;

        [Header("Buttons")]
        [SerializeField] private Button backButton;
        [SerializeField] private Button showDescriptionButton;
        [SerializeField] private Button[] showCharacteristicsButtons;
        [SerializeField] private Button[] showHistoricalInfoButtons;
        [SerializeField] private Button[] blueprintsGalleryButtons;
        [SerializeField] private Button[] view3DButtons;
        [SerializeField] private Button nextButton;
        [SerializeField] private Button prevButton;

        [Header("Texts")]
        [SerializeField] private TMP_Text titleText;
        [SerializeField] private TMP_Text subtitleText;
        [SerializeField] private TMP_Text descriptionText;

        [Header("Prefabs")]
        [SerializeField] private CharacteristicsView characteristicsPrefab;

        [Header("Blocks")]
        [SerializeField] private Transform characteristicsContent;

        [SerializeField] private TrainCharacteristicsScreen extendedCharacteristicsPanel;
        [SerializeField] private TrainDescriptionScreen descriptionPanel;
        [SerializeField] private TrainHistoricalInfoScreen historicalInfoPanel;
        [SerializeField] private BlueprintsPanel blueprintsPanel;

        [Header("Panels")]
        [SerializeField] private GameObject RightPanelContainer;

        [SerializeField] private GameObject RightPanelFull;
        [SerializeField] private Transform RightPanelFullCharacteristicsContent;

        [SerializeField] private GameObject RightPanelNoButtons;
        [SerializeField] private Transform RightPanelNoButtonsCharacteristicsContent;

        [SerializeField] private GameObject RightPanelNoModelsAndTechs;

        [SerializeField] private GameObject RightPanelOnly3D;

        [SerializeField] private GameObject RightPanelNoBlueprints;
        [SerializeField] private Transform RightPanelNoBlueprintsCharacteristicsContent;

        [SerializeField] private GameObject RightPanelHistoricalInfo;

        [SerializeField] private GameObject RightPanelButtonsOnly;

        [SerializeField] private GameObject RightPanelNoModel;
        [SerializeField] private Transform RightPanelNoModelCharacteristicsContent;

        [SerializeField] private GameObject RightPanelNoBlueprintsNoHistoricalPhotos;
        [SerializeField] private Transform RightPanelNoBlueprintsNoHistoricalPhotosCharacteristicsContent;

        [Header("Other")]
        [SerializeField] private GameObject loadingPanel;
        [SerializeField] private PhotoCarousel photoCarousel;
        [SerializeField] private RectTransform photoTransform;
        [SerializeField] private RectTransform nextButtonTransform;
        [SerializeField] private RectTransform prevButtonTransform;
        [SerializeField] private RectTransform leftPanel;
        [SerializeField] private RectTransform rightPanel;

        [SerializeField] private GameObject ChangeExhibitButtons;

        /// <summary>
        /// These two groups are cross-faded against each other: menu items are visible in the
        /// normal view and carousel items in the full-photo view.
        /// </summary>
        [SerializeField] private CanvasGroup[] menuItems;
        [SerializeField] private CanvasGroup[] carouselItems;

        private Exhibit currentExhibit;

        private System.IDisposable fadeDisposable = null;
        private bool infoFiltered = false;
        /// <summary>
        /// Stays true when none of the right-panel layouts matched the exhibit, so no right panel
        /// is shown.
        /// </summary>
        private bool isRightPanelHided = false;

        /// <summary>
        /// Read only while infoFiltered is true. PreShow and Hide reset both fields.
        /// </summary>
        private ExhibitInfoShort[] filteredInfos = null;

        [Inject]
        public void Construct(ExhibitsService exhibitsService, ScreensService screensService, PrefabCreator prefabCreator)
        {
            this.screensService = screensService;
            this.prefabCreator = prefabCreator;
            this.exhibitsService = exhibitsService;
            // InitButtons runs here, so every button listener is added once per injection.
            InitButtons();
        }

        protected override async Task PreShow()
        {
            loadingPanel.SetActive(false);
            // UpdateExhibitInfo runs before the filter is reset. A filter passed to
            // SetFilteredInfos before PreShow runs is discarded, so it only takes effect when set
            // after the screen starts showing.
            UpdateExhibitInfo();
            infoFiltered = false;
            filteredInfos = null;
            ShowMenuItems();
            // Coming back from the 3D view leaves the 3D and exhibit-switch buttons as they were;
            // any other previous screen re-enables them.
            if (screensService.GetPreviousScreen() is Train3DViewScreen == false)
            {
                Enable3DButtons();
            }
            // This runs after Enable3DButtons, so arriving from the out-of-museum screen hides the
            // exhibit-switch buttons even if they were just enabled.
            ChangeExhibitButtons.SetActive(!(screensService.GetPreviousScreen() is OutOfMuseumScreen));
            Canvas.ForceUpdateCanvases();
        }

        public async override Task Hide()
        {
            photoCarousel.Clear();
            infoFiltered = false;
            filteredInfos = null;
            await base.Hide();
        }

        public void UpdateRightPanel()
        {
            // Every layout is switched off first, so at most one is active after the checks below.
            RightPanelFull.SetActive(false);
            RightPanelHistoricalInfo.SetActive(false);
            RightPanelNoButtons.SetActive(false);
            RightPanelNoModelsAndTechs.SetActive(false);
            RightPanelOnly3D.SetActive(false);
            RightPanelButtonsOnly.SetActive(false);
            RightPanelNoBlueprints.SetActive(false);
            RightPanelNoModel.SetActive(false);
            RightPanelNoBlueprintsNoHistoricalPhotos.SetActive(false);

            characteristicsContent = null;

            isRightPanelHided = true;
            // Each check fixes all four flags (extended specification, 3D model, blueprints,
            // historical photos). The nine checks therefore cover distinct combinations, and at
            // most one of them matches. The other seven combinations, for example an exhibit with
            // only an extended specification, match none and leave isRightPanelHided true. Only
            // the five layouts used with a specification set a characteristics slot.
            if (currentExhibit.HasExtendedSpecification && currentExhibit.Has3DModel && currentExhibit.HasBlueprintInfos && currentExhibit.HasHistoricalPhotos)
            {
                RightPanelFull.SetActive(true);
                isRightPanelHided = false;
                characteristicsContent = RightPanelFullCharacteristicsContent;
            }

            if (currentExhibit.HasExtendedSpecification && currentExhibit.HasHistoricalPhotos && currentExhibit.Has3DModel == false && currentExhibit.HasBlueprintInfos == false)
            {
                RightPanelNoButtons.SetActive(true);
                isRightPanelHided = false;
                characteristicsContent = RightPanelNoButtonsCharacteristicsContent;
            }

            // There is no characteristics slot here because this layout is used only without an
            // extended specification.
            if (currentExhibit.HasHistoricalPhotos && currentExhibit.HasBlueprintInfos && currentExhibit.Has3DModel == false && currentExhibit.HasExtendedSpecification == false)
            {
                RightPanelNoModelsAndTechs.SetActive(true);
                isRightPanelHided = false;
            }

            if (currentExhibit.HasHistoricalPhotos && currentExhibit.HasBlueprintInfos && currentExhibit.Has3DModel && currentExhibit.HasExtendedSpecification == false)
            {
                RightPanelOnly3D.SetActive(true);
                isRightPanelHided = false;
            }
            if (currentExhibit.HasHistoricalPhotos && currentExhibit.HasBlueprintInfos == false && currentExhibit.Has3DModel == false && currentExhibit.HasExtendedSpecification == false)
            {
                RightPanelHistoricalInfo.SetActive(true);
                isRightPanelHided = false;
            }

            if(currentExhibit.Has3DModel && currentExhibit.HasBlueprintInfos && currentExhibit.HasExtendedSpecification == false && currentExhibit.HasHistoricalPhotos == false)
            {
                RightPanelButtonsOnly.SetActive(true);
                isRightPanelHided = false;
            }

            if(currentExhibit.Has3DModel && currentExhibit.HasBlueprintInfos == false && currentExhibit.HasExtendedSpecification && currentExhibit.HasHistoricalPhotos)
            {
                RightPanelNoBlueprints.SetActive(true);
                isRightPanelHided = false;
                characteristicsContent = RightPanelNoBlueprintsCharacteristicsContent;
            }

            if(currentExhibit.Has3DModel == false && currentExhibit.HasBlueprintInfos && currentExhibit.HasExtendedSpecification && currentExhibit.HasHistoricalPhotos)
            {
                RightPanelNoModel.SetActive(true);
                isRightPanelHided = false;
                characteristicsContent = RightPanelNoModelCharacteristicsContent;
            }

            if(currentExhibit.Has3DModel && currentExhibit.HasBlueprintInfos == false && currentExhibit.HasExtendedSpecification && currentExhibit.HasHistoricalPhotos == false)
            {
                RightPanelNoBlueprintsNoHistoricalPhotos.SetActive(true);
                isRightPanelHided = false;
                characteristicsContent = RightPanelNoBlueprintsNoHistoricalPhotosCharacteristicsContent;
            }


            if (isRightPanelHided || menu_is_shown == false)
            {
                // With no right panel, or in the full-photo view, the next button sits on the
                // photo's right edge; otherwise it sits on the right panel's left edge.
                nextButtonTransform.SetParent(photoTransform);
                nextButtonTransform.anchorMax = nextButtonTransform.anchorMin = new Vector2(1, 0.5f);
            }
            else
            {
                nextButtonTransform.SetParent(rightPanel);
                nextButtonTransform.anchorMax = nextButtonTransform.anchorMin = new Vector2(0, 0.5f);
            }
            // A zero offset puts the button's pivot exactly on the anchor chosen above.
            nextButtonTransform.anchoredPosition = Vector2.zero;
        }

        public void SetFilteredInfos(ExhibitInfoShort[] infos)
        {
            // This changes only which list the next and previous buttons walk; the displayed
            // exhibit stays the same.
            infoFiltered = true;
            filteredInfos = infos;
        }

        public void UpdateExhibitInfo()
        {
            // UpdateRightPanel must run before CustomizeCharacteristics, because it chooses
            // characteristicsContent. It must also run before PlayAnimations, because that search
            // finds only active objects, so only the chosen layout's animations restart.
            currentExhibit = exhibitsService.CurrentExhibit;
            titleText.text = currentExhibit.Name;
            subtitleText.text = currentExhibit.Type;
            photoCarousel.Fill(currentExhibit.PhotosInfos);
            descriptionText.text = currentExhibit.ShortDescription;
            UpdateRightPanel();
            CustomizeCharacteristics();
            PlayAnimations();
            Canvas.ForceUpdateCanvases();
        }

        private void PlayAnimations()
        {
            // Called without includeInactive, GetComponentsInChildren returns only components on
            // active objects.
            var animations = RightPanelContainer.GetComponentsInChildren<ImageSpriteAnimation>();
            foreach(var animation in animations)
            {
                animation.Play(0f);
            }
        }

        private void AssignToAllButtons(Button[] buttons, UnityEngine.Events.UnityAction action)
        {
            foreach(var button in buttons)
            {
                button.onClick.AddListener(action);
            }
        }

        private void InitButtons()
        {
            //Button for back on common screen
            backButton.onClick.AddListener(() => {
                screensService.GoToPreviousScreen();
            });

            //Button to open narrative desc panel
            showDescriptionButton.onClick.AddListener(ShowDescriptionPanel);

            //Buttons to open 3d screen
            AssignToAllButtons(view3DButtons, () => {
                screensService.GoTo<Train3DViewScreen>(true);
            });

            //Buttons to open historical info panel
            AssignToAllButtons(showHistoricalInfoButtons, ShowHistoricalInfoPanel);

            //Buttons to open characteristics panel
            AssignToAllButtons(showCharacteristicsButtons, ShowExtendedCharacteristicsPanel);

            //Buttons to open blueprints
            AssignToAllButtons(blueprintsGalleryButtons, ShowBlueprintsPanel);

            //Buttons to switch to next/prev exhibit and update info on this screen
            nextButton.onClick.AddListener(ShowNextExhibit);
            prevButton.onClick.AddListener(ShowPrevExhibit);
        }

        private void ShowNextExhibit()
        {
            // The current exhibit is found by Id in ShortExhibits, and that entry's position is
            // then looked up in the active list. First throws if the current Id is not in
            // ShortExhibits. Example with three entries: at index 2 the next index, 3, wraps to 0.
            var infos = infoFiltered ? filteredInfos : exhibitsService.ShortExhibits.ToArray();
            var idx = infos.IndexOf(exhibitsService.ShortExhibits.First(e => e.Id == exhibitsService.CurrentExhibit.Id));
            idx += 1;
            if (idx >= infos.Length)
                idx = 0;

            exhibitsService.SetCurrentTrainInfo(infos[idx]);

            UpdateExhibitInfo();
        }

        private void ShowPrevExhibit()
        {
            var infos = infoFiltered ? filteredInfos : exhibitsService.ShortExhibits.ToArray();
            var idx = infos.IndexOf(exhibitsService.ShortExhibits.First(e => e.Id == exhibitsService.CurrentExhibit.Id));
            // Example with three entries: at index 0 the previous index, -1, wraps to 2, the last
            // entry.
            idx -= 1;
            if (idx < 0)
                idx = infos.Length - 1;

            exhibitsService.SetCurrentTrainInfo(infos[idx]);

            UpdateExhibitInfo();
        }

        private void ShowExtendedCharacteristicsPanel()
        {
            // The blur is shown through the panel's own PanelBlur component before the panel fills
            // its content.
            extendedCharacteristicsPanel.GetComponent<PanelBlur>().Show();
            extendedCharacteristicsPanel.Show();
        }

        private void ShowHistoricalInfoPanel()
        {
            historicalInfoPanel.GetComponent<PanelBlur>().Show();
            historicalInfoPanel.Show();
        }

        private void ShowBlueprintsPanel()
        {
            blueprintsPanel.GetComponent<PanelBlur>().Show();
            blueprintsPanel.Refill();
        }

        private void ShowDescriptionPanel()
        {
            descriptionPanel.GetComponent<PanelBlur>().Show();
            descriptionPanel.Show(exhibitsService.CurrentExhibit);
        }

        /// <summary>
        /// Handles one back step per call. The full-photo view is left first; otherwise the first
        /// open overlay, in the order characteristics, historical info, blueprints, description, is
        /// closed together with its blur. Returns false when something was closed and true only
        /// when nothing was open.
        /// </summary>
        public override bool Close()
        {
            if (menu_is_shown == false)
            {
                ShowMenuItems();
                return false;
            }

            if (extendedCharacteristicsPanel.gameObject.activeSelf)
            {
                extendedCharacteristicsPanel.GetComponent<PanelBlur>().Hide();
                extendedCharacteristicsPanel.Hide();
                return false;
            }

            if (historicalInfoPanel.gameObject.activeSelf)
            {
                historicalInfoPanel.GetComponent<PanelBlur>().Hide();
                historicalInfoPanel.Hide();
                return false;
            }

            if(blueprintsPanel.gameObject.activeSelf)
            {
                blueprintsPanel.GetComponent<PanelBlur>().Hide();
                blueprintsPanel.Hide();
                return false;
            }

            if (descriptionPanel.gameObject.activeSelf)
            {
                descriptionPanel.GetComponent<PanelBlur>().Hide();
                descriptionPanel.Hide();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sort key for characteristics, compared after ToLower. A name containing "скорость" gets
        /// 0, one containing "вес" gets 1, and any other name gets 10. The checks run in that
        /// order, so a name containing both words gets 0.
        /// </summary>
        public static int GetCharacteristicWeight(SelvoRo.Train.CharacteristicPair pair)
        {
            if (pair.Characteristic.ToLower().Contains("скорость")) return 0;
            else if (pair.Characteristic.ToLower().Contains("вес")) return 1;
            else return 10;
        }

        public void HideMenuItems()
        {
            // Returns early when already in the full-photo view, so a second call does not restart
            // the fade.
            if (menu_is_shown == false)
                return;

            // Both arrows move onto the photo and become visible: next on its right edge, previous
            // on its left edge.
            nextButtonTransform.SetParent(photoTransform);
            nextButtonTransform.gameObject.SetActive(true);
            nextButtonTransform.anchorMax = nextButtonTransform.anchorMin = new Vector2(1, 0.5f);

            prevButtonTransform.SetParent(photoTransform);
            prevButtonTransform.gameObject.SetActive(true);
            prevButtonTransform.anchorMax = prevButtonTransform.anchorMin = new Vector2(0, 0.5f);

            nextButtonTransform.anchoredPosition = prevButtonTransform.anchoredPosition = Vector2.zero;

            photoCarousel.Pagination.SetActive(true);
            photoCarousel.SetupPagination();

            // The flag flips before the fade starts, so the completion check below and any
            // ShowMenuItems call during the fade see the new state.
            menu_is_shown = false;

            float alpha = 1;
            // A shared local alpha runs from 1 to 0 over 0.5 seconds. Each update gives menu items
            // that alpha and carousel items 1 - alpha; for example, at alpha 0.3 the menu is at
            // 0.3 and the carousel at 0.7.
            var tween = DOTween.To(() => alpha, (v) => alpha = v, 0f, 0.5f);
            foreach (var i in carouselItems)
            {
                // Carousel items are activated at zero opacity so they fade in instead of
                // appearing at once.
                i.gameObject.SetActive(true);
                i.alpha = 0;
            }
            tween.onUpdate += () =>
            {
                foreach (var i in menuItems)
                    i.alpha = alpha;
                foreach (var i in carouselItems)
                    i.alpha = 1-alpha;
            };
            tween.onComplete += () =>
            {
                // A ShowMenuItems call during the fade keeps the menu items.
                if (menu_is_shown == false)
                    foreach (var i in menuItems)
                        i.gameObject.SetActive(false);
                tween.Kill();
            };

        }

        public void ShowMenuItems()
        {
            if (menu_is_shown)
                return;

            // Only isRightPanelHided decides the next button's place here, since the menu is about
            // to be visible.
            if (isRightPanelHided)
            {
                nextButtonTransform.SetParent(photoTransform);
                nextButtonTransform.anchorMax = nextButtonTransform.anchorMin = new Vector2(1, 0.5f);
            }
            else
            {
                nextButtonTransform.SetParent(rightPanel);
                nextButtonTransform.anchorMax = nextButtonTransform.anchorMin = new Vector2(0, 0.5f);
            }
            // The previous button goes to the left panel's right edge.
            prevButtonTransform.anchorMax = prevButtonTransform.anchorMin = new Vector2(1, 0.5f);
            prevButtonTransform.SetParent(leftPanel);
            nextButtonTransform.anchoredPosition = prevButtonTransform.anchoredPosition = Vector2.zero;

            // Both arrows are hidden in the menu view; they are visible only in the full-photo
            // view.
            prevButtonTransform.gameObject.SetActive(false);
            nextButtonTransform.gameObject.SetActive(false);

            photoCarousel.Pagination.SetActive(false);

            float alpha = 0;
            // The flag is set before the tween so the completion check and a HideMenuItems call
            // during the fade see it. Menu items start at zero opacity and fade to 1 while
            // carousel items fade to 0.
            menu_is_shown = true;
            var tween = DOTween.To(() => alpha, (v) => alpha = v, 1f, 0.5f);
            foreach (var i in menuItems)
            {
                i.gameObject.SetActive(true);
                i.alpha = 0;
            }
            tween.onUpdate += () =>
            {
                foreach (var i in menuItems)
                    i.alpha = alpha;
                foreach (var i in carouselItems)
                    i.alpha = 1 - alpha;
            };
            tween.onComplete += () =>
            {
                // A HideMenuItems call during the fade keeps the carousel items active.
                if (menu_is_shown)
                    foreach (var i in carouselItems)
                        i.gameObject.SetActive(false);
            };
        }

        private void CustomizeCharacteristics()
        {
            // Exhibits without an extended specification, and layouts without a characteristics
            // slot, get no new characteristic views.
            if (currentExhibit.HasExtendedSpecification == false)
                return;

            if (characteristicsContent == null)
                return;

            // Destroy takes effect at the end of the frame, so the old views are still children
            // while the new ones are created.
            foreach (Transform t in characteristicsContent)
                Destroy(t.gameObject);

            // The first two main characteristics are taken, or fewer if the list is shorter, and
            // only those are sorted by weight. For [A, B, C] where B's name contains "скорость",
            // only A and B are kept, and B moves ahead of A (weight 0 against 10).
            foreach (var pair in currentExhibit.MainSpecification.Take(Mathf.Min(2, currentExhibit.MainSpecification.Count)).OrderBy(GetCharacteristicWeight).ToList())
            {
                // Each pair is passed to the prefab creator as a construction argument for its
                // view.
                var view = prefabCreator.Create<CharacteristicsView>(characteristicsPrefab, characteristicsContent, new object[] { pair });
            }
        }

        /// <summary>
        /// A bottom-centre pivot on a top-centre anchor puts the screen's bottom edge on the new
        /// parent's top edge, so the screen extends above the parent. While embedded this way, the
        /// 3D and exhibit-switch buttons are hidden.
        /// </summary>
        public void Attach(Transform new_parent)
        {
            transform.SetParent(new_parent);
            var rect = GetComponent<RectTransform>();
            rect.pivot = new Vector2(0.5f, 0f);
            rect.anchorMax = rect.anchorMin = new Vector2(0.5f, 1f);
            rect.anchoredPosition = new Vector2(0, 0);
            GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
            Disable3DButtons();
        }

        /// <summary>
        /// Also hides the exhibit-switch buttons, which Enable3DButtons shows again.
        /// </summary>
        public void Disable3DButtons()
        {
            foreach (var button in view3DButtons)
                button.gameObject.SetActive(false);
            ChangeExhibitButtons.SetActive(false);
        }

        public void Enable3DButtons()
        {
            foreach (var button in view3DButtons)
                button.gameObject.SetActive(true);
            ChangeExhibitButtons.SetActive(true);
        }

        public void Detach()
        {
            // Only the parent changes; the pivot, anchors and hidden buttons set by Attach stay as
            // they are.
            transform.SetParent(screensService.Root);
        }
    }
}
