/*
 * Plays a player at a boon stone through typed game commands. It mounts trophies, hovers, uses the
 * stone plainly or with shift or alt, scales the trophy, reloads the stone and destroys it. Each
 * check reads the command log or the live objects. Game.BuildStone places a fresh stone that later
 * commands aim at. Some tests edit a stone's conversion list to turn a mounted trophy into one
 * without a boon.
 */
using System.Linq;
using System.Text.RegularExpressions;
using TordaVio;
using UnityEngine;
using Xunit;

namespace Plugin.Tests
{
    /// <summary>
    /// A player at a boon stone, as typed into the game: each test builds its own stone.
    /// </summary>
    public class StoneTests
    {
        /// <summary>
        /// The position text is matched against the drop lines of the status command to show that
        /// an item fell where the stone stands.
        /// </summary>
        private static string Spot(BoonStone stone) => stone.transform.position.ToString();

        /// <summary>
        /// Boons are keyed by the hash of their trophy prefab name, so the trophy name is enough to
        /// ask the player's status effects.
        /// </summary>
        private static bool HasBoon(string trophy) => Player.m_localPlayer.GetSEMan().HaveStatusEffect(Game.Hash(trophy));

        /// <summary>
        /// Single throws if the stone has no conversion, or several, for the trophy, so a broken
        /// conversion list fails the test here.
        /// </summary>
        private static BoonConversion Conversion(BoonStone stone, string trophy) => stone.m_conversion.Single(c => c.m_trophyPrefabName == trophy);

        [Fact]
        public void MountingATrophyLightsTheStone()
        {
            BoonStone stone = Game.BuildStone();
            // A stone with nothing mounted glows black.
            Assert.Contains("glows RGBA(0.000, 0.000, 0.000", Game.Run("status"));

            // The wait gives the stand time to report the change and the glow time to update
            // before status reads it.
            string log = Game.Run("attach TrophyBoar", "wait 2", "status");

            Assert.Contains("attached item changed from '' to 'TrophyBoar'", log);
            Assert.Contains("glows RGBA(1.000, 1.000, 1.000", log);
            // The stand stores the attached item as the stable hash of its prefab name.
            Assert.Equal("TrophyBoar".GetStableHashCode(), stone.m_itemStand.GetAttachedItem());
        }

        [Fact]
        public void MountReportsAFullStandBeforeAnInvalidItem()
        {
            Game.BuildStone();
            // With the stand empty, an item that has no boon is refused for that reason.
            Assert.Contains("[Center] This trophy holds no boon", Game.Run("attach Resin"));

            Game.Run("attach TrophyDeer");

            // Once a trophy is mounted, the full-stand message wins even for an invalid item, so
            // fullness is checked first.
            Assert.Contains("[Center] It's full", Game.Run("attach Resin"));
        }

        [Fact]
        public void HoverShowsTheEmptyStandTheBoonOrAnInvalidTrophy()
        {
            BoonStone stone = Game.BuildStone();
            Assert.Contains("Hover: Boon Stone\nBoon Stone\n[1-8] Attach", Game.Run("hover"));

            string boon = Game.Run("attach TrophyBoar", "hover");
            Assert.Contains("Boon Stone\nBoar Boon\nThe boon of the Boar trophy.\nHealth regen multiplier: +8%", boon);
            Assert.Contains("[E] Receive the boon\n[Shift+E] Take\n[Alt+E] Read the rune\n[- / +] Scale trophy", boon);

            // Removing the Boar entry makes the trophy still on the stand count as one that holds
            // no boon.
            stone.m_conversion.Remove(Conversion(stone, "TrophyBoar"));
            Assert.Contains("Boon Stone\nThis trophy holds no boon", Game.Run("hover"));
        }

        [Fact]
        public void UseGivesTheBoonOnce()
        {
            Game.BuildStone();

            Assert.Contains("[Center] You received the boon: Boar Boon", Game.Run("attach TrophyBoar", "use"));
            Assert.True(HasBoon("TrophyBoar"));
            // A second use while the boon is active is refused, so the boon is given only once.
            Assert.Contains("[Center] This boon is already yours", Game.Run("use"));
            // The 1800 s left matches the boon's m_ttl checked in BoonTests, so no time has passed
            // on it yet.
            Assert.Contains("Boar Boon (SE_BoonTrophyBoar, 1800 s left)", Game.Run("status"));
        }

        [Fact]
        public void UseRefusesAnEmptyStandAnInvalidTrophyAndASecondBoon()
        {
            BoonStone stone = Game.BuildStone();
            Assert.Contains("[Center] Mount a trophy first", Game.Run("use"));

            Game.Run("attach TrophyBoar", "use");
            // Builds a second stone and mounts a different trophy on it; the commands that follow
            // aim at this new stone.
            Game.Run("build", "attach TrophyDeer");
            // Only one boon can be active at a time, so the Deer boon is refused while the Boar
            // boon lasts.
            Assert.Contains("[Center] Another boon is already active", Game.Run("use"));
            Assert.False(HasBoon("TrophyDeer"));

            BoonStone second = Program.Aimed<BoonStone>();
            second.m_conversion.Remove(Conversion(second, "TrophyDeer"));
            Assert.Contains("[Center] This trophy holds no boon", Game.Run("use"));
        }

        [Fact]
        public void ShiftUseDropsTheTrophyAndEmptiesTheStand()
        {
            BoonStone stone = Game.BuildStone();
            Game.Run("attach TrophyDeer");

            Game.Run("use shift");

            Assert.Contains($"TrophyDeer(Clone) x1 at {Spot(stone)}", Game.Run("status"));
            // Zero is the empty-stand value, as opposed to the hash that a mounted trophy gives.
            Assert.Equal(0, stone.m_itemStand.GetAttachedItem());
            Assert.Contains("[1-8] Attach", Game.Run("hover"));
        }

        [Fact]
        public void AltUseShowsTheRuneAndTheReaderLearnsIt()
        {
            Game.BuildStone();

            // Alt-use shows the rune and records it under its label in the player's known texts,
            // but grants no boon.
            Assert.Contains("[Rune] Boar Rune\nThe boon stone holds the Boar trophy and grants its boon.", Game.Run("attach TrophyBoar", "use alt"));
            Assert.Equal("The boon stone holds the Boar trophy and grants its boon.", Player.m_localPlayer.m_knownTexts["Boar Rune"]);
            Assert.False(HasBoon("TrophyBoar"));

            foreach (BoonDefinition definition in BoonRegistry.Definitions)
                foreach (string key in new[] { definition.LocalizationKey, definition.DescriptionKey, definition.RuneTopicKey, definition.RuneLabelKey, definition.RuneTextKey })
                    Assert.NotEqual(key, Localization.instance.Localize(key));
        }

        [Fact]
        public void RunePartsFallBackToTheStoneDefaults()
        {
            BoonStone stone = Game.BuildStone();
            Game.Run("attach TrophyBoar");
            // Both an empty key and a blank key must fall back to the stone's own rune topic and
            // text, while the known-text label stays Boar Rune.
            Conversion(stone, "TrophyBoar").m_runeTopicKey = "";
            Conversion(stone, "TrophyBoar").m_runeTextKey = " ";

            string rune = Game.Run("use alt");

            Assert.Contains("[Rune] Boon Stone\nMount a creature trophy on the boon stone", rune);
            Assert.StartsWith("Mount a creature trophy", Player.m_localPlayer.m_knownTexts["Boar Rune"]);
        }

        [Fact]
        public void ScaleStepsAndStopsAtItsLimits()
        {
            Game.BuildStone();
            Game.Run("attach TrophyNeck");

            // One step goes from 1.00 to 1.10. Fifteen more steps would reach 2.60, but the scale
            // stops at 2.50. Twenty-three steps down from there would reach 0.20, but it stops at
            // 0.30.
            Assert.Contains("Trophy scale: (1.10, 1.10, 1.10)", Game.Run("scale +"));
            string up = Game.Run(Enumerable.Repeat("scale +", 15).ToArray());
            Assert.EndsWith("Trophy scale: (2.50, 2.50, 2.50)\n", up);
            string down = Game.Run(Enumerable.Repeat("scale -", 23).ToArray());
            Assert.EndsWith("Trophy scale: (0.30, 0.30, 0.30)\n", down);
        }

        [Fact]
        public void StoredScaleIsReadBackAfterAReload()
        {
            BoonStone stone = Game.BuildStone();
            // Three steps up store a scale of 1.30 in the stone's ZDO.
            Game.Run("attach TrophyNeck", "scale +", "scale +", "scale +");

            // The next instantiated stone takes this existing ZDO, which imitates the game
            // reloading the saved stone.
            ZNetView.m_initZDO = stone.GetComponent<ZNetView>().GetZDO();
            var spot = new Vector3(-10f, 0f, 3f);
            GameObject reloaded = Object.Instantiate(ZNetScene.instance.GetPrefab(Launch.BoonStonePrefabHash), spot, Quaternion.identity);
            // The camera is placed 3 units in front of the reloaded stone along z, so the next
            // commands aim at it and not at the first stone.
            Camera.main.transform.position = spot - new Vector3(0f, 0f, 3f);
            Game.Run("attach TrophyNeck", "wait 2");

            // The stand's only mesh renderer is the mounted trophy, and its scale must come from
            // the stored 1.30 rather than the default 1.00.
            Transform trophy = reloaded.GetComponentInChildren<ItemStand>(true).GetComponentsInChildren<MeshRenderer>(true).Single().transform;
            Assert.Equal("(1.30, 1.30, 1.30)", trophy.localScale.ToString());
        }

        [Fact]
        public void DestroyingTheStoneDropsItsTrophy()
        {
            BoonStone stone = Game.BuildStone();
            string spot = Spot(stone);
            Game.Run("attach TrophyGreydwarf");

            Assert.Contains("Destroyed BoonStone_bal(Clone).", Game.Run("destroy"));

            Assert.Contains($"TrophyGreydwarf(Clone) x1 at {spot}", Game.Run("status"));
            // A destroyed Unity object compares equal to null even though the C# reference
            // remains.
            Assert.True(stone == null);
        }
    }
}
