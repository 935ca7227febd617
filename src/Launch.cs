/*
 * BepInEx plugin entry point. On Awake it loads translation files, loads the embedded asset bundle
 * and boon stone prefab, caches the prefab's stable hash, and then applies every Harmony patch in
 * the assembly. An exception anywhere in that sequence is logged and stops the remaining steps, so
 * a missing prefab leaves the game unpatched while translations already loaded stay registered.
 * OnDestroy removes the patches and unloads the bundle.
 */
using HarmonyLib;
using BepInEx;
using UnityEngine;
using BepInEx.Configuration;

namespace TordaVio
{
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    public class Launch : BaseUnityPlugin
    {
        
        public const string PluginGUID = "brivovel.beldevio.TordaVio";
        public const string PluginName = "TordaVio";
        public const string PluginVersion = "1.0.8";
        
        /// <summary>
        /// Set in Awake before anything else. Patches uses it to start coroutines, since static
        /// patch classes have no MonoBehaviour to run them on.
        /// </summary>
        public static Launch Instance { get; private set; }
        public static Harmony Harmony { get; private set; }
        
        // Resources
        public static ModResourceLoader ResourceLoader { get; private set; }
        public static AssetBundle MainAssetBundle { get; private set; }

        // Main boon stone prefab
        public static GameObject BoonStonePrefab { get; private set; }
        public static int BoonStonePrefabHash { get; private set; }
        
        public static JsonLoader jsonLoader = new JsonLoader();  
       
      
        private void Awake()
        {
            Instance = this;

            try
            {
                // Load JSON translations
                jsonLoader.loadJson();


                // Load embedded asset bundle + prefab
                ResourceLoader = new ModResourceLoader();
                ResourceLoader.LoadAssets();

                MainAssetBundle = ResourceLoader.assetBundle;
                BoonStonePrefab = ResourceLoader.BoonStonePrefab;

                if (BoonStonePrefab == null)
                {
                    throw new System.Exception("BoonStonePrefab is null after loading assets.");
                }

                // This is the same stable name hash that ZNetScene uses as the m_namedPrefabs key,
                // and PrefabSetup uses it when it registers the prefab.
                BoonStonePrefabHash = BoonStonePrefab.name.GetStableHashCode();

                // Apply Harmony patches
                Harmony = new Harmony(PluginGUID);
                Harmony.PatchAll();

                Debug.Log($"[TordaVio] Awake completed");
            }
            catch (System.Exception ex)
            {
                Debug.LogError($"[{PluginName}] Awake failed\n{ex}");
            }
        }

        private void OnDestroy()
        {
            try
            {
                if (Harmony != null)
                {
                    Harmony.UnpatchAll(Harmony.Id);
                    Harmony = null;
                }

                if (MainAssetBundle != null)
                {
                    // Passing false unloads only the bundle itself; assets already loaded from it,
                    // such as the prefab, are not destroyed.
                    MainAssetBundle.Unload(false);
                    MainAssetBundle = null;
                }

                BoonStonePrefab = null;
                ResourceLoader = null;
                Instance = null;
            }
            catch (System.Exception)
            {
            }
        }
    }
}
