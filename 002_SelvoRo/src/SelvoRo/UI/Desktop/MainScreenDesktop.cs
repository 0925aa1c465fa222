/*
 * Main desktop menu. On injection it shows a loading panel and compares the app version with the
 * one reported by the content service, then loads bundles and exhibit data and wires up the menu
 * buttons. If the remote version is missing, the app switches to offline mode and continues. If
 * the versions differ, it shows the update panel and stops, so the buttons get no handlers. Most
 * buttons ignore clicks while the 3D scene is busy.
 */
using System;
using System.Threading.Tasks;
using DG.Tweening;
using SelvoRo.Exhibits;
using SelvoRo.Localization;
using SelvoRo.Utils;
using UnityEngine;
using UnityEngine.UI;
using SelvoRo.Content;
using SelvoRo.Desktop;
using Zenject;
using UnityEngine.Events;
using Src.UI.Screens.Desktop;

namespace SelvoRo.UI.Desktop
{
	public class MainScreenDesktop : BaseScreen
	{
		[SerializeField] private string archiveDocsRuUrl;
		[SerializeField] private string archiveDocsEnUrl;
		[SerializeField] private GameObject loadingPanel;
		[SerializeField] private GameObject updateVersionPanel;
		[SerializeField] private ExternalWebView externalWebView;
		[SerializeField] private SceneTrain3D scene;
		[SerializeField] private SettingsPanel settingsPanel;
		[SerializeField] private PanelBlur infoScreen;
		[SerializeField] private RectTransform buttonsLayout;
		[SerializeField] private Button museum360Button;
		[SerializeField] private Button exhibitsButton;
		[SerializeField] private Button expo3DButton;
		[SerializeField] private Button archiveButton;
		[SerializeField] private Button infoButton;

		private ScreensService screensService;
		private LocalizationService localizationService;
		private ContentService contentService;


		private void Awake()
		{
			PrepareButtonsAnimation();
		}

		/// <summary>
		/// Punches each button in turn for 0.25 s, so the five take 1.25 s, then waits 5 s. The
		/// whole 6.25 s sequence repeats forever.
		/// </summary>
		private void PrepareButtonsAnimation()
		{
			var time = 0.25f; 
			DOTween.Sequence()
				.Append(museum360Button.transform.DOPunchScale(Vector3.one * 0.1f, time, 0, 0))
				.Append(exhibitsButton.transform.DOPunchScale(Vector3.one * 0.1f, time, 0, 0))
				.Append(expo3DButton.transform.DOPunchScale(Vector3.one * 0.1f, time, 0, 0))
				.Append(archiveButton.transform.DOPunchScale(Vector3.one * 0.1f, time, 0, 0))
				.Append(infoButton.transform.DOPunchScale(Vector3.one * 0.1f, time, 0, 0))
				.SetLoops(-1)
				.AppendInterval(5)
				.Play();
		}

		/// <summary>
		/// A launch argument for the current language overrides the serialized URL. Any language
		/// code other than "ru" falls back to the English URL, so "de" gets archiveDocsEnUrl.
		/// </summary>
		private string GetCurrentUrl()
		{
			string ruOverrideUrlParameter = "--overrideRuArchiveDocsUrl";
			string enOverrideUrlParameter = "--overrideEnArchiveDocsUrl";
			if (localizationService.CurrentLocalization.Code == "ru" && Arguments.Data.ContainsKey(ruOverrideUrlParameter))
			{
				return Arguments.Data[ruOverrideUrlParameter];
			}
			else if (localizationService.CurrentLocalization.Code == "en" && Arguments.Data.ContainsKey(enOverrideUrlParameter)) 
			{
				return Arguments.Data[enOverrideUrlParameter];
			}
			
			return localizationService.CurrentLocalization.Code == "ru"
				? archiveDocsRuUrl
				: archiveDocsEnUrl;
		}

		private void ShowArchiveDocs()
		{
			if (scene.IsBusy) return;

			var currentUrl = GetCurrentUrl();

			externalWebView.Show(currentUrl, localizationService.CurrentLocalization.Code);
		}
		
		protected override Task PreShow()
		{
			return Task.CompletedTask;
		}

		private void Start()
		{
			LayoutRebuilder.ForceRebuildLayoutImmediate(buttonsLayout);
			// The handler returns true, so the quit goes ahead after the bundles are
			// deinitialized.
			Application.wantsToQuit += ApplicationOnWantsToQuit;
		}

		private bool ApplicationOnWantsToQuit()
		{
			TrainsBundle.Deinitalize();
			return true;
		}

		/// <summary>
		/// This is async void and InitializeExhibits is not awaited. The buttons therefore get
		/// their handlers as soon as InitializeExhibits reaches its first await, while the loading
		/// panel is still visible.
		/// </summary>
		[Inject]
		public async void Construct(ScreensService screensService, ExhibitsService exhibitsService,
			LocalizationService localizationService, ContentService contentService)
		{
			loadingPanel.SetActive(true);
			this.screensService = screensService;
			this.localizationService = localizationService;
			this.contentService = contentService;

			var isProperVersion = await IsProperVersion();
			// Null means the actual version could not be fetched. The app then runs in offline
			// mode and still loads.
			if (!isProperVersion.HasValue)
			{
				TrainsBundle.OfflineMode = true;
			}
			else if (!isProperVersion.Value)
			{
				updateVersionPanel.SetActive(true);
				return;
			}

			InitializeExhibits(exhibitsService);
			InitializeButtons();
		}

		/// <summary>
		/// Uses exact string comparison, so "1.2" and "1.2.0" count as different versions.
		/// </summary>
		private async Task<bool?> IsProperVersion()
		{
			var actualVersion = await contentService.GetActualVersion();
			if (actualVersion == null)
			{
				Logger.Log(this, $"Cannot retrieve actual version");
				return null;
			}

			var currentVersion = Application.version;
			Logger.Log(this, $"Actual version: {actualVersion}");
			Logger.Log(this, $"Current version: {currentVersion}");

			return actualVersion == currentVersion;
		}

		/// <summary>
		/// The loading panel is hidden only after bundle setup and both exhibit updates finish. If
		/// any step throws, the panel stays visible.
		/// </summary>
		private async void InitializeExhibits(ExhibitsService exhibitsService)
		{
			Logger.Log(this, $"Initializing bundles");
			await TrainsBundle.Initialize(localizationService.CurrentLocalization.Endpoint.S3Credentials);

			Logger.Log(this, "Updaing exhibits short info");
			await exhibitsService.UpdateExhibitsShortInfo();

			Logger.Log(this, "Updating exhibits full info");
			await exhibitsService.UpdateExhibitsFullInfo();

			Logger.Log(this, "Exhibits initialized");

			loadingPanel.SetActive(false);
		}
		
		private void InitializeButtons()
		{
			museum360Button.onClick.AddListener(() =>
			{
				if (scene.IsBusy) return;

				OutOfMuseumScreen.IsFromMainMenu = true;
				screensService.GoTo<OutOfMuseumScreen>();
			});

			exhibitsButton.onClick.AddListener(() =>
			{
				if (scene.IsBusy) return;

				screensService.GoTo<TrainListScreen>();
			});
			archiveButton.onClick.AddListener(ShowArchiveDocs);
			expo3DButton.onClick.AddListener(() =>
			{
				if (scene.IsBusy) return;

				screensService.GoTo<Train3DViewScreen>();
			});
			infoButton.onClick.AddListener(infoScreen.Show);
		}

		/// <summary>
		/// An open info screen is hidden instead of closing this screen, and false reports that the
		/// close did not happen.
		/// </summary>
		public override bool Close()
		{
			if (infoScreen.gameObject.activeSelf)
			{
				infoScreen.Hide();
				return false;
			}

			return true;
		}

		private void Update()
		{
			// Ctrl+Shift+S toggles the settings panel. GetKeyDown on S makes it fire once per
			// press, not on every frame the key is held.
			if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.S))
			{
				settingsPanel.gameObject.SetActive(!settingsPanel.gameObject.activeSelf);
			}
		}
	}
}
