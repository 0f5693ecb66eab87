using System;
using System.IO;
using FortnitePirateToken;
using Photon.Pun;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the game: the host's content and managers, the plugin loaded as the loader does and
/// its log captured. Dispose destroys everything, which unloads the plugin and its patches.
/// </summary>
public abstract class PluginRun : IDisposable
{
    private readonly TextWriter _console = Console.Out;
    protected readonly StringWriter Log = new StringWriter();
    protected readonly Host Host;
    protected FortnitePirateTokenPlugin Plugin;

    protected PluginRun(bool content = true, bool load = true)
    {
        Console.SetOut(Log);
        if (content) Host = new Host();
        if (load) Plugin = Host.LoadPlugin();
    }

    /// <summary>Each valuable spawned from now on becomes the token with odds of 1 in <paramref name="oneIn" />.</summary>
    protected static void CustomOdds(string oneIn)
    {
        FortnitePirateTokenPlugin.Chance.Value = FortnitePirateTokenPlugin.SpawnChance.Custom;
        FortnitePirateTokenPlugin.CustomOneIn.Value = oneIn;
    }

    protected static bool IsToken(GameObject go) => go.name == "Pirate Shop Token(Clone)";

    public void Dispose()
    {
        EngineLoop.Reset();
        PhotonNetwork.InRoom = PhotonNetwork.IsMasterClient = false;
        SemiFunc.levelIsShop = false;
        Console.SetOut(_console);
    }
}
