using Tiny;
using Xunit;

public class JsonTests
{
    [Fact]
    public void BundleIsStoredAndLoadedTheWayBundleManagerDoes()
    {
        var bundle = new Bundle("Custom0", "En", "Shells", true) { items = new List<string> { "Yes", "No" } };
        var loaded = Json.Decode<Bundle>(Json.Encode(bundle, false));
        Assert.Equal("Custom0;Shells;En;2;custom", loaded.ToString());
        Assert.Equal(bundle.items, loaded.items);

        var request = Json.Encode(new BundleRequest(bundle, "salt"));
        Assert.Contains("\"bundle\":{\"id\":\"Custom0\"", request);
        Assert.Contains("\"seal\":\"", request);
        Assert.Contains("\"zulu\":\"", request);
    }

    [Fact]
    public void ServerAnswersDecodeIntoResults()
    {
        var answer = Json.Decode<JSONResult<Bundle>>("{\"payload\":{\"id\":\"DefaultNeutral\",\"language\":\"En\",\"items\":[\"Maybe.\"]},\"alert\":null}");
        Assert.Equal("DefaultNeutral;;En;1;default", answer.payload.ToString());
        Assert.Null(answer.errorCode);

        var error = Json.Decode<JSONResult<Bundle>>("{\"payload\":null,\"alert\":{\"show\":true,\"title\":\"Unknown bundle\",\"message\":\"none\"},\"errorCode\":3}");
        Assert.Null(error.payload);
        Assert.Equal(3, error.errorCode);
        Assert.True(error.alert.show);
        Assert.Equal("Unknown bundle", error.alert.title);
    }
}

public class ManagedCacheTests
{
    [Fact]
    public void ExpiredEntryIsGone()
    {
        var cache = new ManagedCache<string>(10, 0.05, CleanupStrategy.CLEANUP_BY_LAST_ADDED);
        cache["a"] = "x";
        Assert.True(cache.ContainsKey("a"));
        Thread.Sleep(100);
        Assert.False(cache.ContainsKey("a"));
        Assert.Null(cache["a"]);
    }

    [Theory]
    [InlineData(CleanupStrategy.CLEANUP_BY_LAST_ACCESS, "b")]
    [InlineData(CleanupStrategy.CLEANUP_BY_LAST_ADDED, "a")]
    [InlineData(CleanupStrategy.CLEANUP_BY_REMAINING_TTL, "a")]
    [InlineData(CleanupStrategy.CLEANUP_BY_ACCESS_COUNT, "c")]
    public void FullCacheDropsTheEntryItsStrategyNames(CleanupStrategy strategy, string dropped)
    {
        var cache = new ManagedCache<string>(3, 60, strategy);
        foreach (var key in new[] { "a", "b", "c" })
        {
            cache[key] = key;
            Thread.Sleep(2);
        }
        var read = string.Empty;
        foreach (var key in "bbaac")
        {
            read += cache[key.ToString()];
            Thread.Sleep(2);
        }
        cache["d"] = "d";
        Assert.Equal("bbaac", read);
        Assert.Equal(new[] { "a", "b", "c", "d" }.Where(k => k != dropped), new[] { "a", "b", "c", "d" }.Where(cache.ContainsKey));
    }
}
