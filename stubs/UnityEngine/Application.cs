// Stand-in for the Unity engine's application services: Application (an Android player),
// PlayerPrefs kept in a file, Resources from the build output and the host's prefabs, WWW over
// HTTP and file URLs, SystemInfo and Debug (to standard output).
// Settings: PERSISTENT_DATA_PATH (the data folder), DEVICE_OFFLINE=1 (no network), and
// WWW_URL_MAP="from=to;from=to" (URL prefixes that reach this machine instead).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown
    }

    public enum DeviceType { Handheld }

    public static class Application
    {
        /// <summary>
        /// Fixed values: the player always looks like an Android phone build running outside the
        /// editor, whatever machine hosts it.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static bool isMobilePlatform { get { return true; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static string bundleIdentifier { get; set; }
        /// <summary>
        /// Always 0, even after LoadLevel with another index, where Unity reports the index of the
        /// last loaded level.
        /// </summary>
        public static int loadedLevel { get { return 0; } }

        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    // Unity picks the device's app data folder; here it is PERSISTENT_DATA_PATH or
                    // a folder under local application data, and the folder is created on every
                    // read.
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity3d", bundleIdentifier ?? "player");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// From the process's culture, e.g. de-DE gives German; Unknown when it names no language.
        /// </summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                var culture = CultureInfo.CurrentUICulture;
                while (!culture.IsNeutralCulture && !culture.Equals(CultureInfo.InvariantCulture)) culture = culture.Parent;
                SystemLanguage language;
                return Enum.TryParse(culture.EnglishName.Split(' ')[0], out language) ? language : SystemLanguage.Unknown;
            }
        }

        public static NetworkReachability internetReachability
        {
            get { return Environment.GetEnvironmentVariable("DEVICE_OFFLINE") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        /// <summary>
        /// Only prints the URL; unlike Unity, no browser opens.
        /// </summary>
        public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }

        /// <summary>
        /// The index or name is ignored: at the end of the current Engine.Frame the same scene is
        /// rebuilt from the action given to Engine.Load.
        /// </summary>
        public static void LoadLevel(int index) { Engine.RequestLoad(); }
        public static void LoadLevel(string name) { Engine.RequestLoad(); }
    }

    public static class PlayerPrefs
    {
        class Store
        {
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
        }

        static Store store;

        /// <summary>
        /// Prefs are kept as JSON in this file, not in the platform's own store; they are read once
        /// on first use and written only by Save, which Engine.Quit calls.
        /// </summary>
        static string file { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        static Store prefs
        {
            get
            {
                if (store == null) store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file)) : new Store();
                return store;
            }
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return prefs.strings.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            prefs.ints.Remove(key);
            prefs.strings[key] = value;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return prefs.ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            prefs.strings.Remove(key);
            prefs.ints[key] = value;
        }

        public static bool HasKey(string key) { return prefs.strings.ContainsKey(key) || prefs.ints.ContainsKey(key); }

        public static void DeleteKey(string key)
        {
            prefs.strings.Remove(key);
            prefs.ints.Remove(key);
        }

        public static void DeleteAll() { store = new Store(); }

        public static void Save()
        {
            File.WriteAllText(file, JsonSerializer.Serialize(prefs, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
        }
    }

    public class TextAsset : Object
    {
        internal TextAsset() { }
        public TextAsset(string text) { bytes = Encoding.UTF8.GetBytes(text); }

        public byte[] bytes { get; internal set; }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        static string root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        /// <summary>
        /// A registered prefab, a text file as TextAsset or a WAV file as AudioClip, found by its
        /// path under Resources without extension; null when there is none.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            GameObject prefab;
            if (prefabs.TryGetValue(path, out prefab)) return prefab as T;
            var dir = Path.Combine(root, Path.GetDirectoryName(path) ?? string.Empty);
            var name = Path.GetFileName(path);
            if (!Directory.Exists(dir)) return null;
            var file = Directory.GetFiles(dir, name + ".*").FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name);
            return file == null ? null : LoadFile(file) as T;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            var dir = Path.Combine(root, path);
            if (!Directory.Exists(dir)) return new T[0];
            // Only files on disk are returned, never prefabs registered with Engine.Asset, unlike
            // Unity, which also returns prefabs in the folder.
            return Directory.GetFiles(dir).OrderBy(f => f).Select(LoadFile).OfType<T>().ToArray();
        }

        static Object LoadFile(string file)
        {
            Object asset;
            if (!loaded.TryGetValue(file, out asset))
            {
                var bytes = File.ReadAllBytes(file);
                // Any file that is not .wav becomes a TextAsset, so a .png, for example, gives
                // null from Load<Texture2D>.
                asset = Path.GetExtension(file) == ".wav" ? (Object)AudioClip.FromWav(bytes) : new TextAsset { bytes = bytes };
                asset.name = Path.GetFileNameWithoutExtension(file);
                loaded[file] = asset;
            }
            return asset;
        }

        public static void UnloadUnusedAssets() { loaded.Clear(); }
    }

    public class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public bool isDone { get; private set; }
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public WWW(string url) : this(url, null, null) { }

        /// <summary>
        /// The request finishes before the constructor returns; an unreachable host ends in error.
        /// </summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            bytes = new byte[0];
            try
            {
                if (url.StartsWith("file://"))
                {
                    bytes = File.ReadAllBytes(url.Substring("file://".Length));
                }
                else if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    error = "Cannot connect to destination host";
                }
                else
                {
                    var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, Map(url));
                    if (postData != null) request.Content = new ByteArrayContent(postData);
                    foreach (var header in headers ?? new Dictionary<string, string>())
                    {
                        if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                        {
                            request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                    using (var response = client.Send(request))
                    {
                        var body = new MemoryStream();
                        response.Content.ReadAsStream().CopyTo(body);
                        bytes = body.ToArray();
                        if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            isDone = true;
        }

        static string Map(string url)
        {
            foreach (var pair in (Environment.GetEnvironmentVariable("WWW_URL_MAP") ?? string.Empty).Split(';'))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                if (parts.Length == 2 && parts[0].Length > 0 && url.StartsWith(parts[0])) return parts[1] + url.Substring(parts[0].Length);
            }
            return url;
        }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

        public Texture2D texture { get { return Texture2D.FromImage(bytes); } }

        /// <summary>
        /// The threeD flag is ignored and only WAV bytes are decoded; compressed audio such as MP3,
        /// which Unity decodes, gives null here.
        /// </summary>
        public AudioClip GetAudioClipCompressed(bool threeD) { return AudioClip.FromWav(bytes); }

        /// <summary>
        /// Nothing native to release here.
        /// </summary>
        public void Dispose() { }
    }

    public static class SystemInfo
    {
        public static string deviceName { get { return Environment.MachineName; } }
        public static string deviceModel { get { return Environment.MachineName; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
        public static DeviceType deviceType { get { return DeviceType.Handheld; } }
        public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
    }
}
