using System.Linq;
using FortnitePirateToken.Runtime;
using Photon.Pun;
using UnityEngine;
using Xunit;

public class ExtractionTests : PluginRun
{
    public ExtractionTests() => CustomOdds("1");

    private void FillHaul(params GameObject[] haul)
    {
        Host.Round.dollarHaulList.Clear();
        Host.Round.dollarHaulList.AddRange(haul);
    }

    private GameObject Plain() => Object.Instantiate(Host.Diamond.Prefab, null);

    [Fact]
    public void TheHostBanksOneFreeShopPerExtractedTokenAndAClientNone()
    {
        var tokens = Host.SetupLevel(3);
        FillHaul(tokens[0], Plain(), tokens[1]);
        Host.Extraction.DestroyAllPhysObjectsInHaulList();
        Assert.Equal(2, Host.BankedFreeShops);

        PhotonNetwork.InRoom = true;
        FillHaul(tokens[2]);
        Host.Extraction.DestroyAllPhysObjectsInHaulList();
        Assert.Equal(2, Host.BankedFreeShops);
    }

    [Fact]
    public void ExtractingTheHeadOfTheHaulCountsOnlyATokenThatLeftIt()
    {
        var token = Host.SetupLevel(1)[0];
        FillHaul(Plain(), token);
        Host.Extraction.DestroyTheFirstPhysObjectsInHaulList();
        Assert.Equal(0, Host.BankedFreeShops);

        FillHaul(token, token);
        Host.Extraction.DestroyTheFirstPhysObjectsInHaulList();
        Assert.Equal(0, Host.BankedFreeShops);

        Host.Extraction.DestroyTheFirstPhysObjectsInHaulList();
        Assert.Equal(1, Host.BankedFreeShops);
    }
}

public class FreeShopTests : PluginRun
{
    public FreeShopTests() => Host.Stats.runStats["pirateTokenFreeShops"] = 1;

    [Fact]
    public void AShopSpendsOneCreditHoweverOftenItIsSetUpAndANonShopLevelResetsIt()
    {
        var (item, _) = Host.EnterShop();
        Host.Shop.ShopInitialize(Host.Shop.shopItems);
        Assert.True(FreeShop.Active);
        Assert.Equal(0, Host.BankedFreeShops);
        Assert.Equal(0, item.value);

        Host.SetupLevel(0);
        Assert.False(FreeShop.Active);
        (item, _) = Host.EnterShop();
        Assert.False(FreeShop.Active);
        Assert.Equal(10, item.value);
    }

    [Fact]
    public void AFreePriceGoesToTheOthersOnlyInMultiplayerWithANetworkId()
    {
        var (item, _) = Host.EnterShop();
        Assert.Empty(item.photonView.sent);

        PhotonNetwork.InRoom = PhotonNetwork.IsMasterClient = true;
        item.GetValue();
        Assert.Empty(item.photonView.sent);
        item.photonView.ViewID = 5;
        item.GetValue();

        var sent = Assert.Single(item.photonView.sent);
        Assert.Equal(("GetValueRPC", RpcTarget.Others, 0), (sent.method, sent.target, (int)sent.parameters[0]));
        Assert.Equal(0, Host.Shop.totalCost);
    }

    [Fact]
    public void ARerollIsFreeInAFreeShopAndOtherwiseCostsFivePlusFivePerReroll()
    {
        var (_, stand) = Host.EnterShop();
        stand.rerollCount = 3;
        Assert.Equal(0, stand.Reroll());

        Host.SetupLevel(0);
        (_, stand) = Host.EnterShop();
        stand.rerollCount = 3;
        Assert.Equal(20, stand.Reroll());
    }

    [Theory]
    [InlineData("LoadGame")]
    [InlineData("SaveFileCreate")]
    [InlineData("SaveFileDelete")]
    [InlineData("ResetAllStats")]
    public void EverySaveCallDropsTheBankedShopsAndTheShopState(string call)
    {
        Host.EnterShop();
        Host.Stats.runStats["pirateTokenFreeShops"] = 2;
        var method = typeof(StatsManager).GetMethod(call);
        method.Invoke(Host.Stats, method.GetParameters().Select(_ => (object)"save 1").ToArray());

        Assert.Equal(0, Host.BankedFreeShops);
        Assert.False(Host.Stats.runStats.ContainsKey("pirateTokenShopState"));
    }
}
