/*
 * Runs the panorama tour. It loads all panoramas once into a dictionary keyed by ID, then moves
 * between them on request or when a navigation arrow is pressed and released. A jump destroys the
 * old arrows and POIs and plays VRCameraController's field-of-view and turn tweens around a sphere
 * transition. It then builds the new arrows and exhibit POIs and turns the camera to the main POI.
 * isBusy stays set for the whole jump, and Update will not start another jump while it is set.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Zenject;
using System.Threading.Tasks;
using SelvoRo.Exhibits;
using SelvoRo.Excursions;
using UnityEngine.Events;

namespace SelvoRo.VR
{
    public class VRTourManager : MonoBehaviour
    {
        /// <summary>
        /// POIs of the current exhibit; after a panorama change it can hold destroyed objects until
        /// PlacePOI clears it.
        /// </summary>
        public List<InfoPointObjectBase> VrPois = new List<InfoPointObjectBase>();
        public UnityEvent<NavPointObject> OnActiveArrowChanged = new UnityEvent<NavPointObject>();

        public UnityEvent<InfoPointObjectBase> OnPoiAdded = new UnityEvent<InfoPointObjectBase>();
        public UnityEvent<InfoPointObjectBase> OnPoiRemoved = new UnityEvent<InfoPointObjectBase>();
        /// <summary>
        /// Raised with the target panorama as its sphere transition starts, or after the transition
        /// on the first panorama shown.
        /// </summary>
        public UnityEvent<VRUnit> OnJumpPrepared = new UnityEvent<VRUnit>();

        private VRCameraController vrCamera;

        /// <summary>
        /// Arrows and POIs built for the current panorama; all of them are destroyed when a
        /// different panorama is shown.
        /// </summary>
        private List<GameObject> instantiatedObjectsList;
        private VRPanoramService panoramaService;
        private ExhibitsService exhibitsService;

        private IFactory<NavPointObject> navPointFactory;
        private IFactory<InfoPointObject> infoPointUsualFactory;
        private IFactory<InfoPointObjectMain> infoPointMainFactory;
        private VRUnit currentPanorama;
        private VRUnit previousPanorama;
        private FlipSphere flipSphere;

        private Dictionary<string, VRUnit> panorams;
        private VRUnit firstPanorama;
        private NavPointObject _activeArrow;
        private Sequence jumpPrepareSequence;
        private Sequence jumpSequence;

        private bool is_initialized;

        public NavPointObject ActiveArrow
        {
            get { return _activeArrow; }
            // Raises OnActiveArrowChanged on every assignment, including null and an unchanged
            // value.
            private set
            {
                _activeArrow = value;
                OnActiveArrowChanged.Invoke(_activeArrow);

            }
        }
        public bool isBusy { get; private set; }
        /// <summary>
        /// Builds a new array on each call.
        /// </summary>
        public VRUnit[] AllPanoramas { get { return panorams.Values.ToArray(); } }
        public VRUnit FirstPanoramaVRUnit { get { return firstPanorama; } }
        public VRUnit CurrentPanorama { get { return currentPanorama; } }

        [Inject]
        public void Construct(VRPanoramService panoramaService, ExhibitsService exhibitsService, IFactory<NavPointObject> navPointFactory,
            IFactory<InfoPointObject> infoPointUsualFactory, IFactory<InfoPointObjectMain> infoPointMainFactory, VRCameraController vrCamera,
            IFactory<FlipSphere> flipSphereFactory)
        {
            
            this.navPointFactory = navPointFactory;
            this.infoPointUsualFactory = infoPointUsualFactory;
            this.infoPointMainFactory = infoPointMainFactory;
            this.vrCamera = vrCamera;
            this.exhibitsService = exhibitsService;

            instantiatedObjectsList = new List<GameObject>();
          
            this.panoramaService = panoramaService;
            panorams = new Dictionary<string, VRUnit>();

            // The sphere is created once and starts hidden, together with the arrow and POI bases.
            flipSphere = flipSphereFactory.Create();
            HideFlipSphera();
        }

        public async Task Initialize()
        {
            // The flag is set only after the load finishes, so a load that throws can be tried
            // again, and a call made during the first load loads again.
            if (!is_initialized)
            {
                await LoadAllPanoramaData();
                is_initialized = true;
                return;
            }
        }

        public VRUnit GetPanoramaById(string panoramaID)
        {
            // Throws KeyNotFoundException for an unknown ID.
            return panorams[panoramaID];
        }

        private async void SetPanorama(NavPointObject np_object)
        {

            var panorama_id = np_object.PanoramaID;

            // The yaw from the arrow base to the pressed arrow, flattened to the horizontal plane,
            // becomes the jump heading.
            var direction = Quaternion.LookRotation(Vector3.ProjectOnPlane(np_object.transform.position - vrCamera.ArrowBase.transform.position, Vector3.up), Vector3.up).eulerAngles;

            await SetPanorama(panorams[panorama_id], direction.y, duration: 1);    
        }

        public async void SetPanorama(string panoramaID)
        {
            var targetUnit = panorams[panoramaID];

            // Heading from the current panorama's map position to the target's, so a current
            // panorama is needed. A target one unit along +x gives yaw 90, so the camera ends at
            // 225.
            var direction = Quaternion.LookRotation(Vector3.ProjectOnPlane(targetUnit.PositionOnMap - currentPanorama.PositionOnMap, Vector3.up), Vector3.up).eulerAngles;

            await SetPanorama(targetUnit, direction.y + 135, duration: 1);

        }

        private Tween StartPoisTween(bool fillPois = true)
        {
            // Only the panorama's first exhibit ID is used; for an unknown exhibit nothing is
            // placed and VrPois stays as it was.
            if(currentPanorama.ExhibitIDs.Length !=0 )
            {
                if(fillPois )
                {
                    if(exhibitsService.Exhibits.Keys.Contains(currentPanorama.ExhibitIDs[0]))
                    {
                        var current_exhibit_id = currentPanorama.ExhibitIDs[0];
                        PlacePOI(current_exhibit_id);
                    }                 
                }

                // With no main point placed, for example when the exhibit is unknown or has
                // none, the camera is not turned.
                var mainPoint = VrPois.FirstOrDefault(p=>p != null && p.PoiType == POIType.MainPoint) as InfoPointObjectMain;
                if (mainPoint == null)
                    return null;
                // Full look rotation from the camera rig to the main POI, pitch included, reached
                // over 0.6 s.
                var angle =  Quaternion.LookRotation(mainPoint.transform.position - vrCamera.transform.position, Vector3.up).eulerAngles;

              return vrCamera.SetCameraAngleSmoothTween(angle, 0.6f);
            }

            return null;
        }

        private void PrepareNavButtons()
        {
            foreach (var np in currentPanorama.NavButtons)
            {
                var obj_np = navPointFactory.Create();

                // The arrow angle is corrected by the panorama's north offset, with null read as
                // 0: an arrow at 90 on a panorama with offset 30 is placed at 60.
                obj_np.Init(np.NextPanoramaID, vrCamera.ArrowBase, np.ArrowAngle.GetValueOrDefault() - currentPanorama.DivergenceAngleWithGeoposition.GetValueOrDefault());
                obj_np.name = "NavigationPoint " + np.NextPanoramaID;
                instantiatedObjectsList.Add(obj_np.gameObject);
            }
        }

        public async Task SetPanorama(VRUnit panorama, float angle, int duration = 1)
        {   
            // Set first so that Update cannot start a second jump meanwhile.
            isBusy = true;           

            previousPanorama = currentPanorama;
            currentPanorama = panorama == null ? firstPanorama : panorama;


            // By this return, previousPanorama and currentPanorama have already been reassigned.
            if (currentPanorama?.NavButtons == null)
            {
                Debug.LogError("No panorama found");
                isBusy = false;
                return;
            }
            
            if (jumpPrepareSequence != null)
            {
                // Kill(true) first completes a running sequence, so the OnKill callbacks of its
                // camera tweens sync the stored angles before new tweens start.
                jumpPrepareSequence.Kill(true);

            }
            if (jumpSequence != null)
            {
                jumpSequence.Kill(true);
            }



            // Same panorama: the arrows are kept, and only the POIs are placed again and the
            // camera turned to the main one.
            if (previousPanorama == currentPanorama)
            {
               var poi_tween = StartPoisTween();
                if (poi_tween != null)
                {
                    await poi_tween.AsyncWaitForCompletion();
                }
               
                isBusy = false;
                return;
            }
            else
            {
                // VrPois is not cleared here, but its POI objects are destroyed with the rest.
                if (instantiatedObjectsList.Count > 0)
                {
                    foreach (var item in instantiatedObjectsList)
                    {
                        Destroy(item);
                    }

                    instantiatedObjectsList.Clear();
                }
            }


            // First panorama shown, or first after ResetFlipSphere. previousPanorama is set to the
            // target, so the sphere transitions from the unit to itself. There is no field-of-view
            // effect, and the camera takes the heading at once.
            if (previousPanorama == null)
            {
                previousPanorama = currentPanorama;
                await StartSphereChangeSequence(duration);
                PrepareNavButtons();
                vrCamera.SetCameraAngle(new Vector3(0, angle, 0));
                OnJumpPrepared.Invoke(currentPanorama);           
                flipSphere.SetHighresTextures();
                isBusy = false;
                return;
            }

            // Both sequences are created paused, so neither runs before Play.
            jumpPrepareSequence = DOTween.Sequence().Pause();

            var enable_fov_effect = vrCamera.EnableFovEffect();
            jumpPrepareSequence.Append(enable_fov_effect);
            var set_camera_angle = vrCamera.SetCameraAngleSmoothTween(new Vector3(0,angle,0), 0.6f);
            // Join runs the 0.6 s turn alongside the 0.25 s widening, so this phase lasts 0.6 s.
            jumpPrepareSequence.Join(set_camera_angle);


            jumpSequence = DOTween.Sequence().Pause();
            var fov_effect = vrCamera.FovEffect();
            jumpSequence.Append(fov_effect);

            jumpPrepareSequence.Play();

            await jumpPrepareSequence.AsyncWaitForCompletion();
            // Not awaited: the sphere transition runs while the field of view narrows to 55.
            var _ = StartSphereChangeSequence(duration);

            jumpSequence.Play();
            OnJumpPrepared.Invoke(currentPanorama);
            await jumpSequence.AsyncWaitForCompletion();
            // Arrows and POIs appear only after the narrowing ends; high-resolution textures
            // follow the turn to the main POI.
            PrepareNavButtons();

           var change_poi_tween =  StartPoisTween();
            if(change_poi_tween != null)
            {
                await change_poi_tween.AsyncWaitForCompletion();
            }

            flipSphere.SetHighresTextures();
            isBusy = false;
        }

        private async Task StartSphereChangeSequence(int duration)
        {
            // Reads previousPanorama and currentPanorama at the moment of the call.
            await flipSphere.LerpUnits(previousPanorama, currentPanorama, duration);
        }

        private void ClearPois()
        {
            // Copied first so the list is already empty when removal listeners run, and they can
            // change VrPois without breaking this loop. The POI objects are not destroyed here.
            var temp_remove_list = new List<InfoPointObjectBase>(VrPois);
            VrPois.Clear();
            foreach (InfoPointObjectBase item in temp_remove_list)
            {
                OnPoiRemoved.Invoke(item);
            }
        }

        private void PlacePOI(int exponatID, bool standaloneMode = true)
        {
            ClearPois();

            // Reached only after StartPoisTween has found the ID among the exhibit keys.
            exhibitsService.SetCurrentTrainInfoById(exponatID);

            var current_exhibit = exhibitsService.Exhibits[exponatID];
           
            foreach (var info in current_exhibit.POIInfos)
            {  
                // An unsupported POI is skipped; the POIs after it are still placed.
                if(!info.X360.HasValue || info.IsVideoPoint() || info.IsArScenarioPoi() || info.IsAdPoint() || info.IsModelPoint())
                {
                    continue;
                }

                InfoPointObjectBase poi;

                if (standaloneMode)
                {
                    if (info.IsMainPoint())
                    {
                        poi = infoPointMainFactory.Create();
                    }
                    else
                    {
                        poi = infoPointUsualFactory.Create();
                    }

                }
                else
                {
                    // Outside standalone mode, a main POI (Type 4) is skipped too.
                    if (info.IsMainPoint())
                        continue;
                    poi = infoPointUsualFactory.Create();
                }
                VrPois.Add(poi);
                // Listeners receive the POI before Init has positioned it.
                OnPoiAdded.Invoke(poi);
                // The 360 position is turned by the negative north offset, as the arrows are: an
                // offset of 30 rotates it -30 degrees about the vertical axis.
                var spawnPosition = Quaternion.Euler(0, -currentPanorama.DivergenceAngleWithGeoposition.GetValueOrDefault(), 0) * info.Position360;
                poi.Init(vrCamera.transform, spawnPosition, info, vrCamera.PoiBase, standaloneMode: standaloneMode, exhibitType: current_exhibit.Type);
                instantiatedObjectsList.Add(poi.gameObject);
            }
        }

       

        private void Update()
        {
            // One finger: pressing on an arrow selects and activates it, and lifting over an
            // activated arrow while not busy starts the jump.
            if (Input.touchCount == 1)
            {
                Vector2 touch_point = Input.touches[0].position;
                var layerMask = GetMaskLayerForMap();

                RaycastHit hit;
                if (Physics.Raycast(vrCamera.VRCamera.ScreenPointToRay(touch_point), out hit, Mathf.Infinity, layerMask))
                {
                    var arrow_obj = hit.collider.gameObject.GetComponent<NavPointObject>();
                    if (arrow_obj == null)
                    {
                        // Hitting any other collider leaves the selection unchanged.
                        return;
                    }

                    if (Input.touches[0].phase == TouchPhase.Began)
                    {
                        ActiveArrow = arrow_obj;
                        ActiveArrow.Activate();
                    }
                    else if (Input.touches[0].phase == TouchPhase.Ended)
                    {
                        if (arrow_obj.IsActivated && !isBusy)
                        {
                            // This calls the NavPointObject overload, which starts the jump
                            // without awaiting it.
                            SetPanorama(arrow_obj);

                            if (ActiveArrow != null)
                            {
                                ActiveArrow.Deactivate();
                            }
                            ActiveArrow = null;

                        }
                    }
                }
                else
                {
                    {
                        // When nothing is hit, the selected arrow is released.
                        if (ActiveArrow != null)
                        {
                            ActiveArrow.Deactivate();
                            ActiveArrow = null;
                        }
                    }
                }
            }
            else if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0))
            {

                // Mouse path, on press and release frames only, with the same rules as touch; it
                // is skipped while exactly one finger is down.
                Vector2 mouse_point = Input.mousePosition;
                var layerMask = GetMaskLayerForMap();

                RaycastHit hit;
                if (Physics.Raycast(vrCamera.VRCamera.ScreenPointToRay(mouse_point), out hit, Mathf.Infinity, layerMask))
                {
                    var arrow_obj = hit.collider.gameObject.GetComponent<NavPointObject>();
                    if (arrow_obj == null)
                    {
                        return;
                    }

                    if (Input.GetMouseButtonDown(0))
                    {
                        ActiveArrow = arrow_obj;
                        ActiveArrow.Activate();
                    }
                    else if (Input.GetMouseButtonUp(0))
                    {
                        if (arrow_obj.IsActivated && !isBusy)
                        {
                            SetPanorama(arrow_obj);

                            if (ActiveArrow != null)
                            {
                                ActiveArrow.Deactivate();
                            }
                            ActiveArrow = null;

                        }
                    }
                }
                else
                {
                    {
                        if (ActiveArrow != null)
                        {
                            ActiveArrow.Deactivate();
                            ActiveArrow = null;
                        }
                    }
                }

            }

        }

        /// <summary>
        /// The raycast hits every layer except the one named SelvoRo.
        /// </summary>
        public int GetMaskLayerForMap()
        {
            // NameToLayer returns -1 for an unknown name, and C# masks the shift count to 5 bits,
            // so 1 << -1 becomes 1 << 31 and layer 31 is excluded. Layer 8 gives ~256, which is
            // every bit but bit 8.
            LayerMask layer = LayerMask.NameToLayer("SelvoRo");
            return ~(1 << layer);
        }

        public async Task LoadAllPanoramaData()
        {
            var panorams_from_server = await panoramaService.GetActivePanorams();
            // ToDictionary throws on a duplicate or null PanoramaId.
            panorams = panorams_from_server.ToDictionary(v => v.PanoramaId);

            // Awaited after the list, so the two requests run one after the other.
            firstPanorama = await panoramaService.GetFirstPanorama();
        }

        public void ShowActivePois()
        {

            // Destroyed POIs are skipped, as in HideActivePois.
            foreach (var poi in VrPois.Where(p=>p != null).Select(p => p.gameObject))
            {
                poi.SetActive(true);
            }
        }

        public void HideActivePois()
        {
                // Destroyed POIs are skipped.
                foreach (var poi in VrPois.Where(p=>p != null).Select(p => p.gameObject))
                {
                    poi.SetActive(false);
                }
        }

        public void ShowFlipSphera()
        {
            // The arrow base, POI base and sphere are shown and hidden together.
            vrCamera.ArrowBase.gameObject.SetActive(true);
            vrCamera.PoiBase.gameObject.SetActive(true);
            flipSphere.gameObject.SetActive(true);
        }

        public void HideFlipSphera()
        {
            vrCamera.ArrowBase.gameObject.SetActive(false);
            vrCamera.PoiBase.gameObject.SetActive(false);
            flipSphere.gameObject.SetActive(false);
        }


        public void ResetFlipSphere()
        {
            // With both cleared, the next SetPanorama takes the first-panorama path with no
            // field-of-view effect.
            previousPanorama = null;
            currentPanorama = null;
            flipSphere.Reset();
        }
    }
}
