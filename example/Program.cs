// Plays BepInEx's and the game's part: loads the plugin as BepInEx does, prints what it registered,
// then deals the hits given as `PENDANTS HIT...` from a body holding PENDANTS Fish Pendants.
// Each HIT is a multiple of the body's damage; a trailing `p` makes it a proc hit, not a skill's.
using System;
using System.Globalization;
using System.Linq;
using DegenerateItems;
using R2API;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

// Set before any hit; off the server the pendant only logs a debug line.
NetworkServer.active = true;
// Called by hand, as AddComponent sends no message; Awake fills the lists printed below.
new GameObject("BepInEx_Manager").AddComponent<DegenerateItems.DegenerateItems>().Awake();

foreach (CustomItem item in ItemAPI.Items)
{
    Console.WriteLine($"item {LanguageAPI.Tokens[item.ItemDef.nameToken]}: tier {item.ItemDef._itemTierDef.name}, shown on {item.ItemDisplayRules.Count} survivor models");
}
foreach (BuffDef buffDef in ContentAddition.BuffDefs)
{
    Console.WriteLine($"buff {buffDef.name}");
}
if (args.Length == 0)
{
    return;
}

GameObject bodyObject = new GameObject("Body");
CharacterBody body = bodyObject.AddComponent<CharacterBody>();
bodyObject.AddComponent<HealthComponent>();
body.damage = 12f;
body.baseCrit = 1f;
FishPendant.FishPendantBehavior behavior = bodyObject.AddComponent<FishPendant.FishPendantBehavior>();
behavior.body = body;
behavior.stack = int.Parse(args[0]);
Console.WriteLine($"body: damage {body.damage}, {behavior.stack} Fish Pendant(s)");

foreach (string hit in args.Skip(1))
{
    bool proc = hit.EndsWith("p");
    // Invariant culture, so 4.5 parses alike under any locale.
    float multiple = float.Parse(proc ? hit[..^1] : hit, CultureInfo.InvariantCulture);
    behavior.OnDamageDealtServer(new DamageReport
    {
        attackerBody = body,
        damageDealt = multiple * body.damage,
        damageInfo = new DamageInfo { damageType = new DamageTypeCombo { IsDamageSourceSkillBased = !proc } }
    });
    // Crit is recomputed only here: two stacks give 1 + 2 × 15 = 31.
    body.RecalculateStats();
    string timers = string.Join(", ", body.timedBuffs.Select(timedBuff => timedBuff.timer + "s"));
    Console.WriteLine($"hit {multiple}x{(proc ? " (proc)" : "")}: {body.GetBuffCount(FishPendant.FishBuffDef)} stack(s) [{timers}], crit {body.crit}%");
}
