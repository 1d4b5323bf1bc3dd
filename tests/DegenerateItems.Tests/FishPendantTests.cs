/*
 * Checks the Fish Pendant against the stubs. A static constructor runs the plugin's Awake once.
 * Each test then builds a pendant holder, feeds damage reports through Hit, and reads the body's
 * timed buffs, its recalculated crit and the console output. Registration lives in static lists,
 * so every test shares it, and a test that turns NetworkServer.active off restores it.
 */
using System;
using System.IO;
using System.Reflection;
using R2API;
using RoR2;
using RoR2.Items;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace DegenerateItems.Tests
{
    // One class, so that its tests run one at a time over the statics that Awake registers.
    public class FishPendantTests
    {
        static FishPendantTests()
        {
            // Runs once before any test, so each registry holds exactly one entry, as the Single
            // asserts require. Server mode is on because the buff is refused off the server.
            NetworkServer.active = true;
            new GameObject("BepInEx_Manager").AddComponent<DegenerateItems>().Awake();
        }

        // A body holding the pendants, joined to FishPendantBehavior as the game does.
        private static FishPendant.FishPendantBehavior Holder(int pendants, bool withHealthComponent = true)
        {
            GameObject bodyObject = new GameObject("Body");
            CharacterBody body = bodyObject.AddComponent<CharacterBody>();
            if (withHealthComponent)
            {
                bodyObject.AddComponent<HealthComponent>();
            }
            body.damage = 12f;
            body.baseCrit = 1f;
            FishPendant.FishPendantBehavior behavior = bodyObject.AddComponent<FishPendant.FishPendantBehavior>();
            behavior.body = body;
            behavior.stack = pendants;
            return behavior;
        }

        // Deals one hit of that multiple of the body's damage and returns what was printed.
        private static string Hit(FishPendant.FishPendantBehavior behavior, float multiple, bool skill = true)
        {
            // A fresh writer per hit keeps earlier output out of the result. The console stays
            // pointed at it afterwards.
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            // Body damage is 12, so a multiple of 4 gives damageDealt 48. Passing skill false
            // marks the hit as not skill-based.
            behavior.OnDamageDealtServer(new DamageReport
            {
                attackerBody = behavior.body,
                damageDealt = multiple * behavior.body.damage,
                damageInfo = new DamageInfo { damageType = new DamageTypeCombo { IsDamageSourceSkillBased = skill } }
            });
            return output.ToString();
        }

        [Fact]
        public void AwakeRegistersTheFishPendantAndItsBuff()
        {
            CustomItem item = Assert.Single(ItemAPI.Items);
            ItemDef itemDef = item.ItemDef;
            Assert.Equal("Fish Pendant", LanguageAPI.Tokens[itemDef.nameToken]);
            Assert.Equal("High damage hits increase your crit chance temporarily.", LanguageAPI.Tokens[itemDef.pickupToken]);
            Assert.StartsWith("Hits that deal <style=cIsDamage>more than 400% damage</style>", LanguageAPI.Tokens[itemDef.descriptionToken]);
            Assert.StartsWith("\"Dear Mia,", LanguageAPI.Tokens[itemDef.loreToken]);
            // The stub Addressables names each asset after its key, so the key shows up as the
            // tier's name.
            Assert.Equal("RoR2/Base/Common/Tier2Def.asset", itemDef._itemTierDef.name);
            // Same holds because the stub bundle makes each asset once and then returns that
            // object on every load.
            Assert.Same(DegenerateItems.DegenerateItemsAssets.LoadAsset<Sprite>("FishPendantIcon.png"), itemDef.pickupIconSprite);
            GameObject prefab = DegenerateItems.DegenerateItemsAssets.LoadAsset<GameObject>("FishPendant.prefab");
            Assert.Same(prefab, itemDef.pickupModelPrefab);
            Assert.Equal(18, item.ItemDisplayRules.Count);
            Assert.All(item.ItemDisplayRules.Values, rules => Assert.Same(prefab, Assert.Single(rules).followerPrefab));

            BuffDef buffDef = Assert.Single(ContentAddition.BuffDefs);
            Assert.Equal("Oceanic Crit Buff", buffDef.name);
            Assert.True(buffDef.canStack);

            // Invoking this non-public static method, which carries ItemDefAssociation, must give
            // the registered ItemDef.
            MethodInfo association = typeof(FishPendant.FishPendantBehavior).GetMethod("GetItemDef", BindingFlags.NonPublic | BindingFlags.Static);
            Assert.NotNull(association.GetCustomAttribute<ItemDefAssociationAttribute>());
            Assert.Same(itemDef, association.Invoke(null, null));
        }

        [Fact]
        public void SkillHitOfFourTimesDamageGivesATimedBuffStackAndItsEffect()
        {
            FishPendant.FishPendantBehavior behavior = Holder(1);
            // A hit of 4 × 12 = 48 with one pendant gives one 4-second stack and a scale-2 effect
            // at the body's default position, the origin.
            string output = Hit(behavior, 4f);
            CharacterBody.TimedBuff timedBuff = Assert.Single(behavior.body.timedBuffs);
            Assert.Same(FishPendant.FishBuffDef, timedBuff.buffDef);
            Assert.Equal(4f, timedBuff.timer);
            Assert.Contains("effect RoR2/Base/Common/VFX/CritsparkHeavy.prefab, scale 2, at (0, 0, 0)", output);
        }

        [Fact]
        public void EachBuffStackAddsFifteenCritAtRecalculation()
        {
            FishPendant.FishPendantBehavior behavior = Holder(1);
            Hit(behavior, 5f);
            Hit(behavior, 5f);
            // Two stacks give crit 1 + 2 × 15 = 31, which appears only once RecalculateStats runs.
            behavior.body.RecalculateStats();
            Assert.Equal(31f, behavior.body.crit);
        }

        [Theory]
        [InlineData(3.9f, true, 1)]
        [InlineData(4f, false, 1)]
        [InlineData(10f, true, 0)]
        public void HitUnderFourTimesOrNotASkillOrWithoutPendantsGivesNothing(float multiple, bool skill, int pendants)
        {
            // The cases are 3.9× (under the threshold), a non-skill hit at exactly 4×, and 0
            // pendants at 10×. None of them prints anything.
            FishPendant.FishPendantBehavior behavior = Holder(pendants);
            string output = Hit(behavior, multiple, skill);
            Assert.Empty(behavior.body.timedBuffs);
            Assert.Empty(output);
        }

        [Theory]
        [InlineData(1, 4, 4f)]
        [InlineData(2, 6, 4.5f)]
        public void StacksCapAtTwoPlusTwoPerPendantAndLastLongerPerPendant(int pendants, int cap, float duration)
        {
            FishPendant.FishPendantBehavior behavior = Holder(pendants);
            // The loop deals cap + 1 hits. The last one finds the cap and restarts the shortest
            // stack, so the count stays at the cap. No time passes, so every timer holds the full
            // duration.
            for (int hit = 0; hit <= cap; hit++)
            {
                Hit(behavior, 4f);
            }
            Assert.Equal(cap, behavior.body.GetBuffCount(FishPendant.FishBuffDef));
            Assert.All(behavior.body.timedBuffs, timedBuff => Assert.Equal(duration, timedBuff.timer));
        }

        [Theory]
        [InlineData(false, true, "GiveBuff() :: could not find healthComponent!")]
        [InlineData(true, false, "GiveBuff() :: called on client?")]
        public void TryGiveBuffRefusesWithoutHealthComponentOrOffTheServer(bool withHealthComponent, bool server, string message)
        {
            FishPendant.FishPendantBehavior behavior = Holder(1, withHealthComponent);
            // The finally block restores server mode for the tests that run after this one.
            NetworkServer.active = server;
            try
            {
                // The prefix is the plugin name, which the stub logger takes from BepInPlugin.
                // Since this one line is the whole output, no effect was spawned.
                Assert.Equal("[Debug  :DegenerateItems] " + message + Environment.NewLine, Hit(behavior, 4f));
            }
            finally
            {
                NetworkServer.active = true;
            }
            Assert.Empty(behavior.body.timedBuffs);
        }
    }
}
