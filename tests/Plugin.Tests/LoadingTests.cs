/*
 * Checks that the loader boots the plugin. It registers the plugin, builds the boon stone prefab,
 * patches ObjectDB.Awake, and logs a broken config file without stopping. Destroying the plugin
 * must undo all of that. Adding it again with the config folder absent must recreate the folder
 * and set everything up anew.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx.Bootstrap;
using HarmonyLib;
using TordaVio;
using UnityEngine;
using Xunit;

namespace Plugin.Tests
{
    public class LoadingTests
    {
        /// <summary>
        /// Finds a postfix on ObjectDB.Awake owned by the plugin GUID. The == true turns a null
        /// patch info, meaning the method is unpatched, into false.
        /// </summary>
        private static bool Patched() =>
            Harmony.GetPatchInfo(AccessTools.Method(typeof(ObjectDB), "Awake"))?.Postfixes.Any(p => p.owner == Launch.PluginGUID) == true;

        [Fact]
        public void LoaderLoadsThePluginWithItsPrefabAndPatches()
        {
            Assert.Contains("[TordaVio] Awake completed", Game.BootLog);
            // The boot log must name Broken.json as a failed file while the rest of the boot still
            // completes.
            Assert.Contains("Loading FAILED file: " + Path.Combine(Game.ConfigFolder, "Broken.json"), Game.BootLog);
            Assert.IsType<Launch>(Chainloader.PluginInfos[Launch.PluginGUID]);
            Assert.Equal("BoonStone_bal", Launch.BoonStonePrefab.name);
            Assert.Equal("BoonStone_bal".GetStableHashCode(), Launch.BoonStonePrefabHash);
            Assert.True(Patched());
        }

        [Fact]
        public void OnDestroyUndoesAwakeAndAFirstRunCreatesTheTranslationFolder()
        {
            Launch plugin = Launch.Instance;
            // A copy is kept because the test clears the shared translation table and the finally
            // block must refill it.
            var saved = new Dictionary<string, Dictionary<string, string>>(BrivovelTranslator.translations);
            // Moving the config folder away makes the re-added plugin see a first run with no
            // folder at all.
            Directory.Move(Game.ConfigFolder, Game.ConfigFolder + "-away");
            try
            {
                Object.Destroy(plugin);
                Assert.False(Patched());
                Assert.Null(Launch.BoonStonePrefab);
                Assert.Null(Launch.Instance);

                BrivovelTranslator.translations.Clear();
                string log = Game.Capture(() => plugin.gameObject.AddComponent<Launch>());
                Assert.True(Directory.Exists(Game.ConfigFolder));
                Assert.Contains("Json Files Found: 0", log);
                Assert.True(Patched());
                Assert.NotNull(Launch.BoonStonePrefab);
            }
            finally
            {
                // The folder recreated by the test is deleted before the original is moved back,
                // otherwise the move would find the path taken.
                Directory.Delete(Game.ConfigFolder, true);
                Directory.Move(Game.ConfigFolder + "-away", Game.ConfigFolder);
                BrivovelTranslator.translations.Clear();
                foreach (KeyValuePair<string, Dictionary<string, string>> language in saved)
                    BrivovelTranslator.translations.Add(language.Key, language.Value);
            }
        }
    }
}
