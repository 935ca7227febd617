/*
 * Pulls an asset bundle out of this assembly's embedded resources and loads the boon stone prefab
 * from it. It throws when either one is missing, so Launch.Awake stops before patching. When the
 * prefab is missing, the exception lists every asset name in the bundle so it can be compared with
 * the expected path.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace TordaVio
{
    public class ModResourceLoader
    {
        public AssetBundle assetBundle;
        public GameObject BoonStonePrefab;

        private const string AssetBundleResourceName = "tordavio";
        private const string BoonStonePrefabPath =
            "Assets/Custom/TordaVio/BoonStone_bal.prefab";

        public void LoadAssets()
        {
            assetBundle = GetAssetBundleFromResources(AssetBundleResourceName);

            if (assetBundle == null)
            {
                throw new Exception($"Could not load embedded asset bundle: {AssetBundleResourceName}");
            }

            BoonStonePrefab = assetBundle.LoadAsset<GameObject>(BoonStonePrefabPath);

            if (BoonStonePrefab == null)
            {
                string allAssets = string.Join(", ", assetBundle.GetAllAssetNames());
                throw new Exception(
                    $"Could not load prefab: {BoonStonePrefabPath}\n" +
                    $"Assets in bundle:\n{allAssets}"
                );
            }
            
            Debug.Log("[TordaVio] Loaded prefab from bundle: " + BoonStonePrefabPath);
        }

        private AssetBundle GetAssetBundleFromResources(string filename)
        {
            Assembly execAssembly = Assembly.GetExecutingAssembly();
            string resourceName = null;

            foreach (string name in execAssembly.GetManifestResourceNames())
            {
                // Manifest names usually carry a namespace prefix, so a case-insensitive suffix
                // match is used and the first matching name wins, e.g. "TordaVio.tordavio" matches
                // "tordavio".
                if (name.EndsWith(filename, StringComparison.OrdinalIgnoreCase))
                {
                    resourceName = name;
                    break;
                }
            }

            // A null result makes LoadAssets throw its own exception; the logged list of resource
            // names shows what was actually embedded.
            if (resourceName == null)
            {
                Debug.LogError($"[TordaVio] Embedded resource not found: {filename}");
                Debug.LogError($"[TordaVio] Available resources: {string.Join(", ", execAssembly.GetManifestResourceNames())}");
                return null;
            }

            using (var stream = execAssembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    Debug.LogError($"[TordaVio] Resource stream is null: {resourceName}");
                    return null;
                }

                return AssetBundle.LoadFromStream(stream);
            }
        }
    }
}
