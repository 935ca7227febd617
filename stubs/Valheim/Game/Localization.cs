// Stand-in for the game's classes (Valheim), which can't be had here: texts and their languages,
// the start menu, messages, the text viewer and the interfaces of what a player aims at. Plain own
// code with only the members that are called.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using UnityEngine;

public static class StringExtensionMethods
{
    // FNV-1a over the UTF-16 code units: the same number for the same text in every run.
    public static int GetStableHashCode(this string str)
    {
        uint hash = 2166136261;
        foreach (char c in str)
            hash = (hash ^ c) * 16777619;
        return (int)hash;
    }
}

// Harmony patches SetupLanguage and LoadCSV, so neither may be inlined into its callers.
public class Localization
{
    private static Localization s_instance;
    private readonly Dictionary<string, string> m_words = new Dictionary<string, string>();
    private string m_language = "English";

    // The game's own words that the plug-in's texts use; the stand-in has them in English only.
    private static readonly Dictionary<string, string> s_gameWords = new Dictionary<string, string>
    {
        ["KEY_Use"] = "E",
        ["msg_itsfull"] = "It's full",
        ["piece_itemstand_attach"] = "Attach",
        ["piece_itemstand_take"] = "Take",
        ["piece_itemstand_cantattach"] = "Can't attach that"
    };

    public static Localization instance => s_instance ??= new Localization();

    public void AddWord(string key, string value) => m_words[key] = value;

    // Replaces each $word that it holds; any other stays as written.
    public string Localize(string text) =>
        Regex.Replace(text ?? string.Empty, @"\$(\w+)", m => m_words.TryGetValue(m.Groups[1].Value, out string word) ? word : m.Value);

    public string GetSelectedLanguage() => m_language;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetupLanguage(string language)
    {
        m_words.Clear();
        m_language = language;
        LoadCSV(language);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void LoadCSV(string language)
    {
        foreach (KeyValuePair<string, string> word in s_gameWords)
            m_words[word.Key] = word.Value;
    }
}

public class FejdStartup : MonoBehaviour
{
    private void Start() => SetupGui();

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SetupGui() => Debug.Log($"Start menu ready, language: {Localization.instance.GetSelectedLanguage()}");
}

public class MessageHud
{
    public enum MessageType { Center = 2 }
}

public class TextViewer : MonoBehaviour
{
    public enum Style { Rune }

    public static TextViewer instance;

    private void Awake() => instance = this;

    public void ShowText(Style style, string topic, string text, bool autoHide) => Console.WriteLine($"[{style}] {topic}\n{text}");
}

public interface Hoverable
{
    string GetHoverText();

    string GetHoverName();
}

public interface Interactable
{
    bool Interact(Humanoid user, bool hold, bool alt);

    bool UseItem(Humanoid user, ItemDrop.ItemData item);
}

public class HitData
{
    public enum DamageType { Blunt, Fire, Frost, Lightning, Poison, Spirit }

    public enum DamageModifier { Normal, Resistant, SlightlyResistant }

    public enum HitType { Undefined }

    [Serializable]
    public struct DamageModPair
    {
        public DamageType m_type;
        public DamageModifier m_modifier;
    }

    [Serializable]
    public struct DamageTypes
    {
        public float m_fire;
        public float m_frost;
        public float m_poison;
    }
}

public class Skills
{
    public enum SkillType
    {
        None, Swords, Knives, Clubs, Spears, Blocking, Axes, Bows, ElementalMagic, BloodMagic, Unarmed,
        Pickaxes, WoodCutting, Sneak, Swim, Ride, All = 999
    }
}
