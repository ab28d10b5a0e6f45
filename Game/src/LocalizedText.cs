/*
 * Each label registers with LocalizationManager while enabled. Refresh rebuilds its text in three
 * steps: look up localizationId, apply an optional token replacement, then optional uppercase. The
 * SetLocalizationId overloads set the id and options. SetText detaches the label from
 * localization, so later refreshes leave its text alone.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A text label showing the translation of its localization id, refreshed when the language
/// changes.
/// </summary>
public class LocalizedText : Text
{
    public string localizationId;
    public bool forceUppercase;

    /// <summary>
    /// Token and value for one substitution in the translated text. The token overload sets them;
    /// the other overloads clear them.
    /// </summary>
    private string replaceToken;
    private string replaceValue;

    protected override void OnEnable()
    {
        base.OnEnable();
        if (LocalizationManager.Instance != null)
        {
            LocalizationManager.Instance.Register(this);
        }
        // Refreshes even without a manager, in which case the raw id is shown.
        Refresh();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (LocalizationManager.Instance != null)
        {
            LocalizationManager.Instance.Unregister(this);
        }
    }

    public void SetLocalizationId(string id)
    {
        SetLocalizationId(id, true, false);
    }

    public void SetLocalizationId(string id, bool updateNow)
    {
        SetLocalizationId(id, updateNow, false);
    }

    public void SetLocalizationId(string id, bool updateNow, bool uppercase)
    {
        localizationId = id;
        forceUppercase = uppercase;
        replaceToken = null;
        replaceValue = null;
        if (updateNow)
        {
            Refresh();
        }
    }

    public void SetLocalizationId(string id, string token, string value)
    {
        // Keeps the current forceUppercase, whereas the other overloads overwrite it.
        localizationId = id;
        replaceToken = token;
        replaceValue = value;
        Refresh();
    }

    /// <summary>Shows a text as it is, leaving the localization id.</summary>
    public void SetText(string value)
    {
        localizationId = null;
        text = value;
    }

    public void Refresh()
    {
        // An empty id means SetText owns the text, so nothing is rewritten.
        if (string.IsNullOrEmpty(localizationId))
        {
            return;
        }
        string localized = LocalizationManager.Instance != null ? LocalizationManager.Instance.GetLocaleString(localizationId) : localizationId;
        if (!string.IsNullOrEmpty(replaceToken) && localized != null)
        {
            // Replaces every occurrence of the token. "Win {0} coins" with token {0} and value 5
            // gives "Win 5 coins"; a null value removes the token.
            localized = localized.Replace(replaceToken, replaceValue ?? string.Empty);
        }
        if (forceUppercase && localized != null)
        {
            localized = localized.ToUpper();
        }
        text = localized;
    }
}
