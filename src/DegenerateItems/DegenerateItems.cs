/*
 * Plugin entry point. When BepInEx calls Awake, it first hands the plugin's logger to Log, then
 * loads the embedded asset bundle into DegenerateItemsAssets, and only then runs FishPendant.Init,
 * after both are set.
 */
using BepInEx;
using R2API;
using UnityEngine;

namespace DegenerateItems
{
    [BepInDependency(ItemAPI.PluginGUID)]
    [BepInDependency(LanguageAPI.PluginGUID)]
    [BepInDependency(RecalculateStatsAPI.PluginGUID)]
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    public class DegenerateItems : BaseUnityPlugin
    {
        public const string PluginGUID = "acanthi.DegenerateItems";
        public const string PluginName = "DegenerateItems";
        public const string PluginVersion = "1.0.0";

        /// <summary>
        /// Set once in Awake. The tests read it to check that the item uses these same bundle
        /// assets.
        /// </summary>
        public static AssetBundle DegenerateItemsAssets;

        public void Awake()
        {
            Log.Init(Logger);
            DegenerateItemsAssets = AssetBundle.LoadFromStream(typeof(DegenerateItems).Assembly.GetManifestResourceStream("DegenerateItems.degenerateitems_assets"));
            FishPendant.Init();
        }
    }
}
