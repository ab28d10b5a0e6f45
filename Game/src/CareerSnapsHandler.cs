using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the career stages' snap pictures on demand: a card asks for its package and is told
/// (OnRefreshTiersDownloads) once the package is loaded.
/// </summary>
public class CareerSnapsHandler : Manager<CareerSnapsHandler>
{
    private readonly Dictionary<string, List<UITierItem>> waiting = new Dictionary<string, List<UITierItem>>();

    public int WaitingCount
    {
        get { return waiting.Count; }
    }

    public void LoadSpecific(string packageName, UITierItem requester)
    {
        if (string.IsNullOrEmpty(packageName))
        {
            return;
        }
        List<UITierItem> requesters;
        if (!waiting.TryGetValue(packageName, out requesters))
        {
            requesters = new List<UITierItem>();
            waiting[packageName] = requesters;
        }
        if (requester != null && !requesters.Contains(requester))
        {
            requesters.Add(requester);
        }
        if (CareerSnapsDownloadsManager.Get() != null)
        {
            CareerSnapsDownloadsManager.Get().LoadSpecific(packageName);
        }
    }

    /// <summary>
    /// Called when a snaps package is loaded: the cards that asked for it refresh.
    /// </summary>
    public void OnPackageLoaded(string packageName)
    {
        List<UITierItem> requesters;
        if (packageName == null || !waiting.TryGetValue(packageName, out requesters))
        {
            return;
        }
        waiting.Remove(packageName);
        foreach (UITierItem item in requesters)
        {
            if (item != null)
            {
                item.OnRefreshTiersDownloads();
            }
        }
    }
}
