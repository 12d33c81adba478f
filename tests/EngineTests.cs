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
