using UnityEngine;
using Xunit;

/// <summary>
/// In-process runs of the scripts share the engine's one scene, so they run one after another, in
/// a fresh data folder, with the code's base URLs on a closed loopback port.
/// </summary>
[CollectionDefinition("engine")]
public class EngineCollection : ICollectionFixture<EngineCollection>
{
    public EngineCollection()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", new Host().data);
        Environment.SetEnvironmentVariable("WWW_URL_MAP", new Host().environment["WWW_URL_MAP"]);
        UnityEngine.Application.bundleIdentifier = BundleInfo.bundleIdentifier;
    }

    public static void Frames(float seconds)
    {
        for (var i = 0; i < Math.Round(seconds * 60); i++) Engine.Frame(1 / 60f);
    }
}

[Collection("engine")]
public class ScriptsInTheEngineTests
{
    [Fact]
    public void DelayedActionRunsAfterItsDelay()
    {
        Engine.Load(() => new GameObject("Camera", typeof(FPSCounter)));
        var ran = false;
        Toolkit.InvokeDelayedAction(0.5f, () => ran = true);
        EngineCollection.Frames(0.4f);
        Assert.False(ran);
        EngineCollection.Frames(0.2f);
        Assert.True(ran);
    }

    [Fact]
    public void SingeltonFindsTheInstanceInTheScene()
    {
        RateController rate = null;
        Engine.Load(() =>
        {
            var dialog = new GameObject("Rate", typeof(RateController));
            dialog.transform.parent = new GameObject("Dialogs").transform;
            dialog.SetActive(false);
            rate = dialog.GetComponent<RateController>();
        });
        Assert.Same(rate, RateController.Instance);
    }

    [Fact]
    public void BroadcastAllReachesAPrivateHandler()
    {
        GameObject dialog = null;
        Engine.Load(() =>
        {
            new GameObject("RateManager", typeof(RateManager)).GetComponent<RateManager>().ratePullCount = 1;
            dialog = new GameObject("Rate", typeof(BoxCollider2D), typeof(Tiny.UIDialog), typeof(RateController));
            dialog.transform.parent = new GameObject("Dialogs").transform;
            dialog.SetActive(false);
        });
        RateManager.rated = false;
        Toolkit.BroadcastAll("OnPulled");
        Assert.True(dialog.activeSelf);
    }
}
