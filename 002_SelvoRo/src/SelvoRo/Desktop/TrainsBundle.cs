/*
 * Loads train prefabs from asset bundles fetched through an S3BundleLoader. Initialize must run
 * first: it creates the loader, loads every asset of the "shaders" and "common_materials" bundles,
 * and only then sets IsInitialized. GetTrainByName polls that flag before touching the loader. It
 * then looks a train up by its lowercased name, used as both the bundle name and the asset name.
 */
using System.Threading.Tasks;
using SelvoRo.Bundles;
using SelvoRo.Localization;
using SelvoRo.Train;
using UnityEngine;

namespace SelvoRo.Desktop
{
    public static class TrainsBundle
    {
        public static bool IsInitialized
        {
            get;
            private set;
        }

        /// <summary>
        /// Copied into the loader only inside Initialize, so changing it later does not reach an
        /// existing loader.
        /// </summary>
        public static bool OfflineMode = false;
        
        private static BundleLoader Loader;

        public static async Task Initialize(S3Credentials credentials)
        {
            Loader = new S3BundleLoader(credentials);
            Loader.OfflineMode = OfflineMode;

            var sharedShaders = await Loader.GetBundleByName("shaders");
            sharedShaders.LoadAllAssets();

            var sharedMaterials = await Loader.GetBundleByName("common_materials");
            sharedMaterials.LoadAllAssets();
            
            IsInitialized = true;
        }

        public static void Deinitalize()
        {
            AssetBundle.UnloadAllAssetBundles(true);
        }

        public static async Task<GameObject> GetTrainByName(string name)
        {
            while (!IsInitialized)
            {
                await Task.Delay(1);
            }

            string actualName = name.ToLower();

            var bundle = await Loader.GetBundleByName(actualName);

            var request = bundle.LoadAssetAsync<GameObject>(actualName);

            while (!request.isDone)
            {
                await Task.Delay(10);
            }

            var train = (GameObject)request.asset;

            foreach (var renderer in train.GetComponentsInChildren<MeshRenderer>())
            {
                foreach (var material in renderer.sharedMaterials)
                {
                    // Rebinds each shared material to the shader that Shader.Find returns for the
                    // same name; because these are shared materials, the change reaches every
                    // renderer that uses them.
                    material.shader = Shader.Find(material.shader.name);
                }
            }

			return train;
        }
    }
}
