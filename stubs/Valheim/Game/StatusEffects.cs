// Stand-in for the game's classes (Valheim), which can't be had here: status effects, the stats
// effect with its tooltip, and a character's status effect manager. Plain own code with only the
// members that are called.
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public class StatusEffect : ScriptableObject
{
    public string m_name = "";
    public string m_tooltip = "";
    public string m_category = "";
    public Sprite m_icon;
    public float m_ttl;
    internal float m_time;

    public virtual string GetTooltipString() => Localization.instance.Localize(m_tooltip);

    internal StatusEffect Clone() => (StatusEffect)MemberwiseClone();
}

public class SE_Stats : StatusEffect
{
    public float m_tickInterval;
    public float m_healthPerTickMinHealthPercentage;
    public float m_healthPerTick;
    public HitData.HitType m_hitType;
    public float m_healthUpFront;
    public float m_healthOverTime;
    public float m_healthOverTimeDuration;
    public float m_healthOverTimeInterval = 5f;
    public float m_staminaUpFront;
    public float m_staminaOverTime;
    public float m_staminaOverTimeDuration;
    public bool m_staminaOverTimeIsFraction;
    public float m_staminaDrainPerSec;
    public float m_runStaminaDrainModifier;
    public float m_jumpStaminaUseModifier;
    public float m_attackStaminaUseModifier;
    public float m_blockStaminaUseModifier;
    public float m_blockStaminaUseFlatValue;
    public float m_dodgeStaminaUseModifier;
    public float m_swimStaminaUseModifier;
    public float m_homeItemStaminaUseModifier;
    public float m_sneakStaminaUseModifier;
    public float m_runStaminaUseModifier;
    public float m_adrenalineUpFront;
    public float m_adrenalineModifier;
    public float m_staggerModifier;
    public float m_timedBlockBonus;
    public float m_eitrUpFront;
    public float m_eitrOverTime;
    public float m_eitrOverTimeDuration;
    public float m_healthRegenMultiplier = 1f;
    public float m_staminaRegenMultiplier = 1f;
    public float m_eitrRegenMultiplier = 1f;
    public float m_addArmor;
    public float m_armorMultiplier;
    public Skills.SkillType m_raiseSkill;
    public float m_raiseSkillModifier;
    public Skills.SkillType m_skillLevel;
    public float m_skillLevelModifier;
    public Skills.SkillType m_skillLevel2;
    public float m_skillLevelModifier2;
    public List<HitData.DamageModPair> m_mods = new List<HitData.DamageModPair>();
    public Skills.SkillType m_modifyAttackSkill;
    public float m_damageModifier = 1f;
    public HitData.DamageTypes m_percentigeDamageModifiers;
    public float m_noiseModifier;
    public float m_stealthModifier;
    public float m_addMaxCarryWeight;
    public float m_speedModifier;
    public float m_swimSpeedModifier;
    public Vector3 m_jumpModifier;
    public float m_maxMaxFallSpeed;
    public float m_fallDamageModifier;
    public float m_windMovementModifier;
    public float m_windRunStaminaModifier;

    // A line for each stat that differs from its default: multipliers and modifiers as percentages,
    // skill levels and flat values as signed numbers, each skill modifier with the skill it is for.
    public override string GetTooltipString()
    {
        var text = new StringBuilder(m_tooltip + "\n");
        var defaults = new SE_Stats();
        // In this stub, the labels come from the English field names and go through Localize as
        // plain text. The game builds this tooltip from its own localization tokens.
        foreach (FieldInfo field in typeof(SE_Stats).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            object value = field.GetValue(this);
            if (Equals(value, field.GetValue(defaults)) || field.FieldType == typeof(Skills.SkillType) || field.FieldType == typeof(List<HitData.DamageModPair>))
                continue;

            string label = Regex.Replace(field.Name.Substring(2), "([a-z])([A-Z])", "$1 $2").ToLowerInvariant();
            FieldInfo skill = typeof(SE_Stats).GetField(field.Name.Replace("Modifier", ""));
            if (skill != null && skill.FieldType == typeof(Skills.SkillType))
                label += " (" + skill.GetValue(this) + ")";
            if (field.Name == nameof(m_damageModifier))
                label += " (" + m_modifyAttackSkill + ")";

            if (value is float f)
            {
                bool factor = field.Name.Contains("RegenMultiplier") || field.Name == nameof(m_damageModifier);
                value = factor ? Percent(f - 1f)
                    : field.Name.Contains("Multiplier") || field.Name.Contains("Bonus") || (field.Name.Contains("Modifier") && !field.Name.Contains("skillLevel")) ? Percent(f)
                    : f.ToString("+0.##;-0.##", CultureInfo.InvariantCulture);
            }
            else if (value is HitData.DamageTypes damage)
            {
                value = $"fire {Percent(damage.m_fire)}, frost {Percent(damage.m_frost)}, poison {Percent(damage.m_poison)}";
            }
            text.AppendLine(char.ToUpperInvariant(label[0]) + label.Substring(1) + ": " + value);
        }

        foreach (HitData.DamageModPair mod in m_mods)
            text.AppendLine($"{mod.m_modifier} vs {mod.m_type}");

        return Localization.instance.Localize(text.ToString());
    }

    private static string Percent(float f) => (f * 100f).ToString("+0.#;-0.#;0", CultureInfo.InvariantCulture) + "%";
}

public class SEMan
{
    private readonly List<StatusEffect> m_statusEffects = new List<StatusEffect>();

    public bool HaveStatusEffect(int nameHash) => m_statusEffects.Exists(se => se.name.GetStableHashCode() == nameHash);

    // Adds a copy of ObjectDB's effect of that name, or gives the one already active.
    public StatusEffect AddStatusEffect(int nameHash, bool resetTime = false, int itemLevel = 0, float skillLevel = 0f)
    {
        // In this stub, itemLevel and skillLevel are never read. The game uses them to set the
        // level of the effect it adds.
        StatusEffect active = m_statusEffects.Find(se => se.name.GetStableHashCode() == nameHash);
        if (active != null)
        {
            if (resetTime)
                active.m_time = 0f;
            return active;
        }

        StatusEffect effect = ObjectDB.instance?.GetStatusEffect(nameHash)?.Clone();
        if (effect != null)
        {
            effect.m_time = 0f;
            m_statusEffects.Add(effect);
        }
        return effect;
    }

    internal List<StatusEffect> GetStatusEffects() => m_statusEffects;

    internal void Update(float dt)
    {
        foreach (StatusEffect effect in m_statusEffects)
            effect.m_time += dt;
        m_statusEffects.RemoveAll(se => se.m_ttl > 0f && se.m_time >= se.m_ttl);
    }
}
