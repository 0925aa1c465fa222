/*
 * Instantiates map prefabs from Resources by a short code, through the DiContainer so they get
 * injected. Only the two codes in the map are known; any other code, including null or empty, is
 * logged as an error and yields null.
 */
using Object = UnityEngine.Object;
using UnityEngine;
using Zenject;
using System.Collections.Generic;

namespace SelvoRo.Common
{
    public class ResourceService
    {

        private readonly DiContainer diContainer;
        private const string MAPS_RESOURCES_ROOT_PATH = "Maps/";
        /// <summary>
        /// "Map-Kitchen" resolves to the Resources path Maps/Kitchen.
        /// </summary>
        Dictionary<string, string> resourceCodeToPathMap = new Dictionary<string, string> ()
        {
            {"Map-Kitchen", MAPS_RESOURCES_ROOT_PATH + "Kitchen"},
            {"Map-SelvoRo", MAPS_RESOURCES_ROOT_PATH + "SelvoRo"}
        };

        public ResourceService(DiContainer diContainer)
        {
            this.diContainer = diContainer;
        }

        public T GetResource<T>(string resourceCode) where T : Component
        {
            if (string.IsNullOrEmpty(resourceCode) || !resourceCodeToPathMap.ContainsKey(resourceCode))
            {
                Logger.LogError(this, "Resouce with code " + resourceCode + " doesn't exist.");
                return null;
            }
            return diContainer.InstantiatePrefabResourceForComponent<T>(resourceCodeToPathMap[resourceCode]);
        }
    }
}
