/*
 * Creates the whole scene in code through one call to Build. The blank sprite and the click tone
 * go into static fields first, because Make and Button read them. Then come the managers, the
 * background, shell, flap and splash, then the dialogs, and last the button bar, which needs the
 * settings dialog and hands the shell its music. Every helper builds on Make. Broadcasts and Opens
 * return the button they extend, so calls nest. Dialog parents to the dialogs field, so it must
 * run after Build sets that field.
 */
using System;
using System.Linq;
using Prime31;
using Tiny;
using TMPro;
using UnityEngine;
/// <summary>
/// Builds in code the scene and prefabs that the scripts expect, with the inspector values of a
/// shipped game. Art is blank placeholders; clips are tones made here.
/// </summary>
public static class Scene {
    /// <summary>
    /// Index of Unity's built-in UI layer; Make puts every object on it, including the background
    /// and the shell, not only the dialogs.
    /// </summary>
    const int UI_LAYER = 5;
    /// <summary>
    /// Make gives this sprite to every new SpriteRenderer; it stays null until the start of Build
    /// sets it.
    /// </summary>
    static Sprite blank;
    /// <summary>
    /// Button gives this tone to every UIButton as its action clip; Build sets it before the first
    /// button is made.
    /// </summary>
    static AudioClip click;
    /// <summary>
    /// Parent of every Dialog; while it is still null, Dialog would place the dialog at the scene
    /// root instead.
    /// </summary>
    static Transform dialogs;

    /// <summary>
    /// Each call creates a full new set of objects and reassigns the three static fields; nothing
    /// from an earlier call is found or reused.
    /// </summary>
    public static void Build() {
        var texture = new Texture2D(4, 4);
        blank = Sprite.Create(texture, new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
        // 880 Hz for 0.1 s at amplitude 0.3: Tone makes (int)(0.1 × 22050) = 2205 samples.
        click = Tone("Click", 880, 0.1f, 0.3f);

        var camera = Make("Main Camera", null, 0, 0, typeof(Camera), typeof(FPSCounter));
        camera.tag = "MainCamera";
        // z = -10 keeps the camera in front of every object here: the background at z 5, the scene
        // at 0, the dialogs at -1 and the message box at -2.
        camera.transform.position = new Vector3(0, 0, -10);
        // Half the visible height when the camera draws orthographically, so 6.4 shows 12.8 units
        // from top to bottom.
        camera.GetComponent<Camera>().orthographicSize = 6.4f;

        Make("Localize", null, 0, 0, typeof(Localize));

        // The GameObject constructor adds all listed components, so the GetComponent calls below
        // only find them and set their inspector values.
        var ads = Make("Ads", null, 0, 0, typeof(AdsManager), typeof(AdMobController), typeof(ChartboostController));
        ads.GetComponent<AdsManager>().adPopupPullCount = 10;
        ads.GetComponent<AdsManager>().adPopupFirstImpression = 3;
        var admob = ads.GetComponent<AdMobController>();
        admob.publisherId = "pub-0000000000000000";
        admob.androidAdUnitId = "ca-app-pub-0000000000000000/1111111111";
        admob.androidInterstitialUnitId = "ca-app-pub-0000000000000000/2222222222";
        admob.showBannerAtStart = true;
        admob.delay = 3;
        admob.location = AdMobLocation.BottomCenter;
        admob.testDevices = new AdMobController.TestDevice[0];
        var chartboost = ads.GetComponent<ChartboostController>();
        chartboost.androidAppId = "000000000000000000000000";
        chartboost.androidAppSignature = "0000000000000000000000000000000000000000";
        Make("PurchaseManager", null, 0, 0, typeof(PurchaseManager));
        Make("RateManager", null, 0, 0, typeof(RateManager)).GetComponent<RateManager>().ratePullCount = 10;

        BuildBackground();
        var shell = BuildShell();
        BuildFlap();
        var instructions = Make("Instructions", null, 0, 4.5f, typeof(InstructionsController));
        // The key INSTRUCTIONS is also the text shown at first, and the TextBlender goes on that
        // same label object.
        Label("InstructionsText", instructions.transform, 0, 0, "INSTRUCTIONS").gameObject.AddComponent<TextBlender>();
        // Plain Text, not Label, so the splash title gets no UILocalizedText.
        var splash = Text("Splash", null, 0, 5.5f, "The Talking Shell");
        // Destroyer, PlayAudio and PlayAudio's AudioSource all sit on the splash's own object, and
        // PlayAudio is handed that source with a 0.5 s delay.
        splash.gameObject.AddComponent<Destroyer>().delay = 3;
        var splashSound = splash.gameObject.AddComponent<PlayAudio>();
        // 220 Hz for 0.5 s gives 11025 samples at amplitude 0.2.
        splashSound.clip = Tone("Splash", 220, 0.5f, 0.2f);
        splashSound.source = splash.gameObject.AddComponent<AudioSource>();
        splashSound.delay = 0.5f;

        // Every Dialog is parented here; with this parent at z -1 and each dialog at local z 0,
        // the dialogs lie in front of the scene and behind the message box at z -2.
        dialogs = Make("Dialogs", null, 0, 0).transform;
        dialogs.position = new Vector3(0, 0, -1);
        var settings = BuildSettings();
        BuildCreateBundle();
        BuildEditBundle();
        BuildEditAnswer();
        BuildRate();
        BuildNews();
        BuildMessageBox();

        var buttonBar = Make("ButtonBar", null, 0, -5.8f, typeof(ScreenLayout), typeof(ButtonBarController));
        var layout = buttonBar.GetComponent<ScreenLayout>();
        layout.horizontalAnchor = ScreenLayout.Horizontal.center;
        layout.verticalAnchor = ScreenLayout.Vertical.bottom;
        layout.verticalUnits = 0.6f;
        buttonBar.GetComponent<ButtonBarController>().portraitBannerHeight = 1;
        buttonBar.GetComponent<ButtonBarController>().landscapeBannerHeight = 0.5f;
        Opens(Button("SettingsButton", buttonBar.transform, 0, 0, "SETTINGS"), settings);
        // Width 1.6 instead of the default 1.2, so the collider is 1.6 by 0.6; the looping music
        // source lives on this button's object.
        var music = Button("MuteButton", buttonBar.transform, 2, 0, "MUSIC", 1.6f);
        var source = music.AddComponent<AudioSource>();
        // 262 Hz for 8 s gives (int)(8 × 22050) = 176400 samples, repeated through loop.
        source.clip = Tone("Music", 262, 8, 0.1f);
        source.loop = true;
        source.Play();
        music.AddComponent<MuteAction>();
        // The shell's controller gets the same source that the mute button's object carries, next
        // to the 0.3 falloff set in BuildShell.
        shell.backgroundMusic = source;
        // Made last, so that it is destroyed last and the scripts' analytics at quit still reach it.
        Make("GoogleAnalytics", null, 0, 0, typeof(GoogleAnalyticsV4));
    }

    /// <summary>
    /// Creates the object with its components and then places it. A null parent leaves it at the
    /// scene root, and z is always 0 in local space, which is why Build moves the camera,
    /// background, dialogs and message box afterwards. Because the new object is active, each
    /// component's Awake runs inside the constructor, before any field the caller sets; only Start
    /// and later calls see those values.
    /// </summary>
    static GameObject Make(string name, Transform parent, float x, float y, params Type[] components) {
        var go = new GameObject(name, components);
        go.layer = UI_LAYER;
        go.transform.parent = parent;
        go.transform.localPosition = new Vector3(x, y, 0);
        var sprite = go.GetComponent<SpriteRenderer>();
        // Only objects whose type list named SpriteRenderer get the blank sprite; the rest are
        // left as they are.
        if (sprite != null) sprite.sprite = blank;
        return go;
    }

    static TextMeshPro Text(string name, Transform parent, float x, float y, string text) {
        var textMesh = Make(name, parent, x, y, typeof(TextMeshPro)).GetComponent<TextMeshPro>();
        textMesh.text = text;
        return textMesh;
    }

    /// <summary>
    /// The key is used twice, as the initial text and as UILocalizedText's localizedKey; for
    /// example Label(..., "CLOSE") starts out reading CLOSE.
    /// </summary>
    static TextMeshPro Label(string name, Transform parent, float x, float y, string key) {
        var label = Text(name, parent, x, y, key);
        label.gameObject.AddComponent<UILocalizedText>().localizedKey = key;
        return label;
    }

    /// <summary>
    /// Every button gets a SpriteRenderer, a BoxCollider2D of width by 0.6, and a UIButton with the
    /// click clip and a push scale of 0.9. With labelKey null no label child is made, as for the
    /// language and star toggles; otherwise the child is named after the button, so SettingsButton
    /// gets SettingsButtonLabel.
    /// </summary>
    static GameObject Button(string name, Transform parent, float x, float y, string labelKey = null, float width = 1.2f) {
        var button = Make(name, parent, x, y, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(UIButton));
        button.GetComponent<BoxCollider2D>().size = new Vector2(width, 0.6f);
        button.GetComponent<UIButton>().actionAudioClip = click;
        button.GetComponent<UIButton>().pushScale = 0.9f;
        if (labelKey != null) Label(name + "Label", button.transform, 0, 0, labelKey);
        return button;
    }

    /// <summary>
    /// Adds a UIBroadcastAction with the given target and message and returns the same button, so
    /// Opens(Broadcasts(...)) puts both actions on one object, the broadcast action first.
    /// </summary>
    static GameObject Broadcasts(GameObject button, GameObject target, string message) {
        var action = button.AddComponent<UIBroadcastAction>();
        action.target = target;
        action.broadcast = message;
        return button;
    }

    /// <summary>
    /// Adds a UIDialogAction for the given dialog; close buttons built inside a dialog are passed
    /// that very dialog, as CloseSettings is.
    /// </summary>
    static GameObject Opens(GameObject button, UIDialog dialog) {
        button.AddComponent<UIDialogAction>().dialog = dialog;
        return button;
    }

    /// <summary>
    /// Every dialog starts with SpriteRenderer, BoxCollider2D and UIDialog, and Concat appends the
    /// caller's controller types after them, so Settings gets SettingsController as a fourth
    /// component. The collider is 6.6 by 11, both dispose flags are set, and AnalyticsDialog gets
    /// the screen it stands for and the screen named on dispose.
    /// </summary>
    static UIDialog Dialog(string name, Analytics.Screen screen, Analytics.Screen disposeScreen, params Type[] components) {
        var go = Make(name, dialogs, 0, 0, new[] { typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(UIDialog) }.Concat(components).ToArray());
        go.GetComponent<BoxCollider2D>().size = new Vector2(6.6f, 11);
        var dialog = go.GetComponent<UIDialog>();
        dialog.disposeOnBackButton = true;
        dialog.disposeOnClickOutside = true;
        var analytics = go.AddComponent<AnalyticsDialog>();
        analytics.dialogScreen = screen;
        analytics.disposeScreen = disposeScreen;
        // Deactivated last, after every field is set. Callers still reach its components with
        // GetComponent, and components added later to its children hold back their Awake until the
        // dialog is first activated.
        go.SetActive(false);
        return dialog;
    }

    static UITextField TextField(string name, Transform parent, float y, string hintKey, int maxLength) {
        var field = Make(name, parent, 0, y, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(UITextField));
        field.GetComponent<BoxCollider2D>().size = new Vector2(5, 0.8f);
        var textField = field.GetComponent<UITextField>();
        textField.maxLength = maxLength;
        textField.inactive = Color.gray;
        textField.active = Color.white;
        Make(name + "Text", field.transform, 0, 0, typeof(TextMesh));
        Make(name + "Hint", field.transform, 0, 0, typeof(TextMesh), typeof(UILocalizedText)).GetComponent<UILocalizedText>().localizedKey = hintKey;
        // The error line takes whatever colour the UITextField's error field holds at this point;
        // nothing here sets it.
        Make(name + "Error", field.transform, 0, -0.6f, typeof(TextMesh)).GetComponent<TextMesh>().color = textField.error;
        return textField;
    }

    /// <summary>
    /// Makes a mono clip of a sine at the given frequency, sampled at 22050 Hz. The length is
    /// seconds × 22050 cut to an integer, and every sample lies between -amplitude and amplitude.
    /// For example, Fallback2, 392 Hz for 1.2 s, has 26460 samples.
    /// </summary>
    static AudioClip Tone(string name, float frequency, float seconds, float amplitude) {
        const int RATE = 22050;
        var samples = new float[(int)(seconds * RATE)];
        for (int i = 0; i < samples.Length; i++) samples[i] = amplitude * Mathf.Sin(2 * (float)Math.PI * frequency * i / RATE);
        // The false argument asks for a clip that is not streamed; SetData then fills it from
        // sample 0.
        var clip = AudioClip.Create(name, samples.Length, 1, RATE, false);
        clip.SetData(samples, 0);
        return clip;
    }

    /// <summary>
    /// The background objects sit under one root moved to z 5, so they all lie behind the objects
    /// at z 0.
    /// </summary>
    static void BuildBackground() {
        var background = Make("Background", null, 0, 0, typeof(SpriteRenderer));
        background.transform.position = new Vector3(0, 0, 5);
        var treasureRay = Make("TreasureRay", background.transform, 0, 2, typeof(SpriteRenderer), typeof(TreasureRayEffect)).GetComponent<TreasureRayEffect>();
        treasureRay.duration = 4;
        treasureRay.delay = 1;
        treasureRay.rotationSpeed = 10;
        treasureRay.maxAlpha = 0.5f;
        // The ray starts fully transparent; its effect is given a maxAlpha of 0.5.
        treasureRay.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
        var underwaterRay = Make("UnderwaterRay", background.transform, 0, 6, typeof(SpriteRenderer), typeof(UnderwaterRayEffect)).GetComponent<UnderwaterRayEffect>();
        underwaterRay.speed = 5;
        underwaterRay.maxAlpha = 0.3f;
        underwaterRay.maxAge = 6;
        underwaterRay.delay = 0.5f;
        var waterGround = Make("WaterGround", background.transform, 0, -4, typeof(SpriteRenderer), typeof(WaterGroundEffect)).GetComponent<WaterGroundEffect>();
        waterGround.maxAge = 5;
        waterGround.speed = 0.1f;
        waterGround.range = 2;
        waterGround.maxAlpha = 0.4f;
        var fish = Make("Fish", background.transform, -2, 3, typeof(SpriteRenderer), typeof(AnimatedSpriteSequence)).GetComponent<AnimatedSpriteSequence>();
        // Three new 4 by 4 sprites, each with its pivot at the bottom left (Vector2.zero), unlike
        // the centred blank sprite that Make puts on the renderer.
        fish.sequence = Enumerable.Range(0, 3).Select(i => Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero)).ToArray();
        fish.framesPerSecond = 6;
        var sign = Make("Sign", background.transform, 2.5f, 4.5f, typeof(MeshFilter), typeof(MeshRenderer), typeof(UILocalizedMesh)).GetComponent<UILocalizedMesh>();
        // Two meshes keyed by language; the German one passes the extra arguments 0, 0 and 180 to
        // CreateCircleMesh.
        sign.localizedMeshes = new[] {
            new UILocalizedMesh.LocalizedMesh { language = SystemLanguage.English, mesh = MeshFactory.CreateCircleMesh(0.3f, 0.5f, Color.white, Color.white) },
            new UILocalizedMesh.LocalizedMesh { language = SystemLanguage.German, mesh = MeshFactory.CreateCircleMesh(0.3f, 0.5f, Color.white, Color.white, 0, 0, 180) }
        };
    }

    /// <summary>
    /// The shell sits at y 1, so AnswerText at local y 1.5 ends up at world y 2.5; the controller
    /// is returned so that Build can give it the music source.
    /// </summary>
    static AnswerController BuildShell() {
        var shell = Make("Shell", null, 0, 1, typeof(SpriteRenderer), typeof(Animator), typeof(AudioSource), typeof(AnswerController));
        var answer = shell.GetComponent<AnswerController>();
        answer.answerText = Text("AnswerText", shell.transform, 0, 1.5f, string.Empty);
        var blender = answer.answerText.gameObject.AddComponent<TextBlender>();
        // The chained assignment sets both from and to to white with alpha 0.
        blender.from = blender.to = new Color(1, 1, 1, 0);
        answer.bubbles = Make("Bubbles", shell.transform, 0, -0.5f, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        answer.backgroundMusicVolumeFalloff = 0.3f;
        // Two tones at amplitude 0.3: 330 Hz for 1 s (22050 samples) and 392 Hz for 1.2 s (26460
        // samples).
        answer.fallback = new[] { Tone("Fallback1", 330, 1, 0.3f), Tone("Fallback2", 392, 1.2f, 0.3f) };
        return answer;
    }

    /// <summary>
    /// FlapAnchor at y -2 has no components, and the cord and the flap are its children at its
    /// origin. The bubble trail is a root object at the same spot, which Follow ties to the flap.
    /// </summary>
    static void BuildFlap() {
        var anchor = Make("FlapAnchor", null, 0, -2);
        var cord = Make("Cord", anchor.transform, 0, 0, typeof(SpriteRenderer), typeof(Line2D)).GetComponent<Line2D>();
        cord.width = 0.05f;
        var flap = Make("Flap", anchor.transform, 0, 0, typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(AudioSource), typeof(FlapController));
        var pull = flap.GetComponent<AudioSource>();
        pull.clip = Tone("Pull", 110, 1, 0.2f);
        pull.loop = true;
        // The pull sound loops from the moment the scene is built.
        pull.Play();
        var controller = flap.GetComponent<FlapController>();
        controller.moveSpeed = 5;
        controller.rotateSpeed = 5;
        controller.cord = cord;
        controller.cordWidth = 0.05f;
        var trail = Make("BubbleTrail", null, 0, -2, typeof(ParticleSystem), typeof(Follow)).GetComponent<Follow>();
        trail.target = flap.transform;
        trail.speed = 5;
        trail.matchRotation = false;
    }

    /// <summary>
    /// Names Main as its dispose screen and lays out rows from the title at y 5.2 down to the close
    /// button at -5.4.
    /// </summary>
    static UIDialog BuildSettings() {
        var dialog = Dialog("Settings", Analytics.Screen.Settings, Analytics.Screen.Main, typeof(SettingsController));
        var settings = dialog.transform;
        Label("SettingsTitle", settings, 0, 5.2f, "SETTINGS");
        var languages = (Language[])Enum.GetValues(typeof(Language));
        for (int i = 0; i < languages.Length; i++) {
            // One toggle per Language value, spaced 1.2 apart from x -2.4, so the first sits at
            // -2.4 and a fifth at 2.4. Each gets a LanguageAction for that value and a tooltip
            // keyed LANGUAGE_ plus the value's name in upper case.
            var toggle = Button("Language" + languages[i], settings, -2.4f + 1.2f * i, 3.8f, null, 1);
            toggle.AddComponent<LanguageAction>().language = languages[i];
            Label("Language" + languages[i] + "Tooltip", toggle.transform, 0, -0.5f, "LANGUAGE_" + languages[i].ToString().ToUpper());
        }
        var ids = new[] { "DefaultPositive", "DefaultNeutral", "DefaultNegative" };
        for (int i = 0; i < ids.Length; i++) {
            var id = ids[i];
            // Three bundle toggles at x -1.8, 0 and 1.8, each with a BundleAction whose bundle is
            // its id.
            var toggle = Button(id, settings, -1.8f + 1.8f * i, 2.2f, null, 1.6f);
            toggle.AddComponent<BundleAction>().bundle = id;
            // The tooltip key swaps Default for BUNDLE_ and then upper-cases it: DefaultPositive
            // becomes BUNDLE_Positive, then BUNDLE_POSITIVE.
            Label(id + "Tooltip", toggle.transform, 0, -0.5f, id.Replace("Default", "BUNDLE_").ToUpper());
        }

        var customBundles = Make("CustomBundles", settings, 0, -0.8f, typeof(CustomBundlesController)).GetComponent<CustomBundlesController>();
        customBundles.spacing = 1.5f;
        // The row prefab is built now and stored on the controller, next to its spacing of 1.5.
        customBundles.customBundlePrefab = BuildCustomBundlePrefab();
        // Both buttons broadcast to the CustomBundles object itself, with the messages Create and
        // Purchase; the controller keeps each button's UIComponent.
        customBundles.addButton = Broadcasts(Button("AddBundleButton", customBundles.transform, 0, 0, "ADD"), customBundles.gameObject, "Create").GetComponent<UIComponent>();
        var purchase = Broadcasts(Button("PurchaseButton", customBundles.transform, 0, 0, "PURCHASE"), customBundles.gameObject, "Purchase");
        purchase.AddComponent<Pulser>().onScale = 1.1f;
        customBundles.purchaseButton = purchase.GetComponent<UIComponent>();
        customBundles.loading = Make("Loading", customBundles.transform, 0, 0, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();

        var debugPanel = Make("DebugPanel", settings, 0, -4);
        // The chain adds UIDeletePlayerPrefsAction and then UILoadSceneAction to the same Reset
        // button.
        Button("ResetButton", debugPanel.transform, 0, 0, "RESET", 1.6f).AddComponent<UIDeletePlayerPrefsAction>().gameObject.AddComponent<UILoadSceneAction>();
        debugPanel.SetActive(false);
        var version = Make("Version", settings, 0, -3, typeof(TextMesh), typeof(VersionText), typeof(BoxCollider2D), typeof(TextEffect), typeof(ActivateAction));
        version.GetComponent<TextEffect>().type = TextEffect.EffectType.SHADOW;
        // The version text carries the ActivateAction whose only entry names DebugPanel with mode
        // toggle; its BoxCollider2D keeps its default size.
        version.GetComponent<ActivateAction>().switchConfigs = new[] { new ActivateAction.SwitchConfig { gameObject = debugPanel, mode = ActivateAction.Switch.toggle } };
        Opens(Button("CloseSettings", settings, 0, -5.4f, "CLOSE"), dialog);
        return dialog;
    }

    /// <summary>
    /// The row template is a toggle with a BundleAction whose bundle is left unset, an empty name
    /// text, and an Edit button that broadcasts to the template's root. It is given to Engine.Asset
    /// before its controller is returned.
    /// </summary>
    static CustomBundleController BuildCustomBundlePrefab() {
        var prefab = Make("CustomBundle", null, 0, 0, typeof(CustomBundleController));
        var toggle = Button("CustomBundleToggle", prefab.transform, 0, 0, null, 1.2f);
        toggle.AddComponent<BundleAction>();
        Text("CustomBundleName", toggle.transform, 0, -0.5f, string.Empty);
        Broadcasts(Button("EditBundleButton", prefab.transform, 0, -1, "EDIT"), prefab, "Edit");
        Engine.Asset(prefab);
        return prefab.GetComponent<CustomBundleController>();
    }

    /// <summary>
    /// The create and rename titles share the spot at y 3, and the two buttons share 0, 0. All four
    /// are stored on CreateBundleController, and both buttons broadcast to the dialog.
    /// </summary>
    static void BuildCreateBundle() {
        var dialog = Dialog("CreateBundle", Analytics.Screen.CreateBundle, Analytics.Screen.Settings, typeof(CreateBundleController));
        var create = dialog.GetComponent<CreateBundleController>();
        create.createTitle = Label("CreateTitle", dialog.transform, 0, 3, "CREATE_BUNDLE");
        create.renameTitle = Label("RenameTitle", dialog.transform, 0, 3, "RENAME_BUNDLE");
        TextField("NameField", dialog.transform, 1.5f, "NAME_HINT", 20);
        create.createButton = Broadcasts(Button("CreateButton", dialog.transform, 0, 0, "CREATE"), dialog.gameObject, "Create").GetComponent<UIButton>();
        create.renameButton = Broadcasts(Button("RenameButton", dialog.transform, 0, 0, "RENAME"), dialog.gameObject, "Rename").GetComponent<UIButton>();
    }

    static void BuildEditBundle() {
        var dialog = Dialog("EditBundle", Analytics.Screen.EditBundle, Analytics.Screen.Settings, typeof(EditBundleController));
        dialog.GetComponent<EditBundleController>().title = Text("EditTitle", dialog.transform, 0, 5.2f, string.Empty);
        // Items sit at y 4.2 with a spacing of -0.8; the add button is a child of the dialog but
        // broadcasts Add to the Items object.
        var items = Make("Items", dialog.transform, 0, 4.2f, typeof(ItemsController)).GetComponent<ItemsController>();
        items.itemPrefab = BuildItemPrefab();
        items.spacing = -0.8f;
        items.addButton = Broadcasts(Button("AddItemButton", dialog.transform, 0, 0, "ADD"), items.gameObject, "Add").GetComponent<UIComponent>();
        // The bottom row holds four buttons 1.6 apart at y -5.4: Save at -2.4, Rename at -0.8,
        // Delete at 0.8 and Close at 2.4. Save both broadcasts Save to the dialog and carries the
        // dialog's UIDialogAction.
        Opens(Broadcasts(Button("SaveBundleButton", dialog.transform, -2.4f, -5.4f, "SAVE"), dialog.gameObject, "Save"), dialog);
        Broadcasts(Button("RenameBundleButton", dialog.transform, -0.8f, -5.4f, "RENAME"), dialog.gameObject, "Rename");
        Broadcasts(Button("DeleteBundleButton", dialog.transform, 0.8f, -5.4f, "DELETE"), dialog.gameObject, "Delete");
        Opens(Button("CloseEditBundle", dialog.transform, 2.4f, -5.4f, "CLOSE"), dialog);
    }

    /// <summary>
    /// The item row's collider is 3.6 wide with an offset of -1, so it covers x -2.8 to 0.8. The
    /// number at -2.6 and the text at -0.8 lie inside it, while the three 0.6-wide buttons at 1.4,
    /// 2.1 and 2.8 cover 1.1 to 3.1 and lie outside it.
    /// </summary>
    static ItemController BuildItemPrefab() {
        var prefab = Make("Item", null, 0, 0, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(ItemController));
        prefab.GetComponent<BoxCollider2D>().size = new Vector2(3.6f, 0.7f);
        prefab.GetComponent<BoxCollider2D>().offset = new Vector2(-1, 0);
        Text("ItemNumber", prefab.transform, -2.6f, 0, string.Empty);
        Text("ItemText", prefab.transform, -0.8f, 0, string.Empty);
        // Remove, Edit and Preview each broadcast to the row's root object.
        Broadcasts(Button("RemoveItemButton", prefab.transform, 1.4f, 0, "REMOVE", 0.6f), prefab, "Remove");
        Broadcasts(Button("EditItemButton", prefab.transform, 2.1f, 0, "EDIT", 0.6f), prefab, "Edit");
        Broadcasts(Button("PreviewItemButton", prefab.transform, 2.8f, 0, "PREVIEW", 0.6f), prefab, "Preview");
        Engine.Asset(prefab);
        return prefab.GetComponent<ItemController>();
    }

    /// <summary>
    /// Names EditBundle as its dispose screen; answers may be up to 60 characters, and Save both
    /// broadcasts and carries the dialog's UIDialogAction.
    /// </summary>
    static void BuildEditAnswer() {
        var dialog = Dialog("EditAnswer", Analytics.Screen.EditAnswer, Analytics.Screen.EditBundle, typeof(EditAnswerController));
        Label("EditAnswerTitle", dialog.transform, 0, 3, "EDIT_ANSWER");
        TextField("AnswerField", dialog.transform, 1.5f, "ANSWER_HINT", 60);
        Opens(Broadcasts(Button("SaveAnswerButton", dialog.transform, 0, 0, "SAVE"), dialog.gameObject, "Save"), dialog);
    }

    static void BuildRate() {
        var dialog = Dialog("Rate", Analytics.Screen.Rate, Analytics.Screen.Main, typeof(RateController));
        Label("RateTitle", dialog.transform, 0, 3, "RATE_TITLE");
        // Stars count from 1: star 1 sits at x -2.4 and star 5 at 2.4, and each RateStarAction
        // keeps that 1-based index.
        for (int star = 1; star <= 5; star++) {
            Button("Star" + star, dialog.transform, -2.4f + 1.2f * (star - 1), 1.5f, null, 1).AddComponent<RateStarAction>().starIndex = star;
        }
        Opens(Broadcasts(Button("RateButton", dialog.transform, -1, 0, "RATE"), dialog.gameObject, "Rate"), dialog);
        Opens(Button("CloseRate", dialog.transform, 1, 0, "CLOSE"), dialog);
    }

    static void BuildNews() {
        var dialog = Dialog("News", Analytics.Screen.News, Analytics.Screen.Main, typeof(NewsController));
        var news = dialog.GetComponent<NewsController>();
        news.newsKey = "custom_bundles";
        news.shownIfNoPurchases = true;
        news.minPullCount = 100;
        // The title is a TextMeshPro with empty text, and TextMultiLang holds its English and
        // German strings.
        var title = Text("NewsTitle", dialog.transform, 0, 3, string.Empty).gameObject.AddComponent<TextMultiLang>();
        title.translations = new[] {
            new TextMultiLang.Translation { language = SystemLanguage.English, text = "News" },
            new TextMultiLang.Translation { language = SystemLanguage.German, text = "Neuigkeiten" }
        };
        // The body is a TextMesh on one object with TextNewline and TextReveal; wrapping is set to
        // 24 characters a line with hyphens, and TextReveal's start flag is on.
        var message = Make("NewsText", dialog.transform, 0, 1.5f, typeof(TextMesh), typeof(TextNewline), typeof(TextReveal));
        message.GetComponent<TextMesh>().text = "Teach the shell your own answers: custom bundles are waiting in the settings.";
        var newline = message.GetComponent<TextNewline>();
        newline.autoWordWrap = true;
        newline.maxCharacterInLine = 24;
        newline.useHyphens = true;
        message.GetComponent<TextReveal>().start = true;
        Opens(Button("CloseNews", dialog.transform, 0, -1, "CLOSE"), dialog);
    }

    /// <summary>
    /// Unlike the dialogs built by Dialog, the message box is a root object at world z -2, in front
    /// of the dialogs at -1. It is never deactivated and gets no AnalyticsDialog, and it sets
    /// destroyOnDispose and disposeOnBackButton but leaves disposeOnClickOutside at its default.
    /// </summary>
    static void BuildMessageBox() {
        var box = Make("MessageBox", null, 0, 0, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(UIDialog), typeof(MessageBoxController));
        box.transform.position = new Vector3(0, 0, -2);
        box.GetComponent<BoxCollider2D>().size = new Vector2(6, 4);
        box.GetComponent<UIDialog>().destroyOnDispose = true;
        box.GetComponent<UIDialog>().disposeOnBackButton = true;
        var controller = box.GetComponent<MessageBoxController>();
        controller.titleTextMesh = Text("MessageTitle", box.transform, 0, 1.4f, string.Empty);
        controller.messageTextMesh = Text("MessageText", box.transform, 0, 0.4f, string.Empty);
        // Confirm and Cancel are 2.4 wide at x -1.4 and 1.4, so they cover -2.6 to -0.2 and 0.2 to
        // 2.6 inside the 6-wide box, with a 0.4 gap. Each label starts empty and is handed to the
        // controller.
        controller.confirmTextMesh = Text("ConfirmLabel", Broadcasts(Button("Confirm", box.transform, -1.4f, -1.2f, null, 2.4f), box, "Confirm").transform, 0, 0, string.Empty);
        controller.cancelTextMesh = Text("CancelLabel", Broadcasts(Button("Cancel", box.transform, 1.4f, -1.2f, null, 2.4f), box, "Cancel").transform, 0, 0, string.Empty);
        // Handed to Engine.Asset together with the path Prefabs/MessageBox, unlike the other two
        // prefabs, which pass only the object.
        Engine.Asset(box, "Prefabs/MessageBox");
    }
}
