/*
 * Full JSON description of one exhibit, as the content service returns it for a single id;
 * Exhibit.UpdateInfo copies it into an Exhibit.
 */
using System;
using Newtonsoft.Json;
using SelvoRo.Common;
using SelvoRo.Excursions;

namespace SelvoRo.Exhibits
{
    [Serializable]
    public class ExhibitInfo
    {
        [JsonProperty("id")] public int Id;
        [JsonProperty("name")] public string Name;
        [JsonProperty("type")] public string Type;
        [JsonProperty("icon")] public string Icon;
        [JsonProperty("short_description")] public string ShortDescription;
        [JsonProperty("full_description")] public string FullDescription;
        [JsonProperty("history")] public string History;
        [JsonProperty("arPlane")] public BundleInfo ArPlane;
        [JsonProperty("arScenario")] public BundleInfo ArScenario;
        /// <summary>
        /// Newline-separated name and value lines that Exhibit splits into pairs; an odd line count
        /// leaves the specification null.
        /// </summary>
        [JsonProperty("main_specification")] public string MainSpecification;
        [JsonProperty("extended_specification")] public string ExtendedSpecification;
        [JsonProperty("scan_landmark")] public string ScanLandmark;
        [JsonProperty("immersal_map")] public string ImmersalMapPath;
        [JsonProperty("immersal_map_id")] public int? ImmersalMapId;
        [JsonProperty("immersal_map_name")] public string ImmersalMapName;
        [JsonProperty("poi")] public ExhibitPOIInfo[] POIInfos;
        [JsonProperty("point_on_map_id")] public int? PositionOnMapId;
        [JsonProperty("pos2")] public int Position2;
        /// <summary>
        /// Photo arrays start empty, so an absent key leaves an empty array rather than null;
        /// Exhibit also takes the first photo's path as a fallback scan landmark.
        /// </summary>
        [JsonProperty("photo")] public PhotoInfo[] Photos = Array.Empty<PhotoInfo>();
        [JsonProperty("blueprint")] public PhotoInfo[] Blueprints = Array.Empty<PhotoInfo>();
        [JsonProperty("historical_photo")] public PhotoInfo[] HistoricalPhotos = Array.Empty<PhotoInfo>();
    }
}
