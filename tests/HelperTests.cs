/*
 * Exercises the shared Toolkit and helper types one area per test: persistent files, audio fades,
 * delayed actions, hierarchy and sorting helpers, text and key formatting, generated meshes and
 * textures, and the texture download cache. Tests that need a scene call LoadScene first, so each
 * starts from the same saved state. The shared collection keeps these tests from running in
 * parallel with the rest of that collection. EngineCollection.Frames advances time, so fades and
 * delays are checked at chosen points.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The toolkit and helpers that the scripts share, in the engine with the example host's scene.
/// </summary>
[Collection("engine")]
public class HelperTests
{
    /// <summary>
    /// Prefs are cleared before loading so that values left by an earlier test cannot change the
    /// scene. The main camera is returned for tests that project points.
    /// </summary>
    static Camera LoadScene()
    {
        PlayerPrefs.DeleteAll();
        Engine.Load(Scene.Build);
        return Camera.main;
    }

    [Fact]
    public void PersistentFilesAreSavedAndFoundInTheDataFolder()
    {
        // Saving under a subfolder succeeds, and the found file is that relative path joined to
        // the persistent data folder. The second save overwrites rather than appends, as the
        // one-byte read shows.
        Assert.True(Toolkit.SaveData(Path.Combine("speech", "x.mp3"), new byte[] { 1, 2 }));
        var file = Toolkit.GetPersistentFile(Path.Combine("speech", "x.mp3"));
        Assert.Equal(Path.Combine(Toolkit.persistentDataPath, "speech", "x.mp3"), file);
        Assert.True(Toolkit.SaveData(Path.Combine("speech", "x.mp3"), new byte[] { 3 }));
        Assert.Equal(new byte[] { 3 }, File.ReadAllBytes(file));
        // A file that was never saved gives null, not a path.
        Assert.Null(Toolkit.GetPersistentFile("missing.mp3"));
    }

    [Fact]
    public void AudioPlaysFadesAndStops()
    {
        LoadScene();
        var clip = AudioClip.Create("tone", 44100, 1, 44100, false);
        var source = new GameObject("Source", typeof(AudioSource)).GetComponent<AudioSource>();
        // The fade-in targets 0.8 over one second. Halfway the volume is near 0.4, and the 0.3 to
        // 0.5 range allows for frame steps. After 1.1 seconds it has settled at exactly the
        // target.
        Toolkit.FadeIn(clip, source, true, 0.8f, 1);
        EngineCollection.Frames(0.5f);
        Assert.InRange(source.volume, 0.3f, 0.5f);
        EngineCollection.Frames(0.6f);
        Assert.Equal(0.8f, source.volume);
        Assert.True(Toolkit.IsPlaying(source));

        var other = new GameObject("Other", typeof(AudioSource)).GetComponent<AudioSource>();
        // CrossFade hands the old clip to the other source while the new clip plays on the first.
        // After 0.6 seconds the other source has stopped and the first plays "next" at volume 1.
        Toolkit.CrossFade(AudioClip.Create("next", 44100, 1, 44100, false), source, other, 1, 0.5f, true);
        Assert.Equal("tone", other.clip.name);
        EngineCollection.Frames(0.6f);
        Assert.False(other.isPlaying);
        Assert.Equal("next", source.clip.name);
        Assert.Equal(1, source.volume);

        // A fade-in ends the fade-out still running on the same source.
        Toolkit.FadeOut(source, 1);
        EngineCollection.Frames(0.2f);
        Toolkit.FadeIn(source.clip, source, true, 0.8f, 0.5f);
        EngineCollection.Frames(1);
        Assert.True(source.isPlaying);
        Assert.Equal(0.8f, source.volume);

        // The clip given here is not the one playing, so the source keeps running. With no clip,
        // whatever plays is stopped.
        Toolkit.StopAudioClip(source, clip);
        Assert.True(source.isPlaying);
        Toolkit.StopAudioClip(source);
        Assert.False(source.isPlaying);
        // IsPlaying with no argument also sees a one-shot that was started without a source.
        Toolkit.PlayOneShot(clip);
        Assert.True(Toolkit.IsPlaying());
    }

    [Fact]
    public void DelayedActionsWaitForADelayAConditionOrACoroutine()
    {
        LoadScene();
        var ran = false;
        // With a 0.5 second delay nothing has run at 0.4 seconds, and the action is done by 0.6
        // seconds.
        Toolkit.InvokeDelayedAction(0.5f, () => ran = true);
        EngineCollection.Frames(0.4f);
        Assert.False(ran);
        EngineCollection.Frames(0.2f);
        Assert.True(ran);

        var ready = false;
        var order = string.Empty;
        // The condition overload waits while the predicate is true, so it fires in the frames
        // after ready turns true at 0.1 seconds. The coroutine overload fires after its 0.2 second
        // wait ends, which is later, giving the fixed order.
        Toolkit.InvokeDelayedAction(() => !ready, () => order += "condition;");
        var wait = Toolkit.StartCoroutine(Seconds(0.2f));
        Toolkit.InvokeDelayedAction(wait, () => order += "coroutine;");
        EngineCollection.Frames(0.1f);
        Assert.Equal(string.Empty, order);
        ready = true;
        EngineCollection.Frames(0.05f);
        Assert.Equal("condition;", order);
        EngineCollection.Frames(0.1f);
        Assert.Equal("condition;coroutine;", order);
    }

    /// <summary>
    /// A coroutine that only waits, used as something to wait on.
    /// </summary>
    static System.Collections.IEnumerator Seconds(float seconds)
    {
        yield return new WaitForSeconds(seconds);
    }

    [Fact]
    public void HierarchyHelpersFindSortAndProject()
    {
        var camera = LoadScene();
        // SettingsController is found only with the true argument. The same call finds five
        // RateStarAction objects.
        Assert.Equal(camera, Toolkit.FindUICamera());
        Assert.NotNull(Toolkit.FindObjectOfType<SettingsController>(true));
        Assert.Null(Toolkit.FindObjectOfType<SettingsController>());
        Assert.Equal(5, Toolkit.FindObjectsOfType<RateStarAction>(true).Length);

        var group = new GameObject("Group");
        var child = new GameObject("Child", typeof(SpriteRenderer));
        child.transform.parent = group.transform;
        child.GetComponent<SpriteRenderer>().sortingOrder = 4;
        // Applying layer 7 to the group reaches its child, so the child's parent lookup returns 7.
        // The root has no parent and gets 0. The child lookups from the group find the layer and
        // the order 4 set on the child. ContainsChild only looks downward.
        Toolkit.ApplySortingLayerID(group.transform, 7);
        Assert.Equal(7, Toolkit.GetParentSortingLayerID(child.transform));
        Assert.Equal(0, Toolkit.GetParentSortingLayerID(group.transform));
        Assert.Equal(7, Toolkit.GetChildSortingLayerID(group.transform));
        Assert.Equal(4, Toolkit.GetChildSortingOrder(group.transform));
        Assert.True(Toolkit.ContainsChild(group.transform, child.transform));
        Assert.False(Toolkit.ContainsChild(child.transform, group.transform));

        // A screen point 100 pixels above (360, 640) maps to world (0, 1).
        Assert.Equal(new Vector3(0, 1, 0), Toolkit.WorldPoint(new Vector2(360, 640 + 100), camera));
    }

    [Fact]
    public void TextKeysSealsAndPricesFollowTheirRules()
    {
        // MD5Hash gives the digest as uppercase hex, and null for an empty string rather than a
        // hash.
        Assert.Equal("900150983CD24FB0D6963F7D28E17F72", Toolkit.MD5Hash("abc"));
        Assert.Null(Toolkit.MD5Hash(string.Empty));
        // A Base64 round trip keeps non-ASCII letters intact.
        Assert.Equal("Muschel äöü", Toolkit.Base64Decode(Toolkit.Base64Encode("Muschel äöü")));
        // Normalize collapses repeated marks and spaces, drops trailing dots, and rejoins a split
        // apostrophe and a doubled hyphen. Hash ignores case and a trailing dot.
        Assert.Equal("Wait! ok", Text.Normalize("Wait!!  ok.."));
        Assert.Equal("It's a-b", Text.Normalize("It ' s   a--b"));
        Assert.Equal(Text.Hash("Ask again later."), Text.Hash("ask AGAIN later"));
        // Keys lowercase the language code and join it with an underscore.
        Assert.Equal("party_en", Key.Bundle("party", "EN"));
        Assert.Equal("bundleUpdated_de", Key.LastBundleUpdate("De"));
        // Zulu writes UTC time with milliseconds and a Z suffix. Seal's value is pinned so that
        // any change in how it combines its inputs shows up.
        Assert.Equal("2026-12-14T08:09:10.011Z", SecureRequest.Zulu(new DateTime(2026, 12, 14, 8, 9, 10, 11, DateTimeKind.Utc)));
        Assert.Equal("797d451c", SecureRequest.Seal("data", "zulu", "salt"));
        // The price keeps the amount with its decimal comma and drops the currency symbol.
        Assert.Equal("1,99", new Product("id", "title", "description", "€ 1,99", "EUR").price);
        // For 90 minutes PrettyPrint gives hours and minutes, singular for one. Lists print
        // bracketed and comma-separated, and an empty one prints as [].
        Assert.Equal("1 Hour, 30 Minutes", TimeSpan.FromMinutes(90).PrettyPrint());
        Assert.Equal("11 Seconds", TimeSpan.FromSeconds(11).PrettyPrint());
        Assert.Equal("[1, 2]", new List<int> { 1, 2 }.PrettyPrint());
        Assert.Equal("[]", new int[0].PrettyPrint());
        Assert.Equal("Shell", "shell".ToUpperFirst());
    }

    [Fact]
    public void MeshesTexturesAndTheRetinaGuiAreBuilt()
    {
        // With these arguments the ring has 36 segments of 6 triangle indices each, and 74
        // vertices. Its first vertex lies at (0, 1, 0). A final argument of 2 halves the
        // triangles, and equal first two arguments throw.
        var ring = MeshFactory.CreateCircleMesh(0.5f, 1, Color.white, Color.black);
        Assert.Equal(74, ring.vertices.Length);
        Assert.Equal(36 * 6, ring.triangles.Length);
        Assert.Equal(new Vector3(0, 1, 0), ring.vertices[0]);
        Assert.Equal(36 / 2 * 6, MeshFactory.CreateCircleMesh(0.5f, 1, Color.white, Color.black, 0, 0, 360, 2).triangles.Length);
        Assert.Throws<ArgumentException>(() => MeshFactory.CreateCircleMesh(1, 1, Color.white, Color.black));

        var square = new Texture2D(8, 8);
        square.SetPixels(Enumerable.Repeat(Color.white, 64).ToArray());
        // Cutting a circle from an 8 by 8 white square leaves the corner pixel transparent and the
        // pixel at row 4, column 4 opaque.
        var cut = TextureTools.CircularCutoutTexture(square).GetPixels();
        Assert.Equal(0, cut[0].a);
        Assert.Equal(1, cut[4 * 8 + 4].a);

        var camera = LoadScene();
        // With retina on, the GUI measures 360 by 640 and counts y from the top. World (0, 1) was
        // screen (360, 740), which halves to (180, 370), and 640 minus 370 gives 270.
        GUI.EnableRetina();
        Assert.Equal(new Vector2(180, 270), camera.WorldToGUIPoint(new Vector3(0, 1, 0)));
        Assert.Equal(360, GUI.Width);
        Assert.Equal(640, GUI.Height);
    }

    [Fact]
    public void DownloadedTexturesAreCachedByUrl()
    {
        LoadScene();
        var png = Path.Combine(new Host().data, "fish.png");
        var url = "file://" + png;
        // The file is not yet written, so this download fails during the following frames.
        Assert.Null(DownloadManager.CachedTexture(url));
        EngineCollection.Frames(0.1f);
        File.WriteAllBytes(png, new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 16, 0, 0, 0, 8 });
        // The failed download is not cached, so the next call downloads again.
        Assert.Null(DownloadManager.CachedTexture(url));
        EngineCollection.Frames(0.1f);
        // After the retry has had a frame, the texture is returned, and later calls return the
        // very same object.
        var texture = DownloadManager.CachedTexture(url);
        Assert.Equal(16, texture.width);
        Assert.Equal(8, texture.height);
        Assert.Same(texture, DownloadManager.CachedTexture(url));
    }
}
