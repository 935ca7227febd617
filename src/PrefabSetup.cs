/*
 * Turns the bundled prefab into a buildable boon stone and registers it with the game.
 * SetupAndRegisterBoonStonePrefab stores the ZNetScene in m_znetScene. ConfigureBoonStonePrefab
 * then swaps any BossStone and RuneStone components for a BoonStone carrying their copied fields,
 * and sets its texts, item stand, conversions, build cost, station and raven guide. Only after
 * that is the prefab added to the scene's prefab list and name table. TryRegisterPieceToHammer
 * then adds it to the hammer's piece table. Game prefabs are found through FindPrefabInZNet, and a
 * missing name makes the callers shown log a warning and skip that step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TordaVio
{
    public static class PrefabSetup
    {
        /// <summary>
        /// Read by AddResource, which takes no scene parameter. It stays null until
        /// SetupAndRegisterBoonStonePrefab runs, so calling ConfigureBoonStonePrefab on its own
        /// leaves the piece with an empty resource list.
        /// </summary>
        private static ZNetScene m_znetScene;
        
        public static void SetupAndRegisterBoonStonePrefab(ZNetScene zNetScene, GameObject prefab)
        {
            // A null argument returns before m_znetScene is stored, so a scene from an earlier
            // call stays in place.
            if (zNetScene == null || prefab == null)
            {
                Debug.LogWarning("[TordaVio] SetupAndRegisterBoonStonePrefab failed: null argument");
                return;
            }

            m_znetScene = zNetScene;

            ConfigureBoonStonePrefab(zNetScene, prefab);

            // Both registrations check first. A repeated ZNetScene.Awake therefore does not list
            // the prefab twice or make Dictionary.Add throw on an existing hash, while the
            // configuration above is redone every time.
            if (!zNetScene.m_prefabs.Contains(prefab))
            {
                zNetScene.m_prefabs.Add(prefab);
                Debug.Log($"[TordaVio] Added '{prefab.name}' to ZNetScene.m_prefabs");
            }

            // The key is the stable hash of the prefab's name, the same key that FindPrefabInZNet
            // and Launch.BoonStonePrefabHash use.
            int hash = prefab.name.GetStableHashCode();
            if (!zNetScene.m_namedPrefabs.ContainsKey(hash))
            {
                zNetScene.m_namedPrefabs.Add(hash, prefab);
                Debug.Log($"[TordaVio] Added '{prefab.name}' to ZNetScene.m_namedPrefabs");
            }
        }

        public static void TryRegisterPieceToHammer(ZNetScene zNetScene, GameObject piecePrefab)
        {
            if (zNetScene == null || piecePrefab == null)
            {
                Debug.LogWarning("[TordaVio] TryRegisterPieceToHammer failed: null argument");
                return;
            }

            GameObject hammerPrefab = FindPrefabInZNet("Hammer", zNetScene);
            if (hammerPrefab == null)
            {
                Debug.LogWarning("[TordaVio] Hammer prefab not found in ZNetScene");
                return;
            }

            // The hammer's build menu comes from the PieceTable in its shared item data. Each
            // missing link in that chain logs a warning and leaves the menu unchanged.
            ItemDrop hammerItem = hammerPrefab.GetComponent<ItemDrop>();
            if (hammerItem == null || hammerItem.m_itemData == null || hammerItem.m_itemData.m_shared == null)
            {
                Debug.LogWarning("[TordaVio] Hammer ItemDrop data missing");
                return;
            }

            PieceTable pieceTable = hammerItem.m_itemData.m_shared.m_buildPieces;
            if (pieceTable == null)
            {
                Debug.LogWarning("[TordaVio] Hammer PieceTable missing");
                return;
            }

            // Contains keeps the piece from appearing twice when a later ZNetScene.Awake runs this
            // again.
            if (!pieceTable.m_pieces.Contains(piecePrefab))
            {
                pieceTable.m_pieces.Add(piecePrefab);
                Debug.Log($"[TordaVio] Registered '{piecePrefab.name}' to Hammer PieceTable");
            }
        }
        
        public static void ConfigureBoonStonePrefab(ZNetScene zNetScene, GameObject prefab)
        {
            if (prefab == null)
                return;

            Debug.Log($"[TordaVio] Configuring BoonStone prefab '{prefab.name}'");

            // The RuneStone is fetched before ReplaceBossStone so its text can still be copied. On
            // a later pass both old components are already gone, so the lookups find nothing,
            // copying is skipped and the existing BoonStone is simply reconfigured.
            RuneStone originalRuneStone = prefab.GetComponent<RuneStone>();
            BoonStone boonStone = ReplaceBossStone(prefab);

            if (originalRuneStone != null)
            {
                CopyRuneStoneFields(originalRuneStone, boonStone);
                // DestroyImmediate removes the component at once. Object.Destroy only takes effect
                // at the end of the frame, so the prefab would still carry the component during
                // the steps below.
                UnityEngine.Object.DestroyImmediate(originalRuneStone);
                Debug.Log($"[TordaVio] Removed RuneStone component from '{prefab.name}'");
            }

            // Order matters here. ConfigureItemStand relies on the m_itemStand copied from the
            // BossStone, BuildConversions fills the stand that step settled on, and ValidatePiece
            // logs the resources that ConfigurePiece just built.
            ConfigureBoonStoneTexts(boonStone);
            ConfigureItemStand(prefab, boonStone);
            BuildConversions(boonStone);
            ConfigurePiece(zNetScene, prefab);
            SetupRavenGuide(prefab, zNetScene);
            ValidatePiece(prefab);

            Debug.Log($"[TordaVio] Finished configuring '{prefab.name}'");
        }

        /// <summary>
        /// Reuses a BoonStone already on the prefab or adds a new one. It then moves the
        /// BossStone's stand, activation effects, mesh and emissive settings onto it before
        /// destroying the BossStone.
        /// </summary>
        private static BoonStone ReplaceBossStone(GameObject prefab)
        {
            BoonStone boonStone = prefab.GetComponent<BoonStone>();
            if (boonStone == null)
            {
                boonStone = prefab.AddComponent<BoonStone>();
                Debug.Log($"[TordaVio] Added BoonStone component to '{prefab.name}'");
            }

            BossStone bossStone = prefab.GetComponent<BossStone>();
            if (bossStone != null)
            {
                CopyBossStoneFields(bossStone, boonStone);
                UnityEngine.Object.DestroyImmediate(bossStone);
                Debug.Log($"[TordaVio] Removed BossStone component from '{prefab.name}'");
            }

            return boonStone;
        }

        private static void CopyBossStoneFields(BossStone source, BoonStone target)
        {
            if (source == null || target == null)
                return;

            target.m_itemStand = source.m_itemStand;
            target.m_activeEffect = source.m_activeEffect;
            target.m_activateStep1 = source.m_activateStep1;
            target.m_activateStep2 = source.m_activateStep2;
            target.m_activateStep3 = source.m_activateStep3;
            target.m_mesh = source.m_mesh;
            target.m_emissiveMaterialIndex = source.m_emissiveMaterialIndex;
            target.m_activeEmissiveColor = source.m_activeEmissiveColor;
        }

        private static void CopyRuneStoneFields(RuneStone source, BoonStone target)
        {
            if (source == null || target == null)
                return;

            target.m_defaultRuneTopic = source.m_topic;
            target.m_defaultRuneLabel = source.m_label;
            target.m_defaultRuneText  = source.m_text;
        }
        
        private static void ConfigureBoonStoneTexts(BoonStone boonStone)
        {
            if (boonStone == null)
                return;

            // Values starting with "$" are localization keys, resolved through the words
            // TranslationPatches adds from the JSON files. m_removeText reuses an item-stand key
            // instead of a boon-stone one.
            boonStone.m_name = "$piece_boonstone_bal";
            boonStone.m_useText = "$piece_boonstone_use";
            boonStone.m_missingText = "$piece_boonstone_missing";
            boonStone.m_invalidText = "$piece_boonstone_invalid";
            boonStone.m_alreadyActiveText = "$piece_boonstone_alreadyactive";
            boonStone.m_otherBoonActiveText = "$piece_boonstone_otheractive";
            boonStone.m_removeText = "$piece_itemstand_take";
            boonStone.m_readText  = "$piece_boonstone_read";
        }

        private static void ConfigureItemStand(GameObject prefab, BoonStone boonStone)
        {
            if (prefab == null || boonStone == null)
                return;

            // Prefers the stand copied from the BossStone; otherwise it searches the children,
            // inactive ones included. The result is written back even when null, so
            // BuildConversions sees the same stand.
            ItemStand itemStand = boonStone.m_itemStand != null
                ? boonStone.m_itemStand
                : prefab.GetComponentInChildren<ItemStand>(true);

            boonStone.m_itemStand = itemStand;

            if (itemStand == null)
            {
                Debug.LogWarning($"[TordaVio] No ItemStand found on '{prefab.name}'");
                return;
            }

            // Items on the stand can neither be taken off nor auto-attached. Its supported list
            // starts empty until BuildConversions fills it from the conversions.
            itemStand.m_canBeRemoved = false;
            itemStand.m_autoAttach = false;
            itemStand.m_supportedItems.Clear();

            // NameToLayer returns -1 when no layer has that name, and then the layers are left
            // unchanged. Otherwise the stand and all its children move to Unity's built-in Ignore
            // Raycast layer, which default raycasts skip.
            int ignoreLayer = LayerMask.NameToLayer("Ignore Raycast");
            if (ignoreLayer >= 0)
            {
                var transforms = itemStand.GetComponentsInChildren<Transform>(true);

                foreach (Transform t in transforms)
                {
                    if (t != null)
                    {
                        t.gameObject.layer = ignoreLayer;
                    }
                }
            }

            Debug.Log($"[TordaVio] ItemStand configured on '{prefab.name}'");
        }

        private static void BuildConversions(BoonStone boonStone)
        {
            if (boonStone == null)
                return;

            // The list comes from BoonRegistry.CreateRuntimeConversions and replaces whatever
            // m_conversion held before, including anything from an earlier pass.
            boonStone.m_conversion = BoonRegistry.CreateRuntimeConversions();

            ItemStand itemStand = boonStone.m_itemStand;
            if (itemStand != null)
            {
                itemStand.m_supportedItems.Clear();

                // Each non-null trophy becomes a supported item only once; e.g. two conversions
                // sharing one trophy add it a single time. Null entries are skipped here but still
                // counted in the log below.
                for (int i = 0; i < boonStone.m_conversion.Count; i++)
                {
                    BoonConversion conv = boonStone.m_conversion[i];
                    if (conv == null || conv.m_trophyItem == null)
                        continue;

                    if (!itemStand.m_supportedItems.Contains(conv.m_trophyItem))
                    {
                        itemStand.m_supportedItems.Add(conv.m_trophyItem);
                    }
                }
            }

            Debug.Log($"[{Launch.PluginName}] Built {boonStone.m_conversion.Count} conversions");
        }
        
        
        /// <summary>
        /// Prefers the "Ravens" prefab. Failing that, it borrows the raven prefab from the
        /// workbench's direct child named "GuidePoint", and it returns null when neither exists.
        /// </summary>
        private static GameObject GetRavenGuidePrefab(ZNetScene zNetScene)
        {
            GameObject ravenPrefab = FindPrefabInZNet("Ravens", zNetScene);
            if (ravenPrefab != null)
                return ravenPrefab;

            GameObject workbench = FindPrefabInZNet("piece_workbench", zNetScene);
            if (workbench != null)
            {
                Transform guidePointTransform = workbench.transform.Find("GuidePoint");
                if (guidePointTransform != null)
                {
                    GuidePoint wbGuidePoint = guidePointTransform.GetComponent<GuidePoint>();
                    if (wbGuidePoint != null && wbGuidePoint.m_ravenPrefab != null)
                    {
                        return wbGuidePoint.m_ravenPrefab;
                    }
                }
            }

            return null;
        }

        private static void SetupRavenGuide(GameObject prefab, ZNetScene zNetScene)
        {
            if (prefab == null || zNetScene == null)
                return;

            // Returns silently here; only a GuidePoint that exists but gets no raven prefab is
            // logged.
            GuidePoint guidePoint = prefab.GetComponentInChildren<GuidePoint>(true);
            if (guidePoint == null)
            {
                return;
            }

            GameObject ravenPrefab = GetRavenGuidePrefab(zNetScene);
            if (ravenPrefab == null)
            {
                Debug.LogWarning($"[{Launch.PluginName}] Ravens prefab not found for GuidePoint on '{prefab.name}'");
                return;
            }

            guidePoint.m_ravenPrefab = ravenPrefab;
            Debug.Log($"[{Launch.PluginName}] Assigned Raven prefab to GuidePoint on '{prefab.name}'");
        }
        
        private static void ConfigurePiece(ZNetScene zNetScene, GameObject prefab)
        {
            if (prefab == null)
                return;

            Piece piece = prefab.GetComponent<Piece>();
            if (piece == null)
            {
                Debug.LogWarning($"[TordaVio] Prefab '{prefab.name}' has no Piece");
                return;
            }

            piece.m_name = "$piece_boonstone_bal";
            piece.m_description  = "$guide_boonstone_text";
            piece.m_category = Piece.PieceCategory.Misc;

            // FindCraftingStation can return null, and SetStation assigns it anyway. A missing
            // stonecutter therefore leaves m_craftingStation null, and ValidatePiece then logs
            // station=NULL.
            SetStation(piece, FindCraftingStation("piece_stonecutter", zNetScene));
            // Resources are reset before the adds below, so every pass yields the same list
            // instead of growing the old one: Stone x20, SurtlingCore x1 and Chain x1, the chain
            // with recover set to false. An item that cannot be found is left out, which lowers
            // the logged count.
            piece.m_resources = new Piece.Requirement[0];

            AddResource(piece, "Stone", 20);
            AddResource(piece, "SurtlingCore", 1);       
            AddResource(piece, "Chain", 1, 0, false);

            Debug.Log($"[{Launch.PluginName}] Piece '{prefab.name}' configured with {piece.m_resources.Length} resources");
        }

        private static void SetStation(Piece piece, CraftingStation station)
        {
            if (piece == null)
                return;
            
            piece.m_craftingStation= station;
        }

        private static CraftingStation FindCraftingStation(string prefabName, ZNetScene zNetScene)
        {
            if (zNetScene == null)
                return null;

            GameObject stationPrefab = FindPrefabInZNet(prefabName, zNetScene);
            if (stationPrefab == null)
            {
                Debug.LogWarning($"[TordaVio] Could not find station prefab '{prefabName}'");
                return null;
            }

            CraftingStation station = stationPrefab.GetComponent<CraftingStation>();
            if (station == null)
            {
                Debug.LogWarning($"[TordaVio] Prefab '{prefabName}' has no CraftingStation");
            }

            return station;
        }

        /// <summary>
        /// Piece.m_resources is an array, so each call copies it into a list, appends one
        /// requirement and writes back a new array. A failed lookup returns before that write,
        /// leaving the array as it was.
        /// </summary>
        private static void AddResource(Piece piece, string itemName, int amount, int amountPerLevel = 0, bool recover = true)
        {
            if (piece == null || m_znetScene == null)
            {
                Debug.LogWarning($"[TordaVio] AddResource failed for '{itemName}'");
                return;
            }

            var list = new List<Piece.Requirement>();
            if (piece.m_resources != null)
            {
                list.AddRange(piece.m_resources);
            }

            GameObject itemPrefab = FindPrefabInZNet(itemName, m_znetScene);
            if (itemPrefab == null)
            {
                Debug.LogWarning($"[TordaVio] AddResource: could not find item '{itemName}' in ZNetScene");
                return;
            }

            ItemDrop itemDrop = itemPrefab.GetComponent<ItemDrop>();
            if (itemDrop == null)
            {
                Debug.LogWarning($"[TordaVio] AddResource: item '{itemName}' has no ItemDrop");
                return;
            }

            list.Add(new Piece.Requirement
            {
                m_resItem = itemDrop,
                m_amount = amount,
                m_amountPerLevel = amountPerLevel,
                m_recover = recover
            });

            piece.m_resources = list.ToArray();
        }

        /// <summary>
        /// A null scene or a blank or whitespace name returns null without searching.
        /// </summary>
        private static GameObject FindPrefabInZNet(string name, ZNetScene zNetScene)
        {
            if (zNetScene == null || string.IsNullOrWhiteSpace(name))
                return null;

            int hash = name.GetStableHashCode();

            // The hash table covers registered names. The linear scan by exact name catches
            // prefabs in m_prefabs that have no hash entry.
            if (zNetScene.m_namedPrefabs.TryGetValue(hash, out GameObject namedPrefab))
            {
                return namedPrefab;
            }

            return zNetScene.m_prefabs.Find(x => x != null && x.name == name);
        }

        /// <summary>
        /// Only logs: the station name or NULL, then each requirement's item, amount and recover
        /// flag, with a warning for null entries or items. It changes nothing on the prefab.
        /// </summary>
        private static void ValidatePiece(GameObject prefab)
        {
            if (prefab == null)
                return;

            Piece piece = prefab.GetComponent<Piece>();
            if (piece == null)
            {       
                return;
            }
            
            
            Debug.Log(
                $"[TordaVio] ValidatePiece '{prefab.name}' station=" +
                (piece.m_craftingStation != null ? piece.m_craftingStation.name : "NULL")
            );


            if (piece.m_resources == null)
            {
                Debug.LogWarning($"[TordaVio] Piece '{prefab.name}' has NULL resources");
                return;
            }

            for (int i = 0; i < piece.m_resources.Length; i++)
            {
                Piece.Requirement res = piece.m_resources[i];
                if (res == null || res.m_resItem == null)
                {
                    Debug.LogWarning($"[{Launch.PluginName}] Piece '{prefab.name}' resource[{i}] invalid");
                    continue;
                }

                Debug.Log(
                    $"[{Launch.PluginName}] Resource[{i}] {res.m_resItem.name} x{res.m_amount} " +
                    $"recover={res.m_recover}"
                );
            }
        }
    }
    
}
