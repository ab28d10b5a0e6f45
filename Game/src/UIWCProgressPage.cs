/*
 * Drives the championship progress page, built on UISpecialEventProgressPage, whose inherited
 * fields (activeEvent, so, setupedUi, registered, labels and timer) it fills. Signal_OnShow clears
 * the user data and drops a leftover enter popup. When the active event has changed it rebinds the
 * event's handlers, then sets the timers, ticket count, colours, extra-data sprites and the user's
 * avatar, flag and points. OnEventUpdate and OnEventEnd react to event state changes by updating
 * the end label or moving to reward or main pages. The auto info popup is created on show but
 * started only in the next Update, and it is destroyed when it reports closing through
 * Signal_OnAutoInfoPopupClose.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIWCProgressPage : UISpecialEventProgressPage
{
	[SerializeField]
	private LocalizedText stageTf;
	[SerializeField]
	private GameObject footerBarTicketsGO;
	[SerializeField]
	private Image footerBarTicketsImage;
	[SerializeField]
	private Text footerBarTicketsCount;
	[SerializeField]
	private AnimatedTextUpdater pointCount;
	[SerializeField]
	private WclCountryRankPanel rankPanel;
	[SerializeField]
	private UIWCprogressInfo progressInfoAutoPopupPrefab;
	[SerializeField]
	private Image bannerImage;

	[Header("User Section")]
	[SerializeField]
	private Image userAvatar;
	[SerializeField]
	private Image userFlag;
	[SerializeField]
	private GameObject loadingAvatar;

	/// <summary>
	/// URL of the latest avatar request. The avatar callbacks compare against it, so a late reply
	/// for an earlier URL is ignored.
	/// </summary>
	private string avatarUrl;
	private bool isGuest = false;
	/// <summary>
	/// Set in Signal_OnShow when the auto popup is created. Update consumes it once to call OnShow
	/// on the popup and store the prefs flag.
	/// </summary>
	private bool showPopup;
	/// <summary>
	/// The instantiated auto info popup, or null. While it is set, the back action closes it
	/// instead of leaving the page.
	/// </summary>
	private UIWCprogressInfo popupRef;

	protected void Awake()
	{
		// Subscribed in Awake, so scored points animate the counter on every later showing of the
		// page.
		Manager<WclManager>.Get().OnUserScoredPoints += OnUserScoredPoints;
	}

	private void OnUserScoredPoints(int extraPoints)
    {
		// Animates to the stored winnings plus the newly scored points, truncated to int. For
		// example, winnings 120 and extraPoints 15 count up to 135.
		pointCount.AnimateIntegerCounter((int)(Manager<WclManager>.Get().userData.winnings) + extraPoints);
    }

	protected override void Signal_OnShow(UIPage page)
    {
		// Runs first so that the avatar, stage text, flag and ticket count from an earlier showing
		// are blank until they are refilled below.
		ResetData();
		//In case user goes back to this page from the endrewardpage, prevent a second popup from opening.
		if (UIManager.Instance.FrontPopup != null && UIManager.Instance.FrontPopup.gameObject.name == "SpecialEventEnterPopup")
        {
			UIManager.Instance.PopPopup();
        }

		// When the active event differs from the one last bound, the old handlers are removed and
		// the flags and data are cleared. The block further down then resubscribes, and SetupUi
		// recolours for the new event.
		if (Manager<SpecialEventsManager>.Get().GetActiveEvent() != activeEvent)
		{
			//if event is different from one loaded, swap active subscription
			if (activeEvent != null)
			{
				activeEvent.OnEventStateUpdated -= OnEventUpdate;
				activeEvent.OnEventEnd -= OnEventEnd;
			}
			setupedUi = false;
			registered = false;
			so = null;
		}

		Manager<StateManagement.AppStateManager>.Get().ChangeState(StateManagement.State.SpecialEventProgressPage_WithLeaderboard);

		// AnimateEntrance is forced true at the end of this method, so Idle is played only when it
		// was false on entry.
		if (AnimateEntrance)
		{
			anim.Play("Starting");
			GameAudioManager.Instance.PlaySoundDelayed("menu_big_panel_close", 0.2f);
		}
		else
		{
			anim.Play("Idle");
		}
		activeEvent = Manager<SpecialEventsManager>.Get().GetActiveEvent();
		// Requires an active event, since activeEvent is dereferenced here directly.
		so = Manager<SpecialEventsManager>.Get().GetEventRamData(activeEvent.thisEventId).data;

		UIBackgroundController.Instance.logoCanvasGroup.gameObject.SetActive(false);
		// registered stops the handlers from being added twice when the page is reshown for the
		// same event.
		if (!registered)
		{
			registered = true;
			activeEvent.OnEventStateUpdated += OnEventUpdate;
			activeEvent.OnEventEnd += OnEventEnd;
		}

		showPopup = false;
		// The prefab is instantiated under this page now, but its OnShow and the prefs update wait
		// for Update, by which point activeEvent is set.
		if (Manager<UserPlayerPrefsHandler>.Get().GetWorldChampionshipAutoOpenPopup())
        {
			showPopup = true;
			popupRef = Instantiate(progressInfoAutoPopupPrefab, transform);
			popupRef.gameObject.SetActive(true);
        }

		eventName.SetLocalizationId(activeEvent.thisEvent.nameId);
		chooseLabel.SetLocalizationId("special_event_choose_next_match");

		// In the last-chance state the timer is hidden; otherwise it shows
		// activeEvent.secsToUIEnd.
		if (activeEvent.IsInLastChanceState())
		{
			endLabel.SetLocalizationId("pom_lastchance");
			endTimer.gameObject.SetActive(false);
		}
		else
		{
			endLabel.SetLocalizationId("special_event_ends_in");
			endTimer.SetRemainigTime(activeEvent.secsToUIEnd);
			if (!endTimer.gameObject.activeSelf)
			{
				endTimer.gameObject.SetActive(true);
			}
		}

		int tickets = Manager<WclManager>.Get().GetTicketsQuantity();

		// A negative ticket count hides the footer ticket bar. Zero or more shows the bar with the
		// count, so 3 shows "3".
		if (tickets >= 0)
		{
			if (!footerBarTicketsGO.activeInHierarchy)
			{
				footerBarTicketsGO.SetActive(true);
			}
			footerBarTicketsCount.text = tickets.ToString();
		}
		else if (footerBarTicketsGO.activeInHierarchy)
		{
			footerBarTicketsGO.SetActive(false);
		}

		specialEventProgressPanel.Setup(false);

		// Colours are applied once per event, because setupedUi is cleared only when the event
		// changes.
		if (!setupedUi) SetupUi();
		
		SetupExtraData();
		SetupUser();

		AnimateEntrance = true;
		UIRoot.InputsEnabled = true;
		rankPanel.gameObject.SetActive(true);
	}

	private void ResetData()
    {
		pointCount.SetIntegerCounter(0);
		isGuest = false;
		avatarUrl = string.Empty;
		stageTf.text = string.Empty;
		footerBarTicketsCount.text = string.Empty;
		loadingAvatar.SetActive(true);
		userFlag.gameObject.SetActive(false);
	}

	private void SetupUser()
    {
		PlayerData.UserData userData = PlayerData.Instance.userData;

		// Avatars go to the temporary cache category by default, and the cases below switch to the
		// permanent one.
		string cacheCategory = SpriteCacheManager.TEMPORARY_CATEGORY;

		avatarUrl = ServerConnection.Instance.GetAvatarUrl(userData.id, ServerConnection.AvatarUrlSizeTier.Small);


		// Guest accounts, recognised by the name prefix, switch to the default avatar URL.
		if (userData.user_name.StartsWith(ServerConnection.Instance.guestPrefix))
		{
			isGuest = true;
			avatarUrl = ServerConnection.Instance.GetDefaultAvatarUrl();
			cacheCategory = SpriteCacheManager.PERMANENT_CATEGORY;
		}

		// Matching the current player's own id selects the permanent cache category.
		if (userData.id.Equals(PlayerData.Instance.userData.id))
		{
			cacheCategory = SpriteCacheManager.PERMANENT_CATEGORY;
		}
		
		Sprite sprite = SpriteCacheManager.Instance.GetSpriteFromCache(avatarUrl, cacheCategory, OnAvatarReceived, OnAvatarFailedReceived);

		// A null sprite shows the default avatar until one of the callbacks passed above replaces
		// it.
		if (!sprite)
		{
            userAvatar.sprite = Manager<UIData>.Get().DefaultAvatarSprite;
        }
		else
		{
			userAvatar.sprite = sprite;
		}

		userFlag.sprite = Manager<UIData>.Get().GetCountryFlagSprite(Manager<WclManager>.Get().userCountry.country_code);
		userFlag.gameObject.SetActive(true);
		// Sets the counter directly, without animation, to the stored winnings.
		pointCount.SetIntegerCounter((int)(Manager<WclManager>.Get().userData.winnings));
	}

	private void SetupUi()
	{
		// logoBgs may be null, in which case only the text colours are applied.
		if (logoBgs != null)
		{
			foreach (Image iBg in logoBgs)
			{
				iBg.color = so.LogoBgColor;
			}
		}
		eventName.color = so.Text1Color;
		eventName.GetComponent<Outline>().effectColor = so.TextOutline;
		chooseLabel.color = so.Text1Color;
		chooseLabel.GetComponent<Outline>().effectColor = so.TextOutline;
		endLabel.color = so.Text1Color;
		endTimer.GetComponent<Text>().color = so.Text2Color;
		setupedUi = true;
	}

	private void SetupExtraData()
    {
		SpecialEventsManager seMgr = Manager<SpecialEventsManager>.Get();

		string pckName = string.Empty;
		// The package name comes from the active event, else from the visible one, and otherwise
		// stays empty.
		if (seMgr.HasActiveEvent())
		{
			pckName = seMgr.GetActiveEvent().thisEvent.extraDataPackageName;
		}
		else if (seMgr.HasVisibleEvent())
		{
			pckName = seMgr.GetVisibleEvent().thisEvent.extraDataPackageName;
		}

		SpecialEventExtraDataSO extraDataSo;
		// If the extra data is already loaded, the sprites and stage text are set now. Otherwise
		// the page subscribes to OnExtraDataLoaded and asks for the package to be loaded into RAM,
		// and that handler applies the same fields.
		if (seMgr.GetExtraDataIfPresent(pckName, out extraDataSo))
		{
			logo.sprite = extraDataSo.cupSprite;
			footerBarTicketsImage.sprite = extraDataSo.ticket;
			bannerImage.sprite = extraDataSo.banner;

			// An empty phase_text id blanks the stage label rather than leaving the text from an
			// earlier event.
			string id = extraDataSo.GetLocalizationById("phase_text");
			if (!string.IsNullOrEmpty(id))
			{
				stageTf.text = LocalizationManager.Instance.GetLocaleString(id);
			}
			else
			{
				stageTf.text = string.Empty;
			}
		}
		else
		{
			seMgr.OnExtraDataLoaded += OnExtraDataLoaded;
			SpecialEventsDownloadsManager.Get().SetRequestLoadInRam(pckName, true);
		}
	}

    public override void Signal_OnInfoRelease()
    {
		if (!UIRoot.IsInputValid)
        {
			return;
        }

		if (!UIRoot.InputsEnabled)
        {
			return;
        }

		GameAudioManager.Instance.PlaySound("click");
		UIManager.Instance.PushPopup("wcInfoPopup");
	}

	public void Signal_OnBackRelease()
	{
		if (!UIRoot.IsInputValid) return;

		if (!UIRoot.InputsEnabled) return;

		// With the auto info popup open, back only starts the popup's close animation, and the
		// page stays.
		if (popupRef != null)
        {
			popupRef.Signal_OnCloseRelease();
			return;
        }

		// Any particle effect is stopped and destroyed before moving to the main page.
		if (uiParticleEffect != null)
		{
			uiParticleEffect.Stop();
			Destroy(uiParticleEffect.gameObject);
		}
		GameAudioManager.Instance.PlaySound("click");
		Manager<UIManager>.Get().GoToPage("MainPage");
		GameManager.Instance.OnChangingToPage("MainPage");
	}

	public void Signal_OnUserClick()
    {
		UIRoot.Instance.ShowUserInfoPanel(PlayerData.Instance.userData.id);
    }

	/// <summary>
	/// Called by the auto popup once its closing animation reaches its end state. Clearing popupRef
	/// lets back navigation leave the page again.
	/// </summary>
	public void Signal_OnAutoInfoPopupClose()
    {
		if (popupRef != null)
        {
			Destroy(popupRef.gameObject);
        }
		popupRef = null;
    }

	public  void OnEventEnd(object sender, EventArgs e)
	{
		if (!gameObject.activeInHierarchy) return;

		// If an event is still visible and has an end reward page, that page is set up without the
		// collect option, the server request flag is set, and the page is opened. With no visible
		// event the page backs out to the main page. activeEvent is cleared in every case.
		if (Manager<SpecialEventsManager>.Get().HasVisibleEvent())
		{
			string endRewardPage = Manager<CustomViewManager>.Get().GetSpecialEventEndRewardPageName(Manager<SpecialEventsManager>.Get().GetVisibleEvent().thisEvent.customEventTag);
			if (!string.IsNullOrEmpty(endRewardPage))
			{
				UIWCEndRewardPage endRewardPageReference = UIManager.Instance.GetPage(endRewardPage).GetComponent<UIWCEndRewardPage>();
				endRewardPageReference.ShowCollect = false;
				endRewardPageReference.SetVisibleEvent(Manager<SpecialEventsManager>.Get().GetVisibleEvent().thisEvent);
				UIWCEndRewardPage.SendServerRequest = true;
				UIManager.Instance.GoToPage(endRewardPage);
			}
		}
		else
		{
			Signal_OnBackRelease();
		}
		
		activeEvent = null;
	}

	public  void OnEventUpdate(object sender, EventArgs e)
	{
		// Acts only while an event is active. In the UI-ended state it moves to the event's buffer
		// reward page, or to MainPage when none is named, but only while this page is active.
		if (Manager<SpecialEventsManager>.Get().HasActiveEvent())
		{
			if (activeEvent.IsInLastChanceState())
			{
				endLabel.SetLocalizationId("pom_lastchance");
				endTimer.gameObject.SetActive(false);
			}
			else if (activeEvent.IsInOngoingState())
			{
				endLabel.SetLocalizationId("special_event_ends_in");
				endTimer.SetRemainigTime(activeEvent.secsToUIEnd);
				if (!endTimer.gameObject.activeSelf)
				{
					endTimer.gameObject.SetActive(true);
				}
			}
			else if (activeEvent.IsInUIEndedState())
			{
				endLabel.SetLocalizationId("special_event_ended_label");
				endTimer.gameObject.SetActive(false);
				if (gameObject.activeInHierarchy)
				{
					string tag = Manager<SpecialEventsManager>.Get().GetActiveEvent().thisEvent.customEventTag;
					string bufferPage = Manager<CustomViewManager>.Get().GetSpecialEventBufferRewardPageName(tag);
					if (!string.IsNullOrEmpty(bufferPage))
					{
						UIManager.Instance.GoToPage(bufferPage);
					}
					else
					{
						UIManager.Instance.GoToPage("MainPage");
					}
				}
			}
		}
	}

	private void OnExtraDataLoaded(string pckName, SpecialEventExtraDataSO dataSo)
	{
		SpecialEventsManager seMgr = Manager<SpecialEventsManager>.Get();

		string curPckName = string.Empty;
		if (seMgr.HasActiveEvent())
		{
			curPckName = seMgr.GetActiveEvent().thisEvent.extraDataPackageName;
		}
		else if (seMgr.HasVisibleEvent())
		{
			curPckName = seMgr.GetVisibleEvent().thisEvent.extraDataPackageName;
		}

		// Loads of other packages are ignored and the handler stays subscribed until the current
		// package arrives.
		if (pckName == curPckName)
		{
			logo.sprite = dataSo.cupSprite;
			footerBarTicketsImage.sprite = dataSo.ticket;
			bannerImage.sprite = dataSo.banner;

			string id = dataSo.GetLocalizationById("phase_text");
			if (!string.IsNullOrEmpty(id))
			{
				stageTf.text = LocalizationManager.Instance.GetLocaleString(id);
			}
			else
			{
				stageTf.text = string.Empty;
			}
			seMgr.OnExtraDataLoaded -= OnExtraDataLoaded;

		}
	}

	private void OnAvatarReceived(Sprite avatarSprite, string requestedUrl)
	{
		// Ignores replies for any URL other than the latest request.
		if (avatarUrl != requestedUrl) return;

		userAvatar.sprite = avatarSprite;
		userAvatar.gameObject.SetActive(true);

		if (loadingAvatar != null)
		{
			loadingAvatar.SetActive(false);
		}
	}

	private void OnAvatarFailedReceived(string requestedUrl)
	{
		if (avatarUrl != requestedUrl) return;

		userAvatar.sprite = Manager<UIData>.Get().DefaultAvatarSprite;
		userAvatar.gameObject.SetActive(true);

		if (loadingAvatar != null)
		{
			loadingAvatar.SetActive(false);
		}
	}
	private void Update()
	{
		// When no event is active, the page backs out.
		if (Manager<SpecialEventsManager>.Get().GetActiveEvent() == null)
		{
			Signal_OnBackRelease();
		}
		// Runs once after a show that created the auto popup. It starts the popup with the event's
		// name id and tag and records the state through SetWorldChampionshipAutoOpenPopup.
		if(showPopup)
        {
			showPopup = false;
			popupRef.OnShow(activeEvent.thisEvent.nameId, activeEvent.thisEvent.customEventTag);
			Manager<UserPlayerPrefsHandler>.Get().SetWorldChampionshipAutoOpenPopup();
        }
	}
}
