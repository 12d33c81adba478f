/*
 * Keeps the phrase bundles for the current language, turns their items into playable entries and
 * fetches the matching audio clips. The static constructor picks the language, restores the
 * disabled list and installs the prepackaged bundles from Resources. LoadBundles then reads every
 * enabled bundle from PlayerPrefs into the shared entries list and starts loading clips already
 * cached on disk. Bundle updates arrive through ServiceClient callbacks, which overwrite the
 * stored JSON and swap that bundle's entries in place. Clips come from Resources, the persistent
 * cache or a remote download, and downloaded clips are written to the cache for later runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Tiny;
using System.Text;
using System.IO;

// ----------------------------------------------------------------------
public static class BundleManager
{
    private const string CODEC = "mp3";
    private const AudioType TYPE = AudioType.MPEG;
    /// <summary>
    /// Files at or below this many bytes are not treated as cached, and download responses shorter
    /// than it are not saved.
    /// </summary>
    private const int MIN_CLIP_FILE_SIZE = 100;
    /// <summary>
    /// Also the number of Custom slots, Custom0 to Custom2, that customBundleIds and NextBundleId
    /// scan.
    /// </summary>
    public const int MAX_CUSTOM_BUNDLES = 3;

    static readonly char DirectorySeparator = Path.DirectorySeparatorChar;

    public static readonly string[] DEFAULT_BUNDLE_IDS = new string[] { "DefaultPositive", "DefaultNeutral", "DefaultNegative" };

    /// <summary>
    /// LoadBundles refetches default bundles once this much time has passed since the last
    /// successful download in the current language.
    /// </summary>
    static readonly TimeSpan BUNDLE_UPDATE_INTERVAL = TimeSpan.FromDays(3);

    /// <summary>
    /// Held only in memory. The static constructor fills it from PlayerPrefs through
    /// DisabledBundlesString, and nothing in this class writes it back.
    /// </summary>
    static List<string> disabledBundles = new List<string>();

    /// <summary>
    /// Shared entry list. LoadEntries rebuilds it, download callbacks patch it per bundle, and the
    /// cache counters and clip loaders all scan it.
    /// </summary>
    static List<Entry> entries = new List<Entry>();

    // ------------------------------------------------------------------
    static BundleManager()
    {
        Analytics.LogEvent(Analytics.CATEGORY_BM, Analytics.ACTION_BM_PERSISTENT_DATA_PATH, Toolkit.persistentDataPath);

        // A language stored in PlayerPrefs wins over the system language, so an explicit choice
        // survives restarts.
        language = PlayerPrefs.GetString(Key.LANGUAGE);

        if (string.IsNullOrEmpty(language))
        {
            language = DetectLanguage().ToString();

            Analytics.Log("detected language: " + language);
        }
        else
        {
            Analytics.Log("loaded language: " + language);
        }

        DisabledBundlesString = PlayerPrefs.GetString(Key.DISABLED_BUNDLES);

        Debug.Log("disabled bundles: " + DisabledBundlesString);


        // Load prepackaged bundles added in build.
        //
        var textAssets = Resources.LoadAll<TextAsset>("bundles/");
        // The try wraps the whole loop, so an exception on one asset also stops the remaining
        // assets from being installed.
        try
        {
            foreach (var textAsset in textAssets)
            {
                var bundle = LoadPrepackagedBundle(textAsset);
                var replace = false; // SHOULD stay false (otherwise bundle is updated!)
                // With replace false, a bundle already in PlayerPrefs is kept, for example a copy
                // downloaded earlier. SaveBundle therefore returns true only on first install.
                if (SaveBundle(bundle, replace))
                {
                    Debug.Log("prepackaged installed: " + bundle);
                    // A freshly installed bundle in the current language is refreshed from the
                    // server at once, instead of waiting for the update interval. Bundles in other
                    // languages are not refreshed here.
                    if (bundle.language.ToLower() == language.ToLower())
                    {
                        DownloadBundleUpdate(bundle.id);
                    }
                }
            }
        }
        catch (Exception e)
        {
            Analytics.LogException(e, "couldn't store bundles", true);
        }

    }

    // ----------------------------------------------------------------------
    // number of remote file downloads in progress
    //
    public static int downloadingCount { get; private set; }

    // ----------------------------------------------------------------------
    // Gets or sets the last bundle update.
    static DateTime lastBundleUpdate
    {
        // The timestamp is kept per language as the string form of DateTime.ToBinary. With no
        // stored value, the default 0 gives DateTime.MinValue, so the first LoadBundles always
        // finds the interval exceeded.
        get { return DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString(Key.LastBundleUpdate(language), "0"))); }
        set { PlayerPrefs.SetString(Key.LastBundleUpdate(language), string.Empty + value.ToBinary()); }
    }

    // ----------------------------------------------------------------------
    // custom bundle ids that are stored in PlayerPrefs
    //
    public static List<string> customBundleIds
    {
        get
        {
            var ids = new List<string>();
            // A slot counts only if a bundle is stored under its key for the current language, so
            // the ids can have gaps: with Custom0 and Custom2 stored, the result is Custom0,
            // Custom2.
            for (int i = 0; i < MAX_CUSTOM_BUNDLES; i++)
            {
                if (PlayerPrefs.HasKey(Key.Bundle(CustomBundleId(i), language)))
                {
                    ids.Add(CustomBundleId(i));
                }
            }
            return ids;
        }
    }

    // ----------------------------------------------------------------------
    // all bundle ids
    //
    public static List<string> allBundleIds
    {
        get
        {
            // Defaults are listed first even when they are not stored; LoadBundles downloads any
            // that are missing.
            var ids = new List<string>(DEFAULT_BUNDLE_IDS);
            ids.AddRange(customBundleIds);
            return ids;
        }
    }

    // ----------------------------------------------------------------------
    public static void DisableBundle(string bundle)
    {
        Analytics.Log("disabling " + bundle);
        // A repeated call never adds the same id twice.
        if (!disabledBundles.Contains(bundle))
        {
            disabledBundles.Add(bundle);
        }
    }

    // ----------------------------------------------------------------------
    public static void EnableBundle(string bundle)
    {
        Analytics.Log("enabling " + bundle);
        if (disabledBundles.Contains(bundle))
        {
            disabledBundles.Remove(bundle);
        }
    }

    // ----------------------------------------------------------------------
    public static bool IsBundleEnabled(string bundle)
    {
        // Any id that is not in the list counts as enabled, including unknown ids.
        return !disabledBundles.Contains(bundle);
    }

    // ----------------------------------------------------------------------
    public static string DisabledBundlesString
    {
        get
        {
            return string.Join(",", disabledBundles.ToArray());
        }
        set
        {
            // Setting replaces the whole list, and a null or empty string leaves nothing disabled.
            // Example: DefaultNegative,Custom1 becomes two ids, and the getter joins them back
            // into the same string.
            disabledBundles.Clear();
            if (!string.IsNullOrEmpty(value))
            {
                disabledBundles.AddRange(value.Split(','));
            }
        }
    }

    // ----------------------------------------------------------------------
    static Language DetectLanguage()
    {
        // English is the fallback for any system language without a matching case. Since
        // systemLanguage has a single value, at most one of the checks below can overwrite it.
        var language = Language.En;
        if (Application.systemLanguage == SystemLanguage.German)
        {
            language = Language.De;
        }
        if (Application.systemLanguage == SystemLanguage.French)
        {
            language = Language.Fr;
        }
        if (Application.systemLanguage == SystemLanguage.Spanish)
        {
            language = Language.Es;
        }
        if (Application.systemLanguage == SystemLanguage.Italian)
        {
            language = Language.It;
        }
        Debug.Log("auto detected language: " + language);
        return language;
    }

    // ----------------------------------------------------------------------
    public static string language;


    // ----------------------------------------------------------------------
    static string AudioFile(Entry entry)
    {
        return AudioFile(entry.text, entry.language, entry.custom);
    }

    // ----------------------------------------------------------------------
    static string AudioFile(string text, string languageCode, bool custom)
    {
        // Builds a relative cache path from speech, default or custom, the lower-case language
        // code, and the text hash with the mp3 extension, joined by the platform separator. For
        // example, a default De entry becomes speech/default/de/ followed by the hash and .mp3
        // (shown here with slashes). Custom and default clips of the same text and language
        // therefore get separate files.
        var sb = new StringBuilder();
        sb.Append("speech");
        sb.Append(DirectorySeparator);
        sb.Append(custom ? "custom" : "default");
        sb.Append(DirectorySeparator);
        sb.Append(languageCode.ToLower());
        sb.Append(DirectorySeparator);
        sb.Append(Text.Hash(text));
        sb.Append(".");
        sb.Append(CODEC);
        return sb.ToString();
    }

    // ----------------------------------------------------------------------
    public static void LoadBundles()
    {
        // Measured once before the loop, so every default bundle in this pass is compared against
        // the same last-update time.
        var sinceLastBundleUpdate = DateTime.UtcNow - lastBundleUpdate;

        Debug.Log("last update delta = " + sinceLastBundleUpdate.PrettyPrint());

        // load enabled bundles
        //
        var enabledBundles = new List<Bundle>();
        foreach (var bundleId in allBundleIds)
        {
            if (!disabledBundles.Contains(bundleId))
            {
                var storageKey = Key.Bundle(bundleId, language);
                if (PlayerPrefs.HasKey(storageKey))
                {
                    // The bundle is read back from its stored JSON. Custom bundles are loaded here
                    // but never refreshed from the server.
                    var bundle = LoadBundle(bundleId);

                    enabledBundles.Add(bundle);

                    // update only default bundles
                    if (!bundle.custom && sinceLastBundleUpdate > BUNDLE_UPDATE_INTERVAL)
                    {
                        DownloadBundleUpdate(bundleId);
                    }
                }
                else
                {
                    Analytics.LogWarning("bundle not found: " + bundleId);
                    // A missing bundle adds no entries now. If its download succeeds, the callback
                    // saves it and adds its entries to the shared list.
                    DownloadBundleUpdate(bundleId); // download if not found
                }
            }
        }

        // load entries from loaded bundles
        //
        LoadEntries(enabledBundles);

        // unload bundle resources
        //
        Resources.UnloadUnusedAssets();

        // load cached clips
        //
        var loadedClips = LoadCachedClips();

        // Counts taken at this point: the clip number is loads started, and each load completes
        // later in its own coroutine.
        Analytics.Log("loaded " + enabledBundles.Count + " bundles");
        Analytics.Log("loaded " + entries.Count + " entries");
        Analytics.Log("loaded " + loadedClips + " clips");
    }

    // ----------------------------------------------------------------------
    // (re)load all cached entries from all bundles in the list
    //
    static int LoadEntries(List<Bundle> bundles)
    {
        // Clearing first makes this a full rebuild, which drops entries of bundles that were
        // disabled or deleted since the last load.
        entries.Clear();
        
        // for each bundle
        foreach (var bundle in bundles)
        {
            LoadEntries(bundle);
        }

        // Reading CachedEntries scans the new list and refreshes cachedEntriesCount as a side
        // effect.
        cachedEntriesCount = CachedEntries.Count;

        return entries.Count;
    }

    // ----------------------------------------------------------------------
    static Entry LoadEntry(Bundle bundle, int index)
    {
        // index must lie within items. Null or empty texts yield null, so callers skip blank
        // lines.
        var text = bundle.items[index];
        if (!string.IsNullOrEmpty(text))
        {
            var entry = new Entry();
            entry.bundleId = bundle.id;
            entry.text = text;
            entry.language = bundle.language;
            entry.custom = bundle.custom;

            // A clip found in Resources is attached at once and file stays unset. Only entries
            // without a packaged clip get a cache path.
            if (!LoadPrepackagedAudioClip(entry))
            {
                entry.file = AudioFile(entry);

            }
            return entry;
        }
        return null;
    }

    // ----------------------------------------------------------------------
    // load entries from bundle items
    //
    static int LoadEntries(Bundle bundle)
    {
        if (bundle.items != null)
        {
            for (int i = 0; i < bundle.items.Count; i++)
            {
                var entry = LoadEntry(bundle, i);
                if (entry != null)
                {
                    entries.Add(entry);
                }
            }
        }
        else
        {
            Analytics.LogWarning("items is null: " + bundle);
        }

        // Returns the item count including blanks, not the number of entries added: items a, empty
        // and b add two entries but return 3.
        return bundle.items != null ? bundle.items.Count : 0;
    }

    // ----------------------------------------------------------------------
    // Unload entries with bundle's id
    //
    static int UnloadEntries(Bundle bundle)
    {
        // Matches on the bundle id alone and ignores the language.
        return entries.RemoveAll(entry => entry.bundleId == bundle.id);
    }

    // ----------------------------------------------------------------------
    public static Bundle LoadPrepackagedBundle(TextAsset textAsset)
    {
        // Only decodes the asset's JSON into a Bundle; nothing is stored until SaveBundle is
        // called.
        return Json.Decode<Bundle>(textAsset.text);
    }

    // ----------------------------------------------------------------------
    public static Bundle LoadBundle(string id)
    {
        return LoadBundle(id, language);
    }

    // ----------------------------------------------------------------------
    public static Bundle LoadBundle(string id, string language)
    {
        // The storage key is built from both id and language, so passing another language reads a
        // different stored bundle.
        var storageKey = Key.Bundle(id, language);
        var json = PlayerPrefs.GetString(storageKey);
        return Json.Decode<Bundle>(json);
    }

    // ----------------------------------------------------------------------
    // just call GetBundle to download latest bundle version
    //
    public static void DownloadBundleUpdate(string bundleId)
    {
        // info
        var info = bundleId + ";" + language.ToLower();

        Analytics.LogEvent(Analytics.CATEGORY_BM, Analytics.ACTION_BM_DOWNLOAD_BUNDLE_UPDATE, info);

        // The callback runs whenever ServiceClient delivers. A result is accepted only with no
        // error code, a payload and at least one item; any other result leaves the stored bundle
        // and the entries untouched.
        ServiceClient.GetBundle(bundleId, language, result =>
        {
            // bundle downloaded okay
            if (!result.errorCode.HasValue && result.payload != null)
            {
                var bundle = result.payload;
                if (bundle.items != null && bundle.items.Count > 0)
                {
                    // One successful download resets the update clock for the whole language, so
                    // the other default bundles also wait out the next interval.
                    Debug.Log("bundle downloaded: " + bundle);

                    // save last bundle update
                    lastBundleUpdate = DateTime.UtcNow;

                    // save to PlayerPrefs (overwrite existing)
                    SaveBundle(bundle, true);

                    // unload obsolete entries
                    var unloadedEntries = UnloadEntries(bundle);

                    // load new entries
                    var loadedEntires = LoadEntries(bundle);

                    // The new entries carry only packaged clips. DownloadNextClip fetches the
                    // others later, and cachedEntriesCount is not rescanned here.
                    Debug.Log("unloded " + unloadedEntries + " entries, loaded " + loadedEntires + " entries");
                }
                else
                {
                    Analytics.LogWarning("bogus bundle downloaded: " + bundleId);
                }
            }
            else
            {
                Analytics.LogWarning("couldn't update bundle: " + bundleId + "\nerror:" + result.errorCode);
            }
        });
    }

    // ----------------------------------------------------------------------
    // returns true if bundle is saved
    //
    public static bool SaveBundle(Bundle bundle, bool repalce = true)
    {
        // The key is derived from the bundle itself, so its id and language choose the slot that
        // is checked and written.
        var storageKey = Key.Bundle(bundle);

        // do not replace existing bundle, if asked so
        if (repalce || !PlayerPrefs.HasKey(storageKey))
        {
            PlayerPrefs.SetString(storageKey, Json.Encode(bundle, false));

            Debug.Log("stored bundle: " + bundle);
            return true;
        }

        return false;
    }

    // ----------------------------------------------------------------------
    // returns true if bundle is deleted
    //
    public static bool DeleteBundle(Bundle bundle)
    {
        var storageKey = Key.Bundle(bundle);

        // Only a custom bundle that is actually stored can be deleted. Default bundles always
        // return false, and so does a custom bundle that is not stored. Entries of a deleted
        // bundle stay in the list until the next LoadBundles.
        if (bundle.custom && PlayerPrefs.HasKey(storageKey))
        {
            PlayerPrefs.DeleteKey(storageKey);
            return true;
        }

        Analytics.LogWarning("couldn't delete non custom bundle: " + bundle);
        return false;
    }

    // ----------------------------------------------------------------------
    // read cached clips from cache folder
    //
    public static int LoadCachedClips()
    {
        // Starts a load only for entries that have no clip and whose file passes IsCached. The
        // count is of loads started, since each coroutine finishes later.
        int cachedClips = 0;
        foreach (var entry in entries)
        {
            if (entry.clip == null && IsCached(entry))
            {
                LoadAudioClip(entry);

                ++cachedClips;
            }
        }

        return cachedClips;
    }

    // ----------------------------------------------------------------------
    public static void DownloadNextClip()
    {
        // Each call starts at most one download, picked at random among the uncached entries, so
        // callers set the pace by how often they call it. If the pick is already downloading,
        // nothing else is tried in this call.
        var uncachedEntries = UncachedEntries;
        if (uncachedEntries.Count > 0)
        {
            var entry = uncachedEntries[UnityEngine.Random.Range(0, uncachedEntries.Count)];
            if (!IsCached(entry) && !entry.downloading)
            {
                LoadAudioClip(entry);
            }
        }
    }

    // ----------------------------------------------------------------------
    public static List<Entry> UncachedEntries
    {
        get
        {
            // The scan also refreshes cachedEntriesCount as all entries minus the uncached ones.
            var uncached = new List<Entry>();
            foreach (var entry in entries)
            {
                if (!IsCached(entry))
                {
                    uncached.Add(entry);
                }
            }

            cachedEntriesCount = entries.Count - uncached.Count;

            return uncached;
        }
    }

    // ----------------------------------------------------------------------
    public static List<Entry> CachedEntries
    {
        get
        {
            var cached = new List<Entry>();
            foreach (var entry in entries)
            {
                if (IsCached(entry))
                {
                    cached.Add(entry);
                }
            }

            cachedEntriesCount = cached.Count;

            return cached;
        }
    }

    // ----------------------------------------------------------------------
    // a cached number of cached entries.. :)
    static int cachedEntriesCount;
    /// <summary>
    /// Returns the count from the last scan by CachedEntries or UncachedEntries. Later downloads or
    /// bundle updates show up only after the next scan.
    /// </summary>
    public static int CachedEntriesCount
    {
        get { return cachedEntriesCount; }
    }

    // ----------------------------------------------------------------------
    public static int UncachedEntriesCount
    {
        // Uses the live entry count but the last scanned cached count. Example: 40 entries with 30
        // cached at the last scan gives 10.
        get { return entries.Count - cachedEntriesCount; }
    }

    // ----------------------------------------------------------------------
    public static bool IsCached(Entry entry)
    {
        // check resources folder
        if (entry.clip)
        {
            // A clip that is already attached, whether packaged or loaded, counts as cached
            // without touching the file system.
            return true;
        }

        // biggest head scratcher of the year: data path is not accessible from
        // other then the main thread..
        //
        string file = Toolkit.GetPersistentFile(entry.file);
        // A null path counts as not cached. A file must exceed MIN_CLIP_FILE_SIZE to count, so
        // truncated files are fetched again.
        if (file != null)
        {
            var info = new FileInfo(file);
            if (info.Length > MIN_CLIP_FILE_SIZE)
            {
                return true;
            }
        }
        return false;
    }

    // ----------------------------------------------------------------------
    // loading prepackaged audio clips is a synchronous operation so we can do
    // that anywhere, e.g. while building entries list.
    //
    public static bool LoadPrepackagedAudioClip(Entry entry)
    {
        if (entry.clip == null)
        {
            // Resources path: Speech/, then the lower-case language, then the text hash, with no
            // extension. An existing clip is kept, and a missing asset leaves clip null so the
            // method returns false.
            entry.clip = Resources.Load<AudioClip>("Speech/" + entry.language.ToLower() + "/" + Text.Hash(entry.text));
        }

        return entry.clip != null;
    }

    // ----------------------------------------------------------------------
    public static void LoadAudioClip(Entry entry)
    {
        // Runs _LoadAudioClip on Toolkit's coroutine runner and returns at once; the clip is
        // attached later.
        Toolkit.StartCoroutine(_LoadAudioClip(entry));
    }

    // ----------------------------------------------------------------------
    public static IEnumerator _LoadAudioClip(Entry entry)
    {

        // clip is loaded bypassing caching coz the clip is prepackaged
        //
        if (entry.clip != null)
        {
            yield break;
        }


        // request file from cache or remote server
        //
        WWW www = null;

        // Three cases. A cached file is read through a file URL. An uncached entry that is not yet
        // downloading starts a remote request. An uncached entry that is already downloading gets
        // no request, so this coroutine ends without a clip.
        if (IsCached(entry))
        {
            // if the file is actually in the cache use its file path
            //
            www = new WWW("file://" + Toolkit.GetPersistentFile(entry.file));
        }
        else if (!entry.downloading)
        {
            // prepare for download

            entry.downloading = true;
            // The flag and the counter are raised together here and lowered together once the
            // request is done.
            ++downloadingCount;

            string requestUrl = ServiceClient.GetSpeechRequestURL(entry.text, entry.language, "." + CODEC, entry.custom);

            Debug.Log("downloading remote file: " + requestUrl);

            Analytics.LogEvent(Analytics.CATEGORY_BM, entry.custom ? Analytics.ACTION_BM_DOWNLOAD_CUSTOM_CLIP : Analytics.ACTION_BM_DOWNLOAD_DEFAULT_CLIP, entry.text);

            // start downloading
            www = new WWW(requestUrl);
        }

        if (www != null)
        {
            // wait for downloaded file

            yield return www;

            // This loop waits further only if yielding on the request returned before the request
            // finished.
            while (!www.isDone)
            {
                Debug.Log("still downloading...");
                yield return null;
            }

            // Only a remote request sets the flag, so a read from the cache leaves
            // downloadingCount unchanged.
            if (entry.downloading)
            {
                entry.downloading = false;
                --downloadingCount;
            }



            // cache the file, if it wasn't cached
            //
            if (!IsCached(entry))
            {

                // sometimes file returned is corrupted and can't be loaded.
                // ignore error answers and too small files..
                //
                if (www.error == null && www.bytes.Length >= MIN_CLIP_FILE_SIZE)
                {
                    // Written only when the response has no error and at least MIN_CLIP_FILE_SIZE
                    // bytes. Otherwise nothing is cached and a later attempt downloads again,
                    // though a clip is still created from the response below.
                    SaveToCache(entry, www.bytes);
                }
            }

            yield return null;

            // The clip is created from the response whether it came from the cache or the server;
            // false requests a 2D clip.
            entry.clip = www.GetAudioClipCompressed(false /* 3D audio sucks ;) */);

            if (entry.clip != null)
            {
                // it has to be water proof; wait untill audio is loaded!
                
                while (entry.clip.loadState == AudioDataLoadState.Loading)
                {
                    // Because of this wait, callers that yield on this coroutine, such as
                    // _Preview, get a clip that has finished loading or failed, not one still
                    // loading.
                    yield return null;
                }

                // set audio name to text hash (used in Mic Controller to
                // determine answer correctness!)
                //
                entry.clip.name = Text.Hash(entry.text);
            }
            else
            {
                Analytics.LogWarning("couldn't load: " + entry.file);
            }
        }
    }

    // ----------------------------------------------------------------------
    static void SaveToCache(Entry entry, byte[] bytes)
    {
        // Without a persistent data path, the bytes are dropped with a warning and the entry stays
        // uncached.
        if (string.IsNullOrEmpty(Toolkit.persistentDataPath))
        {
            Analytics.LogWarning("couldn't save to cache: no persistent data path");
            return;
        }

        if (!Toolkit.SaveData(entry.file, bytes))
        {
            Analytics.LogWarning("couldn't save to cache: " + Toolkit.persistentDataPath);
        }
    }

    // ----------------------------------------------------------------------
    // returns "Custom" + index
    //
    static string CustomBundleId(int index)
    {
        return "Custom" + index;
    }

    // ----------------------------------------------------------------------
    // return next custom id, e.g. Custom0, Custom1, Custom2
    // null if none left
    //
    static string NextBundleId()
    {
        // Returns the first free slot, so deleted slots are reused. With Custom0 and Custom2
        // stored it returns Custom1; with all three stored it returns null.
        for (int i = 0; i < MAX_CUSTOM_BUNDLES; i++)
        {
            if (!PlayerPrefs.HasKey(Key.Bundle(CustomBundleId(i), language)))
            {
                return CustomBundleId(i);
            }
        }
        return null;
    }


    // ----------------------------------------------------------------------
    public static Bundle CreateCustom(string name)
    {
        var customBundleId = NextBundleId();

        if (customBundleId != null)
        {
            // The bundle exists only in memory, with an empty item list. Until it is saved with
            // SaveBundle, NextBundleId keeps returning the same id.
            return new Bundle(customBundleId, language, name, true) {items = new List<string>() };
        }

        return null;
    }

    // ----------------------------------------------------------------------
    static IEnumerator _Preview(Bundle bundle, int index)
    {
        // The entry is built straight from the bundle and is not added to the shared list, so
        // unsaved or disabled bundles can be previewed. An uncached item is downloaded and cached
        // like any other clip.
        var entry = LoadEntry(bundle, index);
        if (entry != null) {
            yield return Toolkit.StartCoroutine(_LoadAudioClip(entry));
            if (entry.clip != null)
            {
                // Speaks through the first AnswerController found, once the clip has finished
                // loading.
                Toolkit.FindObjectOfType<AnswerController>(false).StartTalking(entry);
            }
            else {
                Debug.LogWarning("couldn't preview: " + entry.text);
            }
        }
        else {
            Debug.LogWarning("couldn't load entry: " + bundle + ", " + index);
        }
    }

    // ----------------------------------------------------------------------
    public static void Preview(Bundle bundle, int index)
    {
        // Returns at once; playback starts when the coroutine has loaded the clip.
        Toolkit.StartCoroutine(_Preview(bundle, index));
    }

}
