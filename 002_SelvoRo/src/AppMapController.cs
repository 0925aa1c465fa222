/*
 * Owns the app's map view for one fixed region. The constructor creates the user marker and the
 * path-end marker hidden, then starts loading the region's graph and builds PathView from it once
 * loading finishes. Show and Hide switch the map and its views together, while the end marker is
 * moved and toggled separately.
 */
using SelvoRo.LocationTest;
using UnityEngine;
using SelvoRo.Location;
using SelvoRo.Maps;
using Zenject;

    public class AppMapController
    {
        public PathView PathView { get; private set; }
        public UserMarker UserMarker { get; private set; }
        private PathEndMarker PathEndMarker { get; set; }

        public bool IsUserMarkerVisible { get; set; } = true;

        private readonly MapsService mapsService;
        private LocationRegion region;
        public AppMapController(
            LocationService location,
            IFactory<UserMarker> userMarkerFactory,
            IFactory<Graph, UserMarker, PathView> pathGraphViewFactory,
            MapsService mapsService,
            IFactory<PathEndMarker> pathEndMarkerFactory
        ) {
            this.mapsService = mapsService;
            region = new LocationRegion
            {
                Id = 0,
                MapResource = "Map-SelvoRo"
            };

            UserMarker = userMarkerFactory.Create();
            UserMarker.gameObject.SetActive(false);

            PathEndMarker = pathEndMarkerFactory.Create();
            PathEndMarker.gameObject.SetActive(false);

            // InitializeLocation is async void, so the constructor returns before PathView exists;
            // Show and Hide dereference PathView and need that load to have finished.
            InitializeLocation(location, pathGraphViewFactory);
        }

        private async void InitializeLocation(
            LocationService location, 
            IFactory<Graph, UserMarker, PathView> pathGraphViewFactory
        ) {
            LocationRegionDetails regionDetails = await location.GetLocationRegionDetails(region.Id);
            // The path view receives the same UserMarker instance that this controller holds.
            PathView = pathGraphViewFactory.Create(regionDetails.LocationGraph, UserMarker);
        }

        public void Show()
        {
            if (region == null)
                return;
            
            mapsService.ShowMap(region);
            PathView.gameObject.SetActive(true);
        }

        public void Hide()
        {
            // Hide turns the user marker off, while Show leaves the user marker as it is.
            PathView.gameObject.SetActive(false);
            UserMarker.gameObject.SetActive(false);
            HideEndPathMarker();
            mapsService.HideMap();
        }

        public void ShowEndPathMarker(Vector2 position)
        {
            PathEndMarker.Position = position;
            PathEndMarker.gameObject.SetActive(true);
        }

        public void HideEndPathMarker()
        {
            PathEndMarker.gameObject.SetActive(false);
        }
    }
