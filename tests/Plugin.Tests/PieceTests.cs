/*
 * Checks the boon stone build piece: the hammer offers the same prefab that ZNetScene registers,
 * with its name, crafting station, recipe, boon stand and guide point. It also checks that a
 * recipe item missing from the scene is logged and left out, and that setting up again with the
 * full scene restores the recipe.
 */
using System.Linq;
using TordaVio;
using UnityEngine;
using Xunit;

namespace Plugin.Tests
{
    public class PieceTests
    {
        /// <summary>
        /// Formats each requirement as name, amount and recover flag, e.g. "Stone x20 True", so
        /// whole recipes compare as string arrays.
        /// </summary>
        private static string[] Recipe(Piece piece) =>
            piece.m_resources.Select(r => $"{r.m_resItem.name} x{r.m_amount} {r.m_recover}").ToArray();

        [Fact]
        public void HammerOffersTheConfiguredBoonStone()
        {
            PieceTable table = ObjectDB.instance.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces;
            GameObject stone = table.m_pieces.Single(p => p.name == "BoonStone_bal");
            // Same instance: the hammer's build entry must be the very prefab registered under
            // BoonStonePrefabHash.
            Assert.Same(stone, ZNetScene.instance.GetPrefab(Launch.BoonStonePrefabHash));

            Piece piece = stone.GetComponent<Piece>();
            Assert.Equal("$piece_boonstone_bal", piece.m_name);
            Assert.Equal("piece_stonecutter", piece.m_craftingStation.name);
            Assert.Equal(new[] { "Stone x20 True", "SurtlingCore x1 True", "Chain x1 False" }, Recipe(piece));

            // Only BoonStone may drive the piece, so neither of the game's stone behaviours may be
            // attached alongside it.
            Assert.Null(stone.GetComponent<BossStone>());
            Assert.Null(stone.GetComponent<RuneStone>());
            BoonStone boonStone = stone.GetComponent<BoonStone>();
            Assert.Equal("$guide_boonstone_text", boonStone.m_defaultRuneText);
            Assert.Equal(new[] { "TrophyBoar", "TrophyDeer", "TrophyGreydwarf", "TrophyNeck" },
                boonStone.m_itemStand.m_supportedItems.Select(i => i.name).OrderBy(n => n));
            Assert.Equal("Ravens", stone.GetComponentInChildren<GuidePoint>(true).m_ravenPrefab.name);

            Assert.Contains("Built Boon Stone at (", Game.Run("build"));
        }

        [Fact]
        public void MissingResourceItemIsLeftOutOfTheRecipe()
        {
            var go = new GameObject("SceneWithoutChain");
            go.SetActive(false);
            ZNetScene scene = go.AddComponent<ZNetScene>();
            // This second scene holds every prefab of the real one except Chain, so the Chain
            // lookup fails.
            scene.m_prefabs.AddRange(ZNetScene.instance.m_prefabs.Where(p => p.name != "Chain"));
            GameObject stone = ZNetScene.instance.GetPrefab(Launch.BoonStonePrefabHash);
            Piece piece = stone.GetComponent<Piece>();
            try
            {
                // Setup changes the shared stone prefab itself, so the trimmed recipe lands on the
                // prefab used by every other test.
                string log = Game.Capture(() => PrefabSetup.SetupAndRegisterBoonStonePrefab(scene, stone));
                Assert.Contains("could not find item 'Chain'", log);
                Assert.Equal(new[] { "Stone x20 True", "SurtlingCore x1 True" }, Recipe(piece));
            }
            finally
            {
                // Set up again against the real scene in finally, so the shared prefab gets its
                // full recipe back even if an assertion failed.
                PrefabSetup.SetupAndRegisterBoonStonePrefab(ZNetScene.instance, stone);
                Object.Destroy(go);
            }
            // Checked after the finally block to prove that the restore brought back all three
            // requirements.
            Assert.Equal(3, piece.m_resources.Length);
        }
    }
}
