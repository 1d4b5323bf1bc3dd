/*
 * Registers an item whose holder gains a stacking, timed critical-chance buff after landing a
 * large skill hit. Init must run once at load: it registers text and the buff, loads the spark
 * effect and display prefab, builds the ItemDef, adds it with per-character display rules and
 * hooks stat recalculation. During play, FishPendantBehavior sits on each body that carries the
 * item, and on the server each qualifying hit adds one buff stack, with duration and cap set by
 * the item count, and spawns the spark. The stat hook reads the buff count back and adds 15 crit
 * chance per stack. The behavior and the hook share state only through FishBuffDef and the body's
 * buff list.
 */
using R2API;
using RoR2;
using RoR2.Items;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;

namespace DegenerateItems
{
    /// <summary>
    /// Static holder with no instances; nothing is registered until Init is called.
    /// </summary>
    class FishPendant
    {
        /// <summary>
        /// Set by Init; GetItemDef returns it, so the body behavior has nothing to bind to before
        /// Init runs.
        /// </summary>
        public static ItemDef FishPendantDef;
        /// <summary>
        /// Created in CreateBuff; both the stat hook and TryGiveBuff read it, so it must exist
        /// before any body recalculates stats or deals damage.
        /// </summary>
        public static BuffDef FishBuffDef;
        /// <summary>
        /// Loaded once in Init and spawned by DisplayEffect each time a buff stack is added.
        /// </summary>
        private static GameObject _critBuffEffect;

        /// <summary>
        /// Must be loaded before ItemDisplayTransformations runs, because every display rule copies
        /// this reference at the moment the rule is built.
        /// </summary>
        private static GameObject _followerPrefab;
        internal static void Init()
        {
            // Text tokens and the buff are registered before the item is built, so the ItemDef's
            // tokens and the behavior's buff reference already exist when the item is added.
            CreateLang();
            CreateBuff();

            // WaitForCompletion blocks until the address resolves, so the effect is ready before
            // any hit can trigger it.
            _critBuffEffect = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Common/VFX/CritsparkHeavy.prefab").WaitForCompletion();
            _followerPrefab = DegenerateItems.DegenerateItemsAssets.LoadAsset<GameObject>("FishPendant.prefab");
            FishPendantDef = UnityEngine.ScriptableObject.CreateInstance<ItemDef>();
            // The internal name reuses the same token string as nameToken.
            FishPendantDef.name = "DEGENERATEITEMS_FISHPENDANT_NAME";
            FishPendantDef.nameToken = "DEGENERATEITEMS_FISHPENDANT_NAME";
            FishPendantDef.pickupToken = "DEGENERATEITEMS_FISHPENDANT_PICKUP";
            FishPendantDef.descriptionToken = "DEGENERATEITEMS_FISHPENDANT_DESC";
            FishPendantDef.loreToken = "DEGENERATEITEMS_FISHPENDANT_LORE";
            FishPendantDef._itemTierDef = Addressables.LoadAssetAsync<ItemTierDef>("RoR2/Base/Common/Tier2Def.asset").WaitForCompletion();
            FishPendantDef.pickupIconSprite = DegenerateItems.DegenerateItemsAssets.LoadAsset<Sprite>("FishPendantIcon.png");
            FishPendantDef.pickupModelPrefab = DegenerateItems.DegenerateItemsAssets.LoadAsset<GameObject>("FishPendant.prefab");
            // The first tag is cast from a raw number and kept as written; the second files the
            // item under damage.
            FishPendantDef.tags = new ItemTag[]
            {
                (ItemTag)31,
                ItemTag.Damage
            };

            // The component is added to the pickup prefab asset itself, with two empty child
            // transforms serving as the model panel's focus point and camera position.
            ModelPanelParameters panelParams = FishPendantDef.pickupModelPrefab.AddComponent<ModelPanelParameters>();
            panelParams.focusPointTransform = new GameObject("FocusPoint").transform;
            panelParams.focusPointTransform.SetParent(FishPendantDef.pickupModelPrefab.transform);
            panelParams.cameraPositionTransform = new GameObject("CameraPosition").transform;
            panelParams.cameraPositionTransform.SetParent(FishPendantDef.pickupModelPrefab.transform);

            // ItemDisplayTransformations is evaluated here, after _followerPrefab is loaded;
            // moving this call above that load would leave every rule with a null follower prefab.
            ItemAPI.Add(new CustomItem(FishPendantDef, ItemDisplayTransformations()));
            // Subscribed once; the handler runs for every body on each stat recalculation,
            // including bodies without the item, which simply hold zero buff stacks and get no
            // bonus.
            RecalculateStatsAPI.GetStatCoefficients += RecalculateStatsAPI_GetStatCoefficients;
        }
        /// <summary>
        /// Supplies the strings for the four tokens set on the ItemDef. The description matches the
        /// code: 15% per buff stack, 4s plus 0.5s per extra item, and a cap of 4 plus 2 per extra
        /// item.
        /// </summary>
        public static void CreateLang()
        {
            LanguageAPI.Add("DEGENERATEITEMS_FISHPENDANT_NAME", "Fish Pendant");
            LanguageAPI.Add("DEGENERATEITEMS_FISHPENDANT_LORE", "\"Dear Mia,\r\nI got this pendant for you! I know you and Charlotte used to take care of Sammy together, and this looks just like Ol' Sammy, doesn't it? The blue sheen, the vibrant fins...\r\nFor some reason, my camera started acting funny when I tried to take a picture, all... static-y, so I couldn't show you online!\"\r\n\r\n- Note recovered alongside the item.");
            LanguageAPI.Add("DEGENERATEITEMS_FISHPENDANT_PICKUP", "High damage hits increase your crit chance temporarily.");
            LanguageAPI.Add("DEGENERATEITEMS_FISHPENDANT_DESC", "Hits that deal <style=cIsDamage>more than 400% damage</style> grants <style=cIsDamage>15% critical strike chance</style> for <style=cIsUtility>4s</style> <style=cStack>(+0.5s per stack)</style>. Stacks up to <style=cIsUtility>4</style> <style=cStack>(+2 per stack)</style> times.");

        }
        /// <summary>
        /// Builds the visible, non-debuff buff that carries the crit bonus; canStack is what lets
        /// repeated qualifying hits raise the count above one.
        /// </summary>
        public static void CreateBuff()
        {
            FishBuffDef = UnityEngine.ScriptableObject.CreateInstance<BuffDef>();
            FishBuffDef.name = "Oceanic Crit Buff";
            FishBuffDef.iconSprite = DegenerateItems.DegenerateItemsAssets.LoadAsset<Sprite>("FishPendantBuffIcon.png");
            FishBuffDef.canStack = true;
            FishBuffDef.isCooldown = false;
            FishBuffDef.buffColor = Color.white;
            FishBuffDef.isHidden = false;
            FishBuffDef.isDebuff = false;

            // Registered through the content system so GetBuffCount and AddTimedBuff can work with
            // this def at runtime.
            ContentAddition.AddBuffDef(FishBuffDef);
        }
        /// <summary>
        /// The bonus is linear in the buff count: 3 stacks add 45 to critAdd, and zero stacks add
        /// nothing.
        /// </summary>
        private static void RecalculateStatsAPI_GetStatCoefficients(CharacterBody sender, RecalculateStatsAPI.StatHookEventArgs args)
        {
            var buffcount = sender.GetBuffCount(FishBuffDef);
            args.critAdd += 15f * buffcount;
        }

        /// <summary>
        /// Builds one ParentedPrefab rule per character model name, attaching _followerPrefab to a
        /// named child transform with a local position, rotation and scale chosen for that body.
        /// Models not listed never show the item. Scale follows model size, from 0.5 on most bodies
        /// up to 10 on mdlCroco.
        /// </summary>
        public static ItemDisplayRuleDict ItemDisplayTransformations()
        {
            // No default rules, so only the model keys added below display the item.
            ItemDisplayRuleDict itemDisplayRule = new ItemDisplayRuleDict(null);

            // Uses the single-rule overload; every other entry passes a one-element array, which
            // adds one rule the same way.
            itemDisplayRule.Add("mdlRailGunner", new ItemDisplayRule
            {
                ruleType = ItemDisplayRuleType.ParentedPrefab,
                followerPrefab = _followerPrefab,
                childName = "BackpackHingeL",
                localPos = new Vector3(-0.00869f, 0.19551f, 0.00233f),
                localAngles = new Vector3(324.5098f, 187.0386f, 176.5206f),
                localScale = new Vector3(0.5f, 0.5f, 0.5f)
            });
            itemDisplayRule.Add("mdlCommandoDualies", new RoR2.ItemDisplayRule[1]
            {
                new RoR2.ItemDisplayRule
                {
                    ruleType = RoR2.ItemDisplayRuleType.ParentedPrefab,
                    followerPrefab = _followerPrefab,
                    childName = "LeftJet",
                    localPos = new Vector3(0.06641f, 0.06558f, 0.0945f),
                    localAngles = new Vector3(305.0681f, 69.56931f, 299.7599f),
                    localScale = new Vector3(0.5f, 0.5f, 0.5f)
                }
            });
            itemDisplayRule.Add("mdlHuntress", new RoR2.ItemDisplayRule[1]
            {
                new RoR2.ItemDisplayRule
                {
                    ruleType = RoR2.ItemDisplayRuleType.ParentedPrefab,
                    followerPrefab = _followerPrefab,
                    childName = "Chest",
                    localPos = new Vector3(0.00611f, 0.16295f, 0.2238f),
                    localAngles = new Vector3(339.9877f, 354.9228f, 14.05652f),
                    localScale = new Vector3(0.5f, 0.5f, 0.5f)
                }
            });
            itemDisplayRule.Add("mdlBandit2", new RoR2.ItemDisplayRule[1]
            {
                new RoR2.ItemDisplayRule
                {
                    ruleType = RoR2.ItemDisplayRuleType.ParentedPrefab,
                    followerPrefab = _followerPrefab,
                    childName = "Head",
                    localPos = new Vector3(-0.10697f, 0.10787f, -0.04223f),
                    localAngles = new Vector3(309.6402f, 162.0495f, 14.30904f),
                    localScale = new Vector3(0.5f, 0.5f, 0.5f)
                }
            });
            // Scale 5 and large offsets here suit a much bigger model than the 0.5 entries.
            itemDisplayRule.Add("mdlToolbot", new RoR2.ItemDisplayRule[1]
            {
                new RoR2.ItemDisplayRule
                {
                    ruleType = RoR2.ItemDisplayRuleType.ParentedPrefab,
                    followerPrefab = _followerPrefab,
                    childName = "Head",
                    localPos = new Vector3(-1.82409f, 0.78158f, 1.86616f),
                    localAngles = new Vector3(14.61196f, 209.2157f, 358.0773f),
                    localScale = new Vector3(5f, 5f, 5f)
                }
            });
            itemDisplayRule.Add("mdlEngi", new RoR2.ItemDisplayRule[1]
            {
                new RoR2.ItemDisplayRule
                {
                    ruleType = RoR2.ItemDisplayRuleType.ParentedPrefab,
                    followerPrefab = _followerPrefab,
                    childName = "Chest",
                    localPos = new Vector3(0.01432f, 0.48179f, -0.37524f),
                    localAngles = new Vector3(354.0303f, 310.032f, 337.1464f),
                    localScale = new Vector3(2f, 2f, 2f)
                }
            });
            itemDisplayRule.Add("mdlMage", new RoR2.ItemDisplayRule[1]
            {
                new RoR2.ItemDisplayRule
                {
                    ruleType = RoR2.ItemDisplayRuleType.ParentedPrefab,
                    followerPrefab = _followerPrefab,
                    childName = "Chest",
                    localPos = new Vector3(-0.0354f, -0.24063f, -0.32028f),
                    localAngles = new Vector3(32.2254f, 92.00889f, 8.8312f),
                    localScale = new Vector3(0.5f, 0.5f, 0.5f)
                }
            });
            itemDisplayRule.Add("mdlMerc", new RoR2.ItemDisplayRule[1]
            {
                new RoR2.ItemDisplayRule
                {
                    ruleType = RoR2.ItemDisplayRuleType.ParentedPrefab,
                    followerPrefab = _followerPrefab,
                    childName = "Head",
                    localPos = new Vector3(0.0011f, 0.11518f, -0.17509f),
                    localAngles = new Vector3(41.55926f, 352.494f, 357.252f),
                    localScale = new Vector3(0.5f, 0.5f, 0.5f)
                }
            });
            itemDisplayRule.Add("mdlLoader", new RoR2.ItemDisplayRule[1]
            {
                new RoR2.ItemDisplayRule
                {
                    ruleType = RoR2.ItemDisplayRuleType.ParentedPrefab,
                    followerPrefab = _followerPrefab,
                    childName = "ThighL",
                    localPos = new Vector3(0.03767f, 0.40628f, -0.20914f),
                    localAngles = new Vector3(350.3663f, 209.8819f, 185.4719f),
                    localScale = new Vector3(1f, 1f, 1f)
                }
            });
            itemDisplayRule.Add("mdlCaptain", new RoR2.ItemDisplayRule[1]
            {
                new RoR2.ItemDisplayRule
                {
                    ruleType = RoR2.ItemDisplayRuleType.ParentedPrefab,
                    followerPrefab = _followerPrefab,
                    childName = "Chest",
                    localPos = new Vector3(-0.0851f, 0.26612f, 0.19181f),
                    localAngles = new Vector3(358.6879f, 330.4023f, 2.97234f),
                    localScale = new Vector3(0.5f, 0.5f, 0.5f)
                }
            });
            itemDisplayRule.Add("mdlFalseSon", new RoR2.ItemDisplayRule[1]
            {
                new RoR2.ItemDisplayRule
                {
                    ruleType = RoR2.ItemDisplayRuleType.ParentedPrefab,
                    followerPrefab = _followerPrefab,
                    childName = "Weapon",
                    localPos = new Vector3(0.08182f, -0.05386f, 1.08758f),
                    localAngles = new Vector3(52.25225f, 182.0638f, 204.0691f),
                    localScale = new Vector3(5f, 5f, 5f)
                }
            });
            itemDisplayRule.Add("mdlVoidSurvivor", new RoR2.ItemDisplayRule[1]
            {
                new RoR2.ItemDisplayRule
                {
                    ruleType = RoR2.ItemDisplayRuleType.ParentedPrefab,
                    followerPrefab = _followerPrefab,
                    childName = "LargeExhaust2L",
                    localPos = new Vector3(-0.00553f, -0.08438f, -0.10848f),
                    localAngles = new Vector3(13.99478f, 224.9387f, 313.4011f),
                    localScale = new Vector3(0.5f, 0.5f, 0.5f)
                }
            });
            itemDisplayRule.Add("mdlSeeker", new RoR2.ItemDisplayRule[1]
            {
                new RoR2.ItemDisplayRule
                {
                    ruleType = RoR2.ItemDisplayRuleType.ParentedPrefab,
                    followerPrefab = _followerPrefab,
                    childName = "Pelvis",
                    localPos = new Vector3(-0.2795f, -0.07503f, 0f),
                    localAngles = new Vector3(72.02879f, 41.6594f, 330.0327f),
                    localScale = new Vector3(1f, 1f, 1f)
                }
            });
            itemDisplayRule.Add("mdlDroneTech", new RoR2.ItemDisplayRule[1]
            {
                new RoR2.ItemDisplayRule
                {
                    ruleType = RoR2.ItemDisplayRuleType.ParentedPrefab,
                    followerPrefab = _followerPrefab,
                    childName = "Pelvis",
                    localPos = new Vector3(-0.14184f, 0.0754f, 0.00392f),
                    localAngles = new Vector3(41.761f, 297.393f, 297.6537f),
                    localScale = new Vector3(0.5f, 0.5f, 0.5f)
                }
            });
            itemDisplayRule.Add("mdlDrifter", new RoR2.ItemDisplayRule[1]
            {
                new RoR2.ItemDisplayRule
                {
                    ruleType = RoR2.ItemDisplayRuleType.ParentedPrefab,
                    followerPrefab = _followerPrefab,
                    childName = "BagFrontPocket",
                    localPos = new Vector3(0.54997f, 0.19215f, -0.14409f),
                    localAngles = new Vector3(0f, 180f, 270f),
                    localScale = new Vector3(3f, 3f, 3f)
                }
            });
            // The offsets are in the jaw bone's local space, so its y value of about 4.6 is
            // relative to that bone and grows with the model's size.
            itemDisplayRule.Add("mdlCroco", new RoR2.ItemDisplayRule[1]
            {
                new RoR2.ItemDisplayRule
                {
                    ruleType = RoR2.ItemDisplayRuleType.ParentedPrefab,
                    followerPrefab = _followerPrefab,
                    childName = "Jaw",
                    localPos = new Vector3(-0.01925f, 4.58968f, -0.25774f),
                    localAngles = new Vector3(354.6015f, 324.6213f, 278.4417f),
                    localScale = new Vector3(10f, 10f, 10f)
                }
            });
            itemDisplayRule.Add("mdlAcolyteUnion", new RoR2.ItemDisplayRule[1]
            {
                new RoR2.ItemDisplayRule
                {
                    ruleType = RoR2.ItemDisplayRuleType.ParentedPrefab,
                    followerPrefab = _followerPrefab,
                    childName = "Necklace4",
                    localPos = new Vector3(-0.21807f, 0.03296f, -0.04922f),
                    localAngles = new Vector3(348.5125f, 197.5613f, 95.99737f),
                    localScale = new Vector3(0.8f, 0.8f, 0.8f)
                }
            });
            itemDisplayRule.Add("mdlEnforcer", new RoR2.ItemDisplayRule[1]
            {
                new RoR2.ItemDisplayRule
                {
                    ruleType = RoR2.ItemDisplayRuleType.ParentedPrefab,
                    followerPrefab = _followerPrefab,
                    childName = "HandR",
                    localPos = new Vector3(-0.21601f, -0.13228f, 0.23801f),
                    localAngles = new Vector3(63.78311f, 12.35913f, 192.3983f),
                    localScale = new Vector3(3f, 3f, 3f)
                }
            });
            // Handed to ItemAPI.Add in Init together with the ItemDef.
            return itemDisplayRule;
        }


        /// <summary>
        /// Attached by the item-behavior system to each body holding the item; the inherited stack
        /// field is that body's item count and body is its owner.
        /// </summary>
        public class FishPendantBehavior : BaseItemBodyBehavior, IOnDamageDealtServerReceiver
        {
            /// <summary>
            /// Binds on both server and client, but buffs are only granted through the server-side
            /// damage callback.
            /// </summary>
            [ItemDefAssociation(useOnServer = true, useOnClient = true)]
            private static ItemDef GetItemDef()
            {
                return FishPendant.FishPendantDef;
            }

            /// <summary>
            /// Wraps the inherited stack field so every formula reads the item count the same way.
            /// </summary>
            private int GetStackCount()
            {
                return stack;
            }

            /// <summary>
            /// All three conditions must hold. The ratio compares damage dealt with the attacker's
            /// damage stat: with a stat of 12, a hit of 60 gives 5 and qualifies, while a hit of 45
            /// gives 3.75 and does not. Only skill-sourced damage counts. The effect is spawned
            /// only when a stack was actually added.
            /// </summary>
            public void OnDamageDealtServer(DamageReport damageReport)
            {
                if (damageReport.damageDealt / damageReport.attackerBody.damage >= 4 && GetStackCount() > 0 && damageReport.damageInfo.damageType.IsDamageSourceSkillBased)
                {
                    if (TryGiveBuff())
                    {
                        DisplayEffect();
                    }
                }
            }

            /// <summary>
            /// Returns false without changing anything when the body has no health component or the
            /// code is not running on the server, since timed buffs are added server side; only a
            /// true result lets the caller spawn the effect.
            /// </summary>
            public bool TryGiveBuff()
            {
                HealthComponent healthComponent = base.body.healthComponent;
                if (healthComponent == null)
                {
                    Log.Debug("GiveBuff() :: could not find healthComponent!");
                    return false;
                }
                if (!NetworkServer.active)
                {
                    Log.Debug("GiveBuff() :: called on client?");
                    return false;
                }
                // Each call adds one stack with its own timer; the second argument is the duration
                // and the third caps the stack count. Worked: 1 item gives 4s and a cap of 4
                // stacks; 3 items give 5s and a cap of 8.
                body.AddTimedBuff(FishPendant.FishBuffDef, 4 + (0.5f*(GetStackCount()-1)), 2 + (GetStackCount() * 2));
                return true;
            }

            /// <summary>
            /// Spawns the spark at the body's current position with scale 2; the final true sends
            /// the effect over the network so clients see it as well as the server.
            /// </summary>
            public void DisplayEffect()
            {
                EffectManager.SpawnEffect(_critBuffEffect,
                    new EffectData
                    {
                        origin = base.body.transform.position,
                        rotation = Quaternion.identity,
                        scale = 2f
                    },
                    true);
            }
        }
    }
}
