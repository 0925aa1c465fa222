/*
 * Swaps materials on a map exhibit when a selection matches its Id and Type, and registers the
 * exhibit with the maps service after a map loads. The base class stores mapsService. The injected
 * method here only adds the load listener.
 */
using SelvoRo.Excursions;
using SelvoRo.Exhibits;
using SelvoRo.UI.Desktop;
using System;
using UnityEngine;

namespace SelvoRo.Maps
{
    public class MapExhibitObject : MapObject
    {
        [SerializeField] private Material[] selectedMats;
        [SerializeField] private Material[] deselectedMats;
        [SerializeField] private MeshRenderer[] customMeshes;
        private readonly float outlineDistanceKoef = 241.17f;
        private MeshRenderer _meshRenderer = null;
        /// <summary>
        /// Looks up the MeshRenderer on first use and caches it. It is used only when no custom
        /// meshes are set.
        /// </summary>
        private MeshRenderer meshRenderer
        {
            get
            {
                if (_meshRenderer == null)
                    _meshRenderer = GetComponent<MeshRenderer>();

                return _meshRenderer;
            }
        }

        [Zenject.Inject]
        public void Construct(MapCameraController mapCamera, MapsService mapsService, ExhibitsService exhibitsService)
        {
            mapsService.OnMapLoaded.AddListener(() => { AddSelfToMapsService(); });
        }

        public override void Select(int id, MapObjectType type, bool active)
        {
            if (id == mapInfo.Id && type == mapInfo.Type)
            {
                // With no custom meshes, only slot 0 of each material array is used. Otherwise
                // selectedMats and deselectedMats must be at least as long as customMeshes,
                // because mesh i takes entry i.
                if (customMeshes.Length == 0)
                {
                    meshRenderer.material = active ? selectedMats[0] : deselectedMats[0];
                }
                else
                {
                    for (int i = 0; i < customMeshes.Length; i++)
                        customMeshes[i].material = active ? selectedMats[i] : deselectedMats[i];
                }
            }
        }
    }
}
