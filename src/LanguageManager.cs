/*
 * Picks a language from the saved preference or the system language and loads its LanguageTable
 * from Resources. A coroutine then tries to replace that table with one from an asset bundle. A
 * lazily created singleton holds the current language and table, and the static CurrentLanguage
 * property and Get overloads all route through it. Each language change raises OnLanguageChanged
 * and rewrites the text of every active LocalizedText. Lookups return an empty string when the key
 * or table is missing, and the chosen language is persisted in PlayerPrefs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LanguageManager {
    /// <summary>
    /// 2-alpha ISO 639-1 codes
    /// https://en.wikipedia.org/wiki/List_of_ISO_639-1_codes
    /// </summary>
    public enum ISOLanguage {
        /// <summary>
        /// Each member name, lowercased, forms the resource path and bundle name suffix, so EN
        /// loads Localization/language_en and bundle language_en; the uppercase name is also what
        /// PlayerPrefs stores.
        /// </summary>
        AF, // Afrikaans
        AR, // Arabic
        EU, // Basque
        BY, // Belarusian
        BG, // Bulgarian
        CA, // Catalan
        ZH, // Chinese
        CS, // Czech
        DA, // Danish
        NL, // Dutch
        EN, // English
        ET, // Estonian
        FO, // Faroese
        FI, // Finnish
        FR, // French
        DE, // German
        EL, // Greek
        IW, // Hebrew
        HU, // Hungarian
        IS, // Icelandic
        IN, // Indonesian
        IT, // Italian
        JA, // Japanese
        KO, // Korean
        LV, // Latvian
        LT, // Lithuanian
        NO, // Norwegian
        PL, // Polish
        PT, // Portuguese
        RO, // Romanian
        RU, // Russian
        SH, // Serbo-Croatian
        SK, // Slovak
        SL, // Slovenian
        ES, // Spanish
        SV, // Swedish
        TH, // Thai
        TR, // Turkish
        UK, // Ukrainian
        VI, // Vietnamese
    }
        
    /// <summary>
    /// Prefix joined with the lowercased code by both HasLanguage and LoadLanguage when loading
    /// from Resources.
    /// </summary>
    public static string sResourcePath = "Localization/language_";
    public static string sSrcFolder = "/AlvaTra/Localization/";
    public static string sSrcMainDefaultPath = "/AlvaTra/Localization/main_en.txt";

    public static string sSrcMainPattern = "main_*.txt";
    public static string sSrcMainRoot = "/AlvaTra/Localization/Bundled/";
    public static string sSrcMinimumPattern = "minimum_*.txt";

    /// <summary>
    /// Unknown and any SystemLanguage without a case here fall back to EN, e.g.
    /// SystemLanguage.ChineseSimplified returns EN because only plain Chinese maps to ZH.
    /// </summary>
    public static ISOLanguage ISOCodeFromSystemLanguage(SystemLanguage lang) {
        switch (lang) {
            case SystemLanguage.Afrikaans: return ISOLanguage.AF;
            case SystemLanguage.Arabic: return ISOLanguage.AR;
            case SystemLanguage.Basque: return ISOLanguage.EU;
            case SystemLanguage.Belarusian: return ISOLanguage.BY;
            case SystemLanguage.Bulgarian: return ISOLanguage.BG;
            case SystemLanguage.Catalan: return ISOLanguage.CA;
            case SystemLanguage.Chinese: return ISOLanguage.ZH;
            case SystemLanguage.Czech: return ISOLanguage.CS;
            case SystemLanguage.Danish: return ISOLanguage.DA;
            case SystemLanguage.Dutch: return ISOLanguage.NL;
            case SystemLanguage.English: return ISOLanguage.EN;
            case SystemLanguage.Estonian: return ISOLanguage.ET;
            case SystemLanguage.Faroese: return ISOLanguage.FO;
            case SystemLanguage.Finnish: return ISOLanguage.FI;
            case SystemLanguage.French: return ISOLanguage.FR;
            case SystemLanguage.German: return ISOLanguage.DE;
            case SystemLanguage.Greek: return ISOLanguage.EL;
            case SystemLanguage.Hebrew: return ISOLanguage.IW;
            case SystemLanguage.Hungarian: return ISOLanguage.HU;
            case SystemLanguage.Icelandic: return ISOLanguage.IS;
            case SystemLanguage.Indonesian: return ISOLanguage.IN;
            case SystemLanguage.Italian: return ISOLanguage.IT;    
            case SystemLanguage.Japanese: return ISOLanguage.JA;    
            case SystemLanguage.Korean: return ISOLanguage.KO;    
            case SystemLanguage.Latvian: return ISOLanguage.LV;    
            case SystemLanguage.Lithuanian: return ISOLanguage.LT;    
            case SystemLanguage.Norwegian: return ISOLanguage.NO;    
            case SystemLanguage.Polish: return ISOLanguage.PL;    
            case SystemLanguage.Portuguese: return ISOLanguage.PT;    
            case SystemLanguage.Romanian: return ISOLanguage.RO;    
            case SystemLanguage.Russian: return ISOLanguage.RU;    
            case SystemLanguage.SerboCroatian: return ISOLanguage.SH;    
            case SystemLanguage.Slovak: return ISOLanguage.SK;    
            case SystemLanguage.Slovenian: return ISOLanguage.SL;    
            case SystemLanguage.Spanish: return ISOLanguage.ES;    
            case SystemLanguage.Swedish: return ISOLanguage.SV;    
            case SystemLanguage.Thai: return ISOLanguage.TH;    
            case SystemLanguage.Turkish: return ISOLanguage.TR;    
            case SystemLanguage.Unknown: return ISOLanguage.EN;    
            case SystemLanguage.Ukrainian: return ISOLanguage.UK;    
            case SystemLanguage.Vietnamese: return ISOLanguage.VI;
            default: return ISOLanguage.EN;
        }
    }

    // Singleton instance
    private static LanguageManager _instance;
    /// <summary>
    /// The constructor assigns _instance itself, so the result of the new expression is not stored
    /// here. Because that assignment happens before the constructor touches CurrentLanguage, the
    /// setter's own use of instance finds this object instead of constructing another.
    /// </summary>
    public static LanguageManager instance {
        get {
            if (_instance == null) {
                new LanguageManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Uppercases the input before parsing, so "fr" selects FR; a null or unknown code logs the
    /// exception and leaves the language unchanged.
    /// </summary>
    public static void SetLanguage(string isoLanguage) {
        ISOLanguage index;
        try {
            index = (ISOLanguage)Enum.Parse(typeof(ISOLanguage), isoLanguage.ToUpperInvariant());
        }
        catch (Exception e) {
            Debug.LogException(e);
            return;
        }
        CurrentLanguage = index;
    }
    
    /// <summary>
    /// Starts as EN; LoadLanguage's early return also needs a loaded table, so the first load of EN
    /// still runs.
    /// </summary>
    private ISOLanguage currentLanguage = ISOLanguage.EN;

    /// <summary>
    /// The setter checks Resources for the table before loading, and an unavailable language logs a
    /// warning and loads English instead. The getter reads the field, which LoadLanguage updates
    /// synchronously before any download.
    /// </summary>
    public static ISOLanguage CurrentLanguage {
        get { 
            return instance.currentLanguage; 
        }
        set {
            if (HasLanguage(value)) {
                instance.LoadLanguage(value);
            } else {
                Debug.LogWarning("Unknown language, falling back to english");
                instance.LoadLanguage(ISOLanguage.EN);
            }
        }
    }

    /// <summary>
    /// Active lookup table; null until the first LoadLanguage, and replaced when a bundle table
    /// arrives for the still-current language.
    /// </summary>
    private LanguageTable table;

    /// <summary>
    /// Wraps a lookup key so it resolves against whichever language is current when Resolved is
    /// read; the implicit conversion lets a string be assigned where a Key is expected.
    /// </summary>
    public sealed class Key {
        /// <summary>
        /// Stores the actual key, not the value
        /// </summary>
        public readonly string _value;

        public Key(string value) {
            _value = value;
        }

        public string Resolved {
            get {
                return LanguageManager.Get(_value);
            }
        }

        /// <summary>
        /// Formats the resolved text, e.g. a value "{0} coins" with 5 yields "5 coins"; a missing
        /// key resolves to an empty string, so the result is empty.
        /// </summary>
        public string Resolve(params object[] args) {
            return string.Format(Resolved, args);
        }

        public static implicit operator Key(string d) {
            return new Key(d);
        }
    }

    /// <summary>
    /// Routes the saved or system language through CurrentLanguage, so a language whose table is
    /// not in Resources falls back to English.
    /// </summary>
    public LanguageManager() {
        _instance = this;
        string iso = PlayerPrefs.GetString("currentISOLanguage", String.Empty);
        if (!String.IsNullOrEmpty(iso)) {
            CurrentLanguage = (ISOLanguage)Enum.Parse(typeof(ISOLanguage), iso);
        }
        else {
            CurrentLanguage = ISOCodeFromSystemLanguage(Application.systemLanguage);
        }
    }

    public delegate void LanguageChangedHandler();

    /// <summary>
    /// Public delegate field invoked by DoLanguageChange before the localized texts are rewritten.
    /// </summary>
    public LanguageChangedHandler OnLanguageChanged;

    /// <summary>
    /// Loads the table from Resources only to test that it exists; asset bundles are not consulted
    /// here.
    /// </summary>
    private static bool HasLanguage(ISOLanguage language) {
        var t = Resources.Load<LanguageTable>(sResourcePath + language.ToString().ToLower());
        return t != null;
    }

    /// <summary>
    /// Does nothing when the language is already current and a table is loaded. Otherwise it saves
    /// the choice, loads the Resources table synchronously, and starts DownloadLanguage on a new
    /// GameObject hosting a LanguageLoader, because this plain class cannot run coroutines itself.
    /// </summary>
    public void LoadLanguage(ISOLanguage language) {
        if (currentLanguage == language && table != null) {
            return;
        }
        currentLanguage = language;
        PlayerPrefs.SetString("currentISOLanguage", language.ToString());
        table = Resources.Load<LanguageTable>(sResourcePath + currentLanguage.ToString().ToLower());
        GameObject go = new GameObject("language_loader");
        LanguageLoader ll = go.AddComponent<LanguageLoader>();
        ll.StartCoroutine(DownloadLanguage(ll));
    }

    /// <summary>
    /// If the bundle manager is absent, not ready, or lacks a downloaded bundle, texts are
    /// refreshed at once from the Resources table. The coroutine then waits for the manager and
    /// loads the asset named like its bundle, e.g. language_fr from bundle language_fr. The host
    /// object is destroyed at the end either way.
    /// </summary>
    IEnumerator DownloadLanguage(LanguageLoader ll) {
        var language = currentLanguage;
        var bundleName = "language_" + language.ToString().ToLower();
        if (!AssetBundleManager.exists || !AssetBundleManager.instance.isReady || !AssetBundleManager.instance.ExistsAndBundleIsDownloaded(bundleName, bundleName)) {
            DoLanguageChange();
        }
        while (!AssetBundleManager.exists || !AssetBundleManager.instance.isReady)
            yield return null;
        var op = AssetBundleManager.instance.LoadAssetAsync(bundleName, bundleName);
        while (!op.IsDone())
            yield return null;
        var loaded = AssetBundleManager.ConvertObject<LanguageTable>(op.GetAsset());
        // The captured language guards against a switch made while waiting: a table for a language
        // that is no longer current is discarded, as is a failed load.
        if (language == currentLanguage && loaded != null) {
            table = loaded;
            DoLanguageChange();
        }
        GameObject.DestroyImmediate(ll.gameObject);
    }

    private void DoLanguageChange() {
        if (OnLanguageChanged != null) {
            OnLanguageChanged();
        }

        // Each LocalizedText is paired with a TextMeshProUGUI by its RequireComponent, and
        // receives its key's value or an empty string.
        var texts = GameObject.FindObjectsOfType<LocalizedText>();
        for (var i = 0; i < texts.Length; i++) {
            texts[i].GetComponent<TMPro.TextMeshProUGUI>().text = GetValue(texts[i].Key);
        }
    }

    public static string Get(string key) {
        return instance.GetValue(key);
    }

    /// <summary>
    /// The fixed-arity overloads format the looked-up value with string.Format; GetValue returns an
    /// empty string for a missing key, so the formatted result is empty too.
    /// </summary>
    public static string Get(string key, object arg1) {
        string value = instance.GetValue(key);
        if (value == null) return String.Empty;
        return string.Format(value, arg1);
    }

    public static string Get(string key, object arg1, object arg2) {
        string value = instance.GetValue(key);
        if (value == null) return String.Empty;
        return string.Format(value, arg1, arg2);
    }

    public static string Get(string key, object arg1, object arg2, object arg3) {
        string value = instance.GetValue(key);
        if (value == null) return String.Empty;
        return string.Format(value, arg1, arg2, arg3);
    }

    /// <summary>
    /// Delegates to GetValue, which formats only when at least one argument is given.
    /// </summary>
    public static string Get(string key, params object[] args) {
        return instance.GetValue(key, args);
    }

    /// <summary>
    /// Returns null for a null key, a missing table, or a key absent from the table; the public
    /// lookups turn that null into an empty string.
    /// </summary>
    private string GetValueRaw(string key) {
        if (key == null || table == null) return null;
        return table.Get(key);
    }

    public string GetValue(string key) {
        return GetValueRaw(key) ?? String.Empty;
    }

    /// <summary>
    /// With null or no args the raw value comes back unformatted, so braces in it stay as they are;
    /// with args, "{0}%" and 50 becomes "50%".
    /// </summary>
    public string GetValue(string key, params object[] args) {
        var val = GetValueRaw(key);
        if (val == null) {
            return String.Empty;
        }
        if (args != null && args.Length > 0) {
            return string.Format(val, args);
        }

        return val;
    }

    /// <summary>
    /// Unlike GetValue, this tells a missing key apart from a value that is itself empty.
    /// </summary>
    public bool TryGetValue(string key, out string value) {
        if (key == null || table == null) {
            value = String.Empty;
            return false;
        }
        var res = table.Get(key);
        if (res == null) {
            value = String.Empty;
            return false;
        }
        value = res;
        return true;
    }

    public bool KeyExists(string key) {
        if (key == null || table == null) {
            return false;
        }
        return table.Get(key) != null;
    }

    /// <summary>
    /// Loads the current language first if no table exists, then returns the key array that
    /// LanguageTable sorts when filled through Set.
    /// </summary>
    public string[] SortedKeyList()
    {
        if (table == null)
        {
            LoadLanguage(currentLanguage);
        }
        return table.GetKeys();
    }
}
