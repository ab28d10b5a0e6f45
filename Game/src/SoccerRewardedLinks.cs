/*
 * Holds reward links until session state arrives. OnSessionStateReceived then marks the session
 * ready, logs each held link and drops them all.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoccerRewardedLinks : MonoBehaviour
{
    public static SoccerRewardedLinks Instance { get; private set; }

    private readonly List<string> pendingLinks = new List<string>();
    private bool sessionReady;

    public bool SessionReady
    {
        get { return sessionReady; }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void AddLink(string link)
    {
        // Null or empty links are skipped.
        if (!string.IsNullOrEmpty(link))
        {
            pendingLinks.Add(link);
        }
    }

    public void OnSessionStateReceived()
    {
        sessionReady = true;
        // Only links queued up to this call are logged; any added later wait for the next call.
        for (int i = 0; i < pendingLinks.Count; i++)
        {
            Debug.Log("[SoccerRewardedLinks] pending link " + pendingLinks[i]);
        }
        pendingLinks.Clear();
    }
}
