// Stand-in for R2API, which no package registry serves and which cannot run without the game:
// it keeps what the mod registers where the example and the tests can read it.
using System.Collections.Generic;
using RoR2;

namespace R2API
{
    public class ItemDisplayRuleDict : Dictionary<string, ItemDisplayRule[]>
    {
        public ItemDisplayRule[] DefaultRules;

        public ItemDisplayRuleDict(params ItemDisplayRule[] defaultRules)
        {
            DefaultRules = defaultRules;
        }

        // Rules per body model name; a name added twice throws, as a dictionary does.
        public new void Add(string bodyPrefabName, params ItemDisplayRule[] rules)
        {
            base.Add(bodyPrefabName, rules);
        }
    }

    public class CustomItem
    {
        public ItemDef ItemDef;
        public ItemDisplayRuleDict ItemDisplayRules;

        public CustomItem(ItemDef itemDef, ItemDisplayRuleDict itemDisplayRules)
        {
            ItemDef = itemDef;
            ItemDisplayRules = itemDisplayRules;
        }
    }

    public static class ItemAPI
    {
        public const string PluginGUID = "com.bepis.r2api.items";

        public static readonly List<CustomItem> Items = new List<CustomItem>();

        /// <summary>
        /// Always true here, with no checks; R2API can refuse an item and return false.
        /// </summary>
        public static bool Add(CustomItem item)
        {
            Items.Add(item);
            return true;
        }
    }

    public static class LanguageAPI
    {
        public const string PluginGUID = "com.bepis.r2api.language";

        public static readonly Dictionary<string, string> Tokens = new Dictionary<string, string>();

        public static void Add(string key, string value)
        {
            Tokens[key] = value;
        }
    }

    public static class ContentAddition
    {
        public static readonly List<BuffDef> BuffDefs = new List<BuffDef>();

        public static bool AddBuffDef(BuffDef buffDef)
        {
            BuffDefs.Add(buffDef);
            return true;
        }
    }

    public static class RecalculateStatsAPI
    {
        public const string PluginGUID = "com.bepis.r2api.recalculatestats";

        public delegate void StatHookEventHandler(CharacterBody sender, StatHookEventArgs args);

        public static event StatHookEventHandler GetStatCoefficients;

        public class StatHookEventArgs
        {
            public float critAdd;
        }

        // Raised by CharacterBody.RecalculateStats, where R2API hooks the game's own.
        internal static StatHookEventArgs GetStatCoefficientsFor(CharacterBody body)
        {
            StatHookEventArgs args = new StatHookEventArgs();
            GetStatCoefficients?.Invoke(body, args);
            return args;
        }
    }
}
