/*
 * Keeps a static table, empty as initialized, that maps a language name to its string dictionary,
 * and looks one up by that name.
 */
using System.Collections.Generic;

namespace TordaVio
{
    public class BrivovelTranslator
    {
        public static Dictionary<string, Dictionary<string, string>> translations = new Dictionary<string, Dictionary<string, string>>
        {
        };
        /// <summary>
        /// Gives null both for a null or empty language and for a language missing from the table.
        /// </summary>
        public static Dictionary<string, string> getLanguage(string language)
        {
            if (string.IsNullOrEmpty(language)) 
                return null;

            if (translations.TryGetValue(language, out var result)) {
                return result;
            }

            return null;
        }
    }
}
