using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using REPOLib.Modules;
using UnityEngine;
using GameRandom = UnityEngine.Random;
using FortnitePirateToken.Runtime;

#nullable enable

namespace FortnitePirateToken
{
    [BepInPlugin("Lantera.FortnitePirateToken", "FortnitePirateToken", "1.0.7")]
    [BepInDependency("REPOLib", BepInDependency.DependencyFlags.HardDependency)]
    public class FortnitePirateTokenPlugin : BaseUnityPlugin
    {
        internal static FortnitePirateTokenPlugin Instance { get; private set; } = null!;
        internal static ManualLogSource Logger => Instance._logger;
        private ManualLogSource _logger => base.Logger;
        internal Harmony? Harmony { get; set; }

        internal enum SpawnChance { OneIn1375, OneIn137500, Custom }

        internal static ConfigEntry<SpawnChance> Chance { get; private set; } = null!;
        internal static ConfigEntry<string> CustomOneIn { get; private set; } = null!;

        /// <summary>
        /// Custom falls back to 1375 when CustomOneIn parses to 0, so blank or digit-free text
        /// keeps the default odds.
        /// </summary>
        internal static int OneInN => Chance.Value switch
        {
            SpawnChance.OneIn137500 => 137500,
            // Up to 9 digits so the extreme is readable: 1 = every valuable, 999999999 = ~none (1-in-a-billion).
            SpawnChance.Custom => ParseCustom(CustomOneIn.Value) is > 0 and var n ? n : 1375,
            _ => 1375,
        };

        // Digits only, to survive config files hand-edited with separators or stray text.
        private static int ParseCustom(string text)
        {
            // Every non-digit is dropped: "5,000" reads as 5000, "abc" and "" read as 0.
            string digits = new((text ?? "").Where(char.IsDigit).ToArray());
            // More than nine digits could overflow int.Parse, so those clamp to int.MaxValue. Nine
            // digits (at most 999999999) always fit in an int.
            if (digits.Length is 0 or > 9) return digits.Length > 9 ? int.MaxValue : 0;
            return int.Parse(digits, CultureInfo.InvariantCulture);
        }

        private void Awake()
        {
            Instance = this;
            // Detached to the scene root and flagged HideAndDontSave so scene loads leave this
            // object, and the registration coroutine it runs, in place.
            gameObject.transform.parent = null;
            gameObject.hideFlags = HideFlags.HideAndDontSave;

            Chance = Config.Bind("Spawning", "Chance", SpawnChance.OneIn1375,
                "Chance for each valuable spawned in a level to become a Pirate Shop Token. OneIn1375 is the default; OneIn137500 is the original Fortnite drop chance; Custom uses CustomOneIn.");
            CustomOneIn = Config.Bind("Spawning", "CustomOneIn", "0",
                "Your own odds: each valuable has a 1 in this many chance of becoming a Pirate Shop Token (for example 5000). Only used when Chance is set to Custom. 1 means every valuable.");

            // The GUID is the Harmony id, so UnpatchAll with that id in OnDestroy removes only these
            // patches.
            Harmony ??= new Harmony(Info.Metadata.GUID);
            Harmony.PatchAll();

            // The token prefab may not be ready yet, so keep trying each frame until it
            // registers; the patches above simply find the prefab null until then.
            StartCoroutine(RegisterWhenReady());

            Logger.LogInfo($"{Info.Metadata.GUID} v{Info.Metadata.Version} has loaded!");
        }

        private static System.Collections.IEnumerator RegisterWhenReady()
        {
            // 1200 frames is about 20 seconds at 60 fps.
            for (int attempt = 0; attempt < 1200; attempt++)
            {
                if (TokenBuilder.TryRegister()) yield break;
                yield return null; // wait a frame
            }
            Logger.LogError("Gave up registering 'Pirate Shop Token': no vanilla valuable template became available.");
        }

        private void OnDestroy()
        {
            Harmony?.UnpatchAll(Harmony.Id);
        }
    }

    /// <summary>Makes the vanilla spawner put a Pirate Shop Token into levels from time to time.</summary>
    [HarmonyPatch(typeof(ValuableDirector), "SpawnValuable")]
    internal static class TokenSpawnPatch
    {
        // Patch every valuable spawn, but only substitute with 1-in-N odds: its own
        // independent roll, so the other vanilla spawn points keep their usual rates.
        private static void Prefix(ref PrefabRef? _valuable, List<PrefabRef> ___bigValuables)
        {
            PrefabRef token = TokenBuilder.Prefab;
            if (token is null) return; // prefab not registered
            // n is at least 1, since OneInN never returns less.
            int n = FortnitePirateTokenPlugin.OneInN;

            // A token already in the pick is swapped for an ordinary big valuable, so only
            // the roll below decides whether a token spawns and the configured odds hold.
            if (IsToken(_valuable, token))
            {
                // With no other big valuable to pick, the token pick is left as it is.
                List<PrefabRef> others = ___bigValuables.Where(v => !IsToken(v, token)).ToList();
                if (others.Count > 0) _valuable = others[GameRandom.Range(0, others.Count)];
            }
            // Unity's integer Range excludes its maximum, so 0 comes up with 1-in-n odds. n = 1
            // always substitutes; n = 1375 does so about 0.073% of the time.
            if (GameRandom.Range(0, n) != 0) return;

            FortnitePirateTokenPlugin.Logger.LogInfo("A Pirate Shop Token spawned!");
            _valuable = token;
        }

        // Our own prefab always matches, and so does any other copy carrying the same prefab name.
        private static bool IsToken(PrefabRef? candidate, PrefabRef token)
            => candidate is not null && (candidate == token || candidate.PrefabName == token.PrefabName);
    }

    /// <summary>Counts the shop as it is set up. The ShopInitialize overload taking a single
    /// parameter is picked out by reflection.</summary>
    [HarmonyPatch]
    internal static class FreeShopEnterPatch
    {
        /// <summary>
        /// First throws when no one-parameter ShopInitialize exists, and patching fails.
        /// </summary>
        private static System.Reflection.MethodBase TargetMethod()
            => AccessTools.GetDeclaredMethods(typeof(ShopManager))
                .First(m => m.Name == "ShopInitialize" && m.GetParameters().Length == 1);

        private static void Prefix()
        {
            // Only the host counts the shop, so a credit is spent once per shop and not once per
            // player.
            if (SemiFunc.IsMasterClientOrSingleplayer() && SemiFunc.RunIsShop())
                FreeShop.EnterShop();
        }
    }

    /// <summary>Setting up a level that is not the shop resets the shop state, so the next
    /// shop is counted afresh.</summary>
    [HarmonyPatch(typeof(ValuableDirector), "SetupHost")]
    internal static class FreeShopLeavePatch
    {
        private static void Prefix()
        {
            // Any non-shop level returns the state to NotCounted. Without this, every later shop
            // would keep the first shop's free or paid state.
            if (!SemiFunc.RunIsShop())
                FreeShop.LeaveShop();
        }
    }

    /// <summary>Banks a free shop for each token in the haul once the whole haul has been
    /// extracted and the haul list is empty.</summary>
    [HarmonyPatch(typeof(ExtractionPoint), "DestroyAllPhysObjectsInHaulList")]
    internal static class TokenExtractedAllPatch
    {
        /// <summary>
        /// The haul is counted before the original destroys it, and __state carries that count to
        /// the Postfix. On clients it stays 0, so the Postfix banks nothing.
        /// </summary>
        private static void Prefix(out int __state)
        {
            __state = 0;
            if (!SemiFunc.IsMasterClientOrSingleplayer()) return;
            __state = RoundDirector.instance.dollarHaulList.Count(item => item != null &&
                item.GetComponent<TokenMarker>() != null);
        }

        private static void Postfix(int __state)
        {
            // Tokens are banked only when the list really emptied. For example, two tokens in a
            // fully extracted haul call Add(2).
            if (__state > 0 && RoundDirector.instance.dollarHaulList.Count == 0)
                FreeShop.Add(__state);
        }
    }

    /// <summary>Same, for extracting only the first item of the haul: a token there counts
    /// once it has left the haul list.</summary>
    [HarmonyPatch(typeof(ExtractionPoint), "DestroyTheFirstPhysObjectsInHaulList")]
    internal static class TokenExtractedFirstPatch
    {
        private static void Prefix(out GameObject? __state)
        {
            __state = null;
            if (!SemiFunc.IsMasterClientOrSingleplayer()) return;
            var haul = RoundDirector.instance.dollarHaulList;
            // Only a token at the head of the haul is remembered; anything else leaves __state
            // null.
            if (haul.Count > 0 && haul[0] != null && haul[0].GetComponent<TokenMarker>() != null)
                __state = haul[0];
        }

        private static void Postfix(GameObject? __state)
        {
            // The token counts only if the original actually removed it from the haul list.
            if (__state is not null && !RoundDirector.instance.dollarHaulList.Contains(__state))
                FreeShop.Add(1);
        }
    }

    /// <summary>Loading, creating, deleting or resetting a save drops the banked free shops
    /// and the shop state from the run stats.</summary>
    [HarmonyPatch(typeof(StatsManager), "LoadGame")]
    internal static class FreeShopClearOnLoadPatch
    {
        private static void Prefix() => FreeShop.Clear();
    }

    [HarmonyPatch(typeof(StatsManager), "SaveFileCreate")]
    internal static class FreeShopClearOnCreatePatch
    {
        private static void Prefix() => FreeShop.Clear();
    }

    [HarmonyPatch(typeof(StatsManager), "SaveFileDelete")]
    internal static class FreeShopClearOnDeletePatch
    {
        private static void Prefix() => FreeShop.Clear();
    }

    [HarmonyPatch(typeof(StatsManager), "ResetAllStats")]
    internal static class FreeShopClearOnResetPatch
    {
        private static void Postfix() => FreeShop.Clear();
    }

    /// <summary>Zeroes item prices in a free shop. Runs on the host only; in multiplayer the
    /// zero is sent to the other players through GetValueRPC, then the shop cost is refreshed.</summary>
    [HarmonyPatch(typeof(ItemAttributes), "GetValue")]
    internal static class FreeShopPricePatch
    {
        private static void Postfix(ItemAttributes __instance)
        {
            // Prices are zeroed only on the host, in the shop, while the current shop is free.
            if (!FreeShop.Active || !SemiFunc.RunIsShop() || !SemiFunc.IsMasterClientOrSingleplayer()) return;
            __instance.value = 0;
            // A ViewID of 0 means the view has no network id, so no RPC is sent for it.
            if (SemiFunc.IsMultiplayer() && __instance.photonView != null && __instance.photonView.ViewID != 0)
                __instance.photonView.RPC("GetValueRPC", Photon.Pun.RpcTarget.Others, 0);
            // The shop total is recomputed after the value changes, so it includes the zero.
            SemiFunc.ShopUpdateCost();
        }
    }

    /// <summary>Makes upgrade stand rerolls free in a free shop: every UpgradeStand method that
    /// reads RerollCost gets that call rewritten to RerollPricing.Cost.</summary>
    [HarmonyPatch]
    internal static class FreeRerollPatch
    {
        private static readonly System.Reflection.MethodInfo Getter =
            AccessTools.PropertyGetter(typeof(UpgradeStand), "RerollCost")!;

        private static bool Prepare()
        {
            // When Prepare returns false, Harmony skips this whole patch class instead of failing.
            if (Getter == null)
                FortnitePirateTokenPlugin.Logger.LogWarning("UpgradeStand.RerollCost not found: rerolls will not be free.");
            return Getter != null;
        }

        private static IEnumerable<System.Reflection.MethodBase> TargetMethods()
        {
            int count = 0;
            foreach (var method in AccessTools.GetDeclaredMethods(typeof(UpgradeStand)))
            {
                // Abstract and bodiless methods have no IL to scan.
                if (method.IsAbstract || method.GetMethodBody() is null) continue;
                // Only methods whose IL references the RerollCost getter are patched.
                if (!PatchProcessor.GetOriginalInstructions(method)
                        .Any(i => Equals(i.operand, Getter))) continue;
                count++;
                yield return method;
            }
            FortnitePirateTokenPlugin.Logger.LogInfo($"Free rerolls: rewrote {count} UpgradeStand methods.");
        }

        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
        {
            // The getter takes the stand as its instance argument, and static Cost(UpgradeStand)
            // takes the same one, so the stack is unchanged after the swap.
            var replacement = AccessTools.Method(typeof(RerollPricing), nameof(RerollPricing.Cost));
            foreach (var instruction in instructions)
            {
                // The labels move to the replacement call, so jumps to the old call still land here.
                if (instruction.Calls(Getter))
                    yield return new CodeInstruction(System.Reflection.Emit.OpCodes.Call, replacement)
                        .WithLabels(instruction.labels);
                else
                    yield return instruction;
            }
        }
    }

    /// <summary>What a reroll costs: nothing in a free shop, otherwise 5 plus 5 for each
    /// counted reroll.</summary>
    internal static class RerollPricing
    {
        private static readonly System.Reflection.FieldInfo CountField =
            AccessTools.Field(typeof(UpgradeStand), "rerollCount");

        /// <summary>
        /// Outside a free shop, a rerollCount of 3 costs 5 + 3 * 5 = 20. The cast requires
        /// rerollCount to be an int field.
        /// </summary>
        public static int Cost(UpgradeStand stand)
            => FreeShop.Active ? 0 : 5 + (int)CountField.GetValue(stand) * 5;
    }
}
