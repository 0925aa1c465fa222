/*
 * Base for objects placed on the map. Injection supplies the map camera and maps service,
 * AddSelfToMapsService registers the object, and each subclass decides how it reacts to Select.
 */
using UnityEngine;
using Zenject;

namespace SelvoRo.Maps
{
    public abstract class MapObject : MonoBehaviour
    {
        [SerializeField] protected MapInfo mapInfo;
        public MapInfo MapInfo { get=>mapInfo; }

        protected MapCameraController MapCamera;
        protected MapsService mapsService;

        bool isAdded = false;

        [Inject]
        public void Construct(MapCameraController mapCamera, MapsService mapsService)
        {
            MapCamera = mapCamera;
            this.mapsService = mapsService;
        }

        public void AddSelfToMapsService()
        {
            // Registers at most once, and does nothing before injection has set mapsService.
            if (mapsService != null && !isAdded) { mapsService.AddObject(this); isAdded = true; }
        }

        public abstract void Select(int id, MapObjectType type, bool active);
    }
}
