/*
 * Holds a fixed table of trophy-keyed boon definitions and turns it into conversion records for
 * the rest of the program. The static constructor fills the shared Definitions list once, in
 * source order, with one Add(Boon(...)) call per trophy prefab name, and each call pairs the name
 * with a BoonTuning of stat changes. CreateRuntimeConversions walks that list and resolves each
 * definition's status effect and trophy item through ObjectDB when the database exists, caching
 * the results on the definition. It then copies each definition into a new BoonConversion.
 * PrettyName separately turns a trophy prefab name into a spaced display label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx;
using BepInEx.Bootstrap;
using HarmonyLib;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Text.RegularExpressions;
using BepInEx.Configuration;
using static HitData;
using Object = UnityEngine.Object;

namespace TordaVio
{
    /// <summary>
    /// Static registry, so its data lives for the whole process and the static constructor runs
    /// once, before the first use of any of its members. Definitions is the only state it keeps,
    /// and CreateRuntimeConversions writes resolved game objects back into the entries it holds.
    /// </summary>
    public static class BoonRegistry
    {
        
        /// <summary>
        /// Shared, ordered list of every registered definition. Its initializer runs before the
        /// static constructor body, so the list exists when the Add calls start appending. Add does
        /// not check for duplicates, so a trophy name registered twice would yield two conversions.
        /// The field is readonly but the list itself can still be modified by outside callers.
        /// </summary>
        public static readonly List<BoonDefinition> Definitions = new List<BoonDefinition>();

        
        /// <summary>
        /// Builds a new list with one BoonConversion per usable definition, in Definitions order.
        /// Game references are resolved lazily and cached on the definition, so repeated calls only
        /// look up what is still missing. Calling it before ObjectDB exists still returns entries,
        /// but their status effect and trophy item fields hold whatever was cached, possibly null.
        /// </summary>
        public static List<BoonConversion> CreateRuntimeConversions()
        {
            // A new list is allocated on every call, so callers own the result and adding to or
            // clearing it never touches Definitions.
            List<BoonConversion> list = new List<BoonConversion>();
            foreach (BoonDefinition definition in Definitions)
            {
                // A null entry or a trophy name that is null, empty or whitespace cannot be
                // matched to an item prefab, so it is dropped from the result instead of producing
                // a conversion with no key.
                if (definition == null || string.IsNullOrWhiteSpace(definition.TrophyPrefabName))
                {
                    continue;
                }

                // ObjectDB.instance is null until the game's object database is loaded. Without
                // this guard the lookups below would throw, so resolution is simply deferred to a
                // later call.
                if (ObjectDB.instance != null)
                {
                    // The lookup is only attempted while nothing is cached and a status effect
                    // name is set. A blank name leaves the field null for good, and a failed
                    // lookup stays null, so it is retried on every later call. Because
                    // StatusEffect is a Unity object, a cached one that has been destroyed also
                    // compares equal to null here and gets looked up again.
                    if (definition.ResolvedStatusEffect == null && !string.IsNullOrWhiteSpace(definition.StatusEffectName))
                    {
                        // ObjectDB finds status effects by the integer stable hash of the name
                        // rather than by the string, so the name is hashed first. The result is
                        // stored on the definition itself, which makes it visible to every later
                        // call.
                        definition.ResolvedStatusEffect = ObjectDB.instance.GetStatusEffect(definition.StatusEffectName.GetStableHashCode());
                    }

                    // Same lazy caching as for the status effect. Only a missing or destroyed
                    // ItemDrop triggers a new lookup, so a prefab found once is reused on later
                    // calls.
                    if (definition.ResolvedTrophyItem == null)
                    {
                        // The trophy prefab is looked up by its exact prefab name string, which is
                        // why definitions carry raw names such as TrophyFox_bal and not display
                        // labels.
                        GameObject trophyPrefab = ObjectDB.instance.GetItemPrefab(definition.TrophyPrefabName);
                        // A name that matches no prefab, for example a trophy whose content is not
                        // loaded, leaves ResolvedTrophyItem null and the lookup repeats on the
                        // next call.
                        if (trophyPrefab != null)
                        {
                            // GetComponent returns null when the prefab has no ItemDrop, in which
                            // case nothing useful is cached and the next call tries again.
                            definition.ResolvedTrophyItem = trophyPrefab.GetComponent<ItemDrop>();
                        }
                    }
                }

                // Each field is copied from the definition at this moment, so the conversion is a
                // snapshot. Resolving more references on the definition later does not update
                // conversions already handed out, and the rune keys pass through unchanged whether
                // or not they are set.
                list.Add(new BoonConversion
                {
                    m_trophyPrefabName = definition.TrophyPrefabName,
                    m_statusEffectName = definition.StatusEffectName,
                    m_statusEffect = definition.ResolvedStatusEffect,
                    m_trophyItem = definition.ResolvedTrophyItem,
                    m_runeTopicKey = definition.RuneTopicKey,
                    m_runeLabelKey = definition.RuneLabelKey,
                    m_runeTextKey = definition.RuneTextKey
                });
            }

            // The list can be empty if Definitions is empty or every entry was skipped. It is
            // never null.
            return list;
        }

        /// <summary>
        /// Runs once per process and fills Definitions. Each entry passes a trophy prefab name and
        /// an object initializer to Boon, and any BoonTuning member not named in an initializer
        /// keeps its default value. Entries are appended in the order written here, and that order
        /// is the order CreateRuntimeConversions returns. An exception thrown here would leave
        /// BoonRegistry unusable for the rest of the run, because the type would fail to
        /// initialize.
        /// </summary>
        static BoonRegistry()
        {
            // Trophy names are written exactly as the prefab names used for the ObjectDB lookup,
            // including suffixes such as _bal. A misspelled name does not fail here; it just never
            // resolves a trophy item.
            Add(Boon("TrophyFox_bal", new BoonTuning
            {
                StaminaRegenMultiplier = 1.08f,
                RunStaminaDrainModifier = -0.06f,
                SpeedModifier = 0.02f,
                NoiseModifier = -0.08f,
                StealthModifier = 0.06f
            }));

            Add(Boon("TrophyHabrok_bal", new BoonTuning
            {
                StaminaRegenMultiplier = 1.06f,
                EitrRegenMultiplier = 1.08f,
                FallDamageModifier = -0.12f,
                SpeedModifier = 0.02f,
                WindMovementModifier = 0.06f
            }));

            // JumpModifier takes a full Vector3. This entry sets all three components (0.04, 0.08,
            // 0.04), while most jump entries below leave x at 0.
            Add(Boon("TrophyHabrokBirb_bal", new BoonTuning
            {
                StaminaRegenMultiplier = 1.07f,
                RunStaminaDrainModifier = -0.04f,
                JumpModifier = new Vector3(0.04f, 0.08f, 0.04f),
                FallDamageModifier = -0.14f,
                NoiseModifier = -0.05f
            }));

            Add(Boon("TrophyCrow_bal", new BoonTuning
            {
                StaminaRegenMultiplier = 1.05f,
                NoiseModifier = -0.12f,
                StealthModifier = 0.08f,
                SpeedModifier = 0.01f,
                RaiseSkill = Skills.SkillType.Sneak,
                RaiseSkillModifier = 0.1f
            }));

            // RaiseSkill can name Skills.SkillType.All rather than a single skill. The value is
            // stored as written here, and how All is applied depends on what later reads the
            // tuning.
            Add(Boon("TrophyGreywatcher_bal", new BoonTuning
            {
                HealthRegenMultiplier = 1.05f,
                StaminaRegenMultiplier = 1.04f,
                TimedBlockBonus = 0.08f,
                RaiseSkill = Skills.SkillType.All,
                RaiseSkillModifier = 0.03f
            }));

            Add(Boon("TrophySouling_bal", new BoonTuning
            {
                EitrRegenMultiplier = 1.12f,
                NoiseModifier = -0.1f,
                StealthModifier = 0.05f,
                SkillLevel = Skills.SkillType.ElementalMagic,
                SkillLevelModifier = 2f
            }));

            Add(Boon("TrophyCorpseCollector_bal", new BoonTuning
            {
                HealthRegenMultiplier = 1.06f,
                AddArmor = 4f,
                AddMaxCarryWeight = 25f,
                NoiseModifier = -0.04f
            }));

            Add(Boon("TrophyBjorn", new BoonTuning
            {
                HealthRegenMultiplier = 1.06f,
                StaminaRegenMultiplier = 1.03f,
                SkillLevel = Skills.SkillType.Unarmed,
                SkillLevelModifier = 2f,
                NoiseModifier = -0.04f
            }));

            // DamageMods is a list, so one boon can carry several resistances. Here a single
            // Spirit entry at Resistant sits alongside flat armor and a skill level bonus.
            Add(Boon("TrophyBjornUndead", new BoonTuning
            {
                HealthRegenMultiplier = 1.05f,
                StaminaRegenMultiplier = 1.03f,
                AddArmor = 3f,
                SkillLevel = Skills.SkillType.Unarmed,
                SkillLevelModifier = 3f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod { DamageType = DamageType.Spirit, Modifier = DamageModifier.Resistant }
                }
            }));

            // Resistance entries pair a HitData.DamageType with a HitData.DamageModifier level.
            // The using static HitData directive is what lets both enums appear without the
            // HitData prefix.
            Add(Boon("TrophyForsaken_bal", new BoonTuning
            {
                HealthRegenMultiplier = 1.04f,
                EitrRegenMultiplier = 1.08f,
                StaggerModifier = -0.06f,
                TimedBlockBonus = 0.06f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod
                    {
                        DamageType = DamageType.Spirit,
                        Modifier = DamageModifier.SlightlyResistant
                    }
                }
            }));

            Add(Boon("TrophyGoat_bal", new BoonTuning
            {
                RunStaminaDrainModifier = -0.05f,
                JumpStaminaUseModifier = -0.08f,
                JumpModifier = new Vector3(0f, 0.08f, 0.05f),
                FallDamageModifier = -0.1f
            }));

            Add(Boon("TrophyHaugbui_bal", new BoonTuning
            {
                AddArmor = 5f,
                HealthRegenMultiplier = 1.04f,
                SkillLevel = Skills.SkillType.Swords,
                SkillLevelModifier = 3f
            }));

            // ModifyAttackSkill names the skill that the DamageModifier factor is tied to. This
            // entry stores the factor 1.03 together with Unarmed, and entries such as 193 that set
            // neither leave both at their defaults.
            Add(Boon("TrophyNeckBrute_bal", new BoonTuning
            {
                HealthRegenMultiplier = 1.07f,
                StaminaRegenMultiplier = 1.03f,
                SwimSpeedModifier = 0.08f,
                DamageModifier = 1.03f,
                ModifyAttackSkill = Skills.SkillType.Unarmed
            }));

            // Negative values are stored as written. SpeedModifier -0.01 here sits next to a large
            // AddArmor of 10.
            Add(Boon("TrophyObsidianCrab_bal", new BoonTuning
            {
                AddArmor = 10f,
                SpeedModifier = -0.01f,
                StaggerModifier = -0.1f,
                BlockStaminaUseModifier = -0.08f,
                FallDamageModifier = -0.18f
            }));

            Add(Boon("TrophySpectre_bal", new BoonTuning
            {
                EitrRegenMultiplier = 1.1f,
                NoiseModifier = -0.14f,
                StealthModifier = 0.06f,
                SkillLevel = Skills.SkillType.BloodMagic,
                SkillLevelModifier = 2f
            }));

            Add(Boon("TrophyStormdrake_bal", new BoonTuning
            {
                StaminaRegenMultiplier = 1.06f,
                RunStaminaDrainModifier = -0.05f,
                WindMovementModifier = 0.08f,
                WindRunStaminaModifier = -0.08f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod
                    {
                        DamageType = DamageType.Lightning,
                        Modifier = DamageModifier.SlightlyResistant
                    }
                }
            }));

            Add(Boon("TrophyShark_bal", new BoonTuning
            {
                SwimSpeedModifier = 0.15f,
                SwimStaminaUseModifier = -0.14f,
                StaminaRegenMultiplier = 1.04f,
                DamageModifier = 1.02f,
                ModifyAttackSkill = Skills.SkillType.Spears
            }));

            Add(Boon("TrophyAbomination", new BoonTuning
            {
                HealthRegenMultiplier = 1.05f,
                AddArmor = 4f,
                SpeedModifier = -0.01f,
                DamageModifier = 1.01f
            }));

            Add(Boon("TrophyBlob", new BoonTuning
            {
                HealthRegenMultiplier = 1.04f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod
                    {
                        DamageType = DamageType.Poison,
                        Modifier = DamageModifier.SlightlyResistant
                    }
                },
                NoiseModifier = -0.05f,
                SwimStaminaUseModifier = -0.05f
            }));

            Add(Boon("TrophyBoar", new BoonTuning
            {
                HealthRegenMultiplier = 1.08f,
                StaminaRegenMultiplier = 1.03f,
                DamageModifier = 1.03f,
                ModifyAttackSkill = Skills.SkillType.Knives
            }));

            // Two DamageMods entries with different damage types. Each is a separate list element,
            // so both Blunt and Poison resistances are carried by this one boon.
            Add(Boon("TrophyBonemass", new BoonTuning
            {
                AddArmor = 7f,
                HealthRegenMultiplier = 1.08f,
                StaggerModifier = -0.08f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod { DamageType = DamageType.Blunt, Modifier = DamageModifier.SlightlyResistant },
                    new BoonDamageMod { DamageType = DamageType.Poison, Modifier = DamageModifier.SlightlyResistant }
                }
            }));

            // PercentageDamageModifiers is a DamageTypes value with only m_fire set to 0.04. Every
            // other damage type field in it stays at its default of zero.
            Add(Boon("TrophyCultist", new BoonTuning
            {
                SpeedModifier = 0.03f,
                AttackStaminaUseModifier = -0.1f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod { DamageType = DamageType.Fire, Modifier = DamageModifier.SlightlyResistant }
                },
                PercentageDamageModifiers = new DamageTypes
                {
                    m_fire = 0.04f
                }
            }));

            Add(Boon("TrophyDeathsquito", new BoonTuning
            {
                SpeedModifier = 0.05f,
                RunStaminaDrainModifier = -0.05f,
                SkillLevel = Skills.SkillType.Spears,
                SkillLevelModifier = 2f,
                StealthModifier = 0.1f
            }));

            Add(Boon("TrophyDeer", new BoonTuning
            {
                StaminaRegenMultiplier = 1.05f,
                RunStaminaDrainModifier = -0.05f,
                JumpModifier = new Vector3(0f, 0.05f, 0.03f),
                FallDamageModifier = -0.1f
            }));

            Add(Boon("TrophyDragonQueen", new BoonTuning
            {
                EitrRegenMultiplier = 1.14f,
                WindMovementModifier = 0.08f,
                FallDamageModifier = -0.15f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod { DamageType = DamageType.Frost, Modifier = DamageModifier.Resistant }
                },
                SkillLevel = Skills.SkillType.ElementalMagic,
                SkillLevelModifier = 5f
            }));

            Add(Boon("TrophyDraugr", new BoonTuning
            {
                AddArmor = 3f,
                HealthRegenMultiplier = 1.04f,
                SkillLevel = Skills.SkillType.Bows,
                SkillLevelModifier = 3f
            }));

            Add(Boon("TrophyDraugrElite", new BoonTuning
            {
                AddArmor = 4f,
                HealthRegenMultiplier = 1.05f,
                SkillLevel = Skills.SkillType.Swords,
                SkillLevelModifier = 2f
            }));

            // SkillLevel2 and SkillLevelModifier2 let one boon raise a second skill. This entry
            // stores ElementalMagic +2 and BloodMagic +3 as two separate pairs.
            Add(Boon("TrophyDvergr", new BoonTuning
            {
                EitrRegenMultiplier = 1.12f,
                SkillLevel = Skills.SkillType.ElementalMagic,
                SkillLevelModifier = 2f,
                SkillLevel2 = Skills.SkillType.BloodMagic,
                SkillLevelModifier2 = 3f
            }));

            Add(Boon("TrophyEikthyr", new BoonTuning
            {
                RunStaminaDrainModifier = -0.1f,
                JumpStaminaUseModifier = -0.1f,
                SpeedModifier = 0.04f,
                WindRunStaminaModifier = -0.04f
            }));

            Add(Boon("TrophyFenring", new BoonTuning
            {
                SpeedModifier = 0.03f,
                JumpModifier = new Vector3(0f, 0.08f, 0.05f),
                SkillLevel = Skills.SkillType.Unarmed,
                SkillLevelModifier = 2f
            }));

            Add(Boon("TrophyFrostTroll", new BoonTuning
            {
                HealthRegenMultiplier = 1.05f,
                AddArmor = 5f,
                StaggerModifier = -0.06f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod { DamageType = DamageType.Blunt, Modifier = DamageModifier.SlightlyResistant }
                },
                SkillLevel = Skills.SkillType.Clubs,
                SkillLevelModifier = 2f
            }));

            Add(Boon("TrophyGjall", new BoonTuning
            {
                EitrRegenMultiplier = 1.1f,
                WindMovementModifier = 0.06f,
                FallDamageModifier = -0.12f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod { DamageType = DamageType.Fire, Modifier = DamageModifier.SlightlyResistant }
                },
                NoiseModifier = -0.05f
            }));

            Add(Boon("TrophyGoblin", new BoonTuning
            {
                StaminaRegenMultiplier = 1.05f,
                SpeedModifier = 0.01f,
                SkillLevel = Skills.SkillType.Spears,
                SkillLevelModifier = 3f
            }));

            Add(Boon("TrophyGoblinBrute", new BoonTuning
            {
                HealthRegenMultiplier = 1.06f,
                AddArmor = 4f,
                DamageModifier = 1.04f,
                ModifyAttackSkill = Skills.SkillType.Clubs
            }));

            Add(Boon("TrophyGoblinKing", new BoonTuning
            {
                HealthRegenMultiplier = 1.05f,
                StaminaRegenMultiplier = 1.05f,
                AddArmor = 3f,
                SkillLevel = Skills.SkillType.All,
                SkillLevelModifier = 2f,
                TimedBlockBonus = 0.08f
            }));

            Add(Boon("TrophyGoblinShaman", new BoonTuning
            {
                EitrRegenMultiplier = 1.1f,
                SkillLevel = Skills.SkillType.BloodMagic,
                SkillLevelModifier = 2f,
                SkillLevel2 = Skills.SkillType.ElementalMagic,
                SkillLevelModifier2 = 3f
            }));

            Add(Boon("TrophyGreydwarf", new BoonTuning
            {
                StaminaRegenMultiplier = 1.04f,
                NoiseModifier = -0.03f,
                RaiseSkill = Skills.SkillType.WoodCutting,
                RaiseSkillModifier = 0.1f
            }));

            Add(Boon("TrophyGreydwarfBrute", new BoonTuning
            {
                HealthRegenMultiplier = 1.05f,
                AddArmor = 3f,
                ModifyAttackSkill = Skills.SkillType.Clubs,
                DamageModifier = 1.03f
            }));

            Add(Boon("TrophyGreydwarfShaman", new BoonTuning
            {
                AddArmor = 1f,
                EitrRegenMultiplier = 1.1f,
                HealthRegenMultiplier = 1.05f
            }));

            // A boon can hold both a resistance in DamageMods and a percentage damage bonus for
            // the same type. Here both are Poison, alongside a negative SwimSpeedModifier.
            Add(Boon("TrophyGrowth", new BoonTuning
            {
                HealthRegenMultiplier = 1.05f,
                SwimSpeedModifier = -0.05f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod { DamageType = DamageType.Poison, Modifier = DamageModifier.SlightlyResistant }
                },
                PercentageDamageModifiers = new DamageTypes
                {
                    m_poison = 0.02f
                }
            }));

            Add(Boon("TrophyHare", new BoonTuning
            {
                SpeedModifier = 0.04f,
                RunStaminaDrainModifier = -0.1f,
                JumpStaminaUseModifier = -0.1f,
                NoiseModifier = -0.1f
            }));

            // No resistance list is set here, so DamageMods keeps its BoonTuning default, and only
            // m_frost is non-zero in the percentage block.
            Add(Boon("TrophyHatchling", new BoonTuning
            {
                FallDamageModifier = -0.2f,
                JumpModifier = new Vector3(0f, 0.06f, 0.03f),
                PercentageDamageModifiers = new DamageTypes
                {
                    m_frost = 0.02f
                }
            }));

            Add(Boon("TrophyLeech", new BoonTuning
            {
                HealthRegenMultiplier = 1.04f,
                SwimStaminaUseModifier = -0.1f,
                SwimSpeedModifier = 0.08f,
                DamageModifier = 1.02f,
                ModifyAttackSkill = Skills.SkillType.Knives
            }));

            Add(Boon("TrophyLox", new BoonTuning
            {
                HealthRegenMultiplier = 1.06f,
                AddArmor = 4f,
                StaggerModifier = -0.08f,
                ModifyAttackSkill = Skills.SkillType.Clubs
            }));

            Add(Boon("TrophyNeck", new BoonTuning
            {
                HealthRegenMultiplier = 1.03f,
                StaminaRegenMultiplier = 1.03f,
                SwimSpeedModifier = 0.1f,
                SwimStaminaUseModifier = -0.12f,
                JumpStaminaUseModifier = -0.04f
            }));

            Add(Boon("TrophySeeker", new BoonTuning
            {
                SpeedModifier = 0.02f,
                AttackStaminaUseModifier = -0.04f,
                SkillLevel = Skills.SkillType.Spears,
                SkillLevelModifier = 3f
            }));

            Add(Boon("TrophySeekerBrute", new BoonTuning
            {
                AddArmor = 5f,
                DamageModifier = 1.04f,
                ModifyAttackSkill = Skills.SkillType.Clubs,
                StaggerModifier = -0.06f
            }));

            Add(Boon("TrophySeekerQueen", new BoonTuning
            {
                EitrRegenMultiplier = 1.15f,
                HealthRegenMultiplier = 1.04f,
                SkillLevel = Skills.SkillType.ElementalMagic,
                SkillLevelModifier = 5f,
                SkillLevel2 = Skills.SkillType.BloodMagic,
                SkillLevelModifier2 = 5f
            }));

            // Swim-focused entries pair swim speed and swim stamina changes with a flat Swim skill
            // level, stored through the same SkillLevel fields as combat skills.
            Add(Boon("TrophySerpent", new BoonTuning
            {
                SwimSpeedModifier = 0.15f,
                SwimStaminaUseModifier = -0.15f,
                SkillLevel = Skills.SkillType.Swim,
                SkillLevelModifier = 5f
            }));

            Add(Boon("TrophySGolem", new BoonTuning
            {
                AddArmor = 10f,
                SpeedModifier = -0.03f,
                FallDamageModifier = -0.05f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod { DamageType = DamageType.Blunt, Modifier = DamageModifier.SlightlyResistant }
                }
            }));

            Add(Boon("TrophySkeleton", new BoonTuning
            {
                StaminaRegenMultiplier = 1.03f,
                AddArmor = 2f,
                NoiseModifier = -0.04f,
                SkillLevel = Skills.SkillType.Bows,
                SkillLevelModifier = 2f
            }));

            Add(Boon("TrophySkeletonPoison", new BoonTuning
            {
                HealthRegenMultiplier = 1.05f,
                NoiseModifier = -0.05f,
                PercentageDamageModifiers = new DamageTypes
                {
                    m_poison = 0.02f
                }
            }));

            Add(Boon("TrophySurtling", new BoonTuning
            {
                EitrRegenMultiplier = 1.1f,
                SpeedModifier = 0.02f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod { DamageType = DamageType.Fire, Modifier = DamageModifier.SlightlyResistant }
                },
                PercentageDamageModifiers = new DamageTypes
                {
                    m_fire = 0.02f
                }
            }));

            // RaiseSkill with RaiseSkillModifier is a separate pair from SkillLevel with
            // SkillLevelModifier. This entry only uses the first pair, with WoodCutting at 0.15.
            Add(Boon("TrophyTheElder", new BoonTuning
            {
                HealthRegenMultiplier = 1.05f,
                RaiseSkill = Skills.SkillType.WoodCutting,
                RaiseSkillModifier = 0.15f,
                AddArmor = 3f
            }));

            Add(Boon("TrophyTick", new BoonTuning
            {
                StaminaRegenMultiplier = 1.04f,
                SpeedModifier = 0.02f,
                StealthModifier = 0.05f,
                NoiseModifier = -0.05f
            }));

            Add(Boon("TrophyUlv", new BoonTuning
            {
                SpeedModifier = 0.03f,
                AttackStaminaUseModifier = -0.06f,
                SkillLevel = Skills.SkillType.Swords,
                SkillLevelModifier = 2f,
                NoiseModifier = -0.04f
            }));

            Add(Boon("TrophyWolf", new BoonTuning
            {
                SpeedModifier = 0.02f,
                RunStaminaDrainModifier = -0.04f,
                SkillLevel = Skills.SkillType.Spears,
                SkillLevelModifier = 3f,
                NoiseModifier = -0.04f
            }));

            Add(Boon("TrophyWraith", new BoonTuning
            {
                NoiseModifier = -0.15f,
                StealthModifier = 0.06f,
                EitrRegenMultiplier = 1.08f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod { DamageType = DamageType.Spirit, Modifier = DamageModifier.SlightlyResistant }
                }
            }));

            Add(Boon("TrophyTrollSkeleton_bal", new BoonTuning
            {
                AddArmor = 5f,
                SkillLevel = Skills.SkillType.Clubs,
                SkillLevelModifier = 2f,
                FallDamageModifier = -0.1f
            }));

            Add(Boon("TrophyTrollAshlands_bal", new BoonTuning
            {
                AddArmor = 5f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod { DamageType = DamageType.Fire, Modifier = DamageModifier.SlightlyResistant }
                },
                ModifyAttackSkill = Skills.SkillType.Clubs,
                DamageModifier = 1.04f
            }));

            Add(Boon("TrophyStag_bal", new BoonTuning
            {
                StaminaRegenMultiplier = 1.05f,
                SpeedModifier = 0.02f,
                JumpModifier = new Vector3(0f, 0.05f, 0.03f),
                FallDamageModifier = -0.08f
            }));

            Add(Boon("TrophyBattleHog_bal", new BoonTuning
            {
                HealthRegenMultiplier = 1.07f,
                DamageModifier = 1.03f,
                ModifyAttackSkill = Skills.SkillType.Axes,
                StaggerModifier = -0.04f
            }));

            Add(Boon("TrophyBear_bal", new BoonTuning
            {
                HealthRegenMultiplier = 1.08f,
                AddArmor = 4f,
                SkillLevel = Skills.SkillType.Unarmed,
                SkillLevelModifier = 2f
            }));

            // Trophy names with and without _bal are separate keys. This TrophyForestTroll_bal
            // entry and the TrophyForestTroll entry further down both get registered, each with
            // its own tuning.
            Add(Boon("TrophyForestTroll_bal", new BoonTuning
            {
                AddArmor = 4f,
                RaiseSkill = Skills.SkillType.WoodCutting,
                RaiseSkillModifier = 0.12f,
                FallDamageModifier = -0.1f
            }));

            Add(Boon("TrophyPolarBear_bal", new BoonTuning
            {
                HealthRegenMultiplier = 1.06f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod
                    {
                        DamageType = DamageType.Frost,
                        Modifier = DamageModifier.SlightlyResistant
                    }
                },
                SpeedModifier = 0.01f
            }));

            Add(Boon("TrophyLeechPrimal_bal", new BoonTuning
            {
                HealthRegenMultiplier = 1.05f,
                SwimSpeedModifier = 0.08f,
                SwimStaminaUseModifier = -0.1f,
                EitrRegenMultiplier = 1.04f
            }));

            Add(Boon("TrophyStagGhost_bal", new BoonTuning
            {
                EitrRegenMultiplier = 1.1f,
                NoiseModifier = -0.1f,
                StealthModifier = 0.05f,
                FallDamageModifier = -0.08f
            }));

            Add(Boon("TrophyBonemawSerpent", new BoonTuning
            {
                SwimSpeedModifier = 0.14f,
                SwimStaminaUseModifier = -0.15f,
                DamageModifier = 1.03f,
                ModifyAttackSkill = Skills.SkillType.Spears
            }));

            Add(Boon("TrophyCharredArcher", new BoonTuning
            {
                SkillLevel = Skills.SkillType.Bows,
                SkillLevelModifier = 5f,
                StaminaRegenMultiplier = 1.04f,
                NoiseModifier = -0.04f
            }));

            Add(Boon("TrophyCharredMage", new BoonTuning
            {
                EitrRegenMultiplier = 1.12f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod { DamageType = DamageType.Fire, Modifier = DamageModifier.SlightlyResistant }
                },
                PercentageDamageModifiers = new DamageTypes
                {
                    m_fire = 0.03f
                },
                SkillLevel = Skills.SkillType.ElementalMagic,
                SkillLevelModifier = 5f
            }));

            Add(Boon("TrophyCharredMelee", new BoonTuning
            {
                HealthRegenMultiplier = 1.05f,
                SkillLevel = Skills.SkillType.Swords,
                SkillLevelModifier = 2f,
                AttackStaminaUseModifier = -0.05f
            }));

            Add(Boon("TrophyCultist_Hildir", new BoonTuning
            {
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod { DamageType = DamageType.Fire, Modifier = DamageModifier.SlightlyResistant }
                },
                SpeedModifier = 0.02f,
                SkillLevel = Skills.SkillType.ElementalMagic,
                SkillLevelModifier = 3f
            }));

            Add(Boon("TrophyDraugrFem", new BoonTuning
            {
                HealthRegenMultiplier = 1.04f,
                SkillLevel = Skills.SkillType.Bows,
                SkillLevelModifier = 3f,
                StealthModifier = 0.04f
            }));

            // Two resistance entries at different levels, Fire at SlightlyResistant and Spirit at
            // Resistant, are kept side by side in one list.
            Add(Boon("TrophyFader", new BoonTuning
            {
                HealthRegenMultiplier = 1.05f,
                EitrRegenMultiplier = 1.15f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod { DamageType = DamageType.Fire, Modifier = DamageModifier.SlightlyResistant },
                    new BoonDamageMod { DamageType = DamageType.Spirit, Modifier = DamageModifier.Resistant }
                },
                SkillLevel = Skills.SkillType.BloodMagic,
                SkillLevelModifier = 5f
            }));

            Add(Boon("TrophyFallenValkyrie", new BoonTuning
            {
                SpeedModifier = 0.02f,
                FallDamageModifier = -0.16f,
                TimedBlockBonus = 0.1f,
                SkillLevel = Skills.SkillType.Swords,
                SkillLevelModifier = 2f
            }));

            Add(Boon("TrophyGhost", new BoonTuning
            {
                NoiseModifier = -0.14f,
                StealthModifier = 0.05f,
                EitrRegenMultiplier = 1.08f,
                FallDamageModifier = -0.1f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod { DamageType = DamageType.Spirit, Modifier = DamageModifier.SlightlyResistant }
                }
            }));

            // This entry holds the same values as TrophyGoblinBrute, but it is a distinct
            // definition under a different prefab name.
            Add(Boon("TrophyGoblinBruteBrosBrute", new BoonTuning
            {
                HealthRegenMultiplier = 1.06f,
                AddArmor = 4f,
                DamageModifier = 1.04f,
                ModifyAttackSkill = Skills.SkillType.Clubs
            }));

            Add(Boon("TrophyGoblinBruteBrosShaman", new BoonTuning
            {
                EitrRegenMultiplier = 1.1f,
                SkillLevel = Skills.SkillType.BloodMagic,
                SkillLevelModifier = 2f,
                HealthRegenMultiplier = 1.03f
            }));

            Add(Boon("TrophyKvastur", new BoonTuning
            {
                TimedBlockBonus = 0.1f,
                SkillLevel = Skills.SkillType.Swords,
                SkillLevelModifier = 2f,
                AddArmor = 3f
            }));

            Add(Boon("TrophyMorgen", new BoonTuning
            {
                HealthRegenMultiplier = 1.04f,
                AddArmor = 6f,
                SpeedModifier = -0.02f,
                StaggerModifier = -0.08f,
                FallDamageModifier = -0.18f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod { DamageType = DamageType.Blunt, Modifier = DamageModifier.SlightlyResistant }
                }
            }));

            Add(Boon("TrophySkeletonHildir", new BoonTuning
            {
                AddArmor = 3f,
                SkillLevel = Skills.SkillType.Bows,
                SkillLevelModifier = 2f,
                EitrRegenMultiplier = 1.04f
            }));

            Add(Boon("TrophyVolture", new BoonTuning
            {
                StaminaRegenMultiplier = 1.06f,
                SpeedModifier = 0.02f,
                WindMovementModifier = 0.06f,
                JumpModifier = new Vector3(0f, 0.04f, 0.02f),
                FallDamageModifier = -0.1f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod { DamageType = DamageType.Lightning, Modifier = DamageModifier.SlightlyResistant }
                }
            }));

            Add(Boon("TrophyAsksvin", new BoonTuning
            {
                HealthRegenMultiplier = 1.07f,
                StaminaRegenMultiplier = 1.03f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod { DamageType = DamageType.Fire, Modifier = DamageModifier.SlightlyResistant }
                },
                DamageModifier = 1.03f,
                ModifyAttackSkill = Skills.SkillType.Swords
            }));

            Add(Boon("TrophyBarka", new BoonTuning
            {
                HealthRegenMultiplier = 1.06f,
                AddArmor = 6f,
                StaggerModifier = -0.06f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod { DamageType = DamageType.Frost, Modifier = DamageModifier.SlightlyResistant }
                },
                RaiseSkill = Skills.SkillType.WoodCutting,
                RaiseSkillModifier = 0.12f
            }));

            Add(Boon("TrophyBlob_Frost", new BoonTuning
            {
                HealthRegenMultiplier = 1.03f,
                EitrRegenMultiplier = 1.06f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod { DamageType = DamageType.Frost, Modifier = DamageModifier.SlightlyResistant }
                },
                PercentageDamageModifiers = new DamageTypes
                {
                    m_frost = 0.02f
                }
            }));

            Add(Boon("TrophyBlob_Lava", new BoonTuning
            {
                HealthRegenMultiplier = 1.03f,
                EitrRegenMultiplier = 1.06f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod { DamageType = DamageType.Fire, Modifier = DamageModifier.SlightlyResistant }
                },
                PercentageDamageModifiers = new DamageTypes
                {
                    m_fire = 0.02f
                }
            }));

            Add(Boon("TrophyBlob_Morkhalla", new BoonTuning
            {
                HealthRegenMultiplier = 1.04f,
                EitrRegenMultiplier = 1.1f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod { DamageType = DamageType.Poison, Modifier = DamageModifier.SlightlyResistant }
                },
                NoiseModifier = -0.04f,
                SkillLevel = Skills.SkillType.BloodMagic,
                SkillLevelModifier = 3f
            }));

            Add(Boon("TrophyDeerWhite", new BoonTuning
            {
                StaminaRegenMultiplier = 1.05f,
                RunStaminaDrainModifier = -0.06f,
                SpeedModifier = 0.03f,
                JumpModifier = new Vector3(0f, 0.05f, 0.03f),
                FallDamageModifier = -0.08f,
                StealthModifier = 0.05f
            }));

            Add(Boon("TrophyElaking", new BoonTuning
            {
                StaminaRegenMultiplier = 1.05f,
                SpeedModifier = 0.04f,
                AttackStaminaUseModifier = -0.05f,
                JumpModifier = new Vector3(0f, 0.06f, 0.04f),
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod { DamageType = DamageType.Frost, Modifier = DamageModifier.SlightlyResistant }
                }
            }));

            // Sets both SkillLevel and RaiseSkill, so a single boon can carry a flat Clubs level
            // and a WoodCutting raise at once.
            Add(Boon("TrophyForestTroll", new BoonTuning
            {
                HealthRegenMultiplier = 1.05f,
                AddArmor = 5f,
                StaggerModifier = -0.06f,
                SkillLevel = Skills.SkillType.Clubs,
                SkillLevelModifier = 3f,
                RaiseSkill = Skills.SkillType.WoodCutting,
                RaiseSkillModifier = 0.1f
            }));

            Add(Boon("TrophyJotunWarrior", new BoonTuning
            {
                HealthRegenMultiplier = 1.05f,
                AddArmor = 6f,
                AttackStaminaUseModifier = -0.06f,
                StaggerModifier = -0.08f,
                SkillLevel = Skills.SkillType.Swords,
                SkillLevelModifier = 5f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod { DamageType = DamageType.Frost, Modifier = DamageModifier.SlightlyResistant }
                }
            }));

            // Combines two skill level pairs with two resistance entries. ElementalMagic +5,
            // BloodMagic +3, and Lightning and Frost at SlightlyResistant are all stored on one
            // BoonTuning.
            Add(Boon("TrophyJotunWitch", new BoonTuning
            {
                EitrRegenMultiplier = 1.14f,
                NoiseModifier = -0.05f,
                SkillLevel = Skills.SkillType.ElementalMagic,
                SkillLevelModifier = 5f,
                SkillLevel2 = Skills.SkillType.BloodMagic,
                SkillLevelModifier2 = 3f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod { DamageType = DamageType.Lightning, Modifier = DamageModifier.SlightlyResistant },
                    new BoonDamageMod { DamageType = DamageType.Frost, Modifier = DamageModifier.SlightlyResistant }
                }
            }));

            Add(Boon("TrophyMole", new BoonTuning
            {
                StaminaRegenMultiplier = 1.04f,
                AddMaxCarryWeight = 25f,
                NoiseModifier = -0.06f,
                StealthModifier = 0.04f,
                SkillLevel = Skills.SkillType.Pickaxes,
                SkillLevelModifier = 5f
            }));

            Add(Boon("TrophyMoose", new BoonTuning
            {
                StaminaRegenMultiplier = 1.06f,
                RunStaminaDrainModifier = -0.06f,
                StaggerModifier = -0.06f,
                AddMaxCarryWeight = 20f,
                SkillLevel = Skills.SkillType.Ride,
                SkillLevelModifier = 5f
            }));

            Add(Boon("TrophySeal", new BoonTuning
            {
                HealthRegenMultiplier = 1.03f,
                SwimSpeedModifier = 0.15f,
                SwimStaminaUseModifier = -0.15f,
                SkillLevel = Skills.SkillType.Swim,
                SkillLevelModifier = 5f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod { DamageType = DamageType.Frost, Modifier = DamageModifier.SlightlyResistant }
                }
            }));

            Add(Boon("TrophyWrithan", new BoonTuning
            {
                HealthRegenMultiplier = 1.05f,
                TimedBlockBonus = 0.06f,
                SkillLevel = Skills.SkillType.Blocking,
                SkillLevelModifier = 3f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod { DamageType = DamageType.Poison, Modifier = DamageModifier.SlightlyResistant },
                    new BoonDamageMod { DamageType = DamageType.Fire, Modifier = DamageModifier.SlightlyResistant }
                }
            }));

            Add(Boon("TrophyAshlandsGolem_bal", new BoonTuning
            {
                AddArmor = 10f,
                SpeedModifier = -0.02f,
                StaggerModifier = -0.1f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod { DamageType = DamageType.Blunt, Modifier = DamageModifier.SlightlyResistant },
                    new BoonDamageMod { DamageType = DamageType.Fire, Modifier = DamageModifier.SlightlyResistant }
                }
            }));

            // ModifyAttackSkill and SkillLevel both name Clubs here. They are independent fields,
            // so the damage factor 1.04 and the +4 level are stored separately.
            Add(Boon("TrophyBruteTroll_bal", new BoonTuning
            {
                HealthRegenMultiplier = 1.05f,
                AddArmor = 6f,
                StaggerModifier = -0.06f,
                ModifyAttackSkill = Skills.SkillType.Clubs,
                DamageModifier = 1.04f,
                SkillLevel = Skills.SkillType.Clubs,
                SkillLevelModifier = 4f
            }));

            Add(Boon("TrophyElderDrake_bal", new BoonTuning
            {
                EitrRegenMultiplier = 1.1f,
                WindMovementModifier = 0.06f,
                FallDamageModifier = -0.18f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod { DamageType = DamageType.Frost, Modifier = DamageModifier.SlightlyResistant }
                },
                SkillLevel = Skills.SkillType.ElementalMagic,
                SkillLevelModifier = 3f
            }));

            Add(Boon("TrophyGoleming_bal", new BoonTuning
            {
                AddArmor = 7f,
                SpeedModifier = -0.01f,
                StaggerModifier = -0.08f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod { DamageType = DamageType.Blunt, Modifier = DamageModifier.SlightlyResistant }
                },
                SkillLevel = Skills.SkillType.Pickaxes,
                SkillLevelModifier = 3f
            }));

            // Last registration, so it appears last in Definitions and in every list
            // CreateRuntimeConversions returns.
            Add(Boon("TrophyWolfUndead_bal", new BoonTuning
            {
                HealthRegenMultiplier = 1.05f,
                SpeedModifier = 0.03f,
                AttackStaminaUseModifier = -0.05f,
                DamageMods = new List<BoonDamageMod>
                {
                    new BoonDamageMod { DamageType = DamageType.Spirit, Modifier = DamageModifier.SlightlyResistant }
                },
                SkillLevel = Skills.SkillType.Unarmed,
                SkillLevelModifier = 3f
            }));
        }

        /// <summary>
        /// Wraps the BoonDefinition constructor so every entry in the static constructor gets the
        /// same 1800f second argument. Changing that value here changes it for every registered
        /// boon at once.
        /// </summary>
        private static BoonDefinition Boon(string trophyPrefabName, BoonTuning tuning)
        {
            return new BoonDefinition(trophyPrefabName, 1800f, tuning);
        }
        
        /// <summary>
        /// Builds a display label from a prefab name without touching ObjectDB, so it works before
        /// the game database is loaded. Example: TrophySGolem loses Trophy to give SGolem. The
        /// first regex finds no lower-then-upper pair, and the second splits S from Go, so the
        /// result is S Golem.
        /// </summary>
        public static string PrettyName(string trophyPrefabName)
        {
            // Null, empty or whitespace input returns the fixed label Unknown instead of throwing
            // on the Replace calls below.
            if (string.IsNullOrWhiteSpace(trophyPrefabName))
            {
                return "Unknown";
            }

            // Each Replace removes every occurrence, case-sensitively, not just a prefix or
            // suffix. Example: TrophyCultist_Hildir becomes Cultist_Hildir and then Cultist
            // Hildir. TrophyFox_bal loses Trophy, then _bal, leaving Fox. The _bal removal must
            // run before the underscore replacement, or it would leave a trailing " bal".
            string cleaned = trophyPrefabName.Replace("Trophy", string.Empty)
                .Replace("_bal", string.Empty)
                .Replace("_", " ");

            // Inserts a space wherever a lowercase letter is followed by an uppercase one.
            // GoblinBruteBrosBrute becomes Goblin Brute Bros Brute, and GreydwarfShaman becomes
            // Greydwarf Shaman.
            cleaned = Regex.Replace(cleaned, "([a-z])([A-Z])", "$1 $2");
            // Splits a run of capitals from a following capitalised word, which the previous
            // pattern misses because no lowercase letter comes first. The greedy capital run
            // backtracks one letter, so ABCDef becomes ABC Def and SGolem becomes S Golem.
            cleaned = Regex.Replace(cleaned, "([A-Z]+)([A-Z][a-z])", "$1 $2");
            // Trim drops spaces left at the ends, for example from a name where an underscore sat
            // right after the removed Trophy. Spaces inside the label are kept.
            return cleaned.Trim();
        }
        
        /// <summary>
        /// Single entry point for registration used by the static constructor. It appends in call
        /// order and does no null or duplicate checks; null entries are filtered out later by
        /// CreateRuntimeConversions.
        /// </summary>
        private static void Add(BoonDefinition definition)
        {
            Definitions.Add(definition);
        }
    }
}
