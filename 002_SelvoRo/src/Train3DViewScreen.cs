/*
 * Shows the current exhibit's 3D model in a scene instantiated once at injection, together with
 * its name, type and up to two characteristics, and lets the user step through every exhibit that
 * has a 3D model. PreShow sets control visibility from the settings and the previous screen, fills
 * everything through UpdateAll, then shows a TrainInfoScreen attached to the top slider; Hide
 * deactivates both again. UpdateAll is the shared refresh for show, next, previous and list
 * selection, and falls back to a remembered or default exhibit id. Close peels back one open layer
 * per call.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SelvoRo.Exhibits;
using SelvoRo.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

public class Train3DViewScreen : BaseScreen
{
    /// <summary>
    /// Used when nothing has been shown yet and the current exhibit lacks a scene object name.
    /// </summary>
    [SerializeField] private int DefaultExhibitId = 104;

    [SerializeField] private AssetLoadingPanel AssetLoadingPanel;

    [SerializeField] private Image Blur;

    public Screen3DTopSlider topSlider;

    [SerializeField] private TMPro.TMP_Text Title;

    [SerializeField] private TMPro.TMP_Text TypeText;

    [SerializeField] private SceneTrain3D scenePrefab;

    [SerializeField] private GameObject characteristicsContainer;

    [SerializeField] private TrainCharacteristicsScreen extendedCharacteristicsPanel;

    [SerializeField] private CharacteristicsView characteristicsView1;
    [SerializeField] private CharacteristicsView characteristicsView2;

    [SerializeField] private Exp3DList exp3DList;

    [SerializeField] private Button backButton;

    [SerializeField] private Button closeButton;

    [SerializeField] private Button nextButton;

    [SerializeField] private Button prevButton;


    [SerializeField] private Button listButton;

    [SerializeField] private Button toggleUIButton;

    [SerializeField] private Button characteristicsButton;

    [SerializeField] private Scene3DUserInputRect inputRect;

    [SerializeField] private Sprite UIShownSprite;

    [SerializeField] private Sprite UIHiddenSprite;

    [SerializeField] private GameObject[] UIItems;

    private ScreensService screensService;

    private ExhibitsService exhibitsService;
    private SceneTrain3D scene;

    private TrainInfoScreen attached_screen;
    /// <summary>
    /// -1 marks that no exhibit has been shown on this screen yet.
    /// </summary>
    private int lastExhibitId = -1;

    private bool is_ui_shown = true;

    /// <summary>
    /// Rebuilt on every access. A Position2 of 0 sorts after all others, so positions 3, 0, 1 give
    /// the order 1, 3, 0.
    /// </summary>
    private List<SelvoRo.Exhibits.Exhibit> exhibits3D =>
        exhibitsService.Exhibits.Values.Where(v => v.Has3DModel).OrderBy(e => e.Position2 == 0 ? 100000 : e.Position2).ToList();

    [Inject]
    public void Construct(ScreensService screensService, ExhibitsService exhibitsService,
        SelvoRo.VR.VRTourManager vrTourManager)
    {
        this.screensService = screensService;
        this.exhibitsService = exhibitsService;

        // Runs at injection, so the scene exists before any button click or PreShow can use it.
        InitButtons();
        InitScene();
    }

    private void InitButtons()
    {
        backButton.onClick.AddListener(CloseButtonClick);
        closeButton.onClick.AddListener(CloseButtonClick);
        nextButton.onClick.AddListener(NextTrain);
        prevButton.onClick.AddListener(PrevTrain);
        toggleUIButton.onClick.AddListener(ToggleUI);
        listButton.onClick.AddListener(ShowExp3DList);
        characteristicsButton.onClick.AddListener(() =>
        {
            extendedCharacteristicsPanel.GetComponent<PanelBlur>().Show();
            extendedCharacteristicsPanel.Show();
        });

        exp3DList.OnChanged.AddListener(UpdateAll);
        topSlider.OnComplete.AddListener(ShowAttachedScreen);
    }


    private void CloseButtonClick()
    {
        if (scene.IsBusy) return;
        // The attached info screen is hidden unless the screen being returned to is itself a
        // TrainInfoScreen.
        if (screensService.GetPreviousScreen().GetComponent<TrainInfoScreen>() == null)
        {
            attached_screen.gameObject.SetActive(false);
        }

        screensService.GoToPreviousScreen();
    }

    /// <summary>
    /// Each call closes one layer, in this order: extended characteristics, then the 3D list, then
    /// the visible UI. Only when all are gone does it return true.
    /// </summary>
    public override bool Close()
    {
        if (extendedCharacteristicsPanel.gameObject.activeSelf)
        {
            extendedCharacteristicsPanel.GetComponent<PanelBlur>().Hide();

            extendedCharacteristicsPanel.Hide();
            return false;
        }
        else if (exp3DList.gameObject.activeSelf)
        {
            exp3DList.GetComponent<PanelBlur>().Hide();
            exp3DList.Hide();
            return false;
        }
        else if (is_ui_shown)
        {
            ToggleUI();
            return false;
        }
        else
        {
            return true;
        }
    }

    private async void ShowAttachedScreen()
    {
        await screensService.GoTo<TrainInfoScreen>(false);
    }

    private void InitScene()
    {
        // Spawned once at the world origin, with its rotation settings fixed here.
        scene = Instantiate(scenePrefab, Vector3.zero, Quaternion.identity);
        inputRect.scene = scene;
        scene.InfiniteRotation = true;
        scene.RotationSpeed = 4.0f;
        scene.PauseTime = 2.0f;
        scene.AssetLoadingPanel = AssetLoadingPanel;
    }

    protected override async Task PreShow()
    {
        topSlider.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        foreach (var item in UIItems)
        {
            // Items show only when arriving from the desktop main screen; the settings lines below
            // then set the slider and characteristics container directly.
            item.SetActive(screensService.GetPreviousScreen() is SelvoRo.UI.Desktop.MainScreenDesktop);
        }

        topSlider.gameObject.SetActive(Settings.Get<bool>("show3DSlider"));
        characteristicsContainer.gameObject.SetActive(Settings.Get<bool>("show3DCharacteristics"));
        backButton.gameObject.SetActive(screensService.GetPreviousScreen() is SelvoRo.UI.Desktop.MainScreenDesktop);
        closeButton.gameObject.SetActive(!(screensService.GetPreviousScreen() is SelvoRo.UI.Desktop.MainScreenDesktop));
        // After the settings, so that UpdateCharacteristics hides a container with nothing to show.
        UpdateAll();

        // Awaited last, so the attached screen gets the slider transform only after the content is
        // filled.
        attached_screen = await screensService.ShowScreen<TrainInfoScreen>();
        attached_screen.Attach(topSlider.transform);
    }

    private void UpdateAll()
    {
        // Falls back when there is no current exhibit or it has no scene object name. It uses the
        // last shown id, or DefaultExhibitId on the first show, so with the field's default -1
        // becomes 104.
        if (exhibitsService.CurrentExhibit == null || string.IsNullOrEmpty(exhibitsService.CurrentExhibit.ArPlane.GameObjectName))
        {
            if (lastExhibitId == -1) lastExhibitId = DefaultExhibitId;
            exhibitsService.SetCurrentTrainInfoById(lastExhibitId);
        }

        UpdateTrain();

        UpdateTitle();

        UpdateCharacteristics();

        // Remembered for the fallback above on the next refresh.
        lastExhibitId = exhibitsService.CurrentExhibit.Id;
    }

    public override async Task Hide()
    {
        await base.Hide();
        // The scene is turned off here and back on by UpdateTrain.
        scene.gameObject.SetActive(false);
        attached_screen.Detach();
        attached_screen.gameObject.SetActive(false);
    }

    private void NextTrain()
    {
        if (scene.IsBusy) return;
        // Wraps past the end: with 5 exhibits and the current at index 4, index 5 becomes 0. A
        // current exhibit not in the list gives -1 + 1, so the first.
        var index = exhibits3D.IndexOf(exhibitsService.CurrentExhibit) + 1;
        if (index >= exhibits3D.Count) index = 0;
        exhibitsService.SetCurrentTrainInfoById(exhibits3D[index].Id);
        if (attached_screen != null)
        {
            attached_screen.UpdateExhibitInfo();
        }

        UpdateAll();
    }

    private void PrevTrain()
    {
        if (scene.IsBusy) return;
        // Wraps before the start: index 0 gives -1, which becomes the last index. A current
        // exhibit not in the list gives -2, also the last.
        var index = exhibits3D.IndexOf(exhibitsService.CurrentExhibit) - 1;
        if (index < 0) index = exhibits3D.Count - 1;
        exhibitsService.SetCurrentTrainInfoById(exhibits3D[index].Id);

        if (attached_screen != null)
        {
            attached_screen.UpdateExhibitInfo();
        }

        UpdateAll();
    }

    private void UpdateTrain()
    {
        scene.gameObject.SetActive(true);
        // ChangeTrain receives the object name upper-cased.
        var GoName = exhibitsService.CurrentExhibit.ArPlane.GameObjectName.ToUpper();
        scene.ChangeTrain(GoName);
    }

    private void UpdateTitle()
    {
        var exhibit = exhibitsService.CurrentExhibit;
        Title.text = exhibit.Name;
        TypeText.text = exhibit.Type;
    }

    /// <summary>
    /// Hiding turns every item off. Showing restores the slider only when its setting is on and the
    /// previous screen's name contains MainScreen, then re-attaches the info screen to it. The
    /// characteristics container follows its setting, and all other items turn on.
    /// </summary>
    public void ToggleUI()
    {
        if (is_ui_shown)
        {
            is_ui_shown = false;
            toggleUIButton.GetComponent<Image>().sprite = UIHiddenSprite;
            foreach (var item in UIItems)
            {
                item.SetActive(false);
            }
        }
        else
        {
            is_ui_shown = true;
            toggleUIButton.GetComponent<Image>().sprite = UIShownSprite;
            foreach (var item in UIItems)
            {
                if (item == topSlider.gameObject)
                {
                    item.gameObject.SetActive(Settings.Get<bool>("show3DSlider") && screensService.GetPreviousScreen().name.Contains("MainScreen"));
                    if (item.gameObject.activeSelf)
                    {
                        attached_screen.Attach(item.transform);
                    }
                }
                else if (item == characteristicsContainer)
                {
                    item.gameObject.SetActive(Settings.Get<bool>("show3DCharacteristics"));
                }
                else
                {
                    item.SetActive(true);
                }
            }
        }
    }

    private void UpdateCharacteristics()
    {
        var exhibit = exhibitsService.CurrentExhibit;
        if (exhibit.MainSpecification == null)
        {
            characteristicsContainer.SetActive(false);
            return;
        }

        // Takes the first two entries in stored order and only then sorts them by weight. So with
        // A, B, C where B weighs less than A, the views show B then A, and C never appears.
        var charactiristics = exhibit.MainSpecification.Take(Mathf.Min(2, exhibit.MainSpecification.Count)).OrderBy(TrainInfoScreen.GetCharacteristicWeight)
            .ToList();

        characteristicsContainer.SetActive(charactiristics.Count != 0 && Settings.Get<bool>("show3DCharacteristics"));

        // With no entries, the two views keep their previous data.
        if (charactiristics.Count > 0)
        {
            characteristicsView1.UpdateFromData(charactiristics[0]);
            if (charactiristics.Count == 1)
            {
                characteristicsView2.gameObject.SetActive(false);
            }
            else
            {
                characteristicsView2.gameObject.SetActive(true);
                characteristicsView2.UpdateFromData(charactiristics[1]);
            }
        }
    }

    private void ShowExp3DList()
    {
        if (scene.IsBusy) return;
        exp3DList.GetComponent<PanelBlur>().Show();
        exp3DList.Show();
    }

    /// <summary>
    /// Alpha 0 gives white and size 0, alpha 1 gives the fixed initial colour and size 4, and 0.5
    /// gives their midpoint with size 2.
    /// </summary>
    private void SetBlur(float alpha)
    {
        var initial_color = new Color(97 / 255f, 115 / 255f, 130 / 255f);
        Blur.material.SetColor("_Color", Color.Lerp(Color.white, initial_color, alpha));
        Blur.material.SetFloat("_Size", alpha * 4f);
    }
}
