/*
 * On show, binds to the active event and fills the event name, choose label, end label and timer,
 * progress panel and particle effect; without an active event it goes back to MainPage. It
 * subscribes to the event's state updates once, and each update refreshes the end label. Hiding
 * unsubscribes and destroys the effect. Derived pages override the virtual handlers and share the
 * protected state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Progress page of a special event: the event's name, its end countdown and the stage progress
/// panel. Event-specific pages derive from it.
/// </summary>
public class UISpecialEventProgressPage : MonoBehaviour
{
    /// <summary>
    /// Picks the Starting or Idle animation on show. Signal_OnShow sets it back to true after use,
    /// so Idle plays only when something has set it false in between.
    /// </summary>
    public static bool AnimateEntrance;

    public Animator anim;

    public LocalizedText eventName;

    public LocalizedText chooseLabel;

    public LocalizedText endLabel;

    public CountdownShower endTimer;

    public Image logo;

    public Image[] logoBgs;

    public UISpecialEventProgressPanel specialEventProgressPanel;

    public Transform particlePlaceholder;

    protected ParticleSystem uiParticleEffect;

    protected ActiveEventState activeEvent;

    protected SpecialEventDataSO so;

    protected bool setupedUi;

    protected bool registered;

    protected virtual void Signal_OnShow(UIPage page)
    {
        SpecialEventsManager manager = Manager<SpecialEventsManager>.Get();
        if (!manager.HasActiveEvent())
        {
            UIManager.Instance.GoToPage("MainPage");
            return;
        }
        // When the active event object has changed, the old subscription is dropped and registered
        // is reset, so the handler is never left on a stale event.
        if (manager.GetActiveEvent() != activeEvent)
        {
            UnregisterEvent();
        }
        activeEvent = manager.GetActiveEvent();
        // The registered flag keeps the handler from being added twice when the page is shown
        // again for the same event.
        if (!registered)
        {
            registered = true;
            activeEvent.OnEventStateUpdated += OnProgressEventUpdate;
        }
        eventName.SetLocalizationId(activeEvent.thisEvent.nameId);
        chooseLabel.SetLocalizationId("special_event_choose_next_match");
        RefreshEndLabel();
        specialEventProgressPanel.Setup(false);
        ShowEventEffect();
        if (anim != null)
        {
            anim.Play(AnimateEntrance ? "Starting" : "Idle");
        }
        AnimateEntrance = true;
        UIRoot.InputsEnabled = true;
    }

    public void Signal_OnHide()
    {
        UnregisterEvent();
        if (uiParticleEffect != null)
        {
            uiParticleEffect.Stop();
            // Destroyed and nulled because ShowEventEffect does nothing while an effect exists;
            // this lets the next show create a fresh one.
            Destroy(uiParticleEffect.gameObject);
            uiParticleEffect = null;
        }
    }

    /// <summary>
    /// The event's particle effect, from its look data, under the placeholder.
    /// </summary>
    protected void ShowEventEffect()
    {
        // Only one effect at a time, and only with a placeholder and an active event.
        if (uiParticleEffect != null || particlePlaceholder == null || activeEvent == null)
        {
            return;
        }
        SpecialEventsManager.RamDataResponse<SpecialEventDataSO> response = Manager<SpecialEventsManager>.Get().GetEventRamData(activeEvent.thisEventId, null);
        if (response != null && response.data != null && response.data.eventUIEffect != null)
        {
            // If the instance has no ParticleSystem at its root, uiParticleEffect stays null and
            // nothing plays.
            uiParticleEffect = Instantiate(response.data.eventUIEffect, particlePlaceholder).GetComponent<ParticleSystem>();
            if (uiParticleEffect != null)
            {
                uiParticleEffect.Play();
            }
        }
    }

    public virtual void Signal_OnInfoRelease()
    {
        if (!UIRoot.IsInputValid || !UIRoot.InputsEnabled)
        {
            return;
        }
        GameAudioManager.Instance.PlaySound("click");
        string popup = Manager<CustomViewManager>.Get().GetSpecialEventStartPopupName(activeEvent != null ? activeEvent.thisEvent.customEventTag : null);
        if (!string.IsNullOrEmpty(popup))
        {
            UIManager.Instance.PushPopup(popup);
        }
    }

    /// <summary>The run's next match: free kicks or a shooting race.</summary>
    public void Signal_OnPlayRelease(bool targetRace)
    {
        // Play works only while input is allowed and the event reports that it is playing.
        if (!UIRoot.IsInputValid || !UIRoot.InputsEnabled || activeEvent == null || !activeEvent.IsPlaying())
        {
            return;
        }
        GameAudioManager.Instance.PlaySound("click");
        GameManager.Instance.StartSpecialEventGame(targetRace);
    }

    public virtual void OnPopupClosed()
    {
        UIRoot.InputsEnabled = true;
    }

    private void OnProgressEventUpdate(object sender, EventArgs e)
    {
        RefreshEndLabel();
    }

    private void RefreshEndLabel()
    {
        if (activeEvent == null)
        {
            return;
        }
        // Last chance is checked before ended, so it wins when both hold. Only the countdown case
        // shows the timer.
        if (activeEvent.IsInLastChanceState())
        {
            endLabel.SetLocalizationId("pom_lastchance");
            endTimer.gameObject.SetActive(false);
        }
        else if (activeEvent.IsInUIEndedState())
        {
            endLabel.SetLocalizationId("special_event_ended_label");
            endTimer.gameObject.SetActive(false);
        }
        else
        {
            endLabel.SetLocalizationId("special_event_ends_in");
            endTimer.gameObject.SetActive(true);
            endTimer.SetRemainigTime(activeEvent.secsToUIEnd);
        }
    }

    private void UnregisterEvent()
    {
        // The handler is removed only when registered. Clearing setupedUi and so afterwards leaves
        // derived pages to rebuild their own state.
        if (registered && activeEvent != null)
        {
            activeEvent.OnEventStateUpdated -= OnProgressEventUpdate;
        }
        registered = false;
        setupedUi = false;
        so = null;
    }
}
