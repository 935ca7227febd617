/*
 * Feeds the JSON-loaded words into the game's Localization at three points. One is after the start
 * screen's GUI is set up, using the currently selected language. The other two are before
 * Localization.SetupLanguage and before LoadCSV, using the language passed to them. Each hook
 * picks the dictionary for that language and adds every entry as a word.
 */
using System;
using System.Collections.Generic;

using HarmonyLib;
using UnityEngine;

namespace TordaVio
{
    [HarmonyPatch]
    internal static class TranslationPatches
    {
        
        private static Dictionary<string, string> GetTranslations(string language)
        {
            //load English as default fallback
            Dictionary<string, string> translations = BrivovelTranslator.getLanguage("English");
          
            // A non-English dictionary replaces English entirely instead of being merged, so keys
            // missing from that file are not filled from English. The comparison ignores case,
            // e.g. "english" takes the English dictionary directly.
            if(!string.Equals(language, "English", StringComparison.OrdinalIgnoreCase))
            {
                Dictionary<string, string> languageTranslations = BrivovelTranslator.getLanguage(language);

                if (languageTranslations != null)
                {
                    translations = languageTranslations; 
                }
                else Debug.Log($"TordaVio: Did not find translation file for '{language}', loading English");
            }
            
            return translations;
        }
        
        /// <summary>
        /// Writes to the instance being set up when a prefix passes one, otherwise to the global
        /// Localization.instance. A null dictionary, e.g. when not even English was loaded, only
        /// logs a warning.
        /// </summary>
        private static void AddTranslations(Dictionary<string, string> translations, Localization localizationInstance = null)
        {            
            if (translations == null)
            {
                Debug.LogWarning("TordaVio: No translation file found!");
                return;
            }

            if (localizationInstance != null)
            {
                foreach (KeyValuePair<string, string> keyValue in translations)
                {
                    localizationInstance.AddWord(keyValue.Key, keyValue.Value);
                }
            }
            else
            {
                foreach (KeyValuePair<string, string> keyValue in translations)
                {
                    Localization.instance.AddWord(keyValue.Key, keyValue.Value);
                }
            }
        }
        
        [HarmonyPatch(typeof(FejdStartup), "SetupGui")]
        private class FejdStartup_SetupGUI
        {
            private static void Postfix()
            {
                string language = Localization.instance.GetSelectedLanguage();

                var translations = GetTranslations(language);
                AddTranslations(translations);
            }
        }
        
        /// <summary>
        /// Priority.First runs this prefix ahead of other patches' prefixes on the same method.
        /// Harmony fills language from the original method's parameter of that name.
        /// </summary>
        [HarmonyPriority(Priority.First)]
        [HarmonyPatch(typeof(Localization), "SetupLanguage")]
        private class Translation_SetupLanguage
        {
            private static void Prefix(Localization __instance, string language)
            {
                var translations = GetTranslations(language);
                AddTranslations(translations, __instance);
            }
        }
        
        [HarmonyPriority(Priority.First)]
        [HarmonyPatch(typeof(Localization), "LoadCSV")]
        private class Translation_LoadCSV
        {
            private static void Prefix(Localization __instance, string language)
            {
                var translations = GetTranslations(language);
                AddTranslations(translations, __instance);
            }
        }

    }
    
}
