using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RevealTests : PluginRun
{
    private readonly GameObject _token;

    public RevealTests()
    {
        CustomOdds("1");
        _token = Host.SetupLevel(1)[0];
    }

    private static CanvasGroup Overlay => Resources.FindObjectsOfTypeAll<CanvasGroup>().SingleOrDefault();
    private static RectTransform Picture => (RectTransform)Overlay.GetComponentsInChildren<RawImage>()[0].transform;

    private void Grab()
    {
        _token.GetComponent<PhysGrabObject>().grabbedLocal = true;
        EngineLoop.Frame();
    }

    [Fact]
    public void TheFirstGrabPlaysTheFramesAndTheSoundThenFadesOut()
    {
        Grab();
        var sound = Overlay.GetComponent<AudioSource>();
        Assert.Equal(1f, Overlay.alpha);
        Assert.True(sound.isPlaying);
        Assert.Equal("found", sound.clip.name);
        Assert.Equal((0f, 0f), (Picture.anchorMin.x, Picture.anchorMin.y));

        EngineLoop.Frame(0.3f);
        Assert.Equal(660f / 1920f, Picture.anchorMin.x, 4);
        EngineLoop.Frame(0.3f);
        Assert.Equal(100f / 1920f, Picture.anchorMin.x, 4);
        Assert.Equal(1f - 350f / 1080f, Picture.anchorMin.y, 4);

        EngineLoop.Frame(9.65f);
        Assert.Equal(0.5f, Overlay.alpha, 2);
        EngineLoop.Frame(0.3f);
        Assert.Equal(0f, Overlay.alpha);
        Assert.False(sound.isPlaying);

        _token.GetComponent<PhysGrabObject>().grabbedLocal = false;
        EngineLoop.Frame();
        Grab();
        Assert.Equal(0f, Overlay.alpha);
    }

    [Fact]
    public void InMultiplayerAGrabReachesTheAnimationOnlyThroughTheMasterClient()
    {
        PhotonNetwork.InRoom = true;
        var view = _token.GetComponent<PhotonView>();
        view.ViewID = 7;

        Grab();
        Assert.Null(Overlay);
        Assert.Equal(("RequestFoundRPC", RpcTarget.MasterClient), (view.sent[0].method, view.sent[0].target));

        PhotonNetwork.IsMasterClient = true;
        view.RPC("RequestFoundRPC", RpcTarget.MasterClient);
        Assert.Equal(1f, Overlay.alpha);
        view.RPC("RequestFoundRPC", RpcTarget.MasterClient);
        Assert.Equal(1, view.sent.Count(s => s.method == "PlayFoundRPC" && s.target == RpcTarget.All));
    }
}
