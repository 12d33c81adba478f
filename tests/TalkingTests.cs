/*
 * Checks pulling the flap, fetching bundles and clips from the server, and failing requests,
 * through the Host's echoed log and stored files. A Host with no server port has no working
 * address, and DEVICE_OFFLINE cuts the network entirely. The later pulls must be served from what
 * the first run cached.
 */
using Xunit;

public class TalkingTests
{
    /// <summary>
    /// The twelve answers the test server hands out; the second run must report loading exactly 12
    /// entries.
    /// </summary>
    static readonly string[] serverAnswers = { "Yes, definitely.", "Of course!", "Without a doubt.", "The stars say yes.", "Maybe.", "Ask again later.", "Who knows?", "The tide will tell.", "No.", "Certainly not.", "Forget it.", "The sea says no." };

    [Fact]
    public void PullWithNothingCachedSaysTheFallbackAndTheCountIsKept()
    {
        var host = new Host();
        // Looks before and after the pull, so the instructions and then the fading fallback answer
        // can be checked.
        var output = host.Run("look", "drag Flap 0 -2", "wait 0.3", "look");
        Assert.Contains("text InstructionsText (0.0, 4.5): Pull the flap and let go!", Host.Screen(output, 1));
        Assert.Contains("Talking/Fallback", output);
        var screen = Host.Screen(output, 2);
        Assert.Matches(@"text AnswerText \(0\.0, 2\.5\) alpha 0\.[1-9]\d: \.\.\.", screen);
        Assert.Matches(@"text InstructionsText \(0\.0, 4\.5\) alpha 0\.[0-8]\d", screen);

        // The pull count is reported on quit, after the single drag.
        Assert.Contains("pull count = 1", host.Run("quit"));
    }

    [Fact]
    public void BundlesAreFetchedAndClipsCachedThenLoadedFromTheCache()
    {
        using (var server = new Server())
        {
            var host = new Host(server.port);
            var first = host.Run("wait 1");
            foreach (var id in new[] { "DefaultPositive", "DefaultNeutral", "DefaultNegative" }) Assert.Contains("bundle downloaded: " + id + ";", first);
            var clips = Directory.GetFiles(Path.Combine(host.data, "speech", "default", "en")).Length;
            // The number of cached clips varies by one, so the next run is checked against the
            // count counted here.
            Assert.InRange(clips, 10, 11);

            var second = host.Run(Enumerable.Repeat("drag Flap 0 -2", 10).ToArray());
            // Only the log before the first drag shows startup loading, so downloads and updates
            // must be absent there.
            var start = second.Substring(0, second.IndexOf("> drag"));
            Assert.Contains("loaded 12 entries", start);
            Assert.Contains("loaded " + clips + " clips", start);
            Assert.DoesNotContain("downloading remote file", start);
            Assert.DoesNotContain("Download Bundle Update", start);
            Assert.DoesNotContain("Talking/Fallback", second);
            var said = System.Text.RegularExpressions.Regex.Matches(second, @"(?m)^Talking/Text: \(En\) (.*)$").Select(m => m.Groups[1].Value).ToArray();
            var cached = System.Text.RegularExpressions.Regex.Matches(second, @"picking from (\d+) cached entries").Select(m => int.Parse(m.Groups[1].Value)).ToArray();
            Assert.Equal(10, said.Length);
            Assert.All(said, answer => Assert.Contains(answer, serverAnswers));
            // The history keeps the last answers, under half the cached entries; none of them repeats.
            for (var i = 1; i < said.Length; i++) Assert.DoesNotContain(said[i], said.Take(i).TakeLast(cached[i] / 2 - 1));
        }
    }

    [Fact]
    public void FailedRequestMovesToTheNextBaseUrl()
    {
        using (var server = new Server())
        {
            var host = new Host();
            // The first address gets an unused port, so the request fails and moves on to the next
            // address.
            host.Map(Host.FreePort(), server.port, server.port);
            var output = host.Run("wait 0.5");
            Assert.Contains("switched base url --> https://failover1.service.example/MagicShellServer/", output);
            Assert.Contains("bundle downloaded: DefaultPositive;Positive;En;4;default", output);
        }
    }

    [Fact]
    public void AfterTheLastUrlOrOfflineTheRequestEndsInAnErrorAndTheBundleStays()
    {
        const string prepackaged = "\"items\":[\"Maybe.\",\"Ask again later.\",\"Who knows?\"]";
        var host = new Host();
        var output = host.Run("wait 0.5");
        // Without a server, all three addresses fail, and the error code is 1. When offline, the
        // code is 2 and no address is tried.
        Assert.Contains("request failed: https://failover2.service.example/MagicShellServer/", output);
        Assert.Contains("couldn't update bundle: DefaultNeutral\nerror:1", output);
        // The prepackaged neutral answers stay stored after either failure.
        Assert.Contains(prepackaged, host.Pref("DefaultNeutral_en"));

        var offline = new Host();
        offline.environment["DEVICE_OFFLINE"] = "1";
        output = offline.Run("wait 0.5");
        Assert.Contains("Warning: offline", output);
        Assert.Contains("couldn't update bundle: DefaultNeutral\nerror:2", output);
        Assert.DoesNotContain("switched base url", output);
        Assert.Contains(prepackaged, offline.Pref("DefaultNeutral_en"));

        using (var server = new ErrorServer())
        {
            var failing = new Host(server.port);
            output = failing.Run("wait 0.5");
            Assert.Contains("downloading remote file", output);
            Assert.Contains("couldn't load", output);
            // When the server fails the file download, no speech folder may be left behind.
            Assert.False(Directory.Exists(Path.Combine(failing.data, "speech")));
        }
    }

    [Fact]
    public void APullsEventsReachTheAnalyticsPlugin()
    {
        // Ten seconds let the session end, so the pull-count event is the last line logged.
        var output = new Host().Run("drag Flap 0 -2", "wait 10");
        Assert.Contains("GoogleAnalyticsV4 would send session start", output);
        Assert.Contains("GoogleAnalyticsV4 would send screen Main", output);
        // The fallback answer is reported with an empty language.
        Assert.Contains("GoogleAnalyticsV4 would send event Talking/Text: () ... (0)", output);
        Assert.Contains("GoogleAnalyticsV4 would send event App/FPS: 45 - 60 (0)", output);
        Assert.Contains("GoogleAnalyticsV4 would send session end", output);
        Assert.EndsWith("GoogleAnalyticsV4 would send event App/Pull Count: 0 - 10 (0)\n", output);
    }
}
