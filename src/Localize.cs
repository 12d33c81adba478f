using System;
using System.Collections.Generic;
using UnityEngine;

// simple localization script with CSV support for .NET capable platforms
// wraps Unity's built in language detection mechanism for Android and iOS

[ExecuteInEditMode]
public class Localize : MonoBehaviour {
    private const string DEFAULT_FILE = "localize"; // default localization file without extension
    private static Dictionary<string, SystemLanguage> languageShortCodes = new Dictionary<string, SystemLanguage>();
    private static Dictionary<string, List<LocalizedString>> allLocalizedData = null; // localized strings including all languages
    private static Dictionary<string, LocalizedString> activeLocalizedData = new Dictionary<string, LocalizedString>(); // localized strings for the current language
    private static HashSet<string> warnings = new HashSet<string>(); // warnings which are issued only one time
    private static HashSet<TextAsset> loadedAssets = new HashSet<TextAsset>(); // all loaded csv files
    private static HashSet<SystemLanguage> supportedLanguages = new HashSet<SystemLanguage>(); // determined from the loaded files
    private static SystemLanguage _defaultLanguage = SystemLanguage.English; // default language for Text() if requested language is not set or unavailable
    private static SystemLanguage _language = SystemLanguage.Unknown; // detected automatically while unknown
    public TextAsset[] localizations; // assign localization files here which will be read after the default file

    public enum TextOptions { normal, lowercase, uppercase, capitalize }

    static Localize() {
        AddLanguageCode("af", SystemLanguage.Afrikaans);
        AddLanguageCode("ar", SystemLanguage.Arabic);
        AddLanguageCode("eu", SystemLanguage.Basque);
        AddLanguageCode("be", SystemLanguage.Belarusian);
        AddLanguageCode("bg", SystemLanguage.Bulgarian);
        AddLanguageCode("ca", SystemLanguage.Catalan);
        AddLanguageCode("zh", SystemLanguage.Chinese);
        AddLanguageCode("cs", SystemLanguage.Czech);
        AddLanguageCode("da", SystemLanguage.Danish);
        AddLanguageCode("nl", SystemLanguage.Dutch);
        AddLanguageCode("en", SystemLanguage.English);
        AddLanguageCode("et", SystemLanguage.Estonian);
        AddLanguageCode("fo", SystemLanguage.Faroese);
        AddLanguageCode("fi", SystemLanguage.Finnish);
        AddLanguageCode("fr", SystemLanguage.French);
        AddLanguageCode("de", SystemLanguage.German);
        AddLanguageCode("el", SystemLanguage.Greek);
        AddLanguageCode("he", SystemLanguage.Hebrew);
        AddLanguageCode("hu", SystemLanguage.Hungarian);
        AddLanguageCode("is", SystemLanguage.Icelandic);
        AddLanguageCode("id", SystemLanguage.Indonesian);
        AddLanguageCode("it", SystemLanguage.Italian);
        AddLanguageCode("ja", SystemLanguage.Japanese);
        AddLanguageCode("ko", SystemLanguage.Korean);
        AddLanguageCode("lv", SystemLanguage.Latvian);
        AddLanguageCode("lt", SystemLanguage.Lithuanian);
        AddLanguageCode("no", SystemLanguage.Norwegian);
        AddLanguageCode("pl", SystemLanguage.Polish);
        AddLanguageCode("pt", SystemLanguage.Portuguese);
        AddLanguageCode("ro", SystemLanguage.Romanian);
        AddLanguageCode("ru", SystemLanguage.Russian);
        AddLanguageCode("hr", SystemLanguage.SerboCroatian);
        AddLanguageCode("sk", SystemLanguage.Slovak);
        AddLanguageCode("sl", SystemLanguage.Slovenian);
        AddLanguageCode("es", SystemLanguage.Spanish);
        AddLanguageCode("sv", SystemLanguage.Swedish);
        AddLanguageCode("th", SystemLanguage.Thai);
        AddLanguageCode("tr", SystemLanguage.Turkish);
        AddLanguageCode("uk", SystemLanguage.Ukrainian);
        AddLanguageCode("vi", SystemLanguage.Vietnamese);
    }

    // the default language
    // used if the requested language is not supported
    public static SystemLanguage DefaultLanguage {
        get { return _defaultLanguage; }
        set {
            if (_defaultLanguage != value && value != SystemLanguage.Unknown) {
                _defaultLanguage = value;
            }
        }
    }

    // the active language
    public static SystemLanguage Language {
        get { return _language; }
        set {
            if (_language != value) {
                _language = value;
                // an unsupported language is still stored; ActiveLanguage then reports the default,
                // and the rebuild switches the texts to it
                RebuildActiveDatabase();
            }
        }
    }

    // returns the active language or the default language if the active language is not supported
    public static SystemLanguage ActiveLanguage {
        get { return supportedLanguages.Contains(Language) ? Language : DefaultLanguage; }
    }

    // the active language as 2-letter ISO code
    public static string LanguageCode {
        get { return GetLanguageCode(Language); }
        set { Language = GetLanguage(value); }
    }

    void Awake() {
        // only a newly loaded file triggers a rebuild, so objects with no new files skip the
        // broadcast
        if (ReloadLocalizations()) {
            RebuildActiveDatabase();
        }
    }

    // loads the default file localize.csv from any "Resources" folder
    // loads all files assigned to the localization in the inspector
    // already loaded files are ignored
    // returns true if the default file or any of the assigned files has been loaded
    // ideal place to call after modifying the current language
    public bool ReloadLocalizations() {
        // the default file is loaded once per Reset(), before the inspector files, so their rows
        // override it
        bool result = allLocalizedData == null && LoadDefaultFile();
        if (localizations != null) {
            foreach (var json in localizations) {
                result |= Load(json);
            }
        }
        return result;
    }

    // resets all loaded data to be replaced with new data
    public static void Reset() {
        loadedAssets.Clear();
        // supportedLanguages and the active texts are kept, so call a load and rebuild before
        // relying on Text() again
        allLocalizedData = null;
    }

    // adds a new mapping from a two-letter language code to a standard SystemLanguage
    public static void AddLanguageCode(string code, SystemLanguage language) {
        if (string.IsNullOrEmpty(code)) throw new ArgumentException("code must be set");
        if (language == SystemLanguage.Unknown) throw new ArgumentException("language must not be unknown");
        // re-adding a code replaces its mapping; GetLanguageCode() returns whichever code for a
        // language comes first when several map to it
        if (languageShortCodes.ContainsKey(code)) languageShortCodes.Remove(code);
        languageShortCodes.Add(code, language);
    }

    // load localize.csv file from any "Resources" folder, the default file must contain all languages
    // returns true if the file has been loaded successfully
    public static bool LoadDefaultFile() {
        if (allLocalizedData == null) allLocalizedData = new Dictionary<string, List<LocalizedString>>();
        var csv = Resources.Load<TextAsset>(DEFAULT_FILE);
        if (csv != null) {
            return Load(csv);
        }
        Debug.LogWarning(DEFAULT_FILE + ".csv not found");
        return false;
    }

    // appends all data from loaded CSV or rewrites previously stored texts to the localization database
    // it is allowed to have multiple localizations loaded that support different languages
    // returns true if some data has been loaded
    // call RebuildActiveDatabase() afterwards to finish loading
    public static bool Load(TextAsset csv) {
        if (loadedAssets.Contains(csv)) return false;
        if (allLocalizedData == null) allLocalizedData = new Dictionary<string, List<LocalizedString>>();
        // splitting on both "\n" and "\r" with empty entries removed handles Windows, Unix and old
        // Mac line endings alike
        var lines = csv.text.Split(new [] { '\n', '\r'}, StringSplitOptions.RemoveEmptyEntries);
        if (lines.Length == 0) {
            throw new InvalidOperationException("no lines read");
        }
        // find first line with data
        int first = 0;
        while (first < lines.Length && (lines[first].StartsWith("#") || string.IsNullOrEmpty(lines[first]))) first++;
        // first line determines column layout!
        var header = lines[first].Split(new [] { ';' }, StringSplitOptions.RemoveEmptyEntries);
        int numColumns = header.Length;
        for (int i = 1; i < header.Length; i++) {
            var languageCode = header[i];
            var language = GetLanguage(languageCode);
            if (language != SystemLanguage.Unknown) {
                // DefaultLanguage starts as English and its setter rejects Unknown, so this only
                // matters if nothing else has set it
                if (DefaultLanguage == SystemLanguage.Unknown) DefaultLanguage = language;
                supportedLanguages.Add(language);
            }
            else {
                // one unknown language column aborts the whole file, and supportedLanguages may
                // already hold the columns read before it
                throw new InvalidOperationException("language code not supported: " + languageCode);
            }
        }
        // load data
        foreach (var line in lines) {
            if (string.IsNullOrEmpty(line.Trim())) continue; // skip empty lines
            if (line.StartsWith("#")) continue; // skip comment
            var cells = line.Split(';');
            if (cells.Length == numColumns) {
                var key = cells[0];
                // a later file replaces a key's entire language list, so languages it lacks for
                // that key are lost, not merged with the earlier file
                if (allLocalizedData.ContainsKey(key)) allLocalizedData.Remove(key);
                var texts = new List<LocalizedString>();
                for (int i = 1; i < cells.Length; i++) {
                    var text = new LocalizedString();
                    text.language = GetLanguage(header[i]);
                    text.text = cells[i].Trim();
                    texts.Add(text);
                }
                allLocalizedData.Add(key, texts);
            }
            else {
                Debug.LogWarning("skipping line: " + line);
            }
        }
        // the asset is only recorded after a full parse, so a file that threw can be loaded again
        loadedAssets.Add(csv);
        return true;
    }

    // applies the options to the string
    static string ApplyTextOptions(string text, TextOptions options) {
        switch (options) {
        case TextOptions.normal:
            return text;
        case TextOptions.lowercase:
            return text.ToLower();
        case TextOptions.uppercase:
            return text.ToUpper();
        case TextOptions.capitalize:
            return text.ToUpperFirst();
        default:
            Debug.LogWarning("unsupported text option");
            return text;
        }
    }

    // applies format to the string
    static string ApplyTextParams(string text, params string[] values) {
        for (int i = values.Length - 1; i >= 0; i--) {
            // replacement runs from the highest number down, so "$10" is replaced before "$1"
            text = text.Replace("$" + i, values[i]);
        }
        return text;
    }

    // returns the localized text according to the supplied key and the active language
    public static string Text(string key, params string[] values) {
        return Text(key, TextOptions.normal, values);
    }

    // returns the localized text according to the supplied key and the active language
    // returns the key itself if no localized text is available
    public static string Text(string key, TextOptions options = TextOptions.normal, params string[] values) {
        if (allLocalizedData != null && !string.IsNullOrEmpty(key)) {
            // a leading "$" lets the same key strings used by Replace() be passed here directly
            if (key.StartsWith("$")) key = key.Substring(1);
            // activeLocalizedData is only filled by RebuildActiveDatabase(), so after Load() alone
            // every lookup falls through to returning the key
            if (activeLocalizedData.ContainsKey(key)) {
                string result = activeLocalizedData[key].text;
                result = ApplyTextParams(result, values);
                result = ApplyTextOptions(result, options);
                return result;
            }
            else if (!warnings.Contains(key)) {
                warnings.Add(key);
                Debug.LogWarning("localized text not found: key = " + key + ", language =  " + ActiveLanguage);
            }
        }
        return key;
    }

    // replaces localized texts in the text and applies format params
    // only the active language data is searched for occurrences
    public static string Replace(string text, params string[] values) {
        if (text.Contains("$")) {
            string[] keys = FindKeys(text);
            // longer keys first, so replacing "score" leaves "$scoreMax" whole
            Array.Sort(keys, (a, b) => b.Length.CompareTo(a.Length));
            foreach (var k in keys) {
                // keys are substituted before numbered params, so a key starting with a digit
                // competes with $0, $1 and so on
                text = text.Replace("$" + k, Text(k));
            }
        }
        text = ApplyTextParams(text, values);
        return text;
    }

    // returns all localization keys occurring in the text using a linear search
    public static string[] FindKeys(string text) {
        var keys = new List<string>();
        var parts = text.Split(new [] { '$' });
        foreach (var part in parts) {
            if (string.IsNullOrEmpty(part)) continue;
            string sub = null;
            foreach (var s in activeLocalizedData.Keys) {
                // keeps the longest matching key, so with keys "score" and "scoreMax" the text
                // "$scoreMax" resolves to "scoreMax"
                if (part.StartsWith(s)) {
                    if (sub == null || sub.Length < s.Length) {
                        sub = s;
                    }
                }
            }
            if (sub != null) {
                keys.Add(sub);
            }
        }
        return keys.ToArray();
    }

    // performs a rebuild of the active localization database and broadcasts the OnLanguageSwitch message
    // this message should re-localize all active texts
    public static void RebuildActiveDatabase() {
        if (allLocalizedData == null) LoadDefaultFile();
        // setting Language may itself call back into this method when the detected language is
        // supported
        if (Language == SystemLanguage.Unknown) Language = DetectLanguage();
        if (ActiveLanguage != SystemLanguage.Unknown) {
            // rows with no text for the active language get no entry and return their key from
            // Text()
            activeLocalizedData.Clear();
            foreach (var lang in allLocalizedData) {
                foreach (var text in lang.Value) {
                    if (text.language == ActiveLanguage) {
                        // only the first entry per language counts if a row repeats a language
                        // column
                        activeLocalizedData[lang.Key] = text;
                        break;
                    }
                }
            }
            warnings.Clear();
            BroadcastLanguageSwitch();
        }
        else {
            Debug.LogWarning("no active language");
        }
    }

    // broadcasts the OnLanguageSwitch signal to all gameObjects
    static void BroadcastLanguageSwitch() {
        if (ActiveLanguage != SystemLanguage.Unknown) {
            Debug.Log("OnLanguageSwitch: " + ActiveLanguage);
            Toolkit.BroadcastAll("OnLanguageSwitch");
        }
    }

    // returns the detected system language only if it is supported
    public static SystemLanguage DetectLanguage() {
        var lang = Application.systemLanguage;
        if (supportedLanguages.Contains(lang)) {
            Debug.Log("detected language: " + lang);
            return lang;
        }
        else if (!warnings.Contains(lang.ToString())) {
            warnings.Add(lang.ToString());
            Debug.LogWarning("language not supported: " + lang);
            // the unsupported warning appears once per system language
            return DefaultLanguage;
        }
        return DefaultLanguage;
    }

    // returns a two-letter language code for the SystemLanguage enum
    public static string GetLanguageCode(SystemLanguage language) {
        foreach (var kvp in languageShortCodes) {
            if (kvp.Value == language) return kvp.Key;
        }
        Debug.LogWarning("language not supported: " + language + " --> use AddLanguageCode() first");
        return null;
    }

    // returns a standard SystemLanguage enum for the 2-letter language code or SystemLanguage.Unknown for an unknown code
    public static SystemLanguage GetLanguage(string languageCode) {
        // throws on a null code
        languageCode = languageCode.Trim();
        if (languageShortCodes.ContainsKey(languageCode)) {
            return languageShortCodes[languageCode];
        }
        Debug.LogWarning("language code not supported: " + languageCode + " --> use AddLanguageCode() first");
        return SystemLanguage.Unknown;
    }

    // data structure for one translated string
    [Serializable]
    struct LocalizedString {
        public SystemLanguage language;
        public string text;
    }
}
