#nullable enable

namespace FortnitePirateToken.Runtime
{
    /// <summary>
    /// Each extracted token banks one free shop in the run stats. Entering a shop spends
    /// one if any is banked, and that shop is then free.
    /// </summary>
    internal static class FreeShop
    {
        /// <summary>
        /// Both values live in the run stats, so they follow whatever saves and loads those stats.
        /// </summary>
        private const string CreditsKey = "pirateTokenFreeShops";
        private const string ShopKey = "pirateTokenShopState";

        // A shop is counted once on entry; until then it is not counted, afterwards it is
        // either free or paid.
        private const int NotCounted = 0;
        private const int Free = 1;
        private const int Paid = 2;

        public static int Credits
        {
            get => Get(CreditsKey);
            private set => Set(CreditsKey, value);
        }

        /// <summary>
        /// True only between a credit being spent on entry and the next LeaveShop or Clear.
        /// </summary>
        public static bool Active => Get(ShopKey) == Free;

        public static void Add(int tokens)
        {
            // Ignored when there is nothing to add or when no StatsManager exists.
            if (tokens <= 0 || StatsManager.instance == null) return;
            Credits += tokens;
            FortnitePirateTokenPlugin.Logger.LogInfo($"Pirate Shop Token extracted: {Credits} free shop(s) banked.");
        }

        /// <summary>Called as a shop is set up: spends a banked free shop, or marks the shop
        /// as paid when none is left.</summary>
        public static void EnterShop()
        {
            // Once the shop is counted, repeated calls do nothing until LeaveShop, so one shop
            // never spends two credits.
            if (StatsManager.instance == null || Get(ShopKey) != NotCounted) return;
            if (Credits > 0)
            {
                Credits--;
                Set(ShopKey, Free);
                FortnitePirateTokenPlugin.Logger.LogInfo($"This shop is free! {Credits} free shop(s) left.");
            }
            else
            {
                Set(ShopKey, Paid);
            }
        }

        /// <summary>Resets the shop state so the next shop is counted again.</summary>
        public static void LeaveShop()
        {
            if (StatsManager.instance != null) Set(ShopKey, NotCounted);
        }

        public static void Clear()
        {
            var stats = StatsManager.instance;
            if (stats == null) return;
            stats.runStats.Remove(CreditsKey);
            stats.runStats.Remove(ShopKey);
        }

        private static int Get(string key)
        {
            var s = StatsManager.instance;
            // A missing key reads as 0, which is both no credits and NotCounted, so Clear returns
            // everything to its starting state.
            return s != null && s.runStats.TryGetValue(key, out int v) ? v : 0;
        }

        private static void Set(string key, int value)
        {
            var s = StatsManager.instance;
            if (s != null) s.runStats[key] = value;
        }
    }
}
