using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SelvoRo.VR
{
    [Serializable]
    public class VRUnit
    {
        /// <summary>
        /// Идентификатор панорамы, что является однозначным для каждой панорамы
        /// </summary>
        [JsonProperty("panorama_id")]
        public string PanoramaId;
        /// <summary>
        /// Название панорамы
        /// </summary>
        [JsonProperty("name")]
        public string Name;
        /// <summary>
        /// Панорама в разрешении 1К
        /// </summary>
        [JsonProperty("photo")]
        public string Photo;
        /// <summary>
        /// Панорама в разрешении 2К
        /// </summary>
        [JsonProperty("photo2K")]
        public string Photo2K;
        /// <summary>
        /// Панорама в разрешении 4К
        /// </summary>
        [JsonProperty("photo4K")]
        public string Photo4K;
        /// <summary>
        /// Панорама в разрешении 8К
        /// </summary>
        [JsonProperty("photo8K")]
        public string Photo8K;
        /// <summary>
        /// Начальный угол, на который смотрит камера
        /// </summary>
        [JsonProperty("initialAngle")]
        public float? InitialAngle;
        /// <summary>
        /// Описание панорамы в формате HTML
        /// </summary>
        [JsonProperty("description")]
        public string Description;
        /// <summary>
        /// Массив переходов на другие панорамы
        /// </summary>
        [JsonProperty("nav_buttons")]
        public NavButtons[] NavButtons;
        /// <summary>
        /// Массив ID экспонатов, которые размещены в этой панораме
        /// </summary>
        [JsonProperty("exhibits_buttons")]
        public int[] ExhibitIDs;
        /// <summary>
        /// Position on the map; each axis may be missing from the JSON.
        /// </summary>
        [JsonProperty("x")]
        public float? PositionOnMapX;
        [JsonProperty("y")]
        public float? PositionOnMapY;
        [JsonProperty("z")]
        public float? PositionOnMapZ;
        /// <summary>
        /// Смещение северного угла для определения координат на карте
        /// </summary>
        [JsonProperty("northAngle")]
        public float? DivergenceAngleWithGeoposition;

        /// <summary>
        /// Missing coordinates count as 0, so a panorama without map data sits at the origin.
        /// </summary>
        public Vector3 PositionOnMap {
            get {
                return new Vector3(PositionOnMapX.GetValueOrDefault(), PositionOnMapY.GetValueOrDefault(), PositionOnMapZ.GetValueOrDefault());
            }
        }

    }

    [Serializable]
    public class VRUnits
    {
        public VRUnit[] VrUnits;

    }

}
