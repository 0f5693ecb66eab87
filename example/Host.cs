// The host's part: what the game and its loader do around the plugin. It fills the game's content,
// sets up the game's managers and loads the plugin the way the loader does.
using System.Collections.Generic;
using System.Linq;
using FortnitePirateToken;
using Photon.Pun;
using UnityEngine;

public sealed class Host
{
    public const string DiamondPath = "Valuables/01 Tiny/Valuable Diamond";

    public readonly PrefabRef Diamond;
    public readonly List<PrefabRef> BigValuables;
    public readonly StatsManager Stats = Manager<StatsManager>();
    public readonly RoundDirector Round = Manager<RoundDirector>();
    public readonly ValuableDirector Director = Manager<ValuableDirector>();
    public readonly ShopManager Shop = Manager<ShopManager>();
    public readonly ExtractionPoint Extraction = Manager<ExtractionPoint>();

    /// <summary>The game's content: the tiny diamond, the two live presets and three big valuables.</summary>
    public Host()
    {
        ScriptableObject.CreateInstance<PhysAttribute>().name = "PhysAttribute Medium";
        ScriptableObject.CreateInstance<PhysAudio>().name = "PhysAudio - Gem Burger";
        Diamond = Vanilla(DiamondPath, ValuableVolume.Type.Tiny);
        BigValuables = new[] { "Valuable Piano", "Valuable Vase Big", "Valuable Egg" }
            .Select(name => Vanilla("Valuables/04 Big/" + name, ValuableVolume.Type.Big)).ToList();
    }

    private static T Manager<T>() where T : Component => new GameObject(typeof(T).Name).AddComponent<T>();

    private static PrefabRef Vanilla(string path, ValuableVolume.Type volume)
    {
        var go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
        go.AddComponent<Rigidbody>();
        go.AddComponent<PhotonView>();
        go.AddComponent<PhysGrabObject>();
        go.AddComponent<PhysGrabObjectImpactDetector>();
        var valuable = go.AddComponent<ValuableObject>();
        valuable.volumeType = volume;
        valuable.valuePreset = ScriptableObject.CreateInstance<Value>();
        valuable.durabilityPreset = ScriptableObject.CreateInstance<Durability>();
        var collider = new GameObject("Collider");
        collider.transform.SetParent(go.transform, false);
        collider.AddComponent<BoxCollider>().sharedMaterial = new PhysicMaterial { name = "Phys Grab Object" };
        Resources.Add(path, go);
        return new PrefabRef(go.name, go);
    }

    /// <summary>Loads the plugin as the loader does: a GameObject of its own and AddComponent.</summary>
    public static FortnitePirateTokenPlugin LoadPlugin()
        => new GameObject("BepInEx_Manager").AddComponent<FortnitePirateTokenPlugin>();

    /// <summary>Sets up a level of <paramref name="count" /> valuables from the vanilla ones and those
    /// registered under "Valuables - Generic"; returns what spawned.</summary>
    public List<GameObject> SetupLevel(int count)
    {
        SemiFunc.levelIsShop = false;
        Director.tinyValuables = new List<PrefabRef> { Diamond };
        Director.bigValuables = BigValuables.Concat(REPOLib.Modules.Valuables.GetValuables("Valuables - Generic")
            .Where(v => v.Prefab != null && v.Prefab.GetComponent<ValuableObject>().volumeType == ValuableVolume.Type.Big)).ToList();
        Director.totalMaxAmount = count;
        Director.spawned.Clear();
        Director.SetupHost();
        return Director.spawned.ToList();
    }

    /// <summary>Enters a shop stocked with one item and one upgrade stand.</summary>
    public (ItemAttributes item, UpgradeStand stand) EnterShop()
    {
        SemiFunc.levelIsShop = true;
        var item = new GameObject("Shop Item").AddComponent<ItemAttributes>();
        item.gameObject.AddComponent<PhotonView>();
        Shop.ShopInitialize(new List<ItemAttributes> { item });
        return (item, new GameObject("Upgrade Stand").AddComponent<UpgradeStand>());
    }

    public int BankedFreeShops => Stats.runStats.TryGetValue("pirateTokenFreeShops", out int n) ? n : 0;
}
