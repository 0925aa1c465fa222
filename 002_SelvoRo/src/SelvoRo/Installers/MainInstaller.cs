/*
 * Registers the app's services, cameras, screens, maps, navigation markers and VR tour objects in
 * the Zenject container. Singletons marked NonLazy are created when the container starts. Factory
 * bindings create a fresh instance from the serialized prefab on each Create call, and the
 * factory's type arguments before the product type are passed in as arguments.
 */
using SelvoRo.Bundles;
using SelvoRo.Common;
using SelvoRo.Content;
using SelvoRo.Excursions;
using SelvoRo.Exhibits;
using SelvoRo.Location;
using SelvoRo.LocationTest;
using SelvoRo.Localization;
using SelvoRo.Maps;
using SelvoRo.UI;
using SelvoRo.Utils;
using SelvoRo.VR;
using Src.UI.Screens.Desktop;
using Zenject;
using UnityEngine;

namespace SelvoRo.Installers
{
    public class MainInstaller : MonoInstaller
    {
        /// <summary>
        /// Prefabs assigned in the inspector; each factory or singleton below instantiates from one
        /// of them.
        /// </summary>
        [SerializeField] private PathView pathViewPrefab;
        [SerializeField] private UserMarker userMarkerPrefab;
        [SerializeField] private PathEndMarker pathEndMarker;
        [SerializeField] private Fader fader;
        [SerializeField] private MapCameraController mapCameraPrefab;
        [SerializeField] private MapCamera mapCamera;
        [SerializeField] private UICamera uiCamera;

        [Header("VR prefabs")] [SerializeField]
        private VRCameraController vrCamera;

        [SerializeField] private NavPointObject navigationPoint;
        [SerializeField] private InfoPointObjectMain informationPointMain;
        [SerializeField] private InfoPointObject informationPointUsual;
        [SerializeField] private FlipSphere flipSphere;
        [SerializeField] private DottedPoint dottedPoint;
        [SerializeField] private LineRoute lineRoute;
        [SerializeField] private PanoramaLocationPoint locationPoint;

        [Header("Navigation")]

        [SerializeField] private GroundPlaneView groundPlaneViewPrefab;
        public override void InstallBindings()
        {
            Container.BindWithInterfaces<LocalizationService>();
            Container.BindWithInterfaces<ExhibitsService>();
            Container.BindWithInterfaces<LocalStorageService>();
            Container.BindWithInterfaces<ScreensService>();
            Container.BindWithInterfaces<LocationService>();
            Container.BindWithInterfaces<ContentService>();
            Container.BindWithInterfaces<PrefabCreator>();
            Container.BindWithInterfaces<ResourceService>();

            // Each camera prefab is instantiated once at startup, and the component found on it is
            // shared by every consumer.
            Container.Bind<MapCameraController>().FromComponentInNewPrefab(mapCameraPrefab).AsSingle().NonLazy();
            Container.Bind<MapCamera>().FromComponentInNewPrefab(mapCamera).AsSingle().NonLazy();
            Container.Bind<UICamera>().FromComponentInNewPrefab(uiCamera).AsSingle().NonLazy();

            // PrefabResourceFactory takes the string as a Resources path, so screens and maps are
            // loaded by path rather than from serialized fields.
            Container.BindIFactory<string, BaseScreen>().FromFactory<PrefabResourceFactory<BaseScreen>>();

            Container.BindIFactory<string, Map>().FromFactory<PrefabResourceFactory<Map>>();

            // Each new PathView receives the Graph and UserMarker passed to Create.
            Container.BindIFactory<Graph, UserMarker, PathView>().FromComponentInNewPrefab(pathViewPrefab);
            Container.BindIFactory<UserMarker>().FromComponentInNewPrefab(userMarkerPrefab);
            Container.BindIFactory<Fader>().FromComponentInNewPrefab(fader);
            Container.BindWithInterfaces<Overlay.Starter>();
            Container.BindIFactory<PathEndMarker>().FromComponentInNewPrefab(pathEndMarker);

            // MapsService and VRTourManager are added as components on the context's root
            // GameObject rather than made from a prefab.
            Container.Bind<MapsService>().FromNewComponentOnRoot().AsSingle().NonLazy();
            
            Container.Bind<VRTourManager>().FromNewComponentOnRoot().AsSingle().NonLazy();

            Container.Bind<VRCameraController>().FromComponentInNewPrefab(vrCamera).AsSingle().NonLazy();

            // Without NonLazy, this singleton is created only when it is first injected.
            Container.Bind<VRPanoramService>().AsSingle();

            Container.BindIFactory<NavPointObject>().FromComponentInNewPrefab(navigationPoint);
            Container.BindIFactory<InfoPointObjectMain>().FromComponentInNewPrefab(informationPointMain);
            Container.BindIFactory<InfoPointObject>().FromComponentInNewPrefab(informationPointUsual);
            Container.BindIFactory<FlipSphere>().FromComponentInNewPrefab(flipSphere);
            Container.BindIFactory<DottedPoint>().FromComponentInNewPrefab(dottedPoint);
            Container.BindIFactory<PanoramaLocationPoint>().FromComponentInNewPrefab(locationPoint);
            // Create takes two Vector3 values, which are passed on to the new LineRoute.
            Container.BindIFactory<Vector3, Vector3, LineRoute>().FromComponentInNewPrefab(lineRoute);
            
            Container.BindWithInterfaces<AppMapController>();

            // The ground plane is one shared instance, made from its prefab when the container
            // starts.
            Container.Bind<GroundPlaneView>()
                .FromComponentInNewPrefab(groundPlaneViewPrefab)
                .AsSingle()
                .NonLazy();

            Container.Bind<PhotoGalleryService>().AsSingle();
        }
    }
}
