/*
 * Reads JSON data from the device: localization tables from StreamingAssets, and region
 * beacon-placement details, which prefer a copy in persistentDataPath over the one in
 * StreamingAssets. Every read goes through LoadFrom, which returns the type's default on a missing
 * file or a parse error instead of throwing. Region results are cached in memory per region id,
 * and the two web API tokens are kept in PlayerPrefs.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using UnityEngine;
using SelvoRo.Location;

namespace SelvoRo.Common
{
    public class LocalStorageService
    {
        private const string REGION_BEACONS_PLACEMENT_FILENAME_FORMAT = "beacons_placement_{0}.json";
        private const string LOCALIZATION_FOLDERNAME = "Localization";

        /// <summary>
        /// A null result from a failed load is stored too, so later calls for that id return null
        /// without touching disk.
        /// </summary>
        private readonly Dictionary<int, LocationRegionDetails> regionsPlacementsCache = new Dictionary<int, LocationRegionDetails>();

        /// <summary>
        /// Getter returns null when the key is absent; assigning null deletes the key instead of
        /// storing a value.
        /// </summary>
        public string RuWebApiToken
        {
            get => PlayerPrefs.GetString(RU_TOKEN_KEY, null);
            set
            {
                if (value != null)
                    PlayerPrefs.SetString(RU_TOKEN_KEY, value);
                else
                    PlayerPrefs.DeleteKey(RU_TOKEN_KEY);
            }
        }

        /// <summary>
        /// Same storage rules as RuWebApiToken, under its own key.
        /// </summary>
        public string EnWebApiToken
        {
            get => PlayerPrefs.GetString(EN_TOKEN_KEY, null);
            set
            {
                if (value != null)
                    PlayerPrefs.SetString(EN_TOKEN_KEY, value);
                else
                    PlayerPrefs.DeleteKey(EN_TOKEN_KEY);
            }
        }

        private const string RU_TOKEN_KEY = "ruWebApiToken";
        private const string EN_TOKEN_KEY = "enWebApiToken";

        public async Task<Dictionary<string, string>> LoadLocalization(string lang)
        {
            // For lang "en" this reads en.json in the Localization folder under StreamingAssets.
            string filePath = Path.Combine(LOCALIZATION_FOLDERNAME, lang + ".json");
            return await LoadFromStreaming<Dictionary<string, string>>(filePath);
        }

        public async Task<LocationRegionDetails> LoadLocationRegionDetails(int regionId)
        {
            Logger.Log(this, $"Load location region details {regionId}");
            if (regionsPlacementsCache.TryGetValue(regionId, out var locationRegionDetails))
                return locationRegionDetails;

            var regionFilename = GetRegionFilename(regionId);
            locationRegionDetails = await Load<LocationRegionDetails>(regionFilename);
            regionsPlacementsCache[regionId] = locationRegionDetails;
            return locationRegionDetails;
        }

        private async Task<T> Load<T>(string filename)
        {
            var localStorageResult = await LoadFromPersistent<T>(filename);
            // A persistent copy wins; only a null result, from a missing or unparseable file,
            // falls back to StreamingAssets.
            return localStorageResult != null ? localStorageResult : await LoadFromStreaming<T>(filename);
        }

        private async Task<T> LoadFromStreaming<T>(string filePath)
        {
            var fullPath = Path.Combine(Application.streamingAssetsPath, filePath);
            Logger.Log(this, $"Load from streaming {fullPath}");
            return await LoadFrom<T>(fullPath);
        }

        private async Task<T> LoadFromPersistent<T>(string filePath)
        {
            var fullPath = Path.Combine(Application.persistentDataPath, filePath);
            return await LoadFrom<T>(fullPath);
        }

        private async Task<T> LoadFrom<T>(string fullPath)
        {
            // A missing file is logged and yields default, so callers must treat null as not
            // found.
            if (!File.Exists(fullPath))
            {
                Logger.Log(this, $"Can't load {fullPath}. File doesn't exist.");
                return default;
            }

            var json = await File.ReadAllTextAsync(fullPath);
            // Only parsing is guarded; an I/O error from the read itself still surfaces as an
            // exception from the returned task.
            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception e)
            {
                Logger.LogError(this, $"Parsing {typeof(T).Name} failed. Message: {e.Message} Json: {json}");
                return default;
            }
        }

        private string GetRegionFilename(int regionId)
        {
            // Region 12 maps to beacons_placement_12.json.
            return string.Format(REGION_BEACONS_PLACEMENT_FILENAME_FORMAT, regionId);
        }
    }
}
