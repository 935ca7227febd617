/*
 * Checks that the plugin's translations follow the game's language choice. A language with its own
 * file supplies the words, and a language without one falls back to English. With no English table
 * either, the plugin only warns and the key is returned unchanged.
 */
using System.Collections.Generic;
using TordaVio;
using Xunit;

namespace Plugin.Tests
{
    /// <summary>
    /// Each test selects a language as the game does and ends back on English.
    /// </summary>
    public class TextTests
    {
        /// <summary>
        /// Returns the log written while the language is set up, so the tests can match the
        /// fallback messages.
        /// </summary>
        private static string Select(string language) => Game.Capture(() => Localization.instance.SetupLanguage(language));

        private static string StoneName => Localization.instance.Localize("$piece_boonstone_bal");

        [Fact]
        public void SelectedLanguageWordsReachLocalize()
        {
            try
            {
                Select("German");
                Assert.Equal("Segensstein", StoneName);
            }
            finally
            {
                // Switching back to English in finally keeps the German words from leaking into
                // other tests if an assertion fails.
                Select("English");
            }
            Assert.Equal("Boon Stone", StoneName);
        }

        [Fact]
        public void LanguageWithoutFileFallsBackToEnglish()
        {
            try
            {
                Assert.Contains("Did not find translation file for 'Swahili', loading English", Select("Swahili"));
                Assert.Equal("Boon Stone", StoneName);
            }
            finally
            {
                Select("English");
            }
        }

        [Fact]
        public void NoFileForTheLanguageNorEnglishOnlyWarns()
        {
            Dictionary<string, string> english = BrivovelTranslator.translations["English"];
            // With English removed as well, Swahili finds neither its own words nor the fallback.
            BrivovelTranslator.translations.Remove("English");
            try
            {
                Assert.Contains("[Warning] TordaVio: No translation file found!", Select("Swahili"));
                // With no table loaded, Localize hands back the raw key.
                Assert.Equal("$piece_boonstone_bal", StoneName);
            }
            finally
            {
                // English is put back before it is selected again, otherwise the restore would
                // find no file either.
                BrivovelTranslator.translations.Add("English", english);
                Select("English");
            }
        }
    }
}
