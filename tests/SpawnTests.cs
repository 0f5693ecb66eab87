/*
 * Checks, through the PluginRun host, how the odds setting turns spawned valuables into the Pirate
 * Shop Token.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using FortnitePirateToken.Runtime;
using Xunit;

public class SpawnTests : PluginRun
{
    [Fact]
    public void AtOddsOfOneEveryValuableIsTheToken()
    {
        CustomOdds("1");

        var spawned = Host.SetupLevel(10);

        Assert.Equal(10, spawned.Count(IsToken));
        // Each token spawn writes one log line, so the message count must match the ten tokens.
        Assert.Equal(10, Regex.Matches(Log.ToString(), "A Pirate Shop Token spawned!").Count);
    }

    [Fact]
    public void ATokenPickedBeforeTheRollBecomesAnotherBigValuableUnlessThereIsNone()
    {
        CustomOdds("999999999");
        var director = Host.Director;

        director.bigValuables = new List<PrefabRef> { TokenBuilder.Prefab, Host.BigValuables[0] };
        // With another big valuable listed, the requested token is swapped for it, giving the
        // piano.
        director.SpawnValuable(TokenBuilder.Prefab);
        director.bigValuables = new List<PrefabRef> { TokenBuilder.Prefab };
        // With only the token listed, there is nothing to swap to, so the token spawns itself.
        director.SpawnValuable(TokenBuilder.Prefab);

        Assert.Equal(new[] { "Valuable Piano(Clone)", "Pirate Shop Token(Clone)" }, director.spawned.Select(go => go.name));
    }
}
