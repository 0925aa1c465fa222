/*
 * Drives the desktop panorama tour screen: a draggable round minimap of panorama points and the
 * links between them, a marker for the viewer, and the point-of-interest info panel. On show it
 * awaits the tour manager, builds the map once, picks the panorama to start from and raises the VR
 * camera above other cameras; Hide undoes those camera and map changes. Each frame, touch or mouse
 * drags inside the circular mask move the map camera within fixed bounds, the points layer shifts
 * to follow it, and the marker turns with the VR camera's yaw. The size button and camera moves
 * share one DOTween sequence that switches between a small and a big map.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DG.Tweening;
using SelvoRo.Common;
using SelvoRo.Excursions;
using SelvoRo.Exhibits;
using SelvoRo.UI;
using SelvoRo.UI.Desktop;
using SelvoRo.VR;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace Src.UI.Screens.Desktop
{
    public class OutOfMuseumScreen : BaseScreen
    {
        private PrefabCreator prefabCreator;
        /// <summary>
        /// Map button for each panorama, filled once by ShowLocationPoints; Add throws if a
        /// panorama repeats.
        /// </summary>
        private readonly Dictionary<VRUnit, LocationPointWithExhibit> locationPoints = new Dictionary<VRUnit, LocationPointWithExhibit>();
        /// <summary>
        /// Anchored map position of each panorama id, used to find where link lines start and end.
        /// </summary>
        private readonly Dictionary<string, Vector2> locationPointsPositions = new Dictionary<string, Vector2>();
        /// <summary>
        /// Each link line is stored under both id orders ("A"+"B" and "B"+"A"), so a two-way link
        /// draws only one line.
        /// </summary>
        private readonly Dictionary<string, GameObject> lines = new Dictionary<string, GameObject>();
        private ExhibitsService exhibitsService;
        private AppMapController appMapController;
        private MapCamera mapCamera;
        private VRCameraController vrCameraController;
        private VRTourManager vrTourManager;
        private ScreensService screensService;
        /// <summary>
        /// Scale of the map layers in the small state; maximum is the scale in the big state.
        /// </summary>
        private float minimum = 8.2f;
        private float maximum = 7.4f;
        [SerializeField] private RectTransform locationPointsHolder;
        [SerializeField] private LocationPointWithExhibit locationPointWithExhibit;
        [SerializeField] private LocationPointWithoutExhibit locationPointWithoutExhibit;
        [SerializeField] private RectTransform linePrefab;
        [SerializeField] private MapUser mapUserPrefab;
        [SerializeField] private RectTransform cameraPositionChecker;
        [SerializeField] private RectTransform mask;
        [SerializeField] private RectTransform miniMap;
        [SerializeField] private Button mapSizeButton;
        [SerializeField] private Sprite rollUpIcon;
        [SerializeField] private Sprite rollDownIcon;
        [SerializeField] private RectTransform cameraPositionCheckerHolder;
        [SerializeField] private POIInfoPanel infoPanel;
        [SerializeField] private Button backButton;
        
        private IDisposable exhibitServiceDisposable;
        private MapUser mapUser;
        private float initialCameraAngle;
        /// <summary>
        /// Drag anchor: screen point where the drag began or was last re-anchored. The touch and
        /// mouse paths both use it, together with cameraPosition.
        /// </summary>
        private Vector3 hitPosition;
        private Vector3 currentPosition;
        private Vector3 cameraPosition;
        /// <summary>
        /// True only while a mouse drag that started inside the mask is under way.
        /// </summary>
        private bool isBegan;

        private const float SMALL_MINIMAP_SIZE = 424f;
        private const float BIG_MINIMAP_SIZE = 724f;

        private bool isMapOpened;

        private const float ZOOMOUT_MAP_CAMERA_CONTROLLER_HEIGHT = 85f;

        private const float ZOOMIN_MAP_CAMERA_CONTROLLER_HEIGHT = 45f;

        /// <summary>
        /// The one running minimap tween; it is killed before a new one is built, so two resize
        /// animations never run at once.
        /// </summary>
        private Sequence sequence;

        /// <summary>
        /// POIs that have been set up; UnsubscribePoi expects every POI it gets to be a key here.
        /// </summary>
        private readonly Dictionary<InfoPointObjectBase,
            List<IDisposable>> currentPoiSubscriptions = new
            Dictionary<InfoPointObjectBase, List<IDisposable>>();

        /// <summary>
        /// Map camera clamp: X stays within ±161 and Z within ±90.
        /// </summary>
        private const int CAMERA_MAX_VERTICAL_BORDER = 161;
        private const int CAMERA_MAX_HORIZONTAL_BORDER = 90;
        /// <summary>
        /// Yaw in degrees used when the first panorama is shown.
        /// </summary>
        private const int FIRST_PANORAMA_ANGLE = 30;
        private InfoPointObjectBase selectedPoi;
        /// <summary>
        /// Set after the first PreShow has built the map, so the points and the marker are created
        /// only once.
        /// </summary>
        private bool screenInit;
        private float initVrCameraDepth;

        /// <summary>
        /// PreShow reads this to reset to the first panorama; Hide clears it.
        /// </summary>
        public static bool IsFromMainMenu = false;

        [Inject]
        public void Construct(PrefabCreator prefabCreator, ExhibitsService exhibitsService, AppMapController appMapController, MapCamera mapCamera, VRCameraController vrCameraController, VRTourManager vrTourManager, ScreensService screensService)
        {
            this.prefabCreator = prefabCreator;
            this.exhibitsService = exhibitsService;
            this.appMapController = appMapController;
            this.mapCamera = mapCamera;
            this.vrCameraController = vrCameraController;
            this.vrTourManager = vrTourManager;
            this.screensService = screensService;

            mapSizeButton.onClick.AddListener(OpenMinimap);

            // On each jump, pans the map camera over the target for 0.3 s and moves the marker
            // there.
            vrTourManager.OnJumpPrepared.AddListener((VRUnit vrUnit) =>
            {
                MoveCameraToPoint(vrUnit, 0.3f);
                SetMapUserPosition(vrUnit);
            });

            vrTourManager.OnPoiAdded.AddListener(SetupPoi);
            vrTourManager.OnPoiRemoved.AddListener(UnsubscribePoi);
            vrTourManager.OnActiveArrowChanged.AddListener((_) =>
            {
                if (infoPanel.IsOpened)
                {
                    infoPanel.ClosePanel(true);
                }
            });

            // Calls OnTapPoi again with the same POI, which toggles the other POIs back to their
            // earlier state, then clears the selection.
            infoPanel.OnClose.AddListener(() =>
            {
                selectedPoi.ChangeSpriteToUsual();
                OnTapPoi(selectedPoi);
                selectedPoi = null;
            });
            
            backButton.onClick.AddListener(GoToMainMenu);
        }

        /// <summary>
        /// Changes screen first and resets the flip sphere only after the transition has finished.
        /// </summary>
        private async void GoToMainMenu()
        {
            await screensService.GoTo<MainScreenDesktop>(true);
            vrTourManager.ResetFlipSphere();
        }

        /// <summary>
        /// The POI must have been passed to SetupPoi before; otherwise the indexer throws
        /// KeyNotFoundException.
        /// </summary>
        private void UnsubscribePoi(InfoPointObjectBase poi)
        {
            foreach (var subscription in currentPoiSubscriptions[poi])
            {
                subscription.Dispose();
            }
            currentPoiSubscriptions[poi].Clear();
            currentPoiSubscriptions.Remove(poi);
        }

        private void SetupPoi(InfoPointObjectBase poi)
        {
            // Dictionary.Add throws if the same POI is set up twice without being removed in
            // between.
            currentPoiSubscriptions.Add(poi, new List<IDisposable>());

            poi.OnTapInfoPointObject.AddListener(OnTapPoi);
            poi.OnTapMainPOIlabel.AddListener(() =>
            {
                OpenExhibit(poi);
            });

            // Only POIs that are not main points open the info panel from their open tap.
            if (poi.PoiType != POIType.MainPoint)
            {
                poi.OnTapOpen.AddListener((ExhibitPOIInfo info) =>
                {
                    infoPanel.OpenPanel(info);
                });
            }
        }

        /// <summary>
        /// Toggles the active state of every other POI and leaves the tapped one as it is. A first
        /// tap hides the rest, and the second call from the panel's close shows them again.
        /// </summary>
        private void OnTapPoi(InfoPointObjectBase targetPoi)
        {
            selectedPoi = targetPoi;
            foreach (var poi in vrTourManager.VrPois)
            {
                if (poi != targetPoi)
                {
                    bool val = !poi.gameObject.activeSelf;
                    poi.IsPoiMarkerVisible = val;
                    poi.gameObject.SetActive(val);
                    poi.ControlAnimation(val);
                }
            }
        }

        private void OpenExhibit(InfoPointObjectBase poi)
        {
            screensService.GoTo<TrainInfoScreen>(true);
        }

        /// <summary>
        /// Input runs first so the camera has moved before MoveMapUnits shifts the layer to match
        /// it. The marker then takes the negated VR camera yaw as its z rotation, which replaces
        /// the angle set in SetMapUserPosition.
        /// </summary>
        private void Update()
        {
            ObserveMap();
            ObserveMapWithMouse();

            MoveMapUnits();

            if (mapUser != null && vrCameraController != null)
            {
                var angles = mapUser.Direction.eulerAngles;
                angles.z = -vrCameraController.VRCamera.transform.eulerAngles.y;
                mapUser.Direction.eulerAngles = angles;
            }
        }

        /// <summary>
        /// The tour manager must finish Initialize before panoramas or points are read.
        /// </summary>
        protected override async Task PreShow()
        {
            await vrTourManager.Initialize();

            if (!screenInit)
            {
                ShowLocationPoints();
                CreateMapUser();
                
                MoveCameraToPoint(vrTourManager.FirstPanoramaVRUnit, 0f);
                
                await ShowFirstPanorama();
                screenInit = true; 
            }
            else if(IsFromMainMenu)
            {
                // Coming back from the main menu resets the view to the first panorama, facing yaw
                // 30.
                MoveCameraToPoint(vrTourManager.FirstPanoramaVRUnit, 0f);
                
                vrCameraController.SetCameraAngle(new Vector3(0, FIRST_PANORAMA_ANGLE, 0));
                await ShowFirstPanorama();
            }
            else
            {
                // A plain return keeps the current panorama and only shows its POIs again.
                vrTourManager.ShowActivePois();
            }
            
            appMapController.Show();
            vrCameraController.enabled = true;
            vrCameraController.VRCamera.enabled = true;

            // The depth is saved on every show because Hide puts it back; depth 1 draws the VR
            // camera over lower-depth cameras.
            initVrCameraDepth = vrCameraController.VRCamera.depth;
            vrCameraController.VRCamera.depth = 1;
            
            vrTourManager.ShowFlipSphera();
        }

        private async Task ShowFirstPanorama()
        {
            // The cast picks the SetPanorama overload that takes a VRUnit instead of the panorama
            // id string.
            await vrTourManager.SetPanorama((VRUnit)null, FIRST_PANORAMA_ANGLE, 1);
        }

        private void MoveMapUnits()
        {
            // Maps the camera's world position (x, z) to map coordinates (z, -x). The checker
            // moves the opposite way, and the points holder follows the checker's world position,
            // so the points scroll under a fixed mask.
            var cameraPosition = new Vector2(mapCamera.uiCameraTransform.position.z, -mapCamera.uiCameraTransform.position.x);
            cameraPositionChecker.anchoredPosition = -cameraPosition;
            locationPointsHolder.position = cameraPositionChecker.transform.position;
        }

        private void CreateMapUser()
        {
            mapUser = prefabCreator.Create<MapUser>(mapUserPrefab, locationPointsHolder);
        }

        private void SetMapUserPosition(VRUnit vrUnit)
        {
            initialCameraAngle = 0;
            // A missing map coordinate or angle falls back to 0.
            mapUser.RectTransform.anchoredPosition = new Vector2(vrUnit.PositionOnMapX.GetValueOrDefault(), vrUnit.PositionOnMapZ.GetValueOrDefault());
            mapUser.Direction.eulerAngles = new Vector3(mapUser.Direction.eulerAngles.x, mapUser.Direction.eulerAngles.y, vrUnit.DivergenceAngleWithGeoposition.GetValueOrDefault());
        }

        private void MoveCameraToPoint(VRUnit vrUnit, float duration = 0.3f)
        {
            // The target is clamped like a drag: PositionOnMapZ 120 becomes 90 and PositionOnMapX
            // -200 becomes -161. The camera height is kept.
            float newZValue = Mathf.Clamp(vrUnit.PositionOnMapZ.GetValueOrDefault(), -CAMERA_MAX_HORIZONTAL_BORDER, CAMERA_MAX_HORIZONTAL_BORDER);
            float newXValue = Mathf.Clamp(vrUnit.PositionOnMapX.GetValueOrDefault(), -CAMERA_MAX_VERTICAL_BORDER, CAMERA_MAX_VERTICAL_BORDER);
            var targetPosition = new Vector3(newXValue, mapCamera.uiCameraTransform.position.y, newZValue);
            if (duration != 0)
            {
                // The tween runs in fixed update; OnKill, which fires on completion or on an early
                // kill, shrinks the map afterwards.
                mapCamera.uiCameraTransform.DOMove(targetPosition, duration).SetUpdate(UpdateType.Fixed).OnKill(HideMinimap);
            }
            else
            {
                // A zero duration snaps the camera into place and shrinks the map at once.
                mapCamera.uiCameraTransform.position = targetPosition;
                HideMinimap();
            }
        }

        private void ShowLocationPoints()
        {
            foreach (var panorama in vrTourManager.AllPanoramas)
            {
                // Panoramas with at least one exhibit id get the exhibit prefab; all others get
                // the plain one.
                var button = prefabCreator.Create<LocationPointWithExhibit>(panorama.ExhibitIDs.Length > 0 ? locationPointWithExhibit : locationPointWithoutExhibit, locationPointsHolder);
                button.RectTransform.anchoredPosition = new Vector2(panorama.PositionOnMapX.GetValueOrDefault(), panorama.PositionOnMapZ.GetValueOrDefault());
                button.SetVRData(panorama);
                button.OnClick.AddListener(ShowPanorama);
                
                locationPoints.Add(panorama, button);
                locationPointsPositions.Add(panorama.PanoramaId, button.RectTransform.anchoredPosition);
            }

            // The whole layer turns -90° only after every point has been placed at its raw map
            // coordinates.
            locationPointsHolder.rotation = Quaternion.Euler(0, 0, -90);
            // Runs last because it looks up every neighbour's position in locationPointsPositions.
            CreateLinesBetweenLocationPoints();
        }

        private void CreateLinesBetweenLocationPoints()
        {
            foreach (var locationPoint in locationPoints)
            {
                var navButtons = locationPoint.Key.NavButtons;
                var nextPanorama = new Dictionary<string, Vector2>();

                foreach (var navButton in navButtons)
                {
                    // Throws if a nav button points to a panorama id that has no location point.
                    var nextPosition = locationPointsPositions[navButton.NextPanoramaID];
                    // A neighbour at exactly (0,0) is replaced with this point's world position.
                    if (nextPosition == Vector2.zero)
                    {
                        nextPosition = locationPoint.Value.transform.position;
                    }

                    // Two nav buttons with the same NextPanoramaID make this Add throw.
                    nextPanorama.Add(navButton.NextPanoramaID, nextPosition);
                }

                foreach (var unit in nextPanorama)
                {
                    // Skips a pair whose line already exists under either key order.
                    if (!lines.ContainsKey(locationPoint.Key.PanoramaId + unit.Key) && !lines.ContainsKey(unit.Key + locationPoint.Key.PanoramaId))
                    {
                        var line =
                            CreateLine(locationPointsPositions[locationPoint.Key.PanoramaId], unit.Value);
                        lines.Add(locationPoint.Key.PanoramaId + unit.Key, line);
                        lines.Add(unit.Key + locationPoint.Key.PanoramaId, line);
                    }
                }
            }
        }

        private GameObject CreateLine(Vector2 firstButton, Vector2 secondButton)
        {
            var rect = prefabCreator.Create<RectTransform>(linePrefab, locationPointsHolder);
            // As the first sibling, the line is drawn beneath the location point buttons.
            rect.transform.SetAsFirstSibling();
            rect.anchoredPosition = (firstButton + secondButton) / 2;
            var direction = firstButton - secondButton;
            // The width is set to the distance between the points and the height to 1, centred on
            // their midpoint.
            rect.sizeDelta = new Vector2(direction.magnitude, 1f);
            rect.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));

            // Angle in degrees plus 90. For points (0,0) and (10,0), direction is (-10,0),
            // atan(0)=0 and ang=90. When dx is 0, y/0 is ±infinity and ang is 180 or 0. It is NaN
            // only when both points coincide (0/0), and then the rotation stays at zero.
            float ang = 180 * Mathf.Atan(direction.y / direction.x) / Mathf.PI + 90;

            if (!float.IsNaN(ang))
            {
                rect.transform.rotation = Quaternion.Euler(new Vector3(0, 0, ang));
            }

            return rect.gameObject;
        }

        private void ShowPanorama(VRUnit vrUnit)
        {
            // Clicks are ignored while the tour manager reports it is busy.
            if (vrTourManager.isBusy)
            {
                return;
            }

            vrTourManager.SetPanorama(vrUnit.PanoramaId);
        }

        private void ObserveMap()
        {
            // Only a single touch pans; two or more touches are ignored.
            if (Input.touchCount == 1)
            {
                // Works only while the touch is within the circular mask's radius.
                if (Vector2.Distance(Input.touches[0].position, mask.position) < mask.rect.width / 2)
                {
                    if (Input.touches[0].phase == TouchPhase.Began)
                    {
                        hitPosition = Input.touches[0].position;
                        cameraPosition = mapCamera.uiCameraTransform.position;
                    }
                    else
                    {
                        currentPosition = Input.touches[0].position;
                        // Both points get the camera height as depth, so ScreenToWorldPoint
                        // projects them onto the same plane. Their difference is negated so the
                        // map follows the finger.
                        currentPosition.z = hitPosition.z = cameraPosition.y;
                        Vector3 direction =
                            (mapCamera.camera.ScreenToWorldPoint(currentPosition) -
                             mapCamera.camera.ScreenToWorldPoint(hitPosition)) * -1;
                        Vector3 position = cameraPosition + direction;
                        position = new Vector3(Mathf.Clamp(position.x, -CAMERA_MAX_VERTICAL_BORDER, CAMERA_MAX_VERTICAL_BORDER),
                            position.y,
                            Mathf.Clamp(position.z, -CAMERA_MAX_HORIZONTAL_BORDER, CAMERA_MAX_HORIZONTAL_BORDER));
                        mapCamera.uiCameraTransform.position = position;

                        // When a clamp is hit, the drag anchor is reset to the current touch and
                        // camera. A move back the other way then acts at once instead of first
                        // undoing the overshoot.
                        if (position.z >= CAMERA_MAX_HORIZONTAL_BORDER || position.z <= -CAMERA_MAX_HORIZONTAL_BORDER)
                        {
                            hitPosition = Input.touches[0].position;
                            cameraPosition = mapCamera.uiCameraTransform.position;
                        }

                        if (position.x <= -CAMERA_MAX_VERTICAL_BORDER || position.x >= CAMERA_MAX_VERTICAL_BORDER)
                        {
                            hitPosition = Input.touches[0].position;
                            cameraPosition = mapCamera.uiCameraTransform.position;
                        }
                    }
                }
            }
        }

        private void ObserveMapWithMouse()
        {
            // Scales screen pixels to a 1080-pixel-high reference. On a 2160-pixel-high screen k
            // is 2, so a 300 px distance counts as 150 against the mask radius.
            var k = Screen.height / 1080f;
            if (Input.GetMouseButtonDown(0))
            {
                if (Vector2.Distance(Input.mousePosition, mask.position) / k < mask.rect.width / 2)
                {
                    hitPosition = Input.mousePosition;
                    cameraPosition = mapCamera.uiCameraTransform.position;
                    isBegan = true;
                }
            }

            // Keeps panning only for a drag that began inside the mask, and only while the cursor
            // stays inside it.
            if (Input.GetMouseButton(0))
            {
                if (Vector2.Distance(Input.mousePosition, mask.position) / k < mask.rect.width / 2 && isBegan)
                {
                    currentPosition = Input.mousePosition;
                    currentPosition.z = hitPosition.z = cameraPosition.y;
                    Vector3 direction =
                        (mapCamera.camera.ScreenToWorldPoint(currentPosition) -
                         mapCamera.camera.ScreenToWorldPoint(hitPosition)) * -1;
                    Vector3 position = cameraPosition + direction;
                    position = new Vector3(Mathf.Clamp(position.x, -CAMERA_MAX_VERTICAL_BORDER, CAMERA_MAX_VERTICAL_BORDER),
                        position.y,
                        Mathf.Clamp(position.z, -CAMERA_MAX_HORIZONTAL_BORDER, CAMERA_MAX_HORIZONTAL_BORDER));
                    mapCamera.uiCameraTransform.position = position;

                    if (position.z >= CAMERA_MAX_HORIZONTAL_BORDER || position.z <= -CAMERA_MAX_HORIZONTAL_BORDER)
                    {
                        hitPosition = Input.mousePosition;
                        cameraPosition = mapCamera.uiCameraTransform.position;
                    }

                    if (position.x <= -CAMERA_MAX_VERTICAL_BORDER || position.x >= CAMERA_MAX_VERTICAL_BORDER)
                    {
                        hitPosition = Input.mousePosition;
                        cameraPosition = mapCamera.uiCameraTransform.position;
                    }

                    // Returns after a pan, so the button-up check below runs only on frames
                    // without a pan.
                    return;
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                isBegan = false;
            }
        }

        private void OpenMinimap()
        {
            // Killing the old sequence runs its OnKill, which sets isMapOpened to that sequence's
            // target first. A press during the expand animation therefore counts the map as open
            // and shrinks it.
            sequence?.Kill();
            sequence = DOTween.Sequence();
            Vector3 position;
            if (!isMapOpened)
            {
                position = mapCamera.uiCameraTransform.position;
                // The big state widens the map to 724, lifts the camera to height 85 and sets both
                // layers to scale maximum. Checker and points scale together so they stay lined
                // up.
                sequence.Append(miniMap.DOSizeDelta(new Vector2(BIG_MINIMAP_SIZE, BIG_MINIMAP_SIZE), 0.5f))
                    .Join(mapCamera.uiCameraTransform.DOMove(new Vector3(position.x, ZOOMOUT_MAP_CAMERA_CONTROLLER_HEIGHT, position.z), 0.5f).SetUpdate(UpdateType.Fixed))
                    .Join(cameraPositionCheckerHolder.DOScale(new Vector3(maximum, maximum, 0), 0.5f).SetUpdate(UpdateType.Fixed))
                    .Join(locationPointsHolder.DOScale(new Vector3(maximum, maximum, 0), 0.5f).SetUpdate(UpdateType.Fixed)).OnKill(() =>
                    {
                        // The flag and icon change only when the sequence completes or is killed,
                        // not when it starts.
                        isMapOpened = true;
                        mapSizeButton.image.sprite = rollDownIcon;
                    });
            }
            else
            {
                position = mapCamera.uiCameraTransform.position;
                sequence.Append(miniMap.DOSizeDelta(new Vector2(SMALL_MINIMAP_SIZE, SMALL_MINIMAP_SIZE), 0.5f)).Join(mapCamera.uiCameraTransform.DOMove(new Vector3(position.x, ZOOMIN_MAP_CAMERA_CONTROLLER_HEIGHT, position.z), 0.5f).SetUpdate(UpdateType.Fixed))
                    .Join(cameraPositionCheckerHolder.DOScale(new Vector3(minimum, minimum, 0), 0.5f).SetUpdate(UpdateType.Fixed))
                    .Join(locationPointsHolder.DOScale(new Vector3(minimum, minimum, 0), 0.5f).SetUpdate(UpdateType.Fixed)).OnKill(() =>
                    {
                        isMapOpened = false;
                        mapSizeButton.image.sprite = rollUpIcon;
                    });
            }
        }

        /// <summary>
        /// Always goes to the small state (size 424, camera height 45, scale minimum) and replaces
        /// any running resize.
        /// </summary>
        private void HideMinimap()
        {
            sequence?.Kill();
            sequence = DOTween.Sequence();
            var position = mapCamera.uiCameraTransform.position;
            sequence.Append(miniMap.DOSizeDelta(new Vector2(SMALL_MINIMAP_SIZE, SMALL_MINIMAP_SIZE), 0.5f))
                .Join(mapCamera.uiCameraTransform.DOMove(new Vector3(position.x, ZOOMIN_MAP_CAMERA_CONTROLLER_HEIGHT, position.z), 0.5f).SetUpdate(UpdateType.Fixed))
                .Join(cameraPositionCheckerHolder.DOScale(new Vector3(minimum, minimum, 0), 0.5f).SetUpdate(UpdateType.Fixed))
                .Join(locationPointsHolder.DOScale(new Vector3(minimum, minimum, 0), 0.5f).SetUpdate(UpdateType.Fixed))
                .OnKill(() =>
                {
                    isMapOpened = false;
                    mapSizeButton.image.sprite = rollUpIcon;
                });
        }
        
        public override async Task Hide()
        {
            // Puts the depth saved in PreShow back and turns off drag, the VR camera and its
            // controller.
            vrCameraController.VRCamera.depth = initVrCameraDepth;
            vrCameraController.ControlDrag(false);
            vrCameraController.VRCamera.enabled = false;
            vrCameraController.enabled = false;
            // Cleared so a later show that does not come from the main menu keeps the current
            // panorama.
            IsFromMainMenu = false;
            appMapController.IsUserMarkerVisible = true;
            appMapController.Hide();
            vrTourManager.HideFlipSphera();
            vrTourManager.HideActivePois();
            await base.Hide();
        }

        public override bool Close()
        {
            return true;
        }
    }
}
