/*
 * Checks the boon status effects the plugin puts into ObjectDB: there is one per registry
 * definition, each carries its tuning and is linked to its trophy as the equip effect, and
 * registering twice adds nothing. It also checks that an ObjectDB which never fills up logs an
 * error instead of registering. Finally, it checks how PrettyName turns trophy prefab names into
 * labels.
 */
using System.Linq;
using TordaVio;
using UnityEngine;
using Xunit;

namespace Plugin.Tests
{
    public class BoonTests
    {
        /// <summary>
        /// Counts only effects named with the SE_Boon prefix, so the game's own status effects
        /// don't affect the count.
        /// </summary>
        private static int BoonCount(ObjectDB db) => db.m_StatusEffects.Count(se => se.name.StartsWith("SE_Boon"));

        [Fact]
        public void ObjectDBHoldsATunedBoonPerDefinitionLinkedToItsTrophy()
        {
            Assert.Equal(BoonRegistry.Definitions.Count, BoonCount(ObjectDB.instance));

            // A boon is looked up by the hash of its trophy's prefab name, so the boon and the
            // trophy share one key.
            var boon = (SE_Stats)ObjectDB.instance.GetStatusEffect(Game.Hash("TrophyBoar"));
            BoonTuning tuning = BoonRegistry.Definitions.Single(d => d.TrophyPrefabName == "TrophyBoar").Tuning;
            Assert.Equal("$tag_boontrophyboar", boon.m_name);
            Assert.Equal("$tag_boontrophyboar_desc", boon.m_tooltip);
            Assert.Equal(1800f, boon.m_ttl);
            Assert.Equal("boonstone_bal", boon.m_category);
            Assert.Equal(tuning.HealthRegenMultiplier, boon.m_healthRegenMultiplier);
            Assert.Equal(tuning.ModifyAttackSkill, boon.m_modifyAttackSkill);

            ItemDrop.ItemData.SharedData trophy = ObjectDB.instance.GetItemPrefab("TrophyBoar").GetComponent<ItemDrop>().m_itemData.m_shared;
            // The check is for the same instance rather than an equal one: equipping the trophy
            // must apply exactly the registered boon object.
            Assert.Same(boon, trophy.m_equipStatusEffect);
            Assert.Same(trophy.m_icons[0], boon.m_icon);
        }

        [Fact]
        public void SecondRegistrationReusesTheBoonsOfTheFirst()
        {
            StatusEffect first = ObjectDB.instance.GetStatusEffect(Game.Hash("TrophyDeer"));

            // Runs registration a second time on the populated ObjectDB. The count and the stored
            // reference must stay unchanged, so no duplicates or replacements are made.
            BoonStatusEffectFactory.RegisterAll(ObjectDB.instance);

            Assert.Equal(BoonRegistry.Definitions.Count, BoonCount(ObjectDB.instance));
            Assert.Same(first, BoonRegistry.Definitions.Single(d => d.TrophyPrefabName == "TrophyDeer").ResolvedStatusEffect);
        }

        [Fact]
        public void ObjectDBThatNeverBecomesValidRegistersNothing()
        {
            ObjectDB world = ObjectDB.instance;
            var go = new GameObject("EmptyObjectDB");
            try
            {
                ObjectDB empty = go.AddComponent<ObjectDB>();
                // Lets game time pass while the empty ObjectDB stays invalid, so the plugin's wait
                // for it gives up and logs the error.
                string log = Game.Run("wait 1.2");
                Assert.Contains("[Error] [TordaVio] ObjectDB never became valid!", log);
                Assert.Empty(empty.m_StatusEffects);
            }
            finally
            {
                Object.Destroy(go);
                // Restored in finally so later tests read the world's ObjectDB again, even if the
                // new component took over the instance.
                ObjectDB.instance = world;
            }
        }

        [Theory]
        [InlineData("TrophyForestTroll_bal", "Forest Troll")]
        [InlineData("TrophyBlob_Frost", "Blob Frost")]
        [InlineData("TrophySGolem", "S Golem")]
        [InlineData(" ", "Unknown")]
        public void PrettyNameMakesAReadableLabel(string trophy, string label)
        {
            // The cases expect the Trophy prefix and a _bal suffix to be dropped, underscores and
            // inner capitals to become spaces, and blank input to give Unknown.
            Assert.Equal(label, BoonRegistry.PrettyName(trophy));
        }
    }
}
