/*
 * Awake publishes the instance and loads texts into a table of language, then text id, then text.
 * Lookups go through CurrentLangId, then English, then the id itself as a last resort.
 * LocalizedText labels register themselves, so a reload or language change rewrites every
 * registered label. ChangeLanguage also broadcasts OnChangeLanguage to the UIManager's GameObject
 * and its children.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// Texts of every language, read from translations.xml (the copy saved in persistentDataPath by
/// the configuration, else the bundled one): &lt;translations&gt;&lt;language id="en"&gt;&lt;text
/// id="key"&gt;Text&lt;/text&gt;...&lt;/language&gt;...&lt;/translations&gt;.
/// </summary>
public class LocalizationManager : MonoBehaviour
{
    public const string LOCALIZATION_FILE = "translations.xml";
    public const string DEFAULT_LANGUAGE = "en";
    public const string SYSTEM_LANGUAGE = "system";
    private const string SAVED_LANGUAGE_KEY = "k_saved_lang_id";

    public static LocalizationManager Instance { get; private set; }

    public TextAsset defaultTranslationsFile;

    /// <summary>
    /// Maps language id to a table of text id to text. Every LoadTexts rebuilds it from scratch.
    /// </summary>
    private readonly Dictionary<string, Dictionary<string, string>> texts = new Dictionary<string, Dictionary<string, string>>();
    /// <summary>
    /// Labels to refresh on a reload or language change. Register keeps duplicates out.
    /// </summary>
    private readonly List<LocalizedText> localizedTexts = new List<LocalizedText>();

    void Awake()
    {
        // Labels whose OnEnable ran before this Awake found no instance, so they are not in the
        // refresh list.
        Instance = this;
        ReloadTexts();
    }

    void OnDestroy()
    {
        // Clears the static only if it still points here, so destroying a second manager does not
        // unset the live one.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public string SystemLangId
    {
        get
        {
            // Only these seven system languages map to their own two-letter ids; every other
            // system language maps to English.
            switch (Application.systemLanguage)
            {
                case SystemLanguage.German: return "de";
                case SystemLanguage.Spanish: return "es";
                case SystemLanguage.French: return "fr";
                case SystemLanguage.Italian: return "it";
                case SystemLanguage.Portuguese: return "pt";
                case SystemLanguage.Russian: return "ru";
                case SystemLanguage.Turkish: return "tr";
                default: return DEFAULT_LANGUAGE;
            }
        }
    }

    public string SavedLangId
    {
        // Returns "system" when nothing is saved, so a fresh install follows the device language.
        get { return PlayerPrefs.GetString(SAVED_LANGUAGE_KEY, SYSTEM_LANGUAGE); }
    }

    /// <summary>
    /// The language the texts are shown in: the saved one, or the system's when "system" is saved;
    /// a language the file does not hold falls back to English.
    /// </summary>
    public string CurrentLangId
    {
        get
        {
            string langId = SavedLangId;
            if (langId == SYSTEM_LANGUAGE)
            {
                langId = SystemLangId;
            }
            // Uses an exact match only. A saved "pt-BR" that the file lacks falls back to English,
            // not to "pt".
            return LanguageIsDefined(langId, true) ? langId : DEFAULT_LANGUAGE;
        }
    }

    public bool LanguageIsDefined(string langId, bool exactMatch)
    {
        if (string.IsNullOrEmpty(langId))
        {
            return false;
        }
        if (texts.ContainsKey(langId))
        {
            return true;
        }
        // Without exactMatch, an id longer than two characters also matches its first two
        // characters. For example, "pt-BR" counts as defined when "pt" is.
        return !exactMatch && langId.Length > 2 && texts.ContainsKey(langId.Substring(0, 2));
    }

    public void ChangeLanguage(string langId)
    {
        // Stores the id as given, without checking that it is defined; CurrentLangId falls back to
        // English for unknown ids.
        PlayerPrefs.SetString(SAVED_LANGUAGE_KEY, langId);
        PlayerPrefs.Save();
        // Runs after saving, because the labels read CurrentLangId from PlayerPrefs.
        RefreshLocalizedTexts();
        if (UIManager.Instance != null)
        {
            UIManager.Instance.BroadcastMessage("OnChangeLanguage", SendMessageOptions.DontRequireReceiver);
        }
    }

    public void ReloadTexts()
    {
        string content = null;
        string savedFile = Path.Combine(Application.persistentDataPath, LOCALIZATION_FILE);
        // Tries sources in order: the saved copy in persistentDataPath, then the assigned asset,
        // then "translations" from Resources. An empty file counts as missing.
        if (File.Exists(savedFile))
        {
            content = File.ReadAllText(savedFile);
        }
        if (string.IsNullOrEmpty(content) && defaultTranslationsFile != null)
        {
            content = defaultTranslationsFile.text;
        }
        if (string.IsNullOrEmpty(content))
        {
            TextAsset bundled = Resources.Load<TextAsset>(Path.GetFileNameWithoutExtension(LOCALIZATION_FILE));
            if (bundled != null)
            {
                content = bundled.text;
            }
        }
        // Null content still goes through LoadTexts, which clears the table. With no source found,
        // every lookup returns its id.
        LoadTexts(content);
        RefreshLocalizedTexts();
    }

    public void LoadTexts(string xmlContent)
    {
        // Cleared first, so malformed XML also leaves the table empty rather than keeping the
        // older texts.
        texts.Clear();
        if (string.IsNullOrEmpty(xmlContent))
        {
            return;
        }
        XmlDocument document = new XmlDocument();
        try
        {
            document.LoadXml(xmlContent);
        }
        catch (XmlException e)
        {
            Debug.LogError("translations could not be read: " + e.Message);
            return;
        }
        // Reads only direct language children of the root and their direct text children. Elements
        // without an id attribute are skipped.
        foreach (XmlNode languageNode in document.DocumentElement.SelectNodes("language"))
        {
            XmlAttribute languageId = languageNode.Attributes["id"];
            if (languageId == null)
            {
                continue;
            }
            Dictionary<string, string> languageTexts;
            // A language listed twice merges into one table. Later texts overwrite earlier ones
            // with the same id.
            if (!texts.TryGetValue(languageId.Value, out languageTexts))
            {
                languageTexts = new Dictionary<string, string>();
                texts.Add(languageId.Value, languageTexts);
            }
            foreach (XmlNode textNode in languageNode.SelectNodes("text"))
            {
                XmlAttribute textId = textNode.Attributes["id"];
                if (textId != null)
                {
                    // InnerText joins all nested text, so markup inside a text element is dropped.
                    languageTexts[textId.Value] = textNode.InnerText;
                }
            }
        }
    }

    public bool TryGetLocaleString(string id, out string text)
    {
        text = null;
        if (string.IsNullOrEmpty(id))
        {
            return false;
        }
        // Tries the current language first, then English. When the current language is English,
        // the same lookup runs twice.
        return TryGetText(CurrentLangId, id, out text) || TryGetText(DEFAULT_LANGUAGE, id, out text);
    }

    /// <summary>
    /// The text in the current language, else in English, else the id itself.
    /// </summary>
    public string GetLocaleString(string id)
    {
        string text;
        if (TryGetLocaleString(id, out text))
        {
            return text;
        }
        return id;
    }

    public string GetLocaleStringWithLocale(string langId, string id)
    {
        string text;
        // Uses langId exactly, with no two-letter fallback, before falling back to English.
        if (TryGetText(langId, id, out text) || TryGetText(DEFAULT_LANGUAGE, id, out text))
        {
            return text;
        }
        return id;
    }

    private bool TryGetText(string langId, string id, out string text)
    {
        text = null;
        Dictionary<string, string> languageTexts;
        // Dictionary lookups throw on a null key, so null ids are answered false before any
        // lookup.
        if (langId == null || id == null || !texts.TryGetValue(langId, out languageTexts))
        {
            return false;
        }
        return languageTexts.TryGetValue(id, out text);
    }

    public void Register(LocalizedText localizedText)
    {
        if (!localizedTexts.Contains(localizedText))
        {
            localizedTexts.Add(localizedText);
        }
    }

    public void Unregister(LocalizedText localizedText)
    {
        localizedTexts.Remove(localizedText);
    }

    private void RefreshLocalizedTexts()
    {
        // Each Refresh rereads the label's text through GetLocaleString.
        for (int i = 0; i < localizedTexts.Count; i++)
        {
            localizedTexts[i].Refresh();
        }
    }
}
