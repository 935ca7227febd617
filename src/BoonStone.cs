/*
 * Holds one trophy on a child item stand and grants the player the status effect mapped to that
 * trophy. Timed polling keeps m_cachedAttachedItem in step with the stand, and hover text,
 * interaction, glow and scaling all read that cache instead of querying the stand each time.
 * Interact grants the boon, detaches the trophy or shows rune text depending on the held modifier,
 * while UseItem attaches a supported trophy through the stand and schedules follow-up refreshes.
 * The trophy's display size is a multiplier stored in the network object's ZDO. It is re-read in
 * Update and applied to the visual child the stand added, found by comparing against the children
 * recorded in Awake.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TordaVio
{
    /// <summary>
    /// Implements Hoverable and Interactable, so the game's interaction system calls GetHoverText,
    /// Interact and UseItem on this component.
    /// </summary>
    public class BoonStone : MonoBehaviour, Hoverable, Interactable
    {
        public const string BoonCategory = "boonstone_bal";
        /// <summary>
        /// ZDO key for the trophy scale multiplier; every read defaults to 1 and is clamped to the
        /// min and max fields below.
        /// </summary>
        private const string ZdoKeyAttachedScale = "boonstone_attached_scale";

        [Header("References")]
        public ItemStand m_itemStand;
        public GameObject m_activeEffect;
        public MeshRenderer m_mesh;
        /// <summary>
        /// Index into m_mesh.materials whose _EmissionColor is faded; each use first checks the
        /// index is in range and the material has that property, otherwise the glow step is
        /// skipped.
        /// </summary>
        public int m_emissiveMaterialIndex;

        [Header("Texts")]
        public string m_name = "$piece_boonstone_bal";
        public string m_useText = "$piece_boonstone_use";
        public string m_missingText = "$piece_boonstone_missing";
        public string m_invalidText = "$piece_boonstone_invalid";
        public string m_alreadyActiveText = "$piece_boonstone_alreadyactive";
        public string m_otherBoonActiveText = "$piece_boonstone_otheractive";
        public string m_removeText = "$piece_itemstand_take";
        public string m_readText = "$piece_boonstone_read";

        [Header("Fallback rune text")]
        public string m_defaultRuneTopic = "";
        public string m_defaultRuneLabel = "";
        [TextArea]
        public string m_defaultRuneText = "";

        /// <summary>
        /// All three play at the stone when a boon is granted; on attach, SetActivated plays them
        /// one at a time as staggered steps.
        /// </summary>
        public EffectList m_activateStep1 = new EffectList();
        public EffectList m_activateStep2 = new EffectList();
        public EffectList m_activateStep3 = new EffectList();
        /// <summary>
        /// FadeEmission fades toward this colour while active and toward black when inactive.
        /// </summary>
        public Color m_activeEmissiveColor = Color.white;

        [Header("Boon mapping")]
        public List<BoonConversion> m_conversion = new List<BoonConversion>();

        [Header("Attached trophy scale")]
        public float m_scaleStep = 0.1f;
        public float m_minAttachedScale = 0.3f;
        public float m_maxAttachedScale = 2.5f;

        /// <summary>
        /// Last state applied by SetActivated; an unchanged state returns early there, so effects
        /// and fades are not replayed.
        /// </summary>
        private bool m_visualActive;
        private WearNTear m_wearNTear;

        /// <summary>
        /// Prefab name of the attached trophy, or empty when there is none; refreshed at most every
        /// 0.1 s unless forced.
        /// </summary>
        private string m_cachedAttachedItem = "";
        private float m_nextRefreshTime;
        private float m_nextColliderCleanupTime;

        /// <summary>
        /// Multiplier last read from or written to the ZDO, applied on top of the visual's base
        /// scale.
        /// </summary>
        private float m_cachedAttachedScale = 1f;
        private float m_nextScaleSyncTime;
        private float m_nextScaleInputTime;
        /// <summary>
        /// Visual whose original localScale is held in the base scale, so repeated applies multiply
        /// that base instead of compounding on an already scaled value.
        /// </summary>
        private Transform m_cachedAttachedVisualRoot;
        /// <summary>
        /// Instance IDs of every transform under the stand at Awake; FindAttachedVisualRoot treats
        /// anything outside this set as the attached item's visual.
        /// </summary>
        private readonly HashSet<int> m_itemStandOriginalChildren = new HashSet<int>();
        private Vector3 m_cachedAttachedVisualBaseScale = Vector3.one;
        /// <summary>
        /// Item name the base scale was captured for; a mismatch makes ApplyAttachedScaleToVisual
        /// capture the base again.
        /// </summary>
        private string m_cachedVisualItemName = "";

        private void Awake()
        {
            if (m_itemStand == null)
                m_itemStand = GetComponentInChildren<ItemStand>(true);

            // Snapshots the stand's hierarchy here, so later lookups can tell newly added trophy
            // visuals from the stand's own parts.
            CacheInitialItemStandChildren();
            EnsureRuntimeConversions();

            // Starting from the ZDO value keeps a reloaded stone at its stored size; without a
            // valid ZNetView the multiplier is 1.
            m_cachedAttachedScale = ReadStoredAttachedScale();
            m_wearNTear = GetComponent<WearNTear>();

            // Subscribing to WearNTear's destroyed event drops the trophy when the piece is
            // destroyed; OnDestroy removes the handler.
            if (m_wearNTear != null)
                m_wearNTear.m_onDestroyed += OnDestroyed;
        }

        private void Start()
        {
            // Fills the cache before the state below is set, so a stone that loads with a trophy
            // starts out active.
            RefreshAttachmentCache(false);

            if (m_mesh != null &&
                m_mesh.materials != null &&
                m_mesh.materials.Length > m_emissiveMaterialIndex &&
                m_mesh.materials[m_emissiveMaterialIndex] != null &&
                m_mesh.materials[m_emissiveMaterialIndex].HasProperty("_EmissionColor"))
            {
                // The glow starts black and the effect object off; SetActivated then switches them
                // on without the attach effects, because triggerEffect is false.
                m_mesh.materials[m_emissiveMaterialIndex].SetColor("_EmissionColor", Color.black);
            }

            if (m_activeEffect != null)
                m_activeEffect.SetActive(false);

            SetActivated(HasAttachment(), false);

            // State polling runs every 0.25 s and collider cleanup every 0.5 s, both starting
            // after 0.25 s.
            InvokeRepeating(nameof(RefreshState), 0.25f, 0.25f);
            InvokeRepeating(nameof(CleanupAttachmentRaycast), 0.25f, 0.5f);

            // Applies at 0.2, 0.6 and 1.2 s cover a trophy visual that is not yet present at
            // Start; each call returns early while no attachment or visual is found.
            Invoke(nameof(ForceApplyAttachedScale), 0.2f);
            Invoke(nameof(ForceApplyAttachedScale), 0.6f);
            Invoke(nameof(ForceApplyAttachedScale), 1.2f);
        }

        private void Update()
        {
            // Both calls throttle themselves: the scale sync runs at most every 0.15 s, and input
            // allows one step per 0.12 s.
            SyncAttachedScaleFromZDO();
            HandleAttachedScaleInput();
        }

        private void OnDestroy()
        {
            if (m_wearNTear != null)
                m_wearNTear.m_onDestroyed -= OnDestroyed;
        }

        private void RefreshState()
        {
            RefreshAttachmentCache(false);
            // triggerEffect is true here, so an attachment first noticed by polling plays the
            // staggered attach effects.
            SetActivated(HasAttachment(), true);
            ApplyAttachedScaleToVisual();
        }

        /// <summary>
        /// Re-reads the stand's attached item at most once per 0.1 s; passing force skips that
        /// throttle.
        /// </summary>
        private void RefreshAttachmentCache(bool force)
        {
            if (Time.time < m_nextRefreshTime && !force)
                return;

            m_nextRefreshTime = Time.time + 0.1f;

            string oldItem = m_cachedAttachedItem;
            m_cachedAttachedItem = GetAttachedItemNameInternal();

            // A changed item clears the visual cache, so the next apply captures the new visual's
            // base scale instead of reusing the old one.
            if (!string.Equals(oldItem, m_cachedAttachedItem, StringComparison.Ordinal))
            {
                ResetAttachedVisualCache();
                Debug.Log($"[TordaVio] BoonStone '{name}' attached item changed from '{oldItem}' to '{m_cachedAttachedItem}'");
            }
        }

        /// <summary>
        /// Resolves the stand's attached-item hash to a prefab name, trying ObjectDB first and then
        /// ZNetScene; a zero hash, an unknown hash or an exception all give empty, which counts as
        /// no attachment.
        /// </summary>
        private string GetAttachedItemNameInternal()
        {
            if (m_itemStand == null)
                return string.Empty;

            try
            {
                int attachedItemHash = m_itemStand.GetAttachedItem();
                if (attachedItemHash == 0)
                    return string.Empty;

                GameObject prefab = null;

                if (ObjectDB.instance != null)
                    prefab = ObjectDB.instance.GetItemPrefab(attachedItemHash);

                if (prefab == null && ZNetScene.instance != null)
                    prefab = ZNetScene.instance.GetPrefab(attachedItemHash);

                return prefab != null ? prefab.name : string.Empty;
            }
            catch (Exception ex)
            {
                Debug.LogError($"[TordaVio] Failed reading attached item on '{name}'\n{ex}");
                return string.Empty;
            }
        }

        private bool HasAttachment()
        {
            return !string.IsNullOrWhiteSpace(m_cachedAttachedItem);
        }

        public string GetHoverName()
        {
            return Localization.instance != null ? Localization.instance.Localize(m_name) : m_name;
        }

        public float GetHoverOffset()
        {
            return 0f;
        }

        /// <summary>
        /// Picks one of three texts: an attach prompt when empty, an invalid notice when the trophy
        /// has no mapping or no effect name, otherwise the boon name, its tooltip and the key
        /// hints.
        /// </summary>
        public string GetHoverText()
        {
            RefreshAttachmentCache(false);

            if (!HasAttachment())
            {
                return Localization.instance != null
                    ? Localization.instance.Localize(m_name + "\n[<color=yellow><b>1-8</b></color>] $piece_itemstand_attach")
                    : m_name + "\nAttach trophy";
            }

            BoonConversion conversion = FindConversion(m_cachedAttachedItem);
            if (conversion == null || string.IsNullOrWhiteSpace(conversion.m_statusEffectName))
            {
                return Localization.instance != null
                    ? Localization.instance.Localize(m_name + "\n<color=orange>" + m_invalidText + "</color>")
                    : m_name + "\nInvalid trophy";
            }
            StatusEffect statusEffect = conversion.m_statusEffect;
            // The effect is looked up by the stable hash of its name and stored on the conversion,
            // so later hovers skip ObjectDB.
            if (statusEffect == null && ObjectDB.instance != null)
            {
                statusEffect = ObjectDB.instance.GetStatusEffect(conversion.m_statusEffectName.GetStableHashCode());
                conversion.m_statusEffect = statusEffect;
            }

            string boonName = conversion.GetLocalizedBoonName();
            string boonInfo = string.Empty;
            if (statusEffect != null)
            {
                // A tooltip failure is logged and leaves the info blank, so the rest of the hover
                // text still shows.
                try
                {
                    boonInfo = statusEffect.GetTooltipString();
                    if (!string.IsNullOrWhiteSpace(boonInfo))
                    {
                        boonInfo = boonInfo.Trim();
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogWarning($"[TordaVio] Failed generating tooltip for '{conversion.m_statusEffectName}'\n{ex}");
                }
            }

            string text = m_name + "\n<color=orange><b>" + boonName + "</b></color>\n";

            if (!string.IsNullOrWhiteSpace(boonInfo))
                text += boonInfo + "\n";

            text += "\n[<color=yellow><b>$KEY_Use</b></color>] " + m_useText +
                    "\n[<color=yellow><b>Shift+$KEY_Use</b></color>] " + m_removeText +
                    "\n[<color=yellow><b>Alt+$KEY_Use</b></color>] " + m_readText +
                    "\n[<color=yellow><b>- / +</b></color>] Scale trophy";

            return Localization.instance != null ? Localization.instance.Localize(text) : text;
        }

        /// <summary>
        /// Checks run in order: held presses and non-player users are rejected, then a missing or
        /// unmapped trophy gets a message, then Alt reads runes, Shift detaches and a plain press
        /// grants the boon. Returns true once the press is handled, even if nothing was granted.
        /// </summary>
        public bool Interact(Humanoid user, bool hold, bool alt)
        {
            RefreshAttachmentCache(false);

            if (hold)
                return false;

            if (user == null)
                return false;

            Player player = user as Player;
            if (player == null)
                return false;

            if (!HasAttachment())
            {
                user.Message(MessageHud.MessageType.Center, m_missingText, 0, null);
                return true;
            }

            BoonConversion conversion = FindConversion(m_cachedAttachedItem);
            if (conversion == null || string.IsNullOrWhiteSpace(conversion.m_statusEffectName))
            {
                user.Message(MessageHud.MessageType.Center, m_invalidText, 0, null);
                return true;
            }

            // Alt + E
            if (IsAltHeld())
            {
                // Alt is checked before Shift, so pressing Alt and Shift together reads the runes
                // instead of detaching.
                ShowRuneText(player, conversion);
                return true;
            }

            // Shift + E
            if (IsShiftHeld())
            {
                return RemoveAttachedTrophyToPlayer(player);
            }

            // Normal E
            try
            {
                // Only one boon at a time: already having this effect, or any other effect listed
                // in the registry, blocks the grant.
                int hash = conversion.m_statusEffectName.GetStableHashCode();

                if (player.GetSEMan().HaveStatusEffect(hash))
                {
                    user.Message(MessageHud.MessageType.Center, m_alreadyActiveText, 0, null);
                    return true;
                }

                if (HasAnyOtherBoon(player, hash))
                {
                    user.Message(MessageHud.MessageType.Center, m_otherBoonActiveText, 0, null);
                    return true;
                }

                StatusEffect se = player.GetSEMan().AddStatusEffect(hash, true, 0, 0f);
                if (se == null)
                {
                    Debug.LogWarning($"[TordaVio] AddStatusEffect returned null for '{conversion.m_statusEffectName}'");
                    return true;
                }

                // The effects and the received message only follow an effect that was actually
                // added.
                m_activateStep1.Create(transform.position, transform.rotation, null, 1f);
                m_activateStep2.Create(transform.position, transform.rotation, null, 1f);
                m_activateStep3.Create(transform.position, transform.rotation, null, 1f);

                user.Message(MessageHud.MessageType.Center,
                    "$msg_boonstone_received " + conversion.GetLocalizedBoonName(), 0, null);

                return true;
            }
            catch (Exception ex)
            {
                // Any exception is logged, and the press still counts as handled.
                Debug.LogError($"[TordaVio] Failed to apply boon from '{m_cachedAttachedItem}'\n{ex}");
                return true;
            }
        }

        /// <summary>
        /// Keeps an inspector-set list if at least one entry names a trophy; otherwise, including a
        /// null or empty list, replaces it with BoonRegistry's list.
        /// </summary>
        private void EnsureRuntimeConversions()
        {
            // Predefined
            if (m_conversion != null && m_conversion.Count > 0)
            {
                bool valid = false;

                for (int i = 0; i < m_conversion.Count; i++)
                {
                    BoonConversion x = m_conversion[i];
                    if (x != null && !string.IsNullOrWhiteSpace(x.m_trophyPrefabName))
                    {
                        valid = true;
                        break;
                    }
                }

                if (valid)
                    return;
            }

            // Create from global definitions
            m_conversion = BoonRegistry.CreateRuntimeConversions();

            Debug.Log($"[TordaVio] Rebuilt runtime conversion list on '{name}', count={m_conversion.Count}");
        }

        /// <summary>
        /// Used when a player puts an item on the stone. It refuses when a trophy is already
        /// attached or the item's prefab has no conversion, then hands the item to the stand.
        /// </summary>
        public bool UseItem(Humanoid user, ItemDrop.ItemData item)
        {
            RefreshAttachmentCache(false);

            if (user == null || item == null || m_itemStand == null)
                return false;

            if (HasAttachment())
            {
                user.Message(MessageHud.MessageType.Center, "$msg_itsfull", 0, null);
                return true;
            }

            if (!IsSupportedTrophy(item))
            {
                user.Message(MessageHud.MessageType.Center, m_invalidText, 0, null);
                return true;
            }

            bool result = m_itemStand.UseItem(user, item);

            if (result)
            {
                // After a successful attach, forced refreshes, collider cleanups and scale applies
                // are spread over about a second, so at least one of each runs after the stand
                // shows the trophy.
                Invoke(nameof(ForceRefreshAfterAttach), 0.15f);
                Invoke(nameof(ForceRefreshAfterAttach), 0.50f);
                Invoke(nameof(ForceRefreshAfterAttach), 1.0f);

                Invoke(nameof(CleanupAttachmentRaycast), 0.2f);
                Invoke(nameof(CleanupAttachmentRaycast), 0.6f);
                Invoke(nameof(CleanupAttachmentRaycast), 1.2f);

                Invoke(nameof(ForceApplyAttachedScale), 0.2f);
                Invoke(nameof(ForceApplyAttachedScale), 0.6f);
                Invoke(nameof(ForceApplyAttachedScale), 1.2f);
            }

            return result;
        }

        /// <summary>
        /// Forced so the stand is read despite the throttle; the first call that sees the trophy
        /// starts the attach effects, and later calls find the state unchanged and do nothing.
        /// </summary>
        private void ForceRefreshAfterAttach()
        {
            RefreshAttachmentCache(true);
            SetActivated(HasAttachment(), true);
        }

        /// <summary>
        /// Drops the trophy into the world at the stand's drop point, or at the stand when there is
        /// none, rather than into the player's inventory. The item is rebuilt from the prefab's
        /// data plus what the stand's ZDO stores, with a stack of 1, and the stand is cleared only
        /// after the drop has spawned.
        /// </summary>
        private bool RemoveAttachedTrophyToPlayer(Player player)
        {
            if (player == null || m_itemStand == null || !HasAttachment())
                return false;

            // The stand's own ZNetView is used first, falling back to the stone's.
            ZNetView znv = m_itemStand.GetComponent<ZNetView>();
            if (znv == null)
                znv = GetComponent<ZNetView>();

            if (znv == null || !znv.IsValid() || znv.GetZDO() == null)
            {
                Debug.LogWarning($"[TordaVio] ZNetView invalid on BoonStone '{name}'");
                return false;
            }

            int attachedItemHash = m_itemStand.GetAttachedItem();
            if (attachedItemHash == 0)
                return false;

            GameObject originalPrefab = null;
            if (ObjectDB.instance != null)
                originalPrefab = ObjectDB.instance.GetItemPrefab(attachedItemHash);

            if (originalPrefab == null && ZNetScene.instance != null)
                originalPrefab = ZNetScene.instance.GetPrefab(attachedItemHash);

            if (originalPrefab == null)
            {
                Debug.LogWarning($"[TordaVio] Missing attached trophy prefab hash '{attachedItemHash}'");
                return false;
            }

            ItemDrop originalItemDrop = originalPrefab.GetComponent<ItemDrop>();
            if (originalItemDrop == null || originalItemDrop.m_itemData == null)
            {
                Debug.LogWarning($"[TordaVio] Invalid ItemDrop on trophy prefab '{originalPrefab.name}'");
                return false;
            }
            // Claims ownership before the stand's data is read and its attachment destroyed.
            if (!znv.IsOwner())
                znv.ClaimOwnership();

            // Cloned so the prefab's shared item data stays unchanged; LoadFromZDO then fills in
            // the stored item state.
            ItemDrop.ItemData reconstructedItem = originalItemDrop.m_itemData.Clone();
            reconstructedItem.m_dropPrefab = originalPrefab;

            ItemDrop.LoadFromZDO(reconstructedItem, znv.GetZDO());
            reconstructedItem.m_stack = 1;

            Transform dropPoint = m_itemStand.m_dropSpawnPoint != null ? m_itemStand.m_dropSpawnPoint : m_itemStand.transform;
            ItemDrop spawned = ItemDrop.DropItem(reconstructedItem, 1, dropPoint.position, dropPoint.rotation);

            // If the drop failed, the trophy stays attached; true still reports the press as
            // handled.
            if (spawned == null)
            {
                Debug.LogWarning($"[TordaVio] Failed to spawn detached trophy '{originalPrefab.name}' from '{name}'");
                return true;
            }

            m_itemStand.DestroyAttachment();

            // The cache and visual state are cleared at once, so hover and scaling treat the stand
            // as empty without waiting for polling.
            m_cachedAttachedItem = string.Empty;
            ResetAttachedVisualCache();

            SetActivated(false, false);

            // Forced refreshes at 0.1 and 0.35 s then read the actual stand state.
            Invoke(nameof(ForceRefreshAfterRemoval), 0.1f);
            Invoke(nameof(ForceRefreshAfterRemoval), 0.35f);

            return true;
        }

        private void ForceRefreshAfterRemoval()
        {
            ResetAttachedVisualCache();
            RefreshAttachmentCache(true);
            SetActivated(HasAttachment(), false);
        }


        /// <summary>
        /// An item is supported only if its drop prefab's name matches a conversion entry.
        /// </summary>
        private bool IsSupportedTrophy(ItemDrop.ItemData item)
        {
            if (item == null || item.m_dropPrefab == null)
                return false;

            return FindConversion(item.m_dropPrefab.name) != null;
        }

        /// <summary>
        /// Deactivating, or activating without triggerEffect, switches the effect object and starts
        /// the glow fade at once; activating with triggerEffect spreads the work over steps at 0.2,
        /// 0.6 and 1.0 s, and only the third step lights the glow.
        /// </summary>
        private void SetActivated(bool active, bool triggerEffect)
        {
            if (active == m_visualActive)
                return;

            m_visualActive = active;

            // The attach effects are staggered, and the glow starts with step 3. Any pending steps
            // are cancelled first, so a quick detach cannot light the empty stand later and a
            // reattach cannot fire a step twice.
            CancelInvoke(nameof(DelayedAttachEffectsStep1));
            CancelInvoke(nameof(DelayedAttachEffectsStep2));
            CancelInvoke(nameof(DelayedAttachEffectsStep3));

            if (triggerEffect && active)
            {
                Invoke(nameof(DelayedAttachEffectsStep1), 0.20f);
                Invoke(nameof(DelayedAttachEffectsStep2), 0.60f);
                Invoke(nameof(DelayedAttachEffectsStep3), 1.00f);
            }
            else
            {
                if (m_activeEffect != null)
                    m_activeEffect.SetActive(active);

                // Restarting the fade makes it begin from the current colour and head for the new
                // target.
                StopCoroutine(nameof(FadeEmission));
                StartCoroutine(nameof(FadeEmission));
            }
        }

        /// <summary>
        /// Plays at the stand's position, while steps 2 and 3 play at the stone's.
        /// </summary>
        private void DelayedAttachEffectsStep1()
        {
            if (m_itemStand != null)
                m_activateStep1.Create(m_itemStand.transform.position, transform.rotation, null, 1f);
        }

        private void DelayedAttachEffectsStep2()
        {
            m_activateStep2.Create(transform.position, transform.rotation, null, 1f);
        }

        private void DelayedAttachEffectsStep3()
        {
            if (m_activeEffect != null)
                m_activeEffect.SetActive(true);

            m_activateStep3.Create(transform.position, transform.rotation, null, 1f);

            StopCoroutine(nameof(FadeEmission));
            StartCoroutine(nameof(FadeEmission));
        }

        /// <summary>
        /// Lerps _EmissionColor from its current value to the target over about one second of frame
        /// time, one step per frame, then sets the exact target. The target is read from
        /// m_visualActive only at the start, so a state change needs a restart, which SetActivated
        /// and step 3 do.
        /// </summary>
        private System.Collections.IEnumerator FadeEmission()
        {
            if (m_mesh != null &&
                m_mesh.materials != null &&
                m_mesh.materials.Length > m_emissiveMaterialIndex &&
                m_mesh.materials[m_emissiveMaterialIndex] != null &&
                m_mesh.materials[m_emissiveMaterialIndex].HasProperty("_EmissionColor"))
            {
                Material material = m_mesh.materials[m_emissiveMaterialIndex];
                Color startColor = material.GetColor("_EmissionColor");
                Color targetColor = m_visualActive ? m_activeEmissiveColor : Color.black;

                for (float t = 0f; t < 1f; t += Time.deltaTime)
                {
                    material.SetColor("_EmissionColor", Color.Lerp(startColor, targetColor, t));
                    yield return null;
                }

                material.SetColor("_EmissionColor", targetColor);
            }
        }

        /// <summary>
        /// Linear search that compares trimmed names with an ordinal match and returns the first
        /// hit, so a later entry for the same trophy name is never used. Blank input or no match
        /// gives null.
        /// </summary>
        private BoonConversion FindConversion(string attachedPrefabName)
        {
            if (string.IsNullOrWhiteSpace(attachedPrefabName))
                return null;

            for (int i = 0; i < m_conversion.Count; i++)
            {
                BoonConversion entry = m_conversion[i];
                if (entry == null || string.IsNullOrWhiteSpace(entry.m_trophyPrefabName))
                    continue;

                if (string.Equals(
                    entry.m_trophyPrefabName.Trim(),
                    attachedPrefabName.Trim(),
                    StringComparison.Ordinal))
                {
                    return entry;
                }
            }

            return null;
        }

        /// <summary>
        /// Each of topic, label and text falls back to the stone's default on its own. The text is
        /// added to the player's known texts only when both label and text are set, and shown in
        /// the rune viewer whenever text is set.
        /// </summary>
        private void ShowRuneText(Player player, BoonConversion conversion)
        {
            if (player == null || conversion == null)
                return;

            string topic = conversion.GetLocalizedRuneTopic();
            string label = conversion.GetLocalizedRuneLabel();
            string text = conversion.GetLocalizedRuneText();

            if (string.IsNullOrWhiteSpace(topic))
                topic = Localization.instance != null ? Localization.instance.Localize(m_defaultRuneTopic) : m_defaultRuneTopic;

            if (string.IsNullOrWhiteSpace(label))
                label = Localization.instance != null ? Localization.instance.Localize(m_defaultRuneLabel) : m_defaultRuneLabel;

            if (string.IsNullOrWhiteSpace(text))
                text = Localization.instance != null ? Localization.instance.Localize(m_defaultRuneText) : m_defaultRuneText;

            if (!string.IsNullOrWhiteSpace(label) && !string.IsNullOrWhiteSpace(text))
                player.AddKnownText(label, text);

            if (!string.IsNullOrWhiteSpace(text) && TextViewer.instance != null)
                TextViewer.instance.ShowText(TextViewer.Style.Rune, topic, text, true);
        }

        /// <summary>
        /// Walks every registry definition, skips the effect being granted, and returns true on the
        /// first other effect the player has; e.g. a player holding boon A who uses a stone for
        /// boon B gets true.
        /// </summary>
        private bool HasAnyOtherBoon(Player player, int currentHash)
        {
            if (player == null)
                return false;

            foreach (BoonDefinition def in BoonRegistry.Definitions)
            {
                if (def == null || string.IsNullOrWhiteSpace(def.StatusEffectName))
                    continue;

                int hash = def.StatusEffectName.GetStableHashCode();
                if (hash == currentHash)
                    continue;

                if (player.GetSEMan().HaveStatusEffect(hash))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Moves every collider under the stand, the trophy's included, to the Ignore Raycast
        /// layer, so raycasts on the default layers, such as the aiming check, no longer hit them.
        /// Skipped when that layer does not exist.
        /// </summary>
        private void CleanupAttachmentRaycast()
        {
            // The 0.2 s gate also stops scheduled calls that land close together from redoing the
            // work.
            if (Time.time < m_nextColliderCleanupTime)
                return;

            m_nextColliderCleanupTime = Time.time + 0.2f;

            if (m_itemStand == null)
                return;

            int ignoreLayer = LayerMask.NameToLayer("Ignore Raycast");
            if (ignoreLayer < 0)
                return;

            Transform root = m_itemStand.transform;
            Collider[] cols = root.GetComponentsInChildren<Collider>(true);

            foreach (Collider col in cols)
            {
                if (col == null)
                    continue;

                col.gameObject.layer = ignoreLayer;
            }
        }

        /// <summary>
        /// Runs from WearNTear's destroyed event; exceptions are logged here instead of escaping
        /// into that event.
        /// </summary>
        private void OnDestroyed()
        {
            try
            {
                DropAttachedTrophyOnDestroy();
            }
            catch (Exception ex)
            {
                Debug.LogError($"[TordaVio] OnDestroyed failed\n{ex}");
            }
        }

        /// <summary>
        /// Spawns a new trophy from the prefab, found by name in ObjectDB, with an upward velocity
        /// of 3; no stored item state is carried over. Nothing drops when there is no attachment or
        /// the prefab is not found.
        /// </summary>
        private void DropAttachedTrophyOnDestroy()
        {
            RefreshAttachmentCache(false);

            if (!HasAttachment())
                return;

            GameObject prefab = ObjectDB.instance != null ? ObjectDB.instance.GetItemPrefab(m_cachedAttachedItem) : null;
            if (prefab == null)
                return;

            Transform dropPoint = m_itemStand != null && m_itemStand.m_dropSpawnPoint != null
                ? m_itemStand.m_dropSpawnPoint
                : transform;

            GameObject droppedItem = UnityEngine.Object.Instantiate(prefab, dropPoint.position, dropPoint.rotation);

            ItemDrop itemDrop = droppedItem.GetComponent<ItemDrop>();
            if (itemDrop != null)
                ItemDrop.OnCreateNew(itemDrop, false);

            Rigidbody rb = droppedItem.GetComponent<Rigidbody>();
            if (rb != null)
                rb.linearVelocity = Vector3.up * 3f;
        }

        /// <summary>
        /// GetComponentsInChildren includes the stand's own transform and inactive children, so the
        /// snapshot covers the whole hierarchy.
        /// </summary>
        private void CacheInitialItemStandChildren()
        {
            m_itemStandOriginalChildren.Clear();

            if (m_itemStand == null)
                return;

            Transform[] allChildren = m_itemStand.GetComponentsInChildren<Transform>(true);
            for (int i = 0; i < allChildren.Length; i++)
            {
                Transform t = allChildren[i];
                if (t != null)
                    m_itemStandOriginalChildren.Add(t.GetInstanceID());
            }
        }

        private void ResetAttachedVisualCache()
        {
            m_cachedAttachedVisualRoot = null;
            m_cachedAttachedVisualBaseScale = Vector3.one;
            m_cachedVisualItemName = "";
        }

        /// <summary>
        /// A missing key reads as 1 before clamping; e.g. a stored 3.0 reads as 2.5 with the
        /// default limits. This uses the stone's ZNetView, not the stand's.
        /// </summary>
        private float ReadStoredAttachedScale()
        {
            ZNetView znv = GetComponent<ZNetView>();
            if (znv == null || !znv.IsValid() || znv.GetZDO() == null)
                return 1f;

            return Mathf.Clamp(
                znv.GetZDO().GetFloat(ZdoKeyAttachedScale, 1f),
                m_minAttachedScale,
                m_maxAttachedScale);
        }

        /// <summary>
        /// Picks up a multiplier changed elsewhere in the ZDO, for example by another client's
        /// ChangeAttachedScale. When unchanged it still reapplies while a trophy is attached, which
        /// scales a visual that has been replaced.
        /// </summary>
        private void SyncAttachedScaleFromZDO()
        {
            if (Time.time < m_nextScaleSyncTime)
                return;

            m_nextScaleSyncTime = Time.time + 0.15f;

            float stored = ReadStoredAttachedScale();
            // The 0.001 tolerance keeps tiny float differences from counting as a change.
            if (Mathf.Abs(stored - m_cachedAttachedScale) > 0.001f)
            {
                m_cachedAttachedScale = stored;
                ApplyAttachedScaleToVisual();
            }
            else
            {
                if (HasAttachment())
                    ApplyAttachedScaleToVisual();
            }
        }

        private void ForceApplyAttachedScale()
        {
            m_cachedAttachedScale = ReadStoredAttachedScale();
            ApplyAttachedScaleToVisual();
        }

        /// <summary>
        /// Scaling works only while a trophy is attached and the local player is looking at this
        /// stone from within 10 m. If both keys go down in the same frame, minus wins.
        /// </summary>
        private void HandleAttachedScaleInput()
        {
            if (!HasAttachment())
                return;

            if (!IsLocalPlayerAimingAtStone())
                return;

            if (Time.time < m_nextScaleInputTime)
                return;

            if (IsDecreaseScalePressed())
            {
                ChangeAttachedScale(-m_scaleStep);
                m_nextScaleInputTime = Time.time + 0.12f;
            }
            else if (IsIncreaseScalePressed())
            {
                ChangeAttachedScale(m_scaleStep);
                m_nextScaleInputTime = Time.time + 0.12f;
            }
        }

        /// <summary>
        /// Reads the current value from the ZDO rather than the cache, clamps it and writes only a
        /// real change; e.g. at 2.5, plus 0.1 clamps back to 2.5 and nothing is written.
        /// </summary>
        private void ChangeAttachedScale(float delta)
        {
            ZNetView znv = GetComponent<ZNetView>();
            if (znv == null || !znv.IsValid() || znv.GetZDO() == null)
                return;

            if (!znv.IsOwner())
                znv.ClaimOwnership();

            float current = znv.GetZDO().GetFloat(ZdoKeyAttachedScale, 1f);
            float next = Mathf.Clamp(current + delta, m_minAttachedScale, m_maxAttachedScale);

            if (Mathf.Abs(next - current) <= 0.0001f)
                return;

            znv.GetZDO().Set(ZdoKeyAttachedScale, next);
            m_cachedAttachedScale = next;
            ApplyAttachedScaleToVisual();
        }

        /// <summary>
        /// The final scale is the visual's base scale times the multiplier; e.g. a base of (0.5,
        /// 0.5, 0.5) at 1.2 gives (0.6, 0.6, 0.6). The base is taken from the visual's localScale
        /// the first time a root or item name is seen, which is why an item change resets the
        /// cache.
        /// </summary>
        private void ApplyAttachedScaleToVisual()
        {
            if (!HasAttachment() || m_itemStand == null)
                return;

            Transform attachedRoot = FindAttachedVisualRoot();
            if (attachedRoot == null)
                return;

            if (m_cachedAttachedVisualRoot != attachedRoot || !string.Equals(m_cachedVisualItemName, m_cachedAttachedItem, StringComparison.Ordinal))
            {
                m_cachedAttachedVisualRoot = attachedRoot;
                m_cachedAttachedVisualBaseScale = attachedRoot.localScale;
                m_cachedVisualItemName = m_cachedAttachedItem;
            }

            Vector3 targetScale = m_cachedAttachedVisualBaseScale * m_cachedAttachedScale;
            // Assigning only when the value differs avoids touching the transform on every tick.
            if (attachedRoot.localScale != targetScale)
                attachedRoot.localScale = targetScale;
        }

        /// <summary>
        /// Returns the first transform that is not in the Awake snapshot but whose parent is,
        /// meaning the top of a newly added subtree, provided it or its descendants carry a
        /// Renderer. Returns null when no such transform exists.
        /// </summary>
        private Transform FindAttachedVisualRoot()
        {
            if (m_itemStand == null)
                return null;

            Transform[] allChildren = m_itemStand.GetComponentsInChildren<Transform>(true);

            for (int i = 0; i < allChildren.Length; i++)
            {
                Transform t = allChildren[i];
                if (t == null || t == m_itemStand.transform)
                    continue;

                if (m_itemStandOriginalChildren.Contains(t.GetInstanceID()))
                    continue;

                Transform parent = t.parent;
                bool parentIsOriginalOrStand =
                    parent == null ||
                    m_itemStandOriginalChildren.Contains(parent.GetInstanceID());

                if (!parentIsOriginalOrStand)
                    continue;

                Renderer[] renderers = t.GetComponentsInChildren<Renderer>(true);
                if (renderers == null || renderers.Length == 0)
                    continue;

                return t;
            }

            return null;
        }

        /// <summary>
        /// Casts from the main camera along its forward direction for 10 m on the default layers,
        /// ignoring triggers, and accepts a hit on the stone or any of its descendants.
        /// </summary>
        private bool IsLocalPlayerAimingAtStone()
        {
            Player player = Player.m_localPlayer;
            if (player == null)
                return false;

            Camera cam = Camera.main;
            if (cam == null)
                return false;

            Ray ray = new Ray(cam.transform.position, cam.transform.forward);

            RaycastHit hit;
            if (!Physics.Raycast(ray, out hit, 10f, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore))
                return false;

            Transform hitTransform = hit.transform;
            if (hitTransform == null)
                return false;

            if (hitTransform == transform || hitTransform.IsChildOf(transform))
                return true;

            return false;
        }

        private static bool IsDecreaseScalePressed()
        {
            return Input.GetKeyDown(KeyCode.Minus) || Input.GetKeyDown(KeyCode.KeypadMinus);
        }

        private static bool IsIncreaseScalePressed()
        {
            // Equals is the main-row key that carries +; the keypad uses its Plus key.
            return Input.GetKeyDown(KeyCode.Equals) || Input.GetKeyDown(KeyCode.KeypadPlus);
        }

        private static bool IsShiftHeld()
        {
            return Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
        }

        private static bool IsAltHeld()
        {
            return Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt);
        }

        /// <summary>
        /// Returns the effect already stored on the conversion, or looks it up by the stable hash
        /// of its name and stores the result, which may be null.
        /// </summary>
        private StatusEffect ResolveStatusEffect(BoonConversion conversion)
        {
            if (conversion == null || string.IsNullOrWhiteSpace(conversion.m_statusEffectName))
                return null;

            if (conversion.m_statusEffect != null)
                return conversion.m_statusEffect;

            if (ObjectDB.instance == null)
                return null;

            conversion.m_statusEffect = ObjectDB.instance.GetStatusEffect(conversion.m_statusEffectName.GetStableHashCode());
            return conversion.m_statusEffect;
        }

        /// <summary>
        /// Gives the resolved effect's tooltip, trimmed, or empty when there is no effect or the
        /// tooltip is blank.
        /// </summary>
        private string GetBoonTooltip(BoonConversion conversion)
        {
            StatusEffect se = ResolveStatusEffect(conversion);
            if (se == null)
                return string.Empty;

            string text = se.GetTooltipString();
            return string.IsNullOrWhiteSpace(text) ? string.Empty : text.Trim();
        }
    }
}
