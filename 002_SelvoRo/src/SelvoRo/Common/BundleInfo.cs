/*
 * Records where an asset bundle and its manifest live for each platform, mapped from snake_case
 * JSON keys, and picks the entry for the running platform. The extension methods read
 * Application.isMobilePlatform and Application.platform at call time, so the same BundleInfo
 * yields different paths on different devices.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace SelvoRo.Common
{
    [Serializable]
    public class BundleInfo
    {
        [JsonProperty("game_object")]
        public string GameObjectName;
        [JsonProperty("android_bundle")]
        public string AndroidBundle;
        [JsonProperty("android_bundle_manifest")]
        public string AndroidBundleManifest;
        [JsonProperty("ios_bundle")]
        public string IOSBundle;
        [JsonProperty("ios_bundle_manifest")]
        public string IOSBundleManifest;
        [JsonProperty("standalone_bundle")]
        public string StandaloneBundle;
        [JsonProperty("standalone_bundle_manifest")]
        public string StandaloneBundleManifest;
    }

    public static class BundleInfoExtensions
    {
        /// <summary>
        /// Valid only when a game object name is present; none of the path fields are checked.
        /// </summary>
        public static bool IsValid(this BundleInfo bundleInfo)
        {
            return !string.IsNullOrEmpty(bundleInfo.GameObjectName);
        }

        public static string GetPathToBundle(this BundleInfo bundleInfo)
        {
            // Any non-mobile platform takes the standalone path; a mobile platform other than
            // Android or iOS gets an empty string.
            if (!Application.isMobilePlatform)
                return bundleInfo.StandaloneBundle;

            if (Application.platform == RuntimePlatform.Android)
                return bundleInfo.AndroidBundle;

            if (Application.platform == RuntimePlatform.IPhonePlayer)
                return bundleInfo.IOSBundle;

            return string.Empty;
        }

        /// <summary>
        /// Same platform order as GetPathToBundle, returning the manifest path instead of the
        /// bundle path.
        /// </summary>
        public static string GetPathToBundleManifest(this BundleInfo bundleInfo)
        {
            if (!Application.isMobilePlatform)
                return bundleInfo.StandaloneBundleManifest;

            if (Application.platform == RuntimePlatform.Android)
                return bundleInfo.AndroidBundleManifest;

            if (Application.platform == RuntimePlatform.IPhonePlayer)
                return bundleInfo.IOSBundleManifest;

            return string.Empty;
        }
    }
}
