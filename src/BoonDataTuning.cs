/*
 * Holds the data behind trophy boons: per-boon names and localization keys, damage resist entries,
 * and a block of status-effect tuning values. BoonDefinition derives every name and key from one
 * trophy prefab name and forces its tuning into the shared boon category. BoonTuning.Apply then
 * copies every tuning field onto a native SE_Stats, turning each BoonDamageMod into a native pair
 * along the way. BoonConversion keeps resolved trophy and status-effect references next to their
 * keys and turns those keys into display text through Localization.instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TordaVio
{
    [Serializable]
    public class BoonConversion
    {
        public string m_trophyPrefabName = string.Empty;
        public string m_statusEffectName = string.Empty;
        public ItemDrop m_trophyItem;
        public StatusEffect m_statusEffect;
        // These values are stored as text keys rather than resolved strings.
        public string m_runeTopicKey = string.Empty;
        public string m_runeLabelKey = string.Empty;
        public string m_runeTextKey = string.Empty;

        /// <summary>
        /// Uses the status effect's own name when there is one; if the effect is missing or its
        /// name is blank, it returns the trophy prefab name as is, without localizing it.
        /// </summary>
        public string GetLocalizedBoonName()
        {
            if (m_statusEffect == null || string.IsNullOrWhiteSpace(m_statusEffect.m_name))
                return m_trophyPrefabName;

            return Localization.instance.Localize(m_statusEffect.m_name);
        }

        public string GetLocalizedRuneTopic()
        {
            // A null, empty or whitespace-only key gives an empty string instead of being passed
            // to Localize; the label and text getters below follow the same rule.
            return string.IsNullOrWhiteSpace(m_runeTopicKey) ? string.Empty : Localization.instance.Localize(m_runeTopicKey);
        }

        public string GetLocalizedRuneLabel()
        {
            return string.IsNullOrWhiteSpace(m_runeLabelKey) ? string.Empty : Localization.instance.Localize(m_runeLabelKey);
        }

        public string GetLocalizedRuneText()
        {
            return string.IsNullOrWhiteSpace(m_runeTextKey) ? string.Empty : Localization.instance.Localize(m_runeTextKey);
        }
    }

    [Serializable]
    public class BoonDamageMod
    {
        public HitData.DamageType DamageType = HitData.DamageType.Blunt;
        public HitData.DamageModifier Modifier = HitData.DamageModifier.Normal;

        /// <summary>
        /// Builds the native pair that SE_Stats keeps in m_mods; BoonTuning.Apply calls this once
        /// for each non-null entry.
        /// </summary>
        public HitData.DamageModPair ToPair()
        {
            return new HitData.DamageModPair
            {
                m_type = DamageType,
                m_modifier = Modifier
            };
        }
    }

    [Serializable]
    public class BoonTuning
    {
        /// <summary>
        /// This default matches BoonDefinition.BoonCategory, and the BoonDefinition constructor
        /// sets it to that constant again anyway.
        /// </summary>
        [Header("General")]
        public string Category = "boonstone_bal";

        // These map 1:1 to native SE_Stats fields.
        [Header("Tick / periodic health")]
        public float TickInterval = 0f;
        public float HealthPerTickMinHealthPercentage = 0f;
        public float HealthPerTick = 0f;
        public HitData.HitType HitType = HitData.HitType.Undefined;

        [Header("Health")]
        public float HealthUpFront = 0f;
        public float HealthOverTime = 0f;
        public float HealthOverTimeDuration = 0f;
        public float HealthOverTimeInterval = 5f;

        [Header("Stamina")]
        public float StaminaUpFront = 0f;
        public float StaminaOverTime = 0f;
        public float StaminaOverTimeDuration = 0f;
        public bool StaminaOverTimeIsFraction = false;
        public float StaminaDrainPerSec = 0f;
        public float RunStaminaDrainModifier = 0f;
        public float JumpStaminaUseModifier = 0f;
        public float AttackStaminaUseModifier = 0f;
        public float BlockStaminaUseModifier = 0f;
        public float BlockStaminaUseFlatValue = 0f;
        public float DodgeStaminaUseModifier = 0f;
        public float SwimStaminaUseModifier = 0f;
        public float HomeItemStaminaUseModifier = 0f;
        public float SneakStaminaUseModifier = 0f;
        public float RunStaminaUseModifier = 0f;

        [Header("Adrenaline / stagger")]
        public float AdrenalineUpFront = 0f;
        public float AdrenalineModifier = 0f;
        public float StaggerModifier = 0f;
        public float TimedBlockBonus = 0f;

        [Header("Eitr")]
        public float EitrUpFront = 0f;
        public float EitrOverTime = 0f;
        public float EitrOverTimeDuration = 0f;

        /// <summary>
        /// These multipliers default to 1 rather than 0, as DamageModifier does, so a new tuning
        /// leaves the scaled value unchanged.
        /// </summary>
        [Header("Regen multipliers")]
        public float HealthRegenMultiplier = 1f;
        public float StaminaRegenMultiplier = 1f;
        public float EitrRegenMultiplier = 1f;

        [Header("Armor")]
        public float AddArmor = 0f;
        public float ArmorMultiplier = 0f;

        [Header("Skill raise")]
        public Skills.SkillType RaiseSkill = Skills.SkillType.None;
        public float RaiseSkillModifier = 0f;

        [Header("Skill level modifiers")]
        public Skills.SkillType SkillLevel = Skills.SkillType.None;
        public float SkillLevelModifier = 0f;
        public Skills.SkillType SkillLevel2 = Skills.SkillType.None;
        public float SkillLevelModifier2 = 0f;

        // The native m_mods list is converted in Apply().
        [Header("Damage resist / weakness")]
        public List<BoonDamageMod> DamageMods = new List<BoonDamageMod>();

        [Header("Attack")]
        public Skills.SkillType ModifyAttackSkill = Skills.SkillType.None;
        public float DamageModifier = 1f;
        public HitData.DamageTypes PercentageDamageModifiers = new HitData.DamageTypes();

        [Header("Sneak")]
        public float NoiseModifier = 0f;
        public float StealthModifier = 0f;

        [Header("Carry weight")]
        public float AddMaxCarryWeight = 0f;

        [Header("Speed")]
        public float SpeedModifier = 0f;
        public float SwimSpeedModifier = 0f;
        public Vector3 JumpModifier = Vector3.zero;

        [Header("Fall")]
        public float MaxMaxFallSpeed = 0f;
        public float FallDamageModifier = 0f;

        [Header("Wind")]
        public float WindMovementModifier = 0f;
        public float WindRunStaminaModifier = 0f;

        /// <summary>
        /// Overwrites each listed SE_Stats field with this tuning's value, zeros included, so
        /// anything the status effect held before is replaced rather than merged; a null status
        /// effect is ignored.
        /// </summary>
        public void Apply(SE_Stats statusEffect)
        {
            if (statusEffect == null)
                return;

            statusEffect.m_category = Category;

            statusEffect.m_tickInterval = TickInterval;
            statusEffect.m_healthPerTickMinHealthPercentage = HealthPerTickMinHealthPercentage;
            statusEffect.m_healthPerTick = HealthPerTick;
            statusEffect.m_hitType = HitType;

            statusEffect.m_healthUpFront = HealthUpFront;
            statusEffect.m_healthOverTime = HealthOverTime;
            statusEffect.m_healthOverTimeDuration = HealthOverTimeDuration;
            statusEffect.m_healthOverTimeInterval = HealthOverTimeInterval;

            statusEffect.m_staminaUpFront = StaminaUpFront;
            statusEffect.m_staminaOverTime = StaminaOverTime;
            statusEffect.m_staminaOverTimeDuration = StaminaOverTimeDuration;
            statusEffect.m_staminaOverTimeIsFraction = StaminaOverTimeIsFraction;
            statusEffect.m_staminaDrainPerSec = StaminaDrainPerSec;
            statusEffect.m_runStaminaDrainModifier = RunStaminaDrainModifier;
            statusEffect.m_jumpStaminaUseModifier = JumpStaminaUseModifier;
            statusEffect.m_attackStaminaUseModifier = AttackStaminaUseModifier;
            statusEffect.m_blockStaminaUseModifier = BlockStaminaUseModifier;
            statusEffect.m_blockStaminaUseFlatValue = BlockStaminaUseFlatValue;
            statusEffect.m_dodgeStaminaUseModifier = DodgeStaminaUseModifier;
            statusEffect.m_swimStaminaUseModifier = SwimStaminaUseModifier;
            statusEffect.m_homeItemStaminaUseModifier = HomeItemStaminaUseModifier;
            statusEffect.m_sneakStaminaUseModifier = SneakStaminaUseModifier;
            statusEffect.m_runStaminaUseModifier = RunStaminaUseModifier;

            statusEffect.m_adrenalineUpFront = AdrenalineUpFront;
            statusEffect.m_adrenalineModifier = AdrenalineModifier;
            statusEffect.m_staggerModifier = StaggerModifier;
            statusEffect.m_timedBlockBonus = TimedBlockBonus;

            statusEffect.m_eitrUpFront = EitrUpFront;
            statusEffect.m_eitrOverTime = EitrOverTime;
            statusEffect.m_eitrOverTimeDuration = EitrOverTimeDuration;

            statusEffect.m_healthRegenMultiplier = HealthRegenMultiplier;
            statusEffect.m_staminaRegenMultiplier = StaminaRegenMultiplier;
            statusEffect.m_eitrRegenMultiplier = EitrRegenMultiplier;

            statusEffect.m_addArmor = AddArmor;
            statusEffect.m_armorMultiplier = ArmorMultiplier;

            statusEffect.m_raiseSkill = RaiseSkill;
            statusEffect.m_raiseSkillModifier = RaiseSkillModifier;
            statusEffect.m_skillLevel = SkillLevel;
            statusEffect.m_skillLevelModifier = SkillLevelModifier;
            statusEffect.m_skillLevel2 = SkillLevel2;
            statusEffect.m_skillLevelModifier2 = SkillLevelModifier2;

            // A new list replaces the old one on every call, so applying the same tuning twice
            // does not pile up duplicate pairs. A null DamageMods list leaves it empty, and null
            // entries are skipped: for example, [Fire/Resistant, null] yields one pair.
            statusEffect.m_mods = new List<HitData.DamageModPair>();
            if (DamageMods != null)
            {
                foreach (BoonDamageMod damageMod in DamageMods)
                {
                    if (damageMod == null)
                        continue;

                    statusEffect.m_mods.Add(damageMod.ToPair());
                }
            }

            statusEffect.m_modifyAttackSkill = ModifyAttackSkill;
            statusEffect.m_damageModifier = DamageModifier;
            statusEffect.m_percentigeDamageModifiers = PercentageDamageModifiers;

            statusEffect.m_noiseModifier = NoiseModifier;
            statusEffect.m_stealthModifier = StealthModifier;

            statusEffect.m_addMaxCarryWeight = AddMaxCarryWeight;

            statusEffect.m_speedModifier = SpeedModifier;
            statusEffect.m_swimSpeedModifier = SwimSpeedModifier;
            statusEffect.m_jumpModifier = JumpModifier;

            statusEffect.m_maxMaxFallSpeed = MaxMaxFallSpeed;
            statusEffect.m_fallDamageModifier = FallDamageModifier;

            statusEffect.m_windMovementModifier = WindMovementModifier;
            statusEffect.m_windRunStaminaModifier = WindRunStaminaModifier;
        }
    }

    [Serializable]
    public class BoonDefinition
    {
        /// <summary>
        /// Every definition's tuning is forced into this category by the constructor, whatever
        /// category the caller's tuning had.
        /// </summary>
        public const string BoonCategory = "boonstone_bal";

        public string TrophyPrefabName;
        public string StatusEffectName;
        public string LocalizationKey;
        public string DescriptionKey;

        public string RuneTopicKey;
        public string RuneLabelKey;
        public string RuneTextKey;

        public float Duration;
        public BoonTuning Tuning;
        public ItemDrop ResolvedTrophyItem;
        public StatusEffect ResolvedStatusEffect;

        /// <summary>
        /// Every name and key comes from trophyPrefabName alone. A null prefab name passes
        /// BuildStatusEffectName (giving "SE_Boon") but throws in BuildLocalizationKey when
        /// ToLowerInvariant is called on null.
        /// </summary>
        public BoonDefinition(string trophyPrefabName, float duration, BoonTuning tuning)
        {
            TrophyPrefabName = trophyPrefabName;
            StatusEffectName = BuildStatusEffectName(trophyPrefabName);
            LocalizationKey = BuildLocalizationKey(trophyPrefabName);
            // For prefab "TrophyBoar" the localization key is "$tag_boontrophyboar", so the
            // description key is "$tag_boontrophyboar_desc".
            DescriptionKey = LocalizationKey + "_desc";
            RuneTopicKey = BuildRuneTopicKey(trophyPrefabName);
            RuneLabelKey = BuildRuneLabelKey(trophyPrefabName);
            RuneTextKey = BuildRuneTextKey(trophyPrefabName);
            Duration = duration;
            // A null tuning is replaced by a default BoonTuning; a non-null one is stored by
            // reference, not copied.
            Tuning = tuning ?? new BoonTuning();
            // Because the tuning is shared by reference, this also changes the Category of the
            // object the caller passed in.
            Tuning.Category = BoonCategory;
        }

        public static string BuildStatusEffectName(string trophyPrefabName)
        {
            // Keeps the prefab name's original casing, unlike the localization and rune keys,
            // which lowercase it: "TrophyBoar" gives "SE_BoonTrophyBoar".
            return "SE_Boon" + trophyPrefabName;
        }

        public static string BuildLocalizationKey(string trophyPrefabName)
        {
            // Lowercases with the invariant culture, so the key does not depend on the machine's
            // locale.
            return "$tag_boon" + trophyPrefabName.ToLowerInvariant();
        }

        public static string BuildRuneTopicKey(string trophyPrefabName)
        {
            // The three rune keys differ only by suffix: "TrophyBoar" gives
            // "$rune_boontrophyboar_topic", then "_label" and "_text".
            return "$rune_boon" + trophyPrefabName.ToLowerInvariant() + "_topic";
        }

        public static string BuildRuneLabelKey(string trophyPrefabName)
        {
            return "$rune_boon" + trophyPrefabName.ToLowerInvariant() + "_label";
        }

        public static string BuildRuneTextKey(string trophyPrefabName)
        {
            return "$rune_boon" + trophyPrefabName.ToLowerInvariant() + "_text";
        }
    }
}
