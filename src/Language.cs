/*
 * The game's texts in the current language. Each language is one XML file read through
 * ResourceManager.GetLanguageFile(<language name>): sheets of keyed strings, and the language's
 * plural rule. Get looks a key up in a sheet (the "Default" sheet when none is named) and gives
 * the key back when the text is missing. SwitchLanguage loads another language, keeps the choice
 * in PlayerPrefs and tells every ILocalize component in the scene.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public static class Language
{
    public const string DefaultSheet = "Default";
    public const string DefaultLanguage = "English";
    private const string LanguagePrefsKey = "Language";

    private static string _current;
    private static PluralForms _currentPf;
    private static readonly Dictionary<string, Dictionary<string, string>> _sheets = new Dictionary<string, Dictionary<string, string>>();

    public static string CurrentLanguage
    {
        get
        {
            EnsureLoaded();
            return _current;
        }
    }

    /// <summary>The plural rule of the current language.</summary>
    public static PluralForms CurrentPf
    {
        get
        {
            EnsureLoaded();
            return _currentPf;
        }
    }

    public static string Get(string key)
    {
        return Get(key, DefaultSheet);
    }

    public static string Get(string key, string sheetTitle)
    {
        EnsureLoaded();
        Dictionary<string, string> sheet;
        string text;
        if (key != null && _sheets.TryGetValue(sheetTitle ?? DefaultSheet, out sheet) && sheet.TryGetValue(key, out text))
        {
            return text;
        }
        return key;
    }

    /// <summary>Loads the named language (falling back to English when it has no file) and tells every ILocalize.</summary>
    public static void SwitchLanguage(string languageName)
    {
        if (!Load(languageName))
        {
            Load(DefaultLanguage);
        }
        PlayerPrefs.SetString(LanguagePrefsKey, _current);
        foreach (MonoBehaviour behaviour in Object.FindObjectsOfType<MonoBehaviour>())
        {
            ILocalize localize = behaviour as ILocalize;
            if (localize != null)
            {
                localize.OnLanguageSwitch();
            }
        }
    }

    /// <summary>The saved choice, else the device language, else English.</summary>
    private static void EnsureLoaded()
    {
        if (_current != null)
        {
            return;
        }
        if (!Load(PlayerPrefs.GetString(LanguagePrefsKey, Application.systemLanguage.ToString())) && !Load(DefaultLanguage))
        {
            _current = DefaultLanguage;
            _currentPf = new PluralForms(PluralForms.OneOther);
        }
    }

    private static bool Load(string languageName)
    {
        TextAsset file = string.IsNullOrEmpty(languageName) ? null : ResourceManager.GetLanguageFile(languageName);
        if (file == null)
        {
            return false;
        }
        var doc = new XmlDocument();
        doc.LoadXml(file.text);
        XmlElement root = doc.DocumentElement;
        _sheets.Clear();
        foreach (XmlElement sheetElement in root.GetElementsByTagName("sheet"))
        {
            var sheet = new Dictionary<string, string>();
            foreach (XmlElement entry in sheetElement.GetElementsByTagName("text"))
            {
                sheet[entry.GetAttribute("key")] = entry.InnerText;
            }
            _sheets[sheetElement.GetAttribute("name")] = sheet;
        }
        _current = languageName;
        _currentPf = new PluralForms(root.GetAttribute("plural"));
        return true;
    }
}
