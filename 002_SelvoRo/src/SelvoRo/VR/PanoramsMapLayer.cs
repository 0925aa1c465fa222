/*
 * Builds the panorama map. Initialize creates one location point per panorama under this
 * transform, at its PositionOnMap, and then CreateLines gives each point its route lines; the
 * is_initialized flag makes later calls return early. ChangeUserPositionSmooth glides the user
 * marker to a panorama and recenters the maps camera. Update turns a direction sector to follow
 * the VR camera's yaw.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DG.Tweening;
using SelvoRo.Maps;
using UnityEngine;
using Zenject;

namespace SelvoRo.VR
{
    public class PanoramsMapLayer : MonoBehaviour {
        [SerializeField] private Transform userMarker;
        [SerializeField] private RectTransform directionSector;

        private AppMapController appMapController;
        private MapsService mapsService;
        private VRTourManager vRTourManager;
        private Transform vrCameraTransform;
        private float initialCameraAngle;
        private IFactory <PanoramaLocationPoint> pointsFactory;
        private IFactory<Vector3, Vector3, LineRoute> linesFactory;

        private List<PanoramaLocationPoint> locationsPoints;
        private Transform firstPanorama360;
        private bool is_initialized;

        [Inject]
        public void Construct(AppMapController appMapController, MapsService mapsService, VRTourManager vRTourManager, VRCameraController vrCamera, IFactory<Vector3, Vector3, LineRoute> linesFactory, IFactory<PanoramaLocationPoint> pointsFactory) {
            this.appMapController = appMapController;
            this.mapsService = mapsService;
            this.vRTourManager = vRTourManager;
            this.pointsFactory = pointsFactory;
            this.linesFactory = linesFactory;

            // The first Camera under the controller supplies the yaw that Update reads each frame.
            vrCameraTransform = vrCamera.GetComponentInChildren<Camera>().transform;
            locationsPoints = new List<PanoramaLocationPoint>();
        }

        public void Initialize() {
            if (is_initialized)
                return;
            foreach (var panorama in vRTourManager.AllPanoramas)
            {
                PanoramaLocationPoint panoramaLocationPoint = pointsFactory.Create();
                locationsPoints.Add(panoramaLocationPoint);
                panoramaLocationPoint.transform.SetParent(transform);
                var panoramaId = panorama.PanoramaId;
                // The panorama id is stored as the object name, because CreateLines looks the
                // panorama back up by that name.
                panoramaLocationPoint.name = panoramaId;
                panoramaLocationPoint.gameObject.name = panoramaId;
                var locationPoint = panorama.PositionOnMap;
                panoramaLocationPoint.transform.localPosition = locationPoint;
            }
            CreateLines();
            is_initialized = true;
        }

        /// <summary>
        /// A neighbour whose map position is zero is drawn to this point's own world position. Any
        /// exception while building one point's lines is caught and logged, so that point gets no
        /// lines and no exhibit tint while the other points continue.
        /// </summary>
        private void CreateLines()
        {
            foreach (var point in locationsPoints)
            {
                var panoramaTemp = vRTourManager.GetPanoramaById(point.name);
                try
                {
                    var navButtons = panoramaTemp.NavButtons;
                    List<Vector3> pointLocationsList = new List<Vector3>();
                    foreach (NavButtons nav in navButtons)
                    {
                        var positionMap = vRTourManager.GetPanoramaById(nav.NextPanoramaID).PositionOnMap;

                        if (positionMap == Vector3.zero)
                        {
                            positionMap = point.transform.position;
                        }

                        pointLocationsList.Add(positionMap);
                    }
                    bool hasExhibit = panoramaTemp.ExhibitIDs.Length != 0;
                    point.Init(linesFactory, pointLocationsList, hasExhibit);
                }
                catch {
                    Logger.Log(this, "Problem with point " + point.name);
                }
            }
        }

        private void ChangeUserPosition(VRUnit panorama)
        {
            userMarker.position = panorama.PositionOnMap;
            var panoramaPosition = new Vector2(userMarker.position.x, userMarker.position.z);
            // The maps camera is centered on the marker's x and z over 0.5 s.
            mapsService.MoveCamera(panoramaPosition, .5f);
        }

        /// <summary>
        /// The camera move always takes 0.5 s, whatever duration is passed. The loop then polls
        /// about every millisecond and returns once the marker tween is complete or no longer
        /// active.
        /// </summary>
        public async Task ChangeUserPositionSmooth(VRUnit panorama, float duration = 1f) {
            var tween = userMarker.DOMove(panorama.PositionOnMap, duration).SetEase(Ease.InOutCirc);

            var panoramaPosition = new Vector2(panorama.PositionOnMap.x, panorama.PositionOnMap.z);
            mapsService.MoveCamera(panoramaPosition, .5f);

            while (tween.IsActive() && !tween.IsComplete())
                await Task.Delay(1);
        }

        public void Update() {
            var offsetAngle = vRTourManager.CurrentPanorama.DivergenceAngleWithGeoposition.GetValueOrDefault();
            var sectorEulerAngles = directionSector.localEulerAngles;
            // The sector's z rotation is set to the negative camera yaw, so a yaw of 90° gives z =
            // -90 and the sector turns with the view on the map.
            sectorEulerAngles.z = -vrCameraTransform.eulerAngles.y;
            directionSector.localEulerAngles = sectorEulerAngles;
        }
    }
}
