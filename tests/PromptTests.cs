/*
 * Runs commands through Host with saved prefs seeded beforehand, then reads the printed output to
 * check when the rate dialog, the news dialog and the ads appear. Host.Screen picks a numbered
 * look from the output, and Host.Pref reads a value saved by the run.
 */
using Xunit;

public class PromptTests
{
    [Fact]
    public void RateDialogOpensOnTheTenthPullAndFiveStarsOpenTheStorePage()
    {
        var host = new Host();
        // Nine earlier pulls make this drag the tenth, which opens the rate dialog. Five stars
        // open the store page and save rated as 1, and the dialog is gone by the second look.
        host.Prefs("\"pullCount\":9");
        var output = host.Run("drag Flap 0 -2", "look", "tap Star5", "tap RateButton", "look");
        Assert.EndsWith("dialog Rate", Host.Screen(output, 1));
        Assert.Contains("App/Rate: 5", output);
        Assert.Contains("OpenURL: market://details?id=com.example.thetalkingshell", output);
        Assert.DoesNotContain("dialog", Host.Screen(output, 2));
        Assert.Equal("1", host.Pref("rated"));

        var lower = new Host();
        // Nineteen earlier pulls also reach the dialog. Two stars report the rating without
        // opening any page.
        lower.Prefs("\"pullCount\":19");
        output = lower.Run("drag Flap 0 -2", "tap Star2", "tap RateButton");
        Assert.Contains("App/Rate: 2", output);
        Assert.DoesNotContain("OpenURL", output);
    }

    [Fact]
    public void RatedPlayersAndOtherPullsGetNoRateDialog()
    {
        var rated = new Host();
        rated.Prefs("\"pullCount\":9,\"rated\":1");
        Assert.DoesNotContain("dialog Rate", Host.Screen(rated.Run("drag Flap 0 -2", "look")));
        var other = new Host();
        // Ten earlier pulls make this drag the eleventh, which gets no dialog.
        other.Prefs("\"pullCount\":10");
        Assert.DoesNotContain("dialog Rate", Host.Screen(other.Run("drag Flap 0 -2", "look")));
    }

    [Fact]
    public void NewsShowsOnceAfterEnoughPullsOnlyToPlayersWhoBoughtNothing()
    {
        var host = new Host();
        // A saved count of 101 shows the news at the first look only. 100 shows nothing and saves
        // no marker.
        host.Prefs("\"pullCount\":101");
        Assert.EndsWith("dialog News", Host.Screen(host.Run("look")));
        Assert.DoesNotContain("dialog News", Host.Screen(host.Run("look")));

        var buyer = new Host();
        // A buyer skips the news, but it is still marked as handled in news_custom_bundles.
        buyer.Prefs("\"pullCount\":101,\"purchasedBundles\":1");
        Assert.DoesNotContain("dialog News", Host.Screen(buyer.Run("look")));
        Assert.Equal("1", buyer.Pref("news_custom_bundles"));

        var early = new Host();
        early.Prefs("\"pullCount\":100");
        Assert.DoesNotContain("dialog News", Host.Screen(early.Run("look")));
        Assert.Null(early.Pref("news_custom_bundles"));
    }

    [Fact]
    public void BannerAndInterstitialShowForPlayersWhoBoughtNothing()
    {
        var host = new Host();
        host.Prefs("\"pullCount\":2");
        // The label sits at -5.8 before the banner and at -4.8 once it shows, so the layout moves
        // up for it. After the pull no interstitial shows before the next look.
        var output = host.Run("look", "wait 3.5", "look", "drag Flap 0 -2", "wait 0.5", "look", "wait 4.5");
        Assert.Contains("text SettingsButtonLabel (0.0, -5.8): Settings", Host.Screen(output, 1));
        Assert.Contains("ReceivedAdEvent", output);
        Assert.Contains("Screen: Banner", output);
        Assert.Contains("text SettingsButtonLabel (0.0, -4.8): Settings", Host.Screen(output, 2));
        var pulled = output.Substring(output.IndexOf("> drag"));
        Assert.DoesNotContain("interstitial shows", pulled.Substring(0, pulled.IndexOf("> look")));
        // Each search starts where the last match was found, so the lines must appear in exactly
        // this order.
        var order = new[] { "Talking/Text", "Chartboost: interstitial shows", "Screen: Interstitial", "Screen: Main", "Ads/Cache Interstitial", "didCacheInterstitialEvent: None" };
        var position = 0;
        foreach (var line in order)
        {
            position = pulled.IndexOf(line, position);
            Assert.True(position >= 0, line + " in order");
        }

        var buyer = new Host();
        buyer.Prefs("\"pullCount\":2,\"purchasedBundles\":1");
        // A buyer gets neither ad, and the label stays at -5.8.
        output = buyer.Run("wait 3.5", "drag Flap 0 -2", "wait 3", "look");
        Assert.DoesNotContain("show AdMob", output);
        Assert.DoesNotContain("interstitial shows", output);
        Assert.Contains("text SettingsButtonLabel (0.0, -5.8): Settings", Host.Screen(output));
    }
}
