using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using HarmonyLib;
using LitJson;
using TordaVio;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Plugin.Tests
{
    /// <summary>
    /// One game for the whole test run, booted as Program boots it from a game folder that holds
    /// the plug-in, its English words, a German file and a broken file: the plug-in loads once per
    /// process.
    /// </summary>
    public static class Game
    {
        private static readonly StringWriter Output = new StringWriter();
        public static readonly string ConfigFolder;
        public static readonly string BootLog;

        static Game()
        {
            string root = Directory.CreateTempSubdirectory("boonstone-game-").FullName;
            string plugins = Directory.CreateDirectory(Path.Combine(root, "BepInEx", "plugins")).FullName;
            foreach (Assembly assembly in new[] { typeof(Launch).Assembly, typeof(Harmony).Assembly, typeof(JsonMapper).Assembly })
                File.Copy(assembly.Location, Path.Combine(plugins, Path.GetFileName(assembly.Location)));

            ConfigFolder = Directory.CreateDirectory(Path.Combine(root, "BepInEx", "config", "TordaVio-translation")).FullName;
            File.Copy(Path.Combine(AppContext.BaseDirectory, "English.json"), Path.Combine(ConfigFolder, "English.json"));
            File.WriteAllText(Path.Combine(ConfigFolder, "German.json"), "{ \"piece_boonstone_bal\": \"Segensstein\" }");
            File.WriteAllText(Path.Combine(ConfigFolder, "Broken.json"), "{ \"piece_boonstone_bal\": ");

            Console.SetOut(Output);
            Program.Boot(root, "English");
            BootLog = Output.ToString();
        }

        /// <summary>Boots the game before any test runs, whichever test comes first.</summary>
        [ModuleInitializer]
        internal static void Boot()
        {
        }

        /// <summary>Runs typed commands and gives what the game printed meanwhile.</summary>
        public static string Run(params string[] commands) => Capture(() => Array.ForEach(commands, Program.Run));

        public static string Capture(Action action)
        {
            int start = Output.GetStringBuilder().Length;
            action();
            return Output.ToString().Substring(start);
        }

        /// <summary>A new player, with no boons, builds a stone and looks at it.</summary>
        public static BoonStone BuildStone()
        {
            new GameObject("Player").AddComponent<Player>();
            Run("build");
            return Program.Aimed<BoonStone>();
        }

        public static int Hash(string trophy) => BoonDefinition.BuildStatusEffectName(trophy).GetStableHashCode();
    }
}
