/*
 * Desktop panorama screen with a minimap. On show it initializes the tour, brings the VR camera
 * forward and activates the map camera; on hide it undoes those steps. Pointer positions on the
 * minimap image become rays from the map camera, and a short click on a panorama location point
 * taps that point. Points of interest added by the tour manager get tap handlers. The minimap
 * animates between a small and a large size, and the map camera height follows.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DG.Tweening;
using SelvoRo.Exhibits;
using SelvoRo.Maps;
using SelvoRo.Utils;
using SelvoRo.VR;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace SelvoRo.UI.Desktop
{
	public class Screen360Desktop : BaseScreen
	{
		[SerializeField] private RenderTexture mapRenderTexture;
		[SerializeField] private Button backButton;
		[SerializeField] private POIInfoPanel infoPanel;
		[SerializeField] private RectTransform miniMap;
		[SerializeField] private RectTransform mapTexture;
		[SerializeField] private Image miniMapButton;
		[SerializeField] private Sprite rollUpIcon;
		[SerializeField] private Sprite rollDownIcon;

		private ScreensService screensService;
		private MapCameraController mapCameraController;
		private AppMapController appMapController;
		private MapsService mapsService;
		private VRTourManager vrTourManager;
		private VRCameraController vrCameraController;

		private const float SMALL_MINIMAP_SIZE = 424f;
		private const float BIG_MINIMAP_SIZE = 724f;
		/// <summary>
		/// Used to turn a normalized position on the minimap image into a map camera screen point.
		/// For rays to hit what is shown, these must match the camera's pixel size.
		/// </summary>
		private const float RENDER_TEXTURE_WIDTH = 1024f;
		private const float RENDER_TEXTURE_HIGTH = 1024f;
		private const float ZOOMOUT_MAP_CAMERA_CONTROLLER_HEIGHT = 85f;
		private const float ZOOMIN_MAP_CAMERA_CONTROLLER_HEIGHT = 45f;

		private float initVrCameraDepth;
		private bool is_minimap_busy = false;
		private bool is_minimap_rolled = false;
		private Vector3 last_pointer_down_position;
		private InfoPointObjectBase selectedPoi;
		/// <summary>
		/// Static flag read by PreShow to choose between loading a panorama and re-showing the
		/// active points. Hide resets it to false.
		/// </summary>
		public static bool IsFromMainMenu = false;
		private bool is_touch_over_ui = false;

		private readonly Dictionary<InfoPointObjectBase, List<IDisposable>> currentPoiSubscriptions =
			new Dictionary<InfoPointObjectBase, List<IDisposable>>();

		[Inject]
		public void Construct(ScreensService screensService, MapCameraController mapCameraController,
			AppMapController appMapController, MapsService mapsService,
			VRTourManager vrTourManager, VRCameraController vrCameraController, ExhibitsService exhibitsService)
		{
			this.screensService = screensService;
			this.mapCameraController = mapCameraController;
			this.appMapController = appMapController;
			this.mapsService = mapsService;
			this.vrTourManager = vrTourManager;
			this.vrCameraController = vrCameraController;

			vrTourManager.OnPoiAdded.AddListener(SetupPoi);
			vrTourManager.OnPoiRemoved.AddListener(UnsubscribePoi);

			vrTourManager.OnActiveArrowChanged.AddListener(_ =>
			{
				if (infoPanel.IsOpened)
					infoPanel.ClosePanel(true);
			});

			// Relies on selectedPoi being set. Calling OnTapPoi with it again flips every other
			// point back to its previous visibility, and then the selection is cleared.
			infoPanel.OnClose.AddListener(() =>
			{
				mapCameraController.AllowUserInput = true;
				selectedPoi.ChangeSpriteToUsual();
				OnTapPoi(selectedPoi);
				selectedPoi = null;
			});

			InitializeButtons();
		}

		private void InitializeButtons()
		{
			backButton.onClick.AddListener(() => { screensService.GoTo<MainScreenDesktop>(); });
		}

		protected override async Task PreShow()
		{
			await vrTourManager.Initialize();

			RollDownMiniMap();

			vrCameraController.enabled = true;
			vrCameraController.VRCamera.enabled = true;
			// Saves the previous depth so Hide can restore it. Depth 1 draws the VR camera over
			// cameras with a lower depth.
			initVrCameraDepth = vrCameraController.VRCamera.depth;
			vrCameraController.VRCamera.depth = 1;

			mapCameraController.gameObject.SetActive(true);
			mapCameraController.AllowUserInput = true;
			mapCameraController.Height = ZOOMIN_MAP_CAMERA_CONTROLLER_HEIGHT;
			
			if (IsFromMainMenu)
			{
				await vrTourManager.SetPanorama(null, 90f, 1);
			}
			else
			{
				vrTourManager.ShowActivePois();
			}

			vrTourManager.ShowFlipSphera();

			appMapController.Show();
			appMapController.IsUserMarkerVisible = false;

		}

		public override async Task Hide()
		{
			vrCameraController.VRCamera.depth = initVrCameraDepth;
			vrCameraController.ControlDrag(false);
			// stop panorama movement before turing off to not show black screen for 1 frame
			vrCameraController.VRCamera.enabled = false;
			vrCameraController.enabled = false;
			mapCameraController.gameObject.SetActive(false);
			IsFromMainMenu = false;
			appMapController.IsUserMarkerVisible = true;
			appMapController.Hide();
			vrTourManager.HideFlipSphera();
			vrTourManager.HideActivePois();

			await base.Hide();
		}

		/// <summary>
		/// Subtracts the image's world position and divides by its world scale. This gives a
		/// position relative to the pivot in the rect's own units, which is what rect.Contains
		/// expects, and treats world position as screen pixels. Example: pointer (600, 400), image
		/// at (500, 300) and scale 0.5 give (200, 200).
		/// </summary>
		private Vector2 ScreenToRectPos(Vector2 pointerPosition)
		{
			var pos = pointerPosition -
			          new Vector2(mapTexture.position.x, mapTexture.position.y);
			pos = new Vector2(pos.x / mapTexture.lossyScale.x, pos.y / mapTexture.lossyScale.y);
			return pos;
		}

		public override bool Close()
		{
			if (infoPanel.IsOpened)
			{
				infoPanel.ClosePanel();
				return false;
			}

			return true;
		}

		private void Update()
		{
			if (!mapCameraController.AllowUserInput)
				return;

			// With one touch, the map click runs every frame and the click test inside it acts on
			// the Ended phase. The down position is recorded only when the touch begins over UI.
			if (Input.touchCount == 1)
			{
				if (Input.touches[0].phase == TouchPhase.Began)
				{
					if(UnityUtils.IsPointerOnUI(Input.touches[0].position))
					{
						last_pointer_down_position = Input.touches[0].position;
						is_touch_over_ui = true;
					}
				}

				if (Input.touches[0].phase == TouchPhase.Ended)
				{
					is_touch_over_ui = false;
				}

				ProcessMapClick(Input.touches[0].position);
			}
			else if (Input.GetMouseButtonUp(0))
			{
				ProcessMapClick(Input.mousePosition);
			}
			else if (Input.GetMouseButtonDown(0))
			{
				last_pointer_down_position = Input.mousePosition;
			}
		}

		private void ProcessMapClick(Vector2 pointerPosition)
		{
			// While a touch that began over UI is active, the panorama camera controller is
			// disabled, so dragging on the minimap does not turn the view.
			vrCameraController.enabled = !is_touch_over_ui;
			var inRect = ScreenToRectPos(pointerPosition);
			// A pointer outside the map would be clamped to its edge, so it taps nothing.
			if (!mapTexture.GetComponent<RectTransform>().rect.Contains(inRect))
				return;
			// Example: a pointer at the image's centre normalizes to (0.5, 0.5) and becomes map
			// camera point (512, 512).
			var normalized = Rect.PointToNormalized(mapTexture.GetComponent<RectTransform>().rect, inRect);
			float x = RENDER_TEXTURE_WIDTH * normalized.x;
			float y = RENDER_TEXTURE_HIGTH * normalized.y;
			var pos = new Vector2(x, y);
			var ray = mapCameraController.Camera.ScreenPointToRay(pos);
			
			int layerMask = vrTourManager.GetMaskLayerForMap();

			
			if (Physics.Raycast(ray, out var hit, Mathf.Infinity, layerMask))
			{
				PanoramaLocationPoint panoramaLocationPoint = hit.collider.gameObject.GetComponent<PanoramaLocationPoint>();
				// A click is a release within 20 pixels of the down position. Down at (100, 100)
				// and up at (110, 112) are about 15.6 apart, so that counts. With no touches, the
				// mouse is tested the same way on button up.
				var isClicked = Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Ended &&
				                (Input.touches[0].position - (Vector2)last_pointer_down_position).magnitude < 20;
				if (Input.touchCount == 0)
				{
					if ((Input.mousePosition - last_pointer_down_position).magnitude < 20)
					{
						isClicked = Input.GetMouseButtonUp(0);
					}
				}

				if (isClicked)
				{
					if (panoramaLocationPoint != null)
					{
						panoramaLocationPoint.TapLocationPoint();
					}
				}
			}
		}

		/// <summary>
		/// Throws if the point was never passed to SetupPoi, because the dictionary indexer is used
		/// directly.
		/// </summary>
		private void UnsubscribePoi(InfoPointObjectBase poi)
		{
			foreach (var disposable in currentPoiSubscriptions[poi])
			{
				disposable.Dispose();
			}

			currentPoiSubscriptions[poi].Clear();
			currentPoiSubscriptions.Remove(poi);
		}

		/// <summary>
		/// Adding a point already in the dictionary throws. Main points get no open handler, so
		/// they never open the info panel.
		/// </summary>
		private void SetupPoi(InfoPointObjectBase poi)
		{
			currentPoiSubscriptions.Add(poi, new List<IDisposable>());

			poi.OnTapInfoPointObject.AddListener(OnTapPoi);
			poi.OnTapMainPOIlabel.AddListener(() => { OpenExhibit(poi); });
			if (poi.PoiType != POIType.MainPoint)
			{
				poi.OnTapOpen.AddListener((info) =>
				{
					mapCameraController.AllowUserInput = false;
					infoPanel.OpenPanel(info);
				});
			}
			
		}

		/// <summary>
		/// Flips the active state of every point except the target, so two calls restore the
		/// original visibility. The target is kept for the info panel's close handler.
		/// </summary>
		private void OnTapPoi(InfoPointObjectBase targetPoi)
		{
			selectedPoi = targetPoi;
			foreach (var vrPointObject in vrTourManager.VrPois)
			{
				if (vrPointObject != targetPoi)
				{
					var setState = !vrPointObject.gameObject.activeSelf;
					vrPointObject.IsPoiMarkerVisible = setState;
					vrPointObject.gameObject.SetActive(setState);
					vrPointObject.ControlAnimation(setState);
				}
			}
		}

		private void OpenExhibit(InfoPointObjectBase poi)
		{
			screensService.GoTo<TrainInfoScreen>();
		}

		public void RollUpMinimap()
		{
			// Ignored if the map is already large or an animation is running, so two size tweens
			// never overlap.
			if (is_minimap_rolled)
				return;

			if (is_minimap_busy)
				return;

			is_minimap_busy = true;
			is_minimap_rolled = true;

			// A tween drives alpha from 0 to 1 over 0.5 s. At alpha 0.5 the map is 574 square and
			// the camera height is 65.
			float alpha = 0f;
			var size_start = new Vector2(SMALL_MINIMAP_SIZE, SMALL_MINIMAP_SIZE);
			var size_end = new Vector2(BIG_MINIMAP_SIZE, BIG_MINIMAP_SIZE);

			DOTween.To(
				() => alpha,
				v => alpha = v,
				1f,
				0.5f
			).OnUpdate(() =>
			{
				miniMap.sizeDelta = Vector2.Lerp(size_start, size_end, alpha);
				mapCameraController.Height = Mathf.Lerp(ZOOMIN_MAP_CAMERA_CONTROLLER_HEIGHT, ZOOMOUT_MAP_CAMERA_CONTROLLER_HEIGHT, alpha);
			}).OnComplete(() =>
			{
				is_minimap_busy = false;
				miniMapButton.sprite = rollDownIcon;
				// Map selection is enabled only once the large map is fully shown.
				mapsService.IsSelectionAllowed = true;
			});
		}

		public void RollDownMiniMap()
		{
			if (!is_minimap_rolled)
				return;

			if (is_minimap_busy)
				return;

			is_minimap_busy = true;
			is_minimap_rolled = false;
			// Selection is turned off when rolling down starts, before the animation ends.
			mapsService.IsSelectionAllowed = false;
			float alpha = 0f;
			var size_start = new Vector2(BIG_MINIMAP_SIZE, BIG_MINIMAP_SIZE);
			var size_end = new Vector2(SMALL_MINIMAP_SIZE, SMALL_MINIMAP_SIZE);

			DOTween.To(
				() => alpha,
				v => alpha = v,
				1f,
				0.5f
			).OnUpdate(() =>
			{
				miniMap.sizeDelta = Vector2.Lerp(size_start, size_end, alpha);
				mapCameraController.Height = Mathf.Lerp(ZOOMOUT_MAP_CAMERA_CONTROLLER_HEIGHT, ZOOMIN_MAP_CAMERA_CONTROLLER_HEIGHT, alpha);
			}).OnComplete(() =>
			{
			    is_minimap_busy = false;
			    miniMapButton.sprite = rollUpIcon;
			});
		}

		/// <summary>
		/// Does nothing during an animation; otherwise it rolls the map to the other size.
		/// </summary>
		public void ToggleMinimap()
		{
			if (is_minimap_busy)
				return;

			if (is_minimap_rolled)
			{
				RollDownMiniMap();
				return;
			}

			RollUpMinimap();
			return;
		}
	}
}
