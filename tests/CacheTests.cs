/*
 * Checks ManagedCache's two limits. An entry read after its time to live reads as absent and null.
 * A full cache set to drop by remaining time evicts the entry closest to expiry when a new key
 * arrives.
 */
using Xunit;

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

    [Fact]
    public void FullCacheDropsTheEntryWithTheLeastTimeLeft()
    {
        var cache = new ManagedCache<string>(3, 60, CleanupStrategy.CLEANUP_BY_REMAINING_TTL);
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
        // A fourth key in a cache of three forces one eviction. Reading "a" twice does not save
        // it, so reads do not extend an entry's time.
        cache["d"] = "d";
        Assert.Equal("bbaac", read);
        Assert.Equal(new[] { "b", "c", "d" }, new[] { "a", "b", "c", "d" }.Where(cache.ContainsKey));
    }
}
