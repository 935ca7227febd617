/*
 * Harmony hooks that connect the mod to game start-up. After ObjectDB.Awake, a coroutine on the
 * plugin instance polls once per frame until the item database looks populated, then hands it to
 * BoonStatusEffectFactory. After ZNetScene.Awake, the boon stone prefab is configured and
 * registered, and then added to the hammer's build pieces, in that order. Both hooks catch and log
 * their exceptions so none reach the game.
 */
using System;
using System.Collections;
using HarmonyLib;
using UnityEngine;

namespace TordaVio
{
    [HarmonyPatch]
    public static class Patches
    {
        [HarmonyPatch(typeof(ObjectDB), "Awake")]
        [HarmonyPostfix]
        private static void ObjectDB_Awake_Postfix(ObjectDB __instance)
        {
            try
            {
                if (__instance == null)
                    return;
                
                Debug.Log($"[TordaVio] ObjectDB Awake detected");
                Launch.Instance.StartCoroutine(ObjectDBDelayedInit());
            }
            catch (Exception ex)
            {
                Debug.LogError($"[{Launch.PluginName}] ObjectDB patch failed\n{ex}");
            }
        }
        
        private static IEnumerator ObjectDBDelayedInit()
        {
            int attempts = 0;

            // attempts goes up before the limit check, so the loop gives up on the 51st failed
            // check, after 50 frames of waiting; a database that is valid straight away logs 0
            // frames.
            while (!IsObjectDBValid())
            {
                attempts++;

                if (attempts > 50)
                {
                    Debug.LogError($"[TordaVio] ObjectDB never became valid!");
                    yield break;
                }

                yield return null; // wait 1 frame
            }

            Debug.Log($"[{Launch.PluginName}] ObjectDB is valid after {attempts} frames");

            BoonStatusEffectFactory.RegisterAll(ObjectDB.instance);
        }

        private static bool IsObjectDBValid()
        {
            var db = ObjectDB.instance;

            // Requires non-empty item and recipe lists and an "Amber" item prefab that resolves by
            // name.
            return db != null
                   && db.m_items != null && db.m_items.Count > 0
                   && db.m_recipes != null && db.m_recipes.Count > 0
                   && db.GetItemPrefab("Amber") != null;
        }
        
        [HarmonyPatch(typeof(ZNetScene), "Awake")]
        private static class ZNetScene_Awake_Patch
        {
            /// <summary>
            /// Harmony finds this method by its name, Postfix. It does nothing when Launch.Awake
            /// failed before the prefab was loaded.
            /// </summary>
            private static void Postfix(ZNetScene __instance)
            {
                try
                {
                    if (__instance == null || Launch.BoonStonePrefab == null)
                        return;

                    // Setup runs first because it stores the scene that PrefabSetup.AddResource
                    // later reads, and because it turns the prefab into a boon stone before the
                    // hammer offers it.
                    PrefabSetup.SetupAndRegisterBoonStonePrefab(__instance, Launch.BoonStonePrefab);
                    PrefabSetup.TryRegisterPieceToHammer(__instance, Launch.BoonStonePrefab);
                    Debug.Log($"[{Launch.PluginName}] ZNetScene patch completed");
                }
                catch (Exception ex)
                {
                    Debug.LogError($"[{Launch.PluginName}] ZNetScene patch failed\n{ex}");
                }
            }
        }
    
    }
}
