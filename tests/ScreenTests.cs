/*
 * Checks what the host prints for language detection, dialog and text-field input, and text
 * effects. Each check reads a numbered look from the output through Host.Screen.
 */
using Xunit;

public class ScreenTests
{
    [Fact]
    public void TextsAreLocalizedForTheDetectedLanguage()
    {
        var host = new Host();
        host.Prefs("\"pullCount\":101");
        // The German locale in LC_ALL sets German as the detected language. The news dialog shown
        // for 101 pulls is in German too, and Escape closes it before Settings opens.
        host.environment["LC_ALL"] = "de_DE.UTF-8";
        var output = host.Run("look", "key Escape", "tap SettingsButton", "look");
        Assert.Contains("auto detected language: De", output);
        Assert.Contains("OnLanguageSwitch: German", output);
        var start = Host.Screen(output, 1);
        Assert.Contains("text InstructionsText (0.0, 4.5): Zieh an der Lasche und lass los!", start);
        Assert.Contains("text NewsTitle (0.0, 3.0): Neuigkeiten", start);
        var settings = Host.Screen(output, 2);
        Assert.Contains("text SettingsTitle (0.0, 5.2): Einstellungen", settings);
        Assert.Contains("text LanguageDeTooltip (-2.4, 3.3): Deutsch", settings);
    }

    [Fact]
    public void DialogsActionsAndTheTextFieldAnswerTouchesAndKeys()
    {
        var host = new Host();
        host.Prefs("\"purchasedBundles\":1,\"pullCount\":5");
        // Escape and a second tap on the settings button both close the dialog, and the closing
        // tap is logged as a click outside.
        var output = host.Run("tap SettingsButton", "key Escape", "look", "tap SettingsButton", "tap SettingsButton", "look",
            "tap MuteButton", "tap SettingsButton", "tap AddBundleButton", "look", "tap NameField", "wait 0.2", "look",
            "type abcdefghijklmnopqrstuvwxyz", "look", "key Escape", "tap Version", "look", "tap ResetButton", "look");
        Assert.DoesNotContain("dialog", Host.Screen(output, 1));
        Assert.Contains("clicked outside: Settings", output);
        Assert.DoesNotContain("dialog", Host.Screen(output, 2));
        Assert.Contains("\nMute\n", output);
        // Before focus only the hint shows. After focus the text line carries a coloured cursor,
        // and of the 26 letters typed only the first 20 are kept.
        var empty = Host.Screen(output, 3);
        Assert.Contains("text NameFieldHint (0.0, 1.5): Name of the bundle", empty);
        Assert.DoesNotContain("NameFieldText", empty);
        Assert.EndsWith("dialog CreateBundle", empty);
        Assert.Contains("text NameFieldText (0.0, 1.5): <color=#", Host.Screen(output, 4));
        Assert.Contains("▏</color>", Host.Screen(output, 4));
        var typed = Host.Screen(output, 5);
        Assert.Contains("text NameFieldText (0.0, 1.5): abcdefghijklmnopqrst\n", typed);
        Assert.DoesNotContain("NameFieldHint", typed);
        // Escape returns from CreateBundle to Settings, where tapping Version reveals Reset. Reset
        // sets the pull count to 0 and clears purchasedBundles.
        var debug = Host.Screen(output, 6);
        Assert.Contains("text ResetButtonLabel (0.0, -4.0): Reset", debug);
        Assert.EndsWith("dialog Settings", debug);
        var reset = output.Substring(output.IndexOf("> tap ResetButton"));
        Assert.Contains("pull count = 0", reset);
        Assert.Contains("text InstructionsText (0.0, 4.5): Pull the flap and let go!", Host.Screen(output, 7));
        Assert.Null(host.Pref("purchasedBundles"));
    }

    [Fact]
    public void TextHelpersFadeTypeWrapAndShadowTheirTexts()
    {
        var host = new Host();
        host.Prefs("\"pullCount\":101");
        // The news text starts fully transparent, already wrapped and hyphenated, and shows fully
        // 2 seconds later. At 0.3 seconds the answer's alpha is between 0.10 and 0.99. By 1.3
        // seconds it is opaque and the instructions are gone.
        var output = host.Run("look", "wait 2", "look", "key Escape", "drag Flap 0 -2", "wait 0.3", "look", "wait 1", "look", "tap SettingsButton", "look");
        Assert.Contains("text NewsText (0.0, 1.5): <color=#0000>Teach the shell your own\\nanswers: custom bundles\\nare waiting in the sett-\\nings.</color>", Host.Screen(output, 1));
        Assert.Contains("text NewsText (0.0, 1.5): Teach the shell your own\\nanswers: custom bundles\\nare waiting in the sett-\\nings.\n", Host.Screen(output, 2));
        Assert.Matches(@"text AnswerText \(0\.0, 2\.5\) alpha 0\.[1-9]\d: \.\.\.", Host.Screen(output, 3));
        Assert.Contains("text AnswerText (0.0, 2.5): ...", Host.Screen(output, 4));
        Assert.DoesNotContain("InstructionsText", Host.Screen(output, 4));
        var settings = Host.Screen(output, 5);
        // The version label has an effect copy at the same position with the same text.
        Assert.Contains("text Version (0.0, -3.0): v 2.21", settings);
        Assert.Contains("text TextEffect (0.0, -3.0): v 2.21", settings);
    }
}
