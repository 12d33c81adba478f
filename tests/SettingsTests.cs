/*
 * Drives a Host through scripted taps, typing and waits, then checks its echoed log, its screen
 * dumps and its stored preferences. The tests cover the settings dialog: switching the language
 * and disabling bundles, creating and editing custom bundles, previewing an answer, and buying.
 * One Host keeps its preferences between Run calls, so later runs see what earlier runs saved.
 * Screen with an index picks the dump made by that "look", counting from 1, and After cuts the log
 * at the echo of a command.
 */
using Xunit;

public class SettingsTests
{
    /// <summary>
    /// A stored custom bundle with three answers, in the same JSON shape the creation test later
    /// reads back from Custom0_en; its item #2 is "Low tide".
    /// </summary>
    const string SAVED_BUNDLE = "\"Custom0_en\":\"{\\\"id\\\":\\\"Custom0\\\",\\\"name\\\":\\\"Shells\\\",\\\"language\\\":\\\"En\\\",\\\"custom\\\":true,\\\"items\\\":[\\\"Hello sea\\\",\\\"Deep blue\\\",\\\"Low tide\\\"]}\"";

    /// <summary>
    /// Takes the first echo of the command, so the result covers that command and everything after
    /// it. If the command never ran, IndexOf returns -1 and Substring throws.
    /// </summary>
    static string After(string output, string command) => output.Substring(output.IndexOf("> " + command + "\n"));

    [Fact]
    public void SwitchedLanguageBundleAndMusicReloadOnCloseAndAreKept()
    {
        var host = new Host();
        // Mute is tapped before the dialog opens, so the mute must be logged and stored apart from
        // the settings. German and the disabled DefaultNegative only take effect when the dialog
        // closes.
        var output = host.Run("tap MuteButton", "tap SettingsButton", "tap LanguageDe", "tap DefaultNegative", "look", "tap CloseSettings");
        var screen = Host.Screen(output);
        Assert.Contains("text LanguageDeTooltip", screen);
        Assert.DoesNotContain("LanguageEnTooltip", screen);
        Assert.DoesNotContain("DefaultNegativeTooltip", screen);
        Assert.Contains("\nMute\n", output);
        var closed = After(output, "tap CloseSettings");
        // Closing asks for updates only for the bundles still enabled, and only in the new
        // language.
        Assert.Contains("Download Bundle Update: DefaultPositive;de", closed);
        Assert.DoesNotContain("DefaultNegative;de", closed);
        Assert.Contains("loaded 0 bundles", closed);

        // A second Run on the same Host must read back the language and the disabled list saved by
        // the first run.
        output = host.Run("tap SettingsButton", "look", "tap CloseSettings");
        Assert.Contains("loaded language: De", output);
        Assert.Contains("disabled bundles: DefaultNegative", output);
        Assert.Contains("text LanguageDeTooltip", Host.Screen(output));
        Assert.DoesNotContain("DefaultNegativeTooltip", Host.Screen(output));
        Assert.Equal("1", host.Pref("mute"));
        // Closing with nothing changed must not reload any bundle.
        Assert.DoesNotContain("loaded", After(output, "tap CloseSettings"));

        using (var server = new Server())
        {
            // Points all three base addresses at the live server, so the Italian download
            // succeeds.
            host.Map(server.port, server.port, server.port);
            // The one-second wait lets the download finish, so the pull afterwards can speak an
            // Italian answer.
            output = host.Run("tap SettingsButton", "tap LanguageIt", "tap CloseSettings", "wait 1", "drag Flap 0 -2");
            Assert.Contains("bundle downloaded: DefaultPositive;Positivo;It;4;default", output);
            Assert.Matches(@"(?m)^Talking/Text: \(It\) (Sì, certamente\.|Ma certo!|Senza dubbio\.|Le stelle dicono di sì\.|Forse\.|Chiedi più tardi\.|Chi lo sa\?|La marea lo dirà\.)$", output);
        }
    }

    [Fact]
    public void CustomBundleIsCreatedWithItsAnswersAndListed()
    {
        var host = new Host();
        // A stored purchase count of 1 unlocks creating a custom bundle; without it the purchase
        // test finds no CreateBundle.
        host.Prefs("\"purchasedBundles\":1");
        // "Ab" has 2 characters, below the minimum of 3, so the first Create is refused. "Shells"
        // then passes, and two answers are added.
        var output = host.Run("tap SettingsButton", "tap AddBundleButton", "tap NameField", "type Ab", "tap CreateButton", "look",
            "tap NameField", "type Shells", "tap CreateButton",
            "tap AddItemButton", "tap AnswerField", "type Hello sea", "tap SaveAnswerButton",
            "tap AddItemButton", "tap AnswerField", "type Deep blue", "tap SaveAnswerButton",
            "tap SaveBundleButton", "wait 0.5", "look");
        var refused = Host.Screen(output, 1);
        Assert.Contains("text NameFieldError (0.0, 0.9): The name needs at least 3 characters", refused);
        Assert.EndsWith("dialog CreateBundle", refused);
        // The stored-bundle line reads id;name;language;answer count;kind, so 2 here counts the
        // two saved answers.
        Assert.Contains("stored bundle: Custom0;Shells;En;2;custom", output);
        var settings = Host.Screen(output, 2);
        Assert.Contains("text CustomBundleName (-0.8, -1.3): Shells", settings);
        Assert.Contains("text EditBundleButtonLabel (-0.8, -1.8): Edit", settings);
        Assert.EndsWith("dialog Settings", settings);
        Assert.Contains("\"items\":[\"Hello sea\",\"Deep blue\"]", host.Pref("Custom0_en"));
    }

    [Fact]
    public void AnswersAreSelectedRemovedAndTheBundleRenamedAndDeletedAfterConfirmation()
    {
        var host = new Host();
        host.Prefs("\"purchasedBundles\":1", SAVED_BUNDLE);
        // Item numbers start at 0, so "Item #2" selects "Low tide". The delete box is seen twice:
        // NO keeps the edit dialog, and the second attempt is confirmed.
        var output = host.Run("tap SettingsButton", "tap EditBundleButton", "tap Item #2", "look", "tap RemoveItemButton",
            "tap RenameBundleButton", "tap NameField", "type Pearls", "tap RenameButton", "look", "tap SaveBundleButton",
            "tap EditBundleButton", "tap DeleteBundleButton", "look", "tap Cancel", "look", "tap DeleteBundleButton", "tap Confirm", "wait 0.5", "look");
        var selected = Host.Screen(output, 1);
        Assert.Contains("text RemoveItemButtonLabel (1.4, 2.6): Remove", selected);
        // The Remove button is drawn only beside the selected row.
        Assert.DoesNotContain("RemoveItemButtonLabel (1.4, 4.2)", selected);
        var renamed = Host.Screen(output, 2);
        Assert.Contains("text EditTitle (0.0, 5.2): Pearls", renamed);
        Assert.Contains("text ItemText (-0.8, 3.4): Deep blue", renamed);
        Assert.DoesNotContain("Low tide", renamed);
        Assert.Contains("stored bundle: Custom0;Pearls;En;2;custom", output);
        var box = Host.Screen(output, 3);
        Assert.Contains("text MessageTitle (0.0, 1.4): Delete Bundle", box);
        Assert.Contains("text ConfirmLabel (-1.4, -1.2): YES", box);
        Assert.Contains("text CancelLabel (1.4, -1.2): NO", box);
        Assert.EndsWith("dialog EditBundle", Host.Screen(output, 4));
        var deleted = Host.Screen(output, 5);
        Assert.DoesNotContain("CustomBundleName", deleted);
        Assert.EndsWith("dialog Settings", deleted);
        // The check runs after quit, so it sees what was stored once the app ended.
        host.Run("quit");
        Assert.Null(host.Pref("Custom0_en"));
    }

    [Fact]
    public void PreviewedAnswerIsSpokenOnceItsClipIsFetched()
    {
        using (var server = new Server())
        {
            var host = new Host(server.port);
            host.Prefs("\"purchasedBundles\":1", SAVED_BUNDLE);
            // The preview fetches the answer's clip, and the wait lets it download before the
            // answer is spoken.
            var output = host.Run("tap SettingsButton", "tap EditBundleButton", "tap Item #0", "tap PreviewItemButton", "wait 0.3", "look");
            Assert.Contains("Download Custom Clip: Hello sea", output);
            Assert.Contains("Talking/Text: (En) Hello sea", output);
            Assert.Matches(@"text AnswerText \(0\.0, 2\.5\) alpha 0\.\d+: Hello sea", Host.Screen(output));
            // The clip is cached under speech/custom/en and named by Text.Hash of the answer text.
            Assert.True(File.Exists(Path.Combine(host.data, "speech", "custom", "en", Text.Hash("Hello sea") + ".mp3")));
        }
    }

    [Fact]
    public void PurchaseShowsThePriceAndARefusedPurchaseAddsNothing()
    {
        var host = new Host();
        // Confirm starts the purchase, and the purchase fails, so nothing may be stored or
        // unlocked.
        var output = host.Run("tap SettingsButton", "tap PurchaseButton", "look", "tap Confirm", "wait 0.5", "look");
        var box = Host.Screen(output, 1);
        Assert.Contains("text MessageTitle (0.0, 1.4): Custom Bundle", box);
        Assert.Contains("text ConfirmLabel (-1.4, -1.2): EUR 0.99", box);
        Assert.Contains("text CancelLabel (1.4, -1.2): CANCEL", box);
        Assert.Contains("Purchase/Purchase Fail: custom_bundle_0", output);
        var settings = Host.Screen(output, 2);
        Assert.Contains("text PurchaseButtonLabel", settings);
        Assert.DoesNotContain("CreateBundle", settings);
        Assert.Null(host.Pref("purchasedBundles"));

        var offline = new Host();
        // With DEVICE_OFFLINE set, the store is unavailable: the box shows an error with a single
        // OK instead of a price.
        offline.environment["DEVICE_OFFLINE"] = "1";
        box = Host.Screen(offline.Run("tap SettingsButton", "tap PurchaseButton", "look"));
        Assert.Contains("text MessageTitle (0.0, 1.4): Error", box);
        Assert.Contains("text MessageText (0.0, 0.4): The store is not available right now", box);
        Assert.Contains("text ConfirmLabel (-1.4, -1.2): OK", box);
        Assert.DoesNotContain("CancelLabel", box);
    }
}
