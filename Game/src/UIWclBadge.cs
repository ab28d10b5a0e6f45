/*
 * Badge for the special event that shows its cup and ticket art, the player's ticket count and the
 * ended state, and sends a tap to the page or popup matching the event's state. OnShow wires up
 * the end callback, the art and the ticket counter. Art not yet loaded is requested for download
 * and filled in later by OnExtraDataLoaded. OnEventUpdate refreshes the ticket counter, OnEventEnd
 * switches the label to ended, and OnDestroy detaches both handlers. Signal_OnEventTap prefers the
 * active event and falls back to the visible event only when none is active.
 */
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class UIWclBadge : UISpecialEventBadgeBase
{
    [SerializeField]
    private GameObject ticketsContainer;
    [SerializeField]
    private Text ticketsCount;
    [SerializeField]
    private Image ticketImg;
    [SerializeField]
    private Image cupImg;

    public override void OnShow()
    {
        base.OnShow();
        if (activeEvent != null)
        {
            // Removing before adding keeps a single subscription however often OnShow runs.
            activeEvent.OnEventEnd -= OnEventEnd;
            activeEvent.OnEventEnd += OnEventEnd;
        }

        // With a visible event but no active one, the due-date label shows the ended text and the
        // countdown is hidden.
        if (!Manager<SpecialEventsManager>.Get().HasActiveEvent() &&
            Manager<SpecialEventsManager>.Get().HasVisibleEvent())
        {
            dueDateLabel.SetLocalizationId("special_event_ended_label");
            countdown.gameObject.SetActive(false);
        }
        SetupExtraData();
        SetupTicket();
        logo.gameObject.SetActive(false);
    }

    /// <summary>
    /// The package name comes from the active event first, else from the visible event.
    /// </summary>
    private void SetupExtraData()
    {
        string customTag = string.Empty;
        SpecialEventExtraDataSO extraDataSo;
        var manager = Manager<SpecialEventsManager>.Get();
        if (manager.HasActiveEvent())
        {
            customTag = manager.GetActiveEvent().thisEvent.extraDataPackageName; 
        }
        else if (manager.HasVisibleEvent())
        {
            customTag = manager.GetVisibleEvent().thisEvent.extraDataPackageName;
        }

        // If the package is already loaded, the sprites are set now. Otherwise the badge listens
        // for OnExtraDataLoaded and asks for the package to be made downloadable and loaded into
        // memory.
        if (manager.GetExtraDataIfPresent(customTag, out extraDataSo))
            {
                cupImg.sprite = extraDataSo.cupSprite;
                ticketImg.sprite = extraDataSo.ticket;
            }
            else
            {
                manager.OnExtraDataLoaded += OnExtraDataLoaded;
            SpecialEventsDownloadsManager.Get().SetRequestAsDownloadable(customTag);
            SpecialEventsDownloadsManager.Get().SetRequestLoadInRam(customTag);
            }
    }

    private void SetupTicket()
    {
        // Uses customEventTag, not the package name, to test for the world_final_phase tag below.
        string customTag = Manager<SpecialEventsManager>.Get().HasActiveEvent()
                ? Manager<SpecialEventsManager>.Get().GetActiveEvent().thisEvent.customEventTag
                : string.Empty;
        int tickets = Manager<WclManager>.Get().GetTicketsQuantity();
        ticketsCount.text = tickets.ToString();
        // Shown only with at least one ticket; 0 tickets hides the container whatever the event
        // state.
        var show = tickets > 0;

        if (Manager<SpecialEventsManager>.Get().HasActiveEvent())
        {
            // && binds tighter than ||, so this reads (coming soon and not world_final_phase) or
            // UI-ended. A world_final_phase event that is coming soon, with 3 tickets, keeps them
            // visible.
            if (Manager<SpecialEventsManager>.Get().GetActiveEvent().IsInComingSoonState() && customTag != "world_final_phase" ||
                Manager<SpecialEventsManager>.Get().GetActiveEvent().IsInUIEndedState())
            {
                // In WC we only want to show it in when event is started
                // Unless we are in World_Final_Phase where we want to show it
                // before the event starts
                show = false;
            }
        }

        // SetActive is called only when the visibility actually changes.
        if (ticketsContainer.activeSelf != show)
        {
            ticketsContainer.SetActive(show);
        }
    }

    private void OnEventEnd(object sender, System.EventArgs e)
    {
        // Acts only while a visible event is set: it flags the end reward page to send its server
        // request and switches the label to ended.
        if (visibleEvent != null)
        {
            UIWCEndRewardPage.SendServerRequest = true;
            dueDateLabel.SetLocalizationId("special_event_ended_label");
            countdown.gameObject.SetActive(false);
        }
    }

    public override void OnEventUpdate(object sender, System.EventArgs e)
    {
        base.OnEventUpdate(sender, e);
        // Refreshes the ticket counter after the base update.
        SetupTicket();
    }

    public override void Signal_OnEventTap(bool force = false)
    {
        // A forced tap skips both input checks.
        if (!UIRoot.IsInputValid && !force)
            return;
        if (!UIRoot.InputsEnabled && !force)
            return;
        
        GameAudioManager.Instance.PlaySound("click");

        if (Manager<SpecialEventsManager>.Get().HasActiveEvent())
        {
            // A missing or outdated activeEvent is refreshed through OnShow; if it is still
            // missing afterwards, the tap does nothing.
            if (activeEvent == null || Manager<SpecialEventsManager>.Get().GetActiveEvent().thisEventId != activeEvent.thisEventId)
            {
                OnShow();
            }

            if (activeEvent == null || activeEvent.thisEvent == null)
                return;


            // The branches are tried in order and only the first match runs. An ongoing event
            // being played opens its progress page, and an ongoing event that is unfinished or
            // endless opens the enter popup or page. UI-ended opens the buffer reward page,
            // completed and not endless shows the gold cup, and coming soon shows either another
            // visible event's end reward or the start popup.
            if (activeEvent.IsInOngoingState() && activeEvent.IsPlaying())
            {
                string customView = Manager<CustomViewManager>.Get().GetSpecialEventProgressPageName(activeEvent.thisEvent.customEventTag);
                if (!string.IsNullOrEmpty(customView))
                {
                    UIManager.Instance.GoToPage(customView);
                }
                else
                {
                    Debug.LogWarning("UISpecialEventBadge: OnShow: No page for custom event");
                }
            }
            else if (activeEvent.IsInOngoingState() && (!activeEvent.IsCompleted() || activeEvent.IsEndless))
            {
                // Input is switched off before the enter popup or page opens.
                UIRoot.InputsEnabled = false;
                string popup = Manager<CustomViewManager>.Get().GetSpecialEventEnterPopupName(activeEvent.thisEvent.customEventTag);
                if (!string.IsNullOrEmpty(popup))
                {
                    Manager<UIManager>.Get().PushPopup(popup);
                }
                else
                {
                    string customView = Manager<CustomViewManager>.Get().GetSpecialEventEnterPageName(activeEvent.thisEvent.customEventTag);
                    if (!string.IsNullOrEmpty(customView))
                    {
                        UIManager.Instance.GoToPage(customView);
                    }
                    else
                    {
                        Debug.LogWarning("UISpecialEventBadge: OnShow: No page for custom event");
                    }
                }
            }
            else if (activeEvent.IsInUIEndedState())
            {
                string customView = Manager<CustomViewManager>.Get().GetSpecialEventBufferRewardPageName(activeEvent.thisEvent.customEventTag);
                if (!string.IsNullOrEmpty(customView))
                {
                    UIWCBufferRewardPage page = UIManager.Instance.GetPage(customView).GetComponent<UIWCBufferRewardPage>();
                    // The page is configured before GoToPage so that it opens on this event with
                    // ShowCollect off.
                    page.ShowCollect = false;
                    page.SetVisibleEvent(activeEvent.thisEvent);
                    UIManager.Instance.GoToPage(customView);
                }
                else
                {
                    Debug.LogWarning("UISpecialEventBadge: OnShow: No page for custom event");
                }
            }
            else if (activeEvent.IsCompleted() && !activeEvent.IsEndless)
            {
                UIRoot.Instance.ShowCupPresentation(SpecialEventCup.Gold, activeEvent.thisEventId, so);
            }
            else if (activeEvent.IsInComingSoonState())
            {
                // While this event is coming soon, a different event that is still visible shows
                // that event's end reward page instead of the start popup.
                if (Manager<SpecialEventsManager>.Get().HasVisibleEvent() && Manager<SpecialEventsManager>.Get().GetVisibleEvent().thisEvent.id != activeEvent.thisEventId)
                {
                    var visibleEvent = Manager<SpecialEventsManager>.Get().GetVisibleEvent();
                    string customView = Manager<CustomViewManager>.Get().GetSpecialEventEndRewardPageName(visibleEvent.thisEvent.customEventTag);
                    if (!string.IsNullOrEmpty(customView))
                    {
                        UIWCEndRewardPage page = UIManager.Instance.GetPage(customView).GetComponent<UIWCEndRewardPage>();
                        page.ShowCollect = false;
                        page.SetVisibleEvent(visibleEvent.thisEvent);
                        UIManager.Instance.GoToPage(customView);
                    }
                    else
                    {
                        Debug.LogWarning("UISpecialEventBadge: OnShow: No page for custom event");
                    }
                }
                else
                {
                    string popup = Manager<CustomViewManager>.Get().GetSpecialEventStartPopupName(activeEvent.thisEvent.customEventTag);
                    if (!string.IsNullOrEmpty(popup))
                    {
                        Manager<UIManager>.Get().PushPopup(popup);
                    }
                    else
                    {
                        Debug.LogWarning("UISpecialEventBadge: OnShow: No page for event");
                    }
                }
            }
            // An active event always ends the tap here, so the visible-event path below runs only
            // when no event is active.
            return;
        }

        if (Manager<SpecialEventsManager>.Get().HasVisibleEvent())
        {
            VisibleEventState visibleEvent = Manager<SpecialEventsManager>.Get().GetVisibleEvent();
            if (visibleEvent.thisEvent == null)
                return;

            string customView = Manager<CustomViewManager>.Get().GetSpecialEventEndRewardPageName(visibleEvent.thisEvent.customEventTag);
            if (!string.IsNullOrEmpty(customView))
            {
                UIWCEndRewardPage page = UIManager.Instance.GetPage(customView).GetComponent<UIWCEndRewardPage>();
                page.ShowCollect = false;
                page.SetVisibleEvent(visibleEvent.thisEvent);
                UIManager.Instance.GoToPage(customView);
            }
            else
            {
                Debug.LogWarning("UISpecialEventBadge: OnShow: No page for custom event");
            }
        }
    }

    private void OnExtraDataLoaded(string pckName, SpecialEventExtraDataSO dataSo)
    {
        string customTag = string.Empty;
        var manager = Manager<SpecialEventsManager>.Get();
        if (manager.HasActiveEvent())
        {
            customTag = manager.GetActiveEvent().thisEvent.extraDataPackageName;
        }
        else if (manager.HasVisibleEvent())
        {
            customTag = manager.GetVisibleEvent().thisEvent.extraDataPackageName;
        }

        // Packages other than the current event's are ignored and leave the art unchanged; the
        // handler unsubscribes itself after the first match.
        if (pckName != customTag)
            return;

        cupImg.sprite = dataSo.cupSprite;
        ticketImg.sprite = dataSo.ticket;
        Manager<SpecialEventsManager>.Get().OnExtraDataLoaded -= OnExtraDataLoaded;
    }

    protected override void OnDestroy()
    {
        if (activeEvent != null) activeEvent.OnEventEnd -= OnEventEnd;

        // The null check keeps the unsubscribe from touching a manager that Get did not return.
        if (Manager<SpecialEventsManager>.Get() != null)
            Manager<SpecialEventsManager>.Get().OnExtraDataLoaded -= OnExtraDataLoaded;

        base.OnDestroy();
    }
}
