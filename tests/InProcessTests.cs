/*
 * Drives the loaded scene from inside the test process. It mixes Program.Run commands with direct
 * calls to controllers and static state that the command host cannot reach. Each test calls Load
 * to start from cleared prefs after one settled frame. Tests that change shared statics set them
 * back in finally blocks, so later tests in the engine collection are unaffected. These statics
 * are the store's paid answer, the language and the url map. The last test runs a local server and
 * points the service client at it through the url map.
 */
using Prime31;
using Tiny;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// The example host's scene loaded in this process, for what a test needs to reach inside: the
/// store's paid answer, effects without text, and the helpers that no scene shows.
/// </summary>
[Collection("engine")]
public class InProcessTests
{
    /// <summary>
    /// One frame after loading lets the scene's start-up code run before a test reads or taps
    /// anything.
    /// </summary>
    static void Load()
    {
        PlayerPrefs.DeleteAll();
        Engine.Load(Scene.Build);
        Engine.Frame(1 / 60f);
    }

    /// <summary>
    /// Each line runs through the same command interpreter the host uses, in the given order.
    /// </summary>
    static void Run(params string[] commands)
    {
        foreach (var command in commands) Program.Run(command);
    }

    /// <summary>
    /// Inactive objects are included, and the first match by name is taken. First throws if nothing
    /// matches.
    /// </summary>
    static T Find<T>(string name) where T : Component
    {
        return Toolkit.FindObjectsOfType<T>(true).First(c => c.name == name);
    }

    [Fact]
    public void PaidPurchaseCountsHidesTheBannerAndOpensTheCreateDialog()
    {
        Load();
        // After 3.5 seconds the banner is showing, which the purchase must then hide.
        Run("wait 3.5");
        Assert.True(AdMobController.Instance.IsShowingBanner());
        // With the paid answer on, the purchase completes. It is reset in finally so that a
        // failing step cannot leave later purchases paid.
        IAP.answerPaid = true;
        try
        {
            Run("tap SettingsButton", "tap PurchaseButton", "tap Confirm", "wait 0.5");
        }
        finally
        {
            IAP.answerPaid = false;
        }
        Assert.Equal(1, PurchaseManager.purchasedCustomBundles);
        Assert.False(AdMobController.Instance.IsShowingBanner());
        Assert.Equal("CreateBundle", UIDialog.TopDialog.name);
        Assert.True(UIDialog.TopDialog.IsShowing);
    }

    [Fact]
    public void RemovedAnswerRowIsLeftOutOfTheRenumbering()
    {
        Load();
        // The editor opens with three answers. Removing the first must renumber the rest from #0,
        // so the removed text appears under no name.
        EditBundleController.Instance.Show(new Bundle("Custom0", "En", "Shells", true) { items = new List<string> { "Hello sea", "Deep blue", "Low tide" } });
        Engine.Frame(1 / 60f);
        ItemsController.Instance.Remove(0);
        Engine.Frame(1 / 60f);
        Assert.Equal(new[] { "Item #0: Deep blue", "Item #1: Low tide" }, ItemsController.Instance.items.Select(i => i.name + ": " + i.text));
    }

    [Fact]
    public void FocusMovesToAnotherTextFieldAndOneWithoutAnErrorLineTakesText()
    {
        Load();
        // The copy of the name field loses its third TextMesh child. Focus then moves from the
        // original to the copy with time between, so that both changes take effect.
        Toolkit.FindObjectOfType<CreateBundleController>(true).GetComponent<UIDialog>().Show();
        var first = Find<UITextField>("NameField");
        var second = UnityEngine.Object.Instantiate(first);
        second.transform.parent = first.transform.parent;
        // DestroyImmediate removes the child at once, so the next frame already sees the field
        // without it.
        UnityEngine.Object.DestroyImmediate(second.GetComponentsInChildren<TextMesh>(true)[2].gameObject);
        Engine.Frame(1 / 60f);
        UIComponent.firstResponder = first.gameObject;
        EngineCollection.Frames(0.05f);
        UIComponent.firstResponder = second.gameObject;
        EngineCollection.Frames(0.05f);
        Assert.Equal(second.gameObject, UIComponent.firstResponder);
        // Enter reports success, and after a frame the typed text is on the focused copy.
        Assert.True(TouchScreenKeyboard.Enter("Pearls"));
        Engine.Frame(1 / 60f);
        Assert.Equal("Pearls", second.text);
    }

    [Fact]
    public void TextHelpersWrapALongFirstWordBlendBackInAndFollowAnEffectSwitch()
    {
        Load();
        // The first word is longer than a line, yet every line must hold 1 to 24 characters and
        // start with a non-space, so the long word is split.
        Assert.All(Find<TextNewline>("NewsText").BreakText("Unterwasserschatzkistendeckel auf").Split('\n'), line => Assert.Matches(@"^\S.{0,23}$", line));

        Toolkit.FindObjectOfType<SettingsController>(true).GetComponent<UIDialog>().Show();
        Engine.Frame(1 / 60f);
        var version = Find<TextEffect>("Version");
        // Switching the effect to outline after the dialog shows gives eight TextEffect meshes,
        // all carrying the version text.
        version.type = TextEffect.EffectType.OUTLINE;
        Engine.Frame(1 / 60f);
        Assert.Equal(Enumerable.Repeat("v 2.21", 8), version.GetComponentsInChildren<TextMesh>().Where(t => t.name == "TextEffect").Select(t => t.text));

        var blender = AnswerController.Instance.answerText.GetComponent<TextBlender>();
        // BlendOut with these arguments leaves the object inactive once done. BlendIn on the
        // reactivated object keeps it active.
        blender.BlendOut(0, true);
        Run("wait 1.5");
        Assert.False(blender.gameObject.activeSelf);
        blender.gameObject.SetActive(true);
        blender.BlendIn();
        Run("wait 1.5");
        Assert.True(blender.gameObject.activeSelf);
    }

    [Fact]
    public void BubblesRunAndTheMusicDucksWhileTheAnswerSounds()
    {
        Load();
        var shell = AnswerController.Instance;
        // The volume before the pull is the base that ducking scales down and later restores.
        var volume = shell.backgroundMusic.volume;
        Assert.True(shell.backgroundMusic.gameObject.activeInHierarchy && shell.backgroundMusic.isPlaying);
        Assert.False(shell.bubbles.isPlaying);
        // A downward drag on the flap pulls it. 0.3 seconds later the bubbles play and the music
        // is at the base times the falloff, compared to three decimals.
        Run("drag Flap 0 -2", "wait 0.3");
        Assert.True(shell.bubbles.isPlaying);
        Assert.Equal(volume * shell.backgroundMusicVolumeFalloff, shell.backgroundMusic.volume, 3);
        // 1.5 seconds later the bubbles have ended and the music is back at exactly its earlier
        // volume.
        Run("wait 1.5");
        Assert.False(shell.bubbles.isPlaying);
        Assert.Equal(volume, shell.backgroundMusic.volume);

        // With mute saved before a fresh load, the music never starts.
        PlayerPrefs.SetInt("mute", 1);
        Engine.Load(Scene.Build);
        Engine.Frame(1 / 60f);
        Assert.False(AnswerController.Instance.backgroundMusic.isPlaying);
    }

    [Fact]
    public void SceneEffectsFadeMoveFollowAndEnd()
    {
        Load();
        var underwater = Find<SpriteRenderer>("UnderwaterRay");
        var ground = Find<Transform>("WaterGround");
        var fish = Find<SpriteRenderer>("Fish");
        var splash = Find<AudioSource>("Splash");
        // At 0.3 seconds the underwater ray is still off and the treasure ray is fully
        // transparent. Over the next 24 frames of 1/60 second the ray turns on with low alpha and
        // the fish shows every sprite of its sequence. In those frames the splash also plays and
        // the ground moves about 0.04 to the right.
        Run("wait 0.3");
        Assert.False(underwater.enabled);
        Assert.Equal(0, Find<SpriteRenderer>("TreasureRay").color.a);
        var groundX = ground.position.x;
        var sprites = new HashSet<Sprite>();
        for (var i = 0; i < 24; i++)
        {
            Engine.Frame(1 / 60f);
            sprites.Add(fish.sprite);
        }
        Assert.True(underwater.enabled);
        Assert.InRange(underwater.color.a, 0.001f, 0.3f);
        Assert.Equal(fish.GetComponent<AnimatedSpriteSequence>().sequence.ToHashSet(), sprites);
        Assert.True(splash.isPlaying);
        Assert.Equal("Splash", splash.clip.name);
        Assert.InRange(ground.position.x - groundX, 0.035f, 0.045f);

        Run("drag Flap 0 -2");
        var flap = Find<Transform>("Flap");
        var anchor = Find<Transform>("FlapAnchor");
        var cord = Find<Transform>("Cord");
        // The cord sits midway between flap and anchor, and its x scale equals their distance, so
        // it spans the gap as the flap moves.
        Assert.Equal((flap.position + anchor.position) * 0.5f, cord.position);
        Assert.Equal(Vector3.Distance(flap.position, anchor.position), cord.localScale.x, 3);
        Assert.InRange(Find<Transform>("BubbleTrail").position.y, -4, -2.3f);

        var bar = Find<ScreenLayout>("ButtonBar");
        Assert.Equal(-6.4f + bar.verticalUnits, bar.transform.position.y, 3);

        Run("tap SettingsButton");
        // The settings button's collider is 1.2 by 0.6. Over one second the purchase button's
        // scale pulses between about 1 and about 1.08.
        Assert.Equal(new Vector2(1.2f, 0.6f), Find<BoxCollider2D>("SettingsButton").size);
        var purchase = Find<Transform>("PurchaseButton");
        var scales = new List<float>();
        for (var i = 0; i < 60; i++)
        {
            Engine.Frame(1 / 60f);
            scales.Add(purchase.localScale.x);
        }
        Assert.InRange(scales.Min(), 0.99f, 1.03f);
        Assert.InRange(scales.Max(), 1.07f, 1.1f);

        // After 5.5 more seconds the splash object has been destroyed, which Unity's == reports as
        // null, and the treasure ray is switched off.
        Run("wait 5.5");
        Assert.True(splash == null);
        Assert.False(Find<Transform>("TreasureRay").gameObject.activeSelf);

        // A scene loaded later plays the treasure ray again.
        Load();
        Run("wait 2");
        Assert.InRange(Find<SpriteRenderer>("TreasureRay").color.a, 0.1f, 0.5f);
    }

    [Fact]
    public void TextsFollowTheLanguageWithParametersOptionsAndReplace()
    {
        Load();
        // Case options apply to the looked-up text, a $ prefix on a key is accepted, and an
        // unknown key comes back unchanged.
        Assert.Equal("THE NAME NEEDS AT LEAST 3 CHARACTERS", Localize.Text("VALIDATE_NAME_TOO_SHORT", Localize.TextOptions.uppercase));
        Assert.Equal("save", Localize.Text("$SAVE", Localize.TextOptions.lowercase));
        Assert.Equal("NO_SUCH_KEY", Localize.Text("NO_SUCH_KEY"));
        // Replace swaps $KEY for that key's text and $0 for the first argument. $DELETE_BUNDLE is
        // read whole, not as $DELETE followed by _BUNDLE.
        Assert.Equal("Press Save, Sea", Localize.Replace("Press $SAVE, $0", "Sea"));
        Assert.Equal("Delete? Delete Bundle", Localize.Replace("$DELETE? $DELETE_BUNDLE"));
        // Load accepts a semicolon table whose header names the key column and then the language
        // codes.
        Assert.True(Localize.Load(new TextAsset("KEY;en;ja\nGREETING;Hello;Konnichiwa")));

        Toolkit.FindObjectOfType<NewsController>(true).GetComponent<UIDialog>().Show();
        Engine.Frame(1 / 60f);
        // The sign mesh has 74 vertices in English and 38 in German, so a language switch rebuilds
        // it.
        var sign = Find<MeshFilter>("Sign");
        Assert.Equal(74, sign.mesh.vertices.Length);
        try
        {
            // Setting Language updates shown texts at once, without a frame. It is set back in
            // finally so other tests keep English.
            Localize.Language = SystemLanguage.German;
            Assert.Equal("Einstellungen", Find<TextMeshPro>("SettingsButtonLabel").text);
            Assert.Equal("Neuigkeiten", Find<TextMeshPro>("NewsTitle").text);
            Assert.Equal(38, sign.mesh.vertices.Length);
            Assert.Equal("Speichern, Sea", Localize.Replace("$SAVE, $0", "Sea"));
        }
        finally
        {
            Localize.Language = SystemLanguage.English;
        }
        Assert.Equal("Settings", Find<TextMeshPro>("SettingsButtonLabel").text);
    }

    [Fact]
    public void MessageBoxesShowTheirButtonsRunTheirActionsAndAlertsAreNotRepeated()
    {
        Load();
        // Without button texts the box shows a single OK confirm button.
        var ok = MessageBoxController.Show("Title", "Message");
        Assert.Equal("OK", ok.confirmButtonText);
        Assert.True(ok.confirmButton.activeSelf);
        Assert.False(ok.cancelButton.activeSelf);
        ok.Confirm();

        var said = string.Empty;
        // With only a cancel text, that text shows uppercased on the confirm button. Confirming
        // then runs the cancel action, not the confirm one.
        var back = MessageBoxController.Show("Title", "Message", null, "Back", () => said += "confirm", () => said += "back");
        Assert.Equal("BACK", back.confirmButtonText);
        Assert.False(back.cancelButton.activeSelf);
        back.Confirm();
        Assert.Equal("back", said);

        var both = MessageBoxController.Show("Title", "Message", "Yes", "No", () => said += ",yes", () => said += ",no");
        Assert.True(both.confirmButton.activeSelf && both.cancelButton.activeSelf);
        Assert.Equal(UIDialog.TopDialog, both.GetComponent<UIDialog>());
        // Cancel runs the "no" action, and a frame later no box remains.
        both.Cancel();
        Assert.Equal("back,no", said);
        Engine.Frame(1 / 60f);
        Assert.Empty(Toolkit.FindObjectsOfType<MessageBoxController>());

        // A box destroyed without Dispose leaves the stack, and the dialog under it shows again.
        Toolkit.FindObjectOfType<SettingsController>(true).GetComponent<UIDialog>().Show();
        var destroyed = MessageBoxController.Show("Title", "Message");
        Engine.Frame(1 / 60f);
        // Destroy takes effect at the end of the frame, so the stack is checked one frame later.
        UnityEngine.Object.Destroy(destroyed.gameObject);
        Engine.Frame(1 / 60f);
        Assert.Equal("Settings", UIDialog.TopDialog.name);
        Assert.True(UIDialog.TopDialog.IsShowing);

        // A second alert with the same text is not shown again. A different text gets its own box.
        AlertHelper.ShowAlert("Alert", "Same");
        AlertHelper.ShowAlert("Alert", "Same");
        Assert.Single(Toolkit.FindObjectsOfType<MessageBoxController>());
        AlertHelper.ShowAlert("Alert", "Other");
        Assert.Equal(2, Toolkit.FindObjectsOfType<MessageBoxController>().Length);
    }

    /// <summary>
    /// The url map is built as the host builds it for these ports and set for this process, where
    /// the service client reads it.
    /// </summary>
    static void Map(params int[] ports)
    {
        var host = new Host();
        host.Map(ports);
        Environment.SetEnvironmentVariable("WWW_URL_MAP", host.environment["WWW_URL_MAP"]);
    }

    /// <summary>
    /// The request runs on a worker thread with a 30 second limit, so a hung request fails the test
    /// instead of stalling it.
    /// </summary>
    static JSONResult<Bundle> BlockingGetBundle(string bundleId, string language)
    {
        var request = Task.Run(() => ServiceClient.GetBundle(bundleId, language));
        Assert.True(request.Wait(30000), "the blocking request returns");
        return request.Result;
    }

    [Fact]
    public void BlockingGetBundleReturnsTheServersAnswer()
    {
        using (var server = new Server())
        {
            var map = Environment.GetEnvironmentVariable("WWW_URL_MAP");
            try
            {
                // A failed request moves through every base URL, then ends in an error at the first.
                Map(Host.FreePort(), Host.FreePort(), Host.FreePort());
                Assert.Equal(1, BlockingGetBundle("DefaultNegative", "De").errorCode);
                // With the first port dead and the other two served, the request falls through to
                // the server and returns the bundle.
                Map(Host.FreePort(), server.port, server.port);
                Assert.Equal("DefaultNegative;Negativ;De;4;default", BlockingGetBundle("DefaultNegative", "De").payload.ToString());

                Map(server.port, server.port, server.port);
                // Called directly with every url live, the bundle comes back with no error. An
                // unknown custom bundle gives error 3, no payload and an alert marked to show.
                var bundle = ServiceClient.GetBundle("DefaultNegative", "De");
                Assert.Null(bundle.errorCode);
                Assert.Equal("DefaultNegative;Negativ;De;4;default", bundle.payload.ToString());
                var unknown = ServiceClient.GetBundle("Custom7", "De");
                Assert.Equal(3, unknown.errorCode);
                Assert.Null(unknown.payload);
                Assert.True(unknown.alert.show);
            }
            finally
            {
                // The map is restored as found, so later tests do not inherit this server's ports.
                Environment.SetEnvironmentVariable("WWW_URL_MAP", map);
            }
        }
    }
}
