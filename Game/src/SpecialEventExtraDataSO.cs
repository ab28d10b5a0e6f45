using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The extra pictures and texts of an event phase (cup, ticket, banner, and localization ids by
/// key), loaded from its package.
/// </summary>
public class SpecialEventExtraDataSO : ScriptableObject
{
    [Serializable]
    public class LocalizationEntry
    {
        public string key;

        public string localizationId;
    }

    public Sprite cupSprite;

    public Sprite ticket;

    public Sprite banner;

    public List<LocalizationEntry> localizations = new List<LocalizationEntry>();

    public string GetLocalizationById(string key)
    {
        foreach (LocalizationEntry entry in localizations)
        {
            if (entry != null && entry.key == key)
            {
                return entry.localizationId;
            }
        }
        return null;
    }
}
