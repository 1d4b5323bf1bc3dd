// Stand-in for Risk of Rain 2, which no package registry serves: the item, buff, body, damage and
// effect members that the mod, the example and the tests call, doing the game's part in plain code.
using System;
using System.Collections.Generic;
using System.Linq;
using R2API;
using UnityEngine;

namespace RoR2
{
    public enum ItemTag
    {
        Any = 0,
        Damage = 1
    }

    public class ItemTierDef : ScriptableObject
    {
    }

    public class ItemDef : ScriptableObject
    {
        public string nameToken;
        public string pickupToken;
        public string descriptionToken;
        public string loreToken;
        public ItemTierDef _itemTierDef;
        public Sprite pickupIconSprite;
        public GameObject pickupModelPrefab;
        public ItemTag[] tags;
    }

    public class BuffDef : ScriptableObject
    {
        public Sprite iconSprite;
        public bool canStack;
        public bool isCooldown;
        public Color buffColor;
        public bool isHidden;
        public bool isDebuff;
    }

    public class ModelPanelParameters : MonoBehaviour
    {
        public Transform focusPointTransform;
        public Transform cameraPositionTransform;
    }

    public enum ItemDisplayRuleType
    {
        ParentedPrefab = 0
    }

    public struct ItemDisplayRule
    {
        public ItemDisplayRuleType ruleType;
        public GameObject followerPrefab;
        public string childName;
        public Vector3 localPos;
        public Vector3 localAngles;
        public Vector3 localScale;
    }

    public class HealthComponent : MonoBehaviour
    {
    }

    public class CharacterBody : MonoBehaviour
    {
        public class TimedBuff
        {
            public BuffDef buffDef;
            public float timer;
        }

        public readonly List<TimedBuff> timedBuffs = new List<TimedBuff>();
        public float damage;
        public float baseCrit;
        public float crit;

        public HealthComponent healthComponent => gameObject.GetComponent<HealthComponent>();

        public int GetBuffCount(BuffDef buffDef)
        {
            return timedBuffs.Count(timedBuff => timedBuff.buffDef == buffDef);
        }

        // Adds a stack below maxStacks; at the cap, the stack with the least time left starts over.
        public void AddTimedBuff(BuffDef buffDef, float duration, int maxStacks)
        {
            if (GetBuffCount(buffDef) < maxStacks)
            {
                timedBuffs.Add(new TimedBuff { buffDef = buffDef, timer = duration });
                return;
            }
            timedBuffs.Where(timedBuff => timedBuff.buffDef == buffDef).OrderBy(timedBuff => timedBuff.timer).First().timer = duration;
        }

        /// <summary>
        /// This stub computes only crit. The game's RecalculateStats recomputes all of the body's
        /// stats.
        /// </summary>
        public void RecalculateStats()
        {
            crit = baseCrit + RecalculateStatsAPI.GetStatCoefficientsFor(this).critAdd;
        }
    }

    public struct DamageTypeCombo
    {
        public bool IsDamageSourceSkillBased { get; set; }
    }

    public class DamageInfo
    {
        public DamageTypeCombo damageType;
    }

    public class DamageReport
    {
        public DamageInfo damageInfo;
        public CharacterBody attackerBody;
        public float damageDealt;
    }

    public interface IOnDamageDealtServerReceiver
    {
        void OnDamageDealtServer(DamageReport damageReport);
    }

    public class EffectData
    {
        public Vector3 origin;
        public Quaternion rotation;
        public float scale;
    }

    // Stands in for the renderer: prints the effect it would show.
    public static class EffectManager
    {
        public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit)
        {
            Console.WriteLine("effect " + effectPrefab.name + ", scale " + effectData.scale + ", at " + effectData.origin);
        }
    }
}

namespace RoR2.Items
{
    public class BaseItemBodyBehavior : MonoBehaviour
    {
        public CharacterBody body;
        public int stack;
    }

    // Marks the static method that names the ItemDef whose holders the game gives the behaviour.
    [AttributeUsage(AttributeTargets.Method)]
    public class ItemDefAssociationAttribute : Attribute
    {
        public bool useOnServer;
        public bool useOnClient;
    }
}
