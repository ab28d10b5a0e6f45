/*
 * Drives a menu badge for the current special event. It shows the event's name, a due-date label
 * with a countdown, and colors and sprites taken from event and cup data that may only arrive
 * later through OnEventRamDataLoaded and OnCupRamDataLoaded. OnShow picks the active event, or
 * else the visible event, and subscribes to its state updates. It then plays the hidden animation
 * or calls SetupUi once both data objects are present. SetupUi decides whether the entry screen
 * should open on its own; DelayedTap waits for a free screen and taps the badge for the player,
 * and static fields carry a pending tap to the next OnEnable when the badge was inactive.
 * OnEventUpdate and OnVisibleEventUpdate refresh the labels and drop subscriptions when an event
 * goes away, and OnDestroy unsubscribes and calls RemoveEventRamData for the events it used.
 */
#region

using System.Collections;
using UnityEngine;
using UnityEngine.UI;

#endregion

/// <summary>
/// Adds no members; all behaviour comes from UISpecialEventBadgeBase.
/// </summary>
public class UISpecialEventBadge : UISpecialEventBadgeBase
{
}

/// <summary>
/// The badge passes itself as `this` to GetEventRamData, GetCupRamData and RemoveEventRamData, so
/// OnEventRamDataLoaded and OnCupRamDataLoaded can finish setup when data arrives after OnShow.
/// </summary>
public abstract class UISpecialEventBadgeBase : MonoBehaviour, ISpecialEventStateListener
{
    public Animator anim;

    public LocalizedText eventName;

    public LocalizedText dueDateLabel;

    public CountdownShower countdown;

    public Image bg;

    public Image gradient;

    public Image pattern;

    public Image outline;

    public Image logo;

    /// <summary>
    /// Compared by reference with the manager's current active event, so a switch to another event
    /// resets the setup state in OnShow.
    /// </summary>
    protected ActiveEventState activeEvent;

    protected VisibleEventState visibleEvent;

    /// <summary>
    /// SetupUi needs both so and soCup to be non-null; while either is missing, the badge stays in
    /// its hidden pose.
    /// </summary>
    protected SpecialEventDataSO so;

    protected SpecialEventCupSO soCup;

    /// <summary>
    /// Holds the running DelayedTap coroutine, or null when none runs; every start site checks it,
    /// so only one auto tap runs at a time.
    /// </summary>
    protected Coroutine delayedTap;

    /// <summary>
    /// Set after the first SetupUi for the current event, so later setups snap to "shown" instead
    /// of replaying "showing" and its sound.
    /// </summary>
    protected bool setupedUi;

    /// <summary>
    /// Tracks whether OnEventUpdate is subscribed to activeEvent, so OnShow adds the handler only
    /// once.
    /// </summary>
    protected bool registered;

    /// <summary>
    /// Shared by every badge: it is set when an auto tap was wanted while the badge was inactive,
    /// read by OnEnable, and cleared when DelayedTap ends by either path.
    /// </summary>
    public static bool shouldStartDelayedTapCoroutine;

    /// <summary>
    /// With pendingEventsSeenPrevValue, holds the arguments for the deferred DelayedTap call.
    /// </summary>
    private static bool pendingSetEventSeen;

    private static int pendingEventsSeenPrevValue;

    private bool hasActiveEvent;

    public void OnEnable()
    {
        // Resumes a deferred auto tap once the badge is active and able to run coroutines; nothing
        // starts in offline mode.
        if (shouldStartDelayedTapCoroutine && delayedTap == null && !PlayerData.Instance.loginData.offlineMode) delayedTap = StartCoroutine(DelayedTap(pendingSetEventSeen, pendingEventsSeenPrevValue));
    }

    public virtual void OnShow()
    {
        hasActiveEvent = Manager<SpecialEventsManager>.Get().HasActiveEvent();

        if (hasActiveEvent)
        {
            // When the manager now reports a different event, the old subscription is removed and
            // setupedUi, registered and so are reset, so the new event's data is requested and its
            // show animation plays.
            if (activeEvent == null || Manager<SpecialEventsManager>.Get().GetActiveEvent() != activeEvent)
            {
                if (activeEvent != null) activeEvent.OnEventStateUpdated -= OnEventUpdate;
                setupedUi = false;
                registered = false;
                so = null;
            }

            activeEvent = Manager<SpecialEventsManager>.Get().GetActiveEvent();

            if (activeEvent == null) return;

            // No event config yet: the handler subscribed here removes itself and runs OnShow
            // again once the manager raises EventConfigured.
            if (activeEvent.thisEvent == null)
            {
                Manager<SpecialEventsManager>.Get().EventConfigured += UISpecialEventBadge_EventConfigured;
                return;
            }
            else
            {
                if (!registered)
                {
                    registered = true;
                    activeEvent.OnEventStateUpdated += OnEventUpdate;
                }

                // Data is requested once per event. A null response leaves the field empty, and
                // the loaded callbacks can fill it later.
                if (so == null)
                {
                    var soResponse = Manager<SpecialEventsManager>.Get().GetEventRamData(activeEvent.thisEventId, this);
                    var soCupResponse = Manager<SpecialEventsManager>.Get().GetCupRamData(activeEvent.thisEventId, this);

                    if (soResponse != null) so = soResponse.data;

                    if (soCupResponse != null) soCup = soCupResponse.data;
                }

                if (so == null || soCup == null)
                {
                    // Animator.Update(0f) applies the state change in this frame rather than on
                    // the next animator tick.
                    anim.Play("hidden", 0, 0f);
                    anim.Update(0f);
                }
                else
                {
                    // Only the first setup for an event animates; later calls pass false and jump
                    // to "shown".
                    SetupUi(!setupedUi);
                }

                eventName.SetLocalizationId(activeEvent.thisEvent.nameId);

                // Both objects are turned back on first, because the branches below and earlier
                // calls hide the countdown in several states.
                if (!dueDateLabel.gameObject.activeSelf) dueDateLabel.gameObject.SetActive(true);

                if (!countdown.gameObject.activeSelf) countdown.gameObject.SetActive(true);

                // The checks run in this order: coming soon, then ongoing and unfinished (or
                // endless), then UI-ended, then completed and not endless, otherwise blank. An
                // ongoing event that is completed and not endless skips the second branch and,
                // unless it is UI-ended, shows "completed".
                if (activeEvent.IsInComingSoonState())
                {
                    dueDateLabel.SetLocalizationId("special_event_starts_in");
                    countdown.SetRemainigTime(activeEvent.secsToStart);
                }
                else if (activeEvent.IsInOngoingState() && (!activeEvent.IsCompleted() || activeEvent.IsEndless))
                {
                    // In last chance, the label stands alone and the countdown is hidden.
                    if (activeEvent.IsInLastChanceState())
                    {
                        dueDateLabel.SetLocalizationId("pom_lastchance");
                        countdown.gameObject.SetActive(false);
                    }
                    else
                    {
                        dueDateLabel.SetLocalizationId("special_event_ends_in");
                        countdown.SetRemainigTime(activeEvent.secsToUIEnd);
                    }
                }
                else if (activeEvent.IsInOngoingState(false) && activeEvent.IsInUIEndedState())
                {
                    Manager<WclManager>.Get().RemoveUserCountryScore();

                    dueDateLabel.SetLocalizationId("special_event_ended_label");
                    countdown.gameObject.SetActive(false);
                }
                else if (activeEvent.IsCompleted() && !activeEvent.IsEndless)
                {
                    Manager<WclManager>.Get().RemoveUserCountryScore();

                    dueDateLabel.SetLocalizationId("special_event_completed");
                    countdown.gameObject.SetActive(false);
                }
                else
                {
                    dueDateLabel.text = string.Empty;
                    countdown.SetRemainigTime(0f);
                }
            }

            // An earlier subscription is dropped first, so repeated calls hold the handler once.
            if (Manager<SpecialEventsManager>.Get().HasVisibleEvent())
            {
                if (visibleEvent != null) visibleEvent.OnVisibleEventStateUpdated -= OnVisibleEventUpdate;
                visibleEvent = Manager<SpecialEventsManager>.Get().GetVisibleEvent();
                visibleEvent.OnVisibleEventStateUpdated += OnVisibleEventUpdate;
            }
        }
        else if (Manager<SpecialEventsManager>.Get().HasVisibleEvent())
        {
            if (visibleEvent != null) visibleEvent.OnVisibleEventStateUpdated -= OnVisibleEventUpdate;
            visibleEvent = Manager<SpecialEventsManager>.Get().GetVisibleEvent();
            visibleEvent.OnVisibleEventStateUpdated += OnVisibleEventUpdate;

            if (so == null)
            {
                var soResponse = Manager<SpecialEventsManager>.Get().GetEventRamData(visibleEvent.thisEventId, this);
                var soCupResponse = Manager<SpecialEventsManager>.Get().GetCupRamData(visibleEvent.thisEventId, this);

                if (soResponse != null) so = soResponse.data;

                if (soCupResponse != null) soCup = soCupResponse.data;
            }

            if (so == null || soCup == null)
            {
                anim.Play("hidden", 0, 0f);
                anim.Update(0f);
            }
            else
            {
                SetupUi(!setupedUi);
            }

            eventName.SetLocalizationId(visibleEvent.thisEvent.nameId);
            dueDateLabel.text = string.Empty;
        }
    }

    /// <summary>
    /// One-shot handler: it unsubscribes before calling OnShow, so OnShow can subscribe again if
    /// the config is still missing.
    /// </summary>
    private void UISpecialEventBadge_EventConfigured(object sender, System.EventArgs e)
    {
        Manager<SpecialEventsManager>.Get().EventConfigured -= UISpecialEventBadge_EventConfigured;
        OnShow();
    }

    public void OnHide()
    {
        // Snaps to "hidding" at once through Update(0f).
        anim.Play("hidding", 0, 0f);
        anim.Update(0f);
    }

    /// <summary>
    /// Needs so to be non-null, since its fields are read without checks. It is reached from OnShow
    /// and from whichever data callback completes the pair.
    /// </summary>
    private void SetupUi(bool animate = true)
    {
        if (animate)
        {
            anim.Play("showing", 0, 0f);
            GameAudioManager.Instance.PlaySound("menu_panel", 0.75f);
            anim.Update(0f);
        }
        else
        {
            anim.Play("shown", 0, 0f);
            anim.Update(0f);
        }

        bg.color = so.BadgeBgColor;
        gradient.color = so.BadgeGradientColor;
        pattern.color = so.BadgePatternColor;
        outline.color = so.BadgeOutlineColor;
        logo.sprite = so.Logo;

        pattern.sprite = so.Pattern;

        setupedUi = true;

        // Runs after every setup, so a badge that becomes ready can open the entry screen on its
        // own.
        HandleAutoOpenEventEnterPopup();
    }

    /// <summary>
    /// Nothing happens without an active event, outside the ongoing state, or while the player is
    /// already playing it. The retry-popup case is checked before the seen counter. When the
    /// counter is at most 1, it is set to 0 and DelayedTap writes 0 + 2 = 2; when it is 5, it is
    /// set to 4 and DelayedTap writes 6. So values 2 to 4 and 6 or more never auto-open.
    /// </summary>
    private void HandleAutoOpenEventEnterPopup()
    {
        if (activeEvent == null || !activeEvent.IsInOngoingState(false) || activeEvent.IsPlaying()) return;

        // A player below the entry level only has the seen counter set to 0, and no popup opens.
        if (activeEvent.thisEvent.minEntryLevel > PlayerData.Instance.userData.level)
        {
            Manager<SpecialEventsManager>.Get().SetEventSeen(activeEvent.thisEventId, 0);
        }
        else
        {
            if (Manager<SpecialEventsManager>.Get().ShouldShowRetryPopup() && delayedTap == null)
            {
                // Unity can't start a coroutine on an inactive GameObject, so the request is
                // stored in the static fields for OnEnable.
                if (!gameObject.activeInHierarchy)
                {
                    shouldStartDelayedTapCoroutine = true;
                    pendingSetEventSeen = false;
                    pendingEventsSeenPrevValue = 0;
                }
                else
                {
                    delayedTap = StartCoroutine(DelayedTap());
                }

                return;
            }

            // Counter-driven auto-open happens only before the first attempt.
            if (activeEvent.attemptCount > 0) return;

            var eventSeen = Manager<SpecialEventsManager>.Get().GetEventSeen(activeEvent.thisEventId);

            if (eventSeen <= 1 && delayedTap == null)
            {
                Manager<SpecialEventsManager>.Get().SetEventSeen(activeEvent.thisEventId, 0);

                if (!gameObject.activeInHierarchy)
                {
                    shouldStartDelayedTapCoroutine = true;
                    pendingSetEventSeen = true;
                    pendingEventsSeenPrevValue = 0;
                }
                else
                {
                    delayedTap = StartCoroutine(DelayedTap(true));
                }
            }
            else if (eventSeen == 5 && delayedTap == null)
            {
                Manager<SpecialEventsManager>.Get().SetEventSeen(activeEvent.thisEventId, 4);

                if (!gameObject.activeInHierarchy)
                {
                    shouldStartDelayedTapCoroutine = true;
                    pendingSetEventSeen = true;
                    pendingEventsSeenPrevValue = 4;
                }
                else
                {
                    delayedTap = StartCoroutine(DelayedTap(true, 4));
                }
            }
        }
    }

    /// <summary>
    /// Waits at least one frame, then until no panel or front popup is open and the data and event
    /// are present. It gives up if the event has gone or is being played. Both exits clear
    /// delayedTap and the static flag.
    /// </summary>
    private IEnumerator DelayedTap(bool setEventSeen = false, int eventsSeenPrevValue = 0)
    {
        yield return null;

        while (UIRoot.Instance.IsPanelActive() || UIManager.Instance.FrontPopup != null || soCup == null || so == null || activeEvent == null)
            yield return null;

        if (Manager<SpecialEventsManager>.Get().GetActiveEvent() == null || Manager<SpecialEventsManager>.Get().GetActiveEvent().IsPlaying())
        {
            delayedTap = null;
            shouldStartDelayedTapCoroutine = false;
            yield break;
        }

        // Example: a previous value of 4 stores 6, which leaves the counter outside both auto-open
        // cases.
        if (setEventSeen) Manager<SpecialEventsManager>.Get().SetEventSeen(activeEvent.thisEventId, eventsSeenPrevValue + 2);

        // A forced tap skips the input checks in Signal_OnEventTap.
        Signal_OnEventTap(true);

        delayedTap = null;
        shouldStartDelayedTapCoroutine = false;
    }

    protected virtual void OnDestroy()
    {
        if (activeEvent != null) activeEvent.OnEventStateUpdated -= OnEventUpdate;

        if (visibleEvent != null) visibleEvent.OnVisibleEventStateUpdated -= OnVisibleEventUpdate;

        // Each manager call is guarded by a null check, so teardown still works when the manager
        // is already gone.
        if (Manager<SpecialEventsManager>.Get() != null)
            Manager<SpecialEventsManager>.Get().EventConfigured -= UISpecialEventBadge_EventConfigured;

        if (activeEvent != null && Manager<SpecialEventsManager>.Get() != null)
            Manager<SpecialEventsManager>.Get().RemoveEventRamData(activeEvent.thisEventId, this);

        if (visibleEvent != null && Manager<SpecialEventsManager>.Get() != null)
            Manager<SpecialEventsManager>.Get().RemoveEventRamData(visibleEvent.thisEvent.id, this);
    }

    /// <summary>
    /// Non-forced tap, so the input checks apply.
    /// </summary>
    public void Signal_OnEventTap()
    {
        Signal_OnEventTap(false);
    }

    /// <summary>
    /// Routes by state: while playing, to the progress page; ongoing and unfinished (or endless),
    /// to the enter popup or else the enter page; completed and not endless, to the gold cup
    /// presentation; coming soon, to the start popup. Views are looked up by customEventTag, and an
    /// empty name opens nothing. The click sound plays even when there is no active event.
    /// </summary>
    public virtual void Signal_OnEventTap(bool force = false)
    {
        if (UIRoot.IsInputValid == false && !force) return;

        if (!UIRoot.InputsEnabled && !force) return;

        GameAudioManager.Instance.PlaySound("click");

        if (activeEvent == null) return;

        if (activeEvent.IsInOngoingState() && activeEvent.IsPlaying())
        {
            string specialEventProgressPageName = Manager<CustomViewManager>.Get().GetSpecialEventProgressPageName(activeEvent.thisEvent.customEventTag);
            if (!string.IsNullOrEmpty(specialEventProgressPageName))
                UIManager.Instance.GoToPage(specialEventProgressPageName);
        }
        else if (activeEvent.IsInOngoingState() && (!activeEvent.IsCompleted() || activeEvent.IsEndless))
        {
            // Input is turned off before the entry screen opens, presumably to block double taps;
            // the entry popup turns it back on as it closes.
            UIRoot.InputsEnabled = false;

            string specialEventEnterPopupName = Manager<CustomViewManager>.Get().GetSpecialEventEnterPopupName(activeEvent.thisEvent.customEventTag);
            if (!string.IsNullOrEmpty(specialEventEnterPopupName))
                Manager<UIManager>.Get().PushPopup(specialEventEnterPopupName);
            else
            {
                string specialEventEnterPageName = Manager<CustomViewManager>.Get().GetSpecialEventEnterPageName(activeEvent.thisEvent.customEventTag);
                if (!string.IsNullOrEmpty(specialEventEnterPageName))
                    UIManager.Instance.GoToPage(specialEventEnterPageName);
            }
        }
        else if (activeEvent.IsCompleted() && !activeEvent.IsEndless)
        {
            UIRoot.Instance.ShowCupPresentation(SpecialEventCup.Gold, activeEvent.thisEventId, so);
        }
        else if (activeEvent.IsInComingSoonState())
        {
            string specialEventStartPopupName = Manager<CustomViewManager>.Get().GetSpecialEventStartPopupName(activeEvent.thisEvent.customEventTag);
            if (!string.IsNullOrEmpty(specialEventStartPopupName))
                Manager<UIManager>.Get().PushPopup(specialEventStartPopupName);
        }
    }

    public void OnEventRamDataLoaded(int eventId, SpecialEventDataSO scriptableObject)
    {
        so = scriptableObject;
        // Whichever of the two data objects arrives second triggers an animated SetupUi.
        if (soCup != null) SetupUi();
    }

    public void OnCupRamDataLoaded(SpecialEventCupSO scriptableObject)
    {
        soCup = scriptableObject;
        if (so != null) SetupUi();
    }

    /// <summary>
    /// The event counts as ended when the manager has no active event, or when it is in last chance
    /// with zero lives left. An ended event is unsubscribed and cleared, so the next OnShow sets
    /// everything up again; the badge hides and the app state steps back only if no visible event
    /// remains either.
    /// </summary>
    public virtual void OnEventUpdate(object sender, System.EventArgs e)
    {
        bool eventEnded;

        if (Manager<SpecialEventsManager>.Get().HasActiveEvent())
        {
            ActiveEventState tempActiveEvent = Manager<SpecialEventsManager>.Get().GetActiveEvent();

            eventEnded = tempActiveEvent == null ||
                         tempActiveEvent.IsInLastChanceState() && tempActiveEvent.currentProgress != null && tempActiveEvent.currentProgress.lifesRemaining == 0;
        }
        else
        {
            eventEnded = true;
        }

        if (eventEnded && activeEvent != null)
        {
            if (!Manager<SpecialEventsManager>.Get().HasVisibleEvent())
            {
                Manager<StateManagement.AppStateManager>.Get().Back();
                anim.Play("hidding");
                anim.Update(0f);
            }

            activeEvent.OnEventStateUpdated -= OnEventUpdate;
            registered = false;
            activeEvent = null;
        }
        else if (!eventEnded)
        {
            // Turns the countdown back on unless the event is completed; the branches below may
            // hide it again.
            if (!countdown.gameObject.activeSelf && !activeEvent.IsCompleted()) countdown.gameObject.SetActive(true);

            if (activeEvent.IsInComingSoonState())
            {
                dueDateLabel.SetLocalizationId("special_event_starts_in");
                countdown.SetRemainigTime(activeEvent.secsToStart);
            }
            else if (activeEvent.IsInOngoingState() && (!activeEvent.IsCompleted() || activeEvent.IsEndless))
            {
                if (activeEvent.IsInLastChanceState())
                {
                    dueDateLabel.SetLocalizationId("pom_lastchance");
                    countdown.gameObject.SetActive(false);
                }
                else
                {
                    dueDateLabel.SetLocalizationId("special_event_ends_in");
                    countdown.SetRemainigTime(activeEvent.secsToUIEnd);

                    if (!countdown.gameObject.activeSelf) countdown.gameObject.SetActive(true);
                }

                // Ongoing updates rerun the auto-open check, so an event that starts while the
                // badge is shown can open its entry screen.
                HandleAutoOpenEventEnterPopup();
            }
            else if (activeEvent.IsInUIEndedState())
            {
                Manager<WclManager>.Get().RemoveUserCountryScore();

                dueDateLabel.SetLocalizationId("special_event_ended_label");
                countdown.gameObject.SetActive(false);
            }
            else if (activeEvent.IsCompleted() && !activeEvent.IsEndless)
            {
                Manager<WclManager>.Get().RemoveUserCountryScore();

                dueDateLabel.SetLocalizationId("special_event_completed");
                countdown.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Mirrors OnEventUpdate for the visible event: when it disappears, the badge leaves and hides
    /// only if no active event remains, and the handler is always removed.
    /// </summary>
    public virtual void OnVisibleEventUpdate(object sender, System.EventArgs e)
    {
        if (!Manager<SpecialEventsManager>.Get().HasVisibleEvent() && visibleEvent != null)
        {
            if (!Manager<SpecialEventsManager>.Get().HasActiveEvent())
            {
                Manager<StateManagement.AppStateManager>.Get().Back();
                anim.Play("hidding");
                anim.Update(0f);
            }

            visibleEvent.OnVisibleEventStateUpdated -= OnVisibleEventUpdate;
            visibleEvent = null;
        }
    }
}
