/*
 * Looks up the pages, popups and badge configured for a special event tag, falling back to a
 * single default set. Every getter goes through GetViews, so all of them answer from the same
 * entry for a given tag. The two list builders gather that entry's non-empty names without
 * repeats.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Which pages, popups and main-page badge each kind of special event (by its custom event tag)
/// uses. Set in the scene.
/// </summary>
public class CustomViewManager : Manager<CustomViewManager>
{
    [Serializable]
    public class CustomViews
    {
        public string eventTag;

        public string progressPageName;

        public string bufferRewardPageName;

        public string endRewardPageName;

        public string enterPageName;

        public string enterPopupName;

        public string startPopupName;

        public string collectPopupName;

        public UISpecialEventBadgeBase badge;
    }

    public CustomViews defaultViews = new CustomViews();

    public List<CustomViews> views = new List<CustomViews>();

    /// <summary>
    /// This is a linear scan that returns the first entry with the tag, so when a tag is duplicated
    /// the later entries are never used. Null entries are skipped. An empty or null tag, or no
    /// match, returns defaultViews.
    /// </summary>
    public CustomViews GetViews(string eventTag)
    {
        if (!string.IsNullOrEmpty(eventTag))
        {
            foreach (CustomViews v in views)
            {
                if (v != null && v.eventTag == eventTag)
                {
                    return v;
                }
            }
        }
        return defaultViews;
    }

    public string GetSpecialEventProgressPageName(string eventTag)
    {
        return GetViews(eventTag).progressPageName;
    }

    public string GetSpecialEventBufferRewardPageName(string eventTag)
    {
        return GetViews(eventTag).bufferRewardPageName;
    }

    public string GetSpecialEventEndRewardPageName(string eventTag)
    {
        return GetViews(eventTag).endRewardPageName;
    }

    public string GetSpecialEventEnterPageName(string eventTag)
    {
        return GetViews(eventTag).enterPageName;
    }

    public string GetSpecialEventEnterPopupName(string eventTag)
    {
        return GetViews(eventTag).enterPopupName;
    }

    public string GetSpecialEventStartPopupName(string eventTag)
    {
        return GetViews(eventTag).startPopupName;
    }

    public string GetSpecialEventCollectPopupName(string eventTag)
    {
        return GetViews(eventTag).collectPopupName;
    }

    public UISpecialEventBadgeBase GetSpecialEventBadge(string eventTag)
    {
        return GetViews(eventTag).badge;
    }

    /// <summary>
    /// Gathers the four page names in a fixed order through AddName. When none is set it returns
    /// null rather than an empty list, so callers must test for null.
    /// </summary>
    public List<string> GetAllPagesNames(string eventTag)
    {
        CustomViews v = GetViews(eventTag);
        List<string> names = new List<string>();
        AddName(names, v.progressPageName);
        AddName(names, v.bufferRewardPageName);
        AddName(names, v.endRewardPageName);
        AddName(names, v.enterPageName);
        return names.Count > 0 ? names : null;
    }

    /// <summary>
    /// The three popups follow the same rules: with enter "A", start "A" and collect empty, the
    /// result is a list holding just "A".
    /// </summary>
    public List<string> GetAllPopupNames(string eventTag)
    {
        CustomViews v = GetViews(eventTag);
        List<string> names = new List<string>();
        AddName(names, v.enterPopupName);
        AddName(names, v.startPopupName);
        AddName(names, v.collectPopupName);
        return names.Count > 0 ? names : null;
    }

    private static void AddName(List<string> names, string name)
    {
        if (!string.IsNullOrEmpty(name) && !names.Contains(name))
        {
            names.Add(name);
        }
    }
}
