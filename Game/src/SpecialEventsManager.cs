/*
 * Keeps the server's view of the current, shown and upcoming event in three state objects and
 * links each one to its configured description by event id. A state set before Initialize gets its
 * description there, because the lookup returns null until the configuration arrives. Event data
 * is found by going from event id to package name through the descriptions. A get either returns
 * what is in memory or asks the downloads manager to load the package. The loader later calls
 * OnEventRamDataLoaded or OnCupRamDataLoaded, which store the data and notify the listeners that
 * asked, and the requesters kept per event id decide when event data may be dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The special (cup) events: their descriptions from the configuration, the event the player is
/// in (active), the one shown before it starts (visible) and the next one, as the server reports
/// them, and the event data loaded from their asset packages.
/// </summary>
public class SpecialEventsManager : Manager<SpecialEventsManager>
{
    /// <summary>
    /// Wraps a lookup result; isLoaded only says whether data is non-null, so a value stored as
    /// null, or one that fails the typed cast, reads as not loaded.
    /// </summary>
    public class RamDataResponse<T>
    {
        public T data;
        public bool isLoaded;

        public RamDataResponse(T data)
        {
            this.data = data;
            isLoaded = data != null;
        }
    }

    /// <summary>
    /// The event id is appended to each key, so event 12's seen flag is stored under
    /// "special_event_seen_12" and each event keeps its own value.
    /// </summary>
    private const string EVENT_SEEN_KEY = "special_event_seen_";
    private const string REMAINING_LIFES_KEY = "special_event_lifes_";

    /// <summary>
    /// Holds the last event that UnsetActiveEvent ended, and GetActiveEvent falls back to it while
    /// no event is active; SetActiveEvent leaves it as it is.
    /// </summary>
    public ActiveEventState pendingActiveEvent;

    public event EventHandler EventConfigured;
    /// <summary>
    /// Raised with the package name whenever extra data finishes loading; unlike event and cup
    /// data, it goes to every subscriber and not only to registered requesters.
    /// </summary>
    public event Action<string, SpecialEventExtraDataSO> OnExtraDataLoaded;

    /// <summary>
    /// Event descriptions by event id and cup types by name; Initialize replaces both maps
    /// wholesale.
    /// </summary>
    private Dictionary<int, SpecialEventDescription> eventsData = new Dictionary<int, SpecialEventDescription>();
    private Dictionary<string, CupTypeDescription> cupTypesData = new Dictionary<string, CupTypeDescription>();
    private ActiveEventState activeEvent;
    private VisibleEventState visibleEvent;
    private ActiveEventState nextEvent;
    private bool ownedCupsDownloadable;

    /// <summary>
    /// Loaded data is keyed by package name, not by event id, so events that share a package also
    /// share one entry.
    /// </summary>
    private readonly Dictionary<string, SpecialEventDataSO> eventRamData = new Dictionary<string, SpecialEventDataSO>();
    private readonly Dictionary<string, List<SpecialEventCupSO>> cupRamData = new Dictionary<string, List<SpecialEventCupSO>>();
    private readonly Dictionary<string, SpecialEventExtraDataSO> extraData = new Dictionary<string, SpecialEventExtraDataSO>();
    /// <summary>
    /// Lists who holds each event's data; RemoveEventRamData drops the data only once an event's
    /// list is empty.
    /// </summary>
    private readonly Dictionary<int, List<object>> eventRamRequesters = new Dictionary<int, List<object>>();

    public bool IsConfigured
    {
        // Initialize with an empty or null event map leaves this false even though it ran.
        get { return eventsData.Count > 0; }
    }

    public bool OwnedCupsDownloadable
    {
        get { return ownedCupsDownloadable; }
    }

    public void Initialize(Dictionary<int, SpecialEventDescription> events, Dictionary<string, CupTypeDescription> cupTypes)
    {
        // Null maps become empty ones, so later lookups never meet a null dictionary.
        eventsData = events ?? new Dictionary<int, SpecialEventDescription>();
        cupTypesData = cupTypes ?? new Dictionary<string, CupTypeDescription>();
        // Package downloads are requested before EventConfigured is raised, so its handlers find
        // them already under way.
        RequestPackages();
        // States set from server status before the configuration arrived got a null description
        // and are filled in now; states that already have one keep it.
        AttachDescription(activeEvent);
        AttachDescription(nextEvent);
        if (visibleEvent != null && visibleEvent.thisEvent == null)
        {
            visibleEvent.thisEvent = GetEventDescription(visibleEvent.thisEventId);
        }
        if (EventConfigured != null)
        {
            EventConfigured(this, EventArgs.Empty);
        }
    }

    public SpecialEventDescription GetEventDescription(int eventId)
    {
        SpecialEventDescription description;
        // TryGetValue leaves description null for an unknown id, so callers get null instead of an
        // exception.
        eventsData.TryGetValue(eventId, out description);
        return description;
    }

    public CupTypeDescription GetCupTypeDescription(string cupTypeName)
    {
        CupTypeDescription description;
        // The null check is needed because Dictionary throws on a null key; a null or unknown name
        // gives null.
        if (cupTypeName != null && cupTypesData.TryGetValue(cupTypeName, out description))
        {
            return description;
        }
        return null;
    }

    private void AttachDescription(ActiveEventState state)
    {
        if (state != null && state.thisEvent == null)
        {
            state.thisEvent = GetEventDescription(state.thisEventId);
        }
    }

    #region Active, visible and next events

    public bool HasActiveEvent()
    {
        // An event whose id the configuration doesn't describe counts as no event here, though
        // GetActiveEvent still returns it.
        return activeEvent != null && activeEvent.thisEvent != null;
    }

    /// <summary>The active event, or while there is none and allowPending is set, the pending one.</summary>
    public ActiveEventState GetActiveEvent(bool allowPending = true)
    {
        if (activeEvent == null && allowPending)
        {
            return pendingActiveEvent;
        }
        return activeEvent;
    }

    public void SetActiveEvent(int eventId, bool isPlaying, int currentStageId, int lives, long secsToComingSoon, long secsToStart,
        long secsToEnd, long secsToEndSession, long secsToUIEnd, long secsToLastContinue, bool freeTicketAvailable, List<int> allowedTierIds,
        int customFee, int customPrize, int maxStageId, int previousStageId, int attemptCount, List<int> winningsCount, int startLevel,
        bool canRefillLife)
    {
        // A fresh state replaces the old one, so anything kept on the previous state, such as its
        // last cup reward, is dropped.
        activeEvent = new ActiveEventState(eventId, GetEventDescription(eventId));
        activeEvent.UpdateState(isPlaying, currentStageId, lives, secsToComingSoon, secsToStart, secsToEnd, secsToEndSession, secsToUIEnd,
            secsToLastContinue, freeTicketAvailable, allowedTierIds, customFee, customPrize, maxStageId, previousStageId, attemptCount,
            winningsCount, startLevel, canRefillLife);
        // The player's own points in the event, as the server counts them, start what the session adds to.
        if (Manager<WclManager>.Get() != null && winningsCount != null)
        {
            // Reset before summing so that a repeated status doesn't add on top: a winningsCount
            // of [3, 5, 2] always yields 10.
            Manager<WclManager>.Get().userData.winnings = 0;
            foreach (int points in winningsCount)
            {
                Manager<WclManager>.Get().userData.winnings += points;
            }
        }
    }

    public void UpdateActiveEvent(bool isPlaying, int currentStageId, int lives, long secsToComingSoon, long secsToStart, long secsToEnd,
        long secsToEndSession, long secsToUIEnd, long secsToLastContinue, bool freeTicketAvailable, List<int> allowedTierIds, int customFee,
        int customPrize, int maxStageId, int previousStageId, int attemptCount, List<int> winningsCount, int startLevel, bool canRefillLife)
    {
        // Unlike SetActiveEvent, this keeps the same state object, so its cup reward and
        // description survive; with no active event the update is dropped.
        if (activeEvent == null)
        {
            return;
        }
        activeEvent.UpdateState(isPlaying, currentStageId, lives, secsToComingSoon, secsToStart, secsToEnd, secsToEndSession, secsToUIEnd,
            secsToLastContinue, freeTicketAvailable, allowedTierIds, customFee, customPrize, maxStageId, previousStageId, attemptCount,
            winningsCount, startLevel, canRefillLife);
    }

    /// <summary>The ended event stays pending until the server's next status says what follows.</summary>
    public void UnsetActiveEvent()
    {
        if (activeEvent != null)
        {
            // A second call while no event is active keeps the first pending event instead of
            // clearing it.
            pendingActiveEvent = activeEvent;
        }
        activeEvent = null;
    }

    public bool HasVisibleEvent()
    {
        return visibleEvent != null && visibleEvent.thisEvent != null;
    }

    public VisibleEventState GetVisibleEvent()
    {
        return visibleEvent;
    }

    public void SetVisibleEvent(int eventId, long secsToEndVisibility)
    {
        // The state object is reused while the event id stays the same, so only its timers change;
        // a new id builds a new state with that id's description.
        if (visibleEvent == null || visibleEvent.thisEventId != eventId)
        {
            visibleEvent = new VisibleEventState(eventId, GetEventDescription(eventId));
        }
        visibleEvent.UpdateState(0, secsToEndVisibility);
    }

    public void UnsetVisibleEvent()
    {
        visibleEvent = null;
    }

    public ActiveEventState GetNextEvent()
    {
        return nextEvent;
    }

    public void SetNextEvent(int eventId, long secsToComingSoon, long secsToStart, long secsToEnd, long secsToEndSession, long secsToUIEnd, long secsToLastContinue)
    {
        // The next event gets timers only, never progress, and each call builds a new state.
        nextEvent = new ActiveEventState(eventId, GetEventDescription(eventId));
        nextEvent.SetTimers(secsToComingSoon, secsToStart, secsToEnd, secsToEndSession, secsToUIEnd, secsToLastContinue);
    }

    public void UnsetNextEvent()
    {
        nextEvent = null;
    }

    public void SetCupReward(List<BagsProduct> reward)
    {
        // A reward that arrives while no event is active is dropped.
        if (activeEvent != null)
        {
            activeEvent.SetLastCupReward(reward);
        }
    }

    public void SetEventSeen(int eventId, int value)
    {
        PlayerPrefs.SetInt(EVENT_SEEN_KEY + eventId, value);
        // Saved at once, so the flag survives the app being closed right afterwards.
        PlayerPrefs.Save();
    }

    public int GetEventSeen(int eventId)
    {
        // Returns 0 for an event that was never marked.
        return PlayerPrefs.GetInt(EVENT_SEEN_KEY + eventId, 0);
    }

    public void SaveRemainingLifes()
    {
        if (activeEvent != null && activeEvent.currentProgress != null)
        {
            // Stored per event id, so lives saved for one event never carry over into another.
            PlayerPrefs.SetInt(REMAINING_LIFES_KEY + activeEvent.thisEventId, activeEvent.currentProgress.lifesRemaining);
            PlayerPrefs.Save();
        }
    }

    public int GetSavedRemainingLifes(int eventId)
    {
        // The -1 default means nothing was saved, which keeps it apart from a saved count of zero
        // lives.
        return PlayerPrefs.GetInt(REMAINING_LIFES_KEY + eventId, -1);
    }

    /// <summary>
    /// The retry popup shows when the player is out of the event while it still runs and had tried
    /// before.
    /// </summary>
    public bool ShouldShowRetryPopup()
    {
        return activeEvent != null && !activeEvent.IsPlaying() && activeEvent.IsInOngoingState(true) && activeEvent.attemptCount > 0;
    }

    public void SetOwnedCupsAsDownlodable()
    {
        // Only ever set to true; nothing in this class sets it back.
        ownedCupsDownloadable = true;
    }

    #endregion

    #region Event data in memory

    private string EventPackage(int eventId)
    {
        SpecialEventDescription description = GetEventDescription(eventId);
        // Null when the event is unknown, which makes the data getters return an empty response
        // without requesting a load.
        return description != null ? description.assetBundlePackageName : null;
    }

    private string CupPackage(int eventId)
    {
        SpecialEventDescription description = GetEventDescription(eventId);
        // Goes from event id to cup type name to cup type to package, and gives null if any link
        // is missing.
        CupTypeDescription cupType = description != null ? GetCupTypeDescription(description.cupTypeName) : null;
        return cupType != null ? cupType.assetBundlePackageName : null;
    }

    public RamDataResponse<T> GetEventRamData<T>(int eventId, object requester = null) where T : class
    {
        // Goes through the untyped overload, so the requester is registered and a load is
        // requested just the same; the as-cast turns a SpecialEventDataSO that isn't a T into a
        // response with isLoaded false.
        RamDataResponse<SpecialEventDataSO> response = GetEventRamData(eventId, requester);
        return new RamDataResponse<T>(response.data as T);
    }

    public RamDataResponse<SpecialEventDataSO> GetEventRamData(int eventId)
    {
        return GetEventRamData(eventId, null);
    }

    /// <summary>
    /// The event's data if its package is loaded; otherwise an empty response, and the load is
    /// requested.
    /// </summary>
    public RamDataResponse<SpecialEventDataSO> GetEventRamData(int eventId, object requester)
    {
        // The requester is registered even when the data is already present or the event is
        // unknown.
        AddRequester(eventId, requester);
        string package = EventPackage(eventId);
        SpecialEventDataSO data = null;
        // When the package is in memory, TryGetValue fills data and no load is requested;
        // otherwise the response stays empty until the loaded callback stores the data.
        if (package != null && !eventRamData.TryGetValue(package, out data))
        {
            RequestLoad(package);
        }
        return new RamDataResponse<SpecialEventDataSO>(data);
    }

    public RamDataResponse<SpecialEventCupSO> GetCupRamData(int eventId)
    {
        return GetCupRamData(eventId, null);
    }

    public RamDataResponse<SpecialEventCupSO> GetCupRamData(int eventId, object requester)
    {
        AddRequester(eventId, requester);
        string package = CupPackage(eventId);
        List<SpecialEventCupSO> cups = null;
        // Once a package's list is stored, even an empty one, no new load is requested.
        if (package != null && !cupRamData.TryGetValue(package, out cups))
        {
            RequestLoad(package);
        }
        // Only the first cup of the package is handed out; an empty or missing list reads as not
        // loaded.
        return new RamDataResponse<SpecialEventCupSO>(cups != null && cups.Count > 0 ? cups[0] : null);
    }

    /// <summary>A requester holds the event's data, and a listener among them is told when it loads.</summary>
    private void AddRequester(int eventId, object requester)
    {
        // Calls without a requester don't hold the data. A requester added twice is kept once, so
        // one RemoveEventRamData call releases it.
        if (requester != null)
        {
            List<object> requesters;
            if (!eventRamRequesters.TryGetValue(eventId, out requesters))
            {
                requesters = new List<object>();
                eventRamRequesters.Add(eventId, requesters);
            }
            if (!requesters.Contains(requester))
            {
                requesters.Add(requester);
            }
        }
    }

    /// <summary>The listeners waiting on a package, with the id of the event they asked it for.</summary>
    private List<KeyValuePair<int, ISpecialEventStateListener>> Listeners(string packageName, Func<int, string> package)
    {
        // Matches by package name, so the listeners of every event that shares the package are
        // told, each one with the event id it asked for; only requesters that implement
        // ISpecialEventStateListener are picked. The list is built first, so callbacks that add or
        // remove requesters don't change the dictionary while it is being enumerated, which would
        // throw.
        return eventRamRequesters.Where(r => package(r.Key) == packageName)
            .SelectMany(r => r.Value.OfType<ISpecialEventStateListener>().Select(l => new KeyValuePair<int, ISpecialEventStateListener>(r.Key, l)))
            .ToList();
    }

    /// <summary>The data stays in memory while anyone still holds it.</summary>
    public void RemoveEventRamData(int eventId, object requester)
    {
        List<object> requesters;
        if (eventRamRequesters.TryGetValue(eventId, out requesters))
        {
            // Removing a requester that isn't listed does nothing, and while others remain the
            // data stays.
            requesters.Remove(requester);
            if (requesters.Count > 0)
            {
                return;
            }
            eventRamRequesters.Remove(eventId);
        }
        // Also reached when the event has no requester list at all, so data fetched only without a
        // requester is dropped at once.
        string package = EventPackage(eventId);
        if (package != null)
        {
            eventRamData.Remove(package);
        }
    }

    public void RemoveCupRamData(int eventId, object requester)
    {
        // Drops the cup data of the event's package at once; a later GetCupRamData requests the
        // load again.
        string package = CupPackage(eventId);
        if (package != null)
        {
            cupRamData.Remove(package);
        }
    }

    public bool GetExtraDataIfPresent(string packageName, out SpecialEventExtraDataSO data)
    {
        data = null;
        // Returns false for a null or empty name, a package not yet loaded, or one stored as null;
        // data is null whenever the result is false.
        return !string.IsNullOrEmpty(packageName) && extraData.TryGetValue(packageName, out data) && data != null;
    }

    public void OnEventRamDataLoaded(string packageName, SpecialEventDataSO data)
    {
        // Stored before listeners run, so a listener that calls GetEventRamData already sees it
        // loaded; a reload replaces the old entry.
        eventRamData[packageName] = data;
        foreach (var listener in Listeners(packageName, EventPackage))
        {
            listener.Value.OnEventRamDataLoaded(listener.Key, data);
        }
    }

    public void OnCupRamDataLoaded(string packageName, List<SpecialEventCupSO> cups)
    {
        cupRamData[packageName] = cups;
        foreach (var listener in Listeners(packageName, CupPackage))
        {
            // Listeners get the first cup, the same one that GetCupRamData returns.
            listener.Value.OnCupRamDataLoaded(cups[0]);
        }
    }

    public void OnEventExtraDataLoaded(string packageName, SpecialEventExtraDataSO data)
    {
        // Stored before the event is raised, so handlers can read it through
        // GetExtraDataIfPresent.
        extraData[packageName] = data;
        if (OnExtraDataLoaded != null)
        {
            OnExtraDataLoaded(packageName, data);
        }
    }

    /// <summary>The events' and cups' packages are downloaded as soon as the configuration names them.</summary>
    private void RequestPackages()
    {
        // Without a downloads manager nothing is sent, not even the signal that there are no new
        // requests.
        SpecialEventsDownloadsManager downloads = SpecialEventsDownloadsManager.Get();
        if (downloads == null)
        {
            return;
        }
        List<string> packages = new List<string>();
        // Each event adds its main package and its extra data package; cup packages come from the
        // cup types.
        foreach (SpecialEventDescription description in eventsData.Values)
        {
            AddPackage(packages, description.assetBundlePackageName);
            AddPackage(packages, description.extraDataPackageName);
        }
        foreach (CupTypeDescription cupType in cupTypesData.Values)
        {
            AddPackage(packages, cupType.assetBundlePackageName);
        }
        // The collected list is both requested and marked downloadable; an empty list instead
        // tells the downloads manager there is nothing new.
        if (packages.Count > 0)
        {
            downloads.LoadRequest(packages);
            downloads.SetRequestsAsDownloadable(packages, true);
        }
        else
        {
            downloads.SetNoNewRequests();
        }
    }

    private static void AddPackage(List<string> packages, string package)
    {
        // Skips empty names, the literal "none" and repeats, so each package is requested only
        // once.
        if (!string.IsNullOrEmpty(package) && package != "none" && !packages.Contains(package))
        {
            packages.Add(package);
        }
    }

    private static void RequestLoad(string package)
    {
        if (SpecialEventsDownloadsManager.Get() != null)
        {
            // Asks for the package to be loaded into memory; the data comes back later through the
            // loaded callbacks, not from this call.
            SpecialEventsDownloadsManager.Get().SetRequestLoadInRam(package, true);
        }
    }

    #endregion
}
