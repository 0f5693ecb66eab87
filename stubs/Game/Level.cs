// Stand-in for the game's level, haul, shop and save classes that the plugin patches: each does
// the plain work its name says, on state the host sets up. Patched methods are kept from being
// inlined, so the patches reach every caller.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Photon.Pun;
using UnityEngine;

public static class SemiFunc
{
    /// <summary>Host side: whether the current level is a shop.</summary>
    public static bool levelIsShop;

    public static bool IsMultiplayer() => PhotonNetwork.InRoom;
    public static bool IsMasterClientOrSingleplayer() => !IsMultiplayer() || PhotonNetwork.IsMasterClient;
    public static bool RunIsShop() => levelIsShop;

    /// <summary>Sums the shop's item values into its total cost.</summary>
    public static void ShopUpdateCost()
    {
        if (ShopManager.instance != null)
            ShopManager.instance.totalCost = ShopManager.instance.shopItems.Sum(item => item.value);
    }
}

/// <summary>Spawns a level's valuables, picked from its lists.</summary>
public class ValuableDirector : MonoBehaviour
{
    public List<PrefabRef> tinyValuables = new List<PrefabRef>();
    public List<PrefabRef> bigValuables = new List<PrefabRef>();
    public int totalMaxAmount;
    public readonly List<GameObject> spawned = new List<GameObject>();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetupHost()
    {
        var all = tinyValuables.Concat(bigValuables).ToList();
        for (int i = 0; i < totalMaxAmount && all.Count > 0; i++)
            SpawnValuable(all[Random.Range(0, all.Count)]);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SpawnValuable(PrefabRef _valuable)
        => spawned.Add(Instantiate(_valuable.Prefab, null));
}

public class RoundDirector : MonoBehaviour
{
    public static RoundDirector instance;
    public List<GameObject> dollarHaulList = new List<GameObject>();
    private void Awake() => instance = this;
}

public class ExtractionPoint : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DestroyAllPhysObjectsInHaulList()
    {
        var haul = RoundDirector.instance.dollarHaulList;
        foreach (var item in haul) Destroy(item);
        haul.Clear();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void DestroyTheFirstPhysObjectsInHaulList()
    {
        var haul = RoundDirector.instance.dollarHaulList;
        if (haul.Count == 0) return;
        Destroy(haul[0]);
        haul.RemoveAt(0);
    }
}

/// <summary>Run stats and save files, the saves kept in memory.</summary>
public class StatsManager : MonoBehaviour
{
    public static StatsManager instance;
    public Dictionary<string, int> runStats = new Dictionary<string, int>();
    private readonly Dictionary<string, Dictionary<string, int>> _saves = new Dictionary<string, Dictionary<string, int>>();
    public string saveFileCurrent = "";

    private void Awake() => instance = this;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void LoadGame(string fileName)
    {
        saveFileCurrent = fileName;
        if (_saves.TryGetValue(fileName, out var saved))
            foreach (var stat in saved) runStats[stat.Key] = stat.Value;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SaveFileCreate()
    {
        saveFileCurrent = "save " + (_saves.Count + 1);
        _saves[saveFileCurrent] = new Dictionary<string, int>();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SaveFileDelete(string fileName) => _saves.Remove(fileName);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ResetAllStats()
    {
        runStats["level"] = 0;
        runStats["currency"] = 0;
    }
}

public class ShopManager : MonoBehaviour
{
    public static ShopManager instance;
    public List<ItemAttributes> shopItems = new List<ItemAttributes>();
    public int totalCost;

    private void Awake() => instance = this;

    /// <summary>Stocks the shop with its items and prices them.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ShopInitialize(List<ItemAttributes> items)
    {
        shopItems = items;
        foreach (var item in items) item.GetValue();
        SemiFunc.ShopUpdateCost();
    }
}

public class ItemAttributes : MonoBehaviourPun
{
    public int price = 10;
    public int value;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void GetValue() => value = price;

    [PunRPC]
    public void GetValueRPC(int _value) => value = _value;
}

public class UpgradeStand : MonoBehaviour
{
    public int rerollCount;

    public int RerollCost => 5 + rerollCount * 5;

    /// <summary>Pays a reroll from the run's currency and returns what it cost.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public int Reroll()
    {
        int cost = RerollCost;
        var stats = StatsManager.instance.runStats;
        stats["currency"] = (stats.TryGetValue("currency", out int currency) ? currency : 0) - cost;
        rerollCount++;
        return cost;
    }
}
