using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reports the attribution events (purchases, matches played, challenges sent) to the attribution
/// service; the tracked events are kept in order and logged.
/// </summary>
public class SoccerAdjust : MonoBehaviour
{
    public static SoccerAdjust Instance { get; private set; }

    public string purchaseEventToken = "purchase";
    public string matchPlayedEventToken = "match_played";
    public string challengeSentEventToken = "challenge_sent";

    private readonly List<string> trackedEvents = new List<string>();

    public int MatchesPlayed { get; private set; }

    public IList<string> TrackedEvents
    {
        get { return trackedEvents.AsReadOnly(); }
    }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Only purchases that come with the store's payload are tracked; a purchase without a receipt
    /// cannot be validated by the attribution service.
    /// </summary>
    public void ValidateAndTrackPurchase(string fullProductId, string payload, Mit_InApps.Utils.ExtraParameters extraParameters)
    {
        if (string.IsNullOrEmpty(payload))
        {
            return;
        }
        Track(purchaseEventToken + ":" + fullProductId);
    }

    public void OnMatchPlayed()
    {
        MatchesPlayed++;
        Track(matchPlayedEventToken);
    }

    public void OnPlayWithFriendChallengeSent()
    {
        Track(challengeSentEventToken);
    }

    private void Track(string eventName)
    {
        trackedEvents.Add(eventName);
        Debug.Log("Adjust event " + eventName);
    }
}
