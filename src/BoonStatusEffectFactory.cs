/*
 * Creates or reuses one SE_Stats status effect in an ObjectDB for each boon in BoonRegistry and
 * links it to the boon's trophy item. RegisterAll walks the definitions. RegisterSingle reuses an
 * effect already registered under the same name, or builds a new one and adds it. TryResolveTrophy
 * records the trophy's ItemDrop on the definition and makes the effect that item's equip effect.
 */
using UnityEngine;

namespace TordaVio
{
    public static class BoonStatusEffectFactory
    {
        public static void RegisterAll(ObjectDB objectDb)
        {
            if (objectDb == null)
            {
                return;
            }

            foreach (BoonDefinition definition in BoonRegistry.Definitions)
            {
                // Each definition has its own try block, so a failing boon is logged and the rest
                // still register.
                try
                {
                    RegisterSingle(objectDb, definition);
                }
                catch (System.Exception ex)
                {
                    Debug.LogError($"[TordaVio] Failed to register boon '{definition.TrophyPrefabName}'\n{ex}");
                }
            }
        }

        private static void RegisterSingle(ObjectDB objectDb, BoonDefinition definition)
        {
            if (definition == null)
            {
                return;
            }

            // The lookup uses the stable hash of the same name given to new effects, so running
            // this again on the same ObjectDB reuses the effect instead of adding a duplicate.
            StatusEffect existingCloned = objectDb.GetStatusEffect(definition.StatusEffectName.GetStableHashCode());
            if (existingCloned != null)
            {
                definition.ResolvedStatusEffect = existingCloned;
                // If the found effect is not an SE_Stats, the cast gives null, so the trophy item
                // is recorded but not linked to the effect.
                TryResolveTrophy(objectDb, definition, existingCloned as SE_Stats);
                return;
            }

            SE_Stats statusEffect = ScriptableObject.CreateInstance<SE_Stats>();
            statusEffect.name = definition.StatusEffectName;
            statusEffect.m_name = definition.LocalizationKey;
            statusEffect.m_tooltip = definition.LocalizationKey + "_desc";
            statusEffect.m_ttl = definition.Duration;

            definition.Tuning.Apply(statusEffect);

            TryResolveTrophy(objectDb, definition, statusEffect);

            // ResolvedStatusEffect is set only after the effect is added, so a throw earlier
            // leaves it unset.
            objectDb.m_StatusEffects.Add(statusEffect);
            definition.ResolvedStatusEffect = statusEffect;
        }

        private static void TryResolveTrophy(ObjectDB objectDb, BoonDefinition definition, SE_Stats statusEffect)
        {
            GameObject ItemPrefab = objectDb.GetItemPrefab(definition.TrophyPrefabName);
            if (ItemPrefab == null)
            {
                // Clears any trophy recorded by an earlier run.
                definition.ResolvedTrophyItem = null;
                return;
            }

            ItemDrop itemDrop = ItemPrefab.GetComponent<ItemDrop>();
            definition.ResolvedTrophyItem = itemDrop;

            if (itemDrop == null || itemDrop.m_itemData == null || itemDrop.m_itemData.m_shared == null)
            {
                return;
            }

            ItemDrop.ItemData.SharedData Shared = itemDrop.m_itemData.m_shared;
            if (statusEffect != null)
            {
                Shared.m_equipStatusEffect = statusEffect;
                if (Shared.m_icons != null && Shared.m_icons.Length != 0)
                {
                    // Only the first icon is used, and the effect keeps its default icon when the
                    // trophy has none.
                    statusEffect.m_icon = Shared.m_icons[0];
                }
            }
        }
    }
}
