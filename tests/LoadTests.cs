using System.IO;
using System.Linq;
using FortnitePirateToken;
using FortnitePirateToken.Runtime;
using HarmonyLib;
using UnityEngine;
using Xunit;

public class LoadTests : PluginRun
{
    public LoadTests() : base(load: false) { }

    [Fact]
    public void LoadingAppliesThePatchesAndUnloadingRemovesThem()
    {
        Plugin = Host.LoadPlugin();

        Assert.Contains("Lantera.FortnitePirateToken v1.0.7 has loaded!", Log.ToString());
        Assert.Contains(Plugin.Harmony.Id, Harmony.GetPatchInfo(typeof(ValuableDirector).GetMethod("SpawnValuable")).Owners);
        Object.DestroyImmediate(Plugin.gameObject);
        Assert.False(Harmony.HasAnyPatches("Lantera.FortnitePirateToken"));
    }

    [Fact]
    public void LoadingRegistersTheTokenBuiltOnTheDiamond()
    {
        Plugin = Host.LoadPlugin();

        Assert.Contains("Registered 'Pirate Shop Token' (template 'Valuable Diamond').", Log.ToString());
        var token = TokenBuilder.Prefab.Prefab;
        Assert.Equal("Pirate Shop Token", TokenBuilder.Prefab.PrefabName);
        Assert.Equal(new[] { "base", "spike", "gem", "gem_rim" },
            token.GetComponentsInChildren<MeshFilter>(true).Select(f => f.name));
        Assert.Equal(new[] { 0, 1 }, token.GetComponentsInChildren<BoxCollider>(true)
            .Select(b => b.GetComponent<PhysGrabObjectCollider>().colliderID));
        var valuable = token.GetComponent<ValuableObject>();
        Assert.Equal(0f, valuable.valuePreset.valueMax);
        Assert.Equal(100f, valuable.durabilityPreset.durability);
        Assert.Equal("PhysAttribute Medium", valuable.physAttributePreset.name);
        Assert.Equal("PhysAudio - Gem Burger", valuable.audioPreset.name);
        Assert.True(token.GetComponent<PhysGrabObjectImpactDetector>().destroyDisable);
        Assert.NotNull(token.GetComponent<TokenMarker>());
        Assert.NotNull(token.GetComponent<TokenReveal>());
    }

    [Fact]
    public void WithoutTheDiamondALoadedValuableOutsideAnySceneIsTheTemplate()
    {
        Object.DestroyImmediate(Host.Diamond.Prefab);
        Plugin = Host.LoadPlugin();

        Assert.Contains("(template 'Valuable Piano')", Log.ToString());
    }

    [Theory]
    [InlineData("", 1375)]
    [InlineData("Chance = OneIn137500", 137500)]
    [InlineData("Chance = Custom\nCustomOneIn = 5,000", 5000)]
    [InlineData("Chance = Custom\nCustomOneIn = abc", 1375)]
    [InlineData("Chance = Custom\nCustomOneIn = 12345678901", int.MaxValue)]
    public void TheSpawnOddsComeFromTheSettingsFile(string settings, int oneInN)
    {
        string folder = Directory.CreateTempSubdirectory().FullName, before = Directory.GetCurrentDirectory();
        Directory.CreateDirectory(Path.Combine(folder, "BepInEx", "config"));
        File.WriteAllText(Path.Combine(folder, "BepInEx", "config", "Lantera.FortnitePirateToken.cfg"), "[Spawning]\n" + settings + "\n");
        Directory.SetCurrentDirectory(folder);
        try { Plugin = Host.LoadPlugin(); }
        finally { Directory.SetCurrentDirectory(before); }

        Assert.Equal(oneInN, FortnitePirateTokenPlugin.OneInN);
    }
}

public class GiveUpTests : PluginRun
{
    public GiveUpTests() : base(content: false) { }

    [Fact]
    public void WithNoTemplateItRetriesEachFrameThenGivesUpAfter1200()
    {
        for (int frame = 1; frame < 1200; frame++) EngineLoop.Frame();
        Assert.DoesNotContain("Gave up", Log.ToString());

        EngineLoop.Frame();
        Assert.Contains("Gave up registering 'Pirate Shop Token'", Log.ToString());
        new Host();
        EngineLoop.Frame();
        Assert.DoesNotContain("Registered", Log.ToString());
    }
}
