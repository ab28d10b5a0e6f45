/*
 * Shows the player's gifts, gift requests and gift suggestions as a recycled scrolling list. The
 * first enable fits a whole number of items into the viewport. Every enable then runs
 * FillScroller, which waits for friend data, merges the three sources into scrollerEntries, grows
 * the object pool, and sets the buttons and the empty view. Signal_OnActualItemChanged moves
 * pooled objects from one end of the pool to the other as the index changes, so only a few objects
 * are ever alive. The accept handlers count exit animations and set acceptedAGift, which the next
 * fill reads for the send-gifts popup counter.
 */
using System.Collections;
using System.Collections.Generic;
using soccer;
using UnityEngine;
using Mit_Facebook.Utils;
using Mit_Facebook;
using UnityEngine.Analytics;
using UnityEngine.UI;


public class UIPlayWithFriendsInboxSection : MonoBehaviour
{
	/// <summary>
	/// Cloned by FillScroller only when the scroller's pool holds fewer objects than
	/// howManyItemsOnScroller.
	/// </summary>
	public UIGiftRequestItem			requestItemPrefab;

	public ScrollerController			scrollerController;
	public Transform					scrollerContentTransform;
	public GameObject					scrollerRootGo;
	public GameObject					acceptAllButton;
	public GameObject					inviteButton;
    public bool							inviteButtonAvailable = true;
	public GameObject					requestButton;
	public GameObject					noGiftsGo;
    	public Text						tfNoGiftsTitle;
    	public Text						tfNoGiftsDescr;
	public GameObject					loadingFeedback;

	/// <summary>
	/// Count of item exit animations still running. StartGiftRequestExitAnim sets it to 1,
	/// OnGiftRequestItemAnimEnded lowers it with a floor of zero, and IsWaitingAllExitAnimCompleted
	/// is true while it is positive.
	/// </summary>
	private int							waitingTotExitAnimCompleted = 0;
	/// <summary>
	/// Item whose single accept is in progress. OnFacebookRequestFailure falls back to it when no
	/// item is passed, and accept-all clears it.
	/// </summary>
	private UIGiftRequestItem			acceptingRequestItem = null;

    public UIFloatingImageController    coinsAnim;
	/// <summary>
	/// The scroller's own setting, captured on first enable. FillScroller turns the setting off
	/// while rebuilding and puts this value back when it finishes.
	/// </summary>
	private bool						disactivateItemsOutOfScroll;

    /// <summary>
    /// Negative means no coin animation is running. Update and IsCoinsAnimActive test for a
    /// positive value.
    /// </summary>
    private float                       coinsAnimStartTime = -1f;
    public float                        coinsAnimDuration = 1f;

	/// <summary>
	/// Whole number of items that fit in the viewport, kept as a float but truncated in OnEnable.
	/// </summary>
	private float						howManyItemsOnScreen;
	/// <summary>
	/// Extra pooled items kept past each edge of the visible area.
	/// </summary>
	private int							scrollerPlus = 1;
	private bool						fillingScroller;
	/// <summary>
	/// Pool size, equal to on-screen count + 2 * scrollerPlus; 5 on screen gives 7. A value of -1
	/// means not computed yet.
	/// </summary>
	private int							howManyItemsOnScroller = -1;
	private Coroutine					fillScrollerCoroutine = null;
	/// <summary>
	/// Index that FillScroller scrolls back to. It is reset to 0 on enable and set to the current
	/// position when a single gift is accepted.
	/// </summary>
	private int							lastScrollerActualItemIdx;
	/// <summary>
	/// -1 means the pool has not been laid out since the last fill, so the next index change
	/// positions every pooled object.
	/// </summary>
	private int							prevActualItemIdx = -1;
    private List<GiftToken>				scrollerEntries;
	private bool						isInitialized = false;
	private bool						acceptedAGift = false;
    /// <summary>
    /// Originals captured in Awake, so StartCoinsAnim scales from these and repeated animations
    /// don't compound the scaling.
    /// </summary>
    private Vector3                     noiseVectorMinOrig;
    private Vector3                     noiseVectorMaxOrig;


	// Activity
	//-----------------------------------------------
	private void OnEnable()
	{
		// Layout is measured only once; later enables keep the adjusted itemSize and offset.
		if (!isInitialized)
		{
			disactivateItemsOutOfScroll = scrollerController.disactivateItemsOutOfScroll;

			Vector3[] corners = new Vector3[4];
			RectTransform sliderRectTransform = scrollerController.GetComponent<RectTransform>();
			sliderRectTransform.GetWorldCorners(corners);
			// GetWorldCorners returns bottom-left first and top-left second, so this is the world
			// height. Dividing by the root scale converts it back to canvas units.
			float height = corners[1].y - corners[0].y;
			float parentScaleY = UIRoot.Instance.GetComponent<RectTransform>().localScale.y;
            height /= parentScaleY;
			// Example: height 1100, itemSize 180, itemsSpace 20 gives 1100 / 200 = 5.5, truncated
			// to 5.
			howManyItemsOnScreen = height / (scrollerController.itemSize + scrollerController.itemsSpace);
			howManyItemsOnScreen = (int)howManyItemsOnScreen;

			// Item size is stretched so that exactly that count fills the height: (1100 - 20 * 5)
			// / 5 = 200.
			scrollerController.itemSize =	(height - scrollerController.itemsSpace * howManyItemsOnScreen) / howManyItemsOnScreen;
            // With the numbers above: 550 - (100 + 10) = 440.
            scrollerController.offset =		(int)((height * 0.5f) - (scrollerController.itemSize * 0.5f + scrollerController.itemsSpace * 0.5f));

			acceptedAGift = false;

			isInitialized = true;
		}

		// Labels are set on every enable, not only the first one.
		acceptAllButton.GetComponentInChildren<Text>(true).text	= LocalizationManager.Instance.GetLocaleString("gifting_accept_all");
		inviteButton.GetComponentInChildren<Text>(true).text	= LocalizationManager.Instance.GetLocaleString("friends_invite_propose_title");
        tfNoGiftsTitle.text									= LocalizationManager.Instance.GetLocaleString("gifting_no_gifts_to_collect_title");
        tfNoGiftsDescr.text									= LocalizationManager.Instance.GetLocaleString("gifting_no_gifts_to_collect_descr");
		lastScrollerActualItemIdx = 0;

		// The handle is kept so RefillScroller can stop a fill that is still running before it
		// starts another.
		fillScrollerCoroutine = StartCoroutine(FillScroller());

        coinsAnimStartTime = -1f;
        coinsAnim.ResetAll();
	}

    void Awake()
    {
        noiseVectorMinOrig = coinsAnim.noiseVectorMin;
        noiseVectorMaxOrig = coinsAnim.noiseVectorMax;
    }

    void Update()
    {
        // Once coinsAnimDuration has passed, the loop sound and the spawning stop, and the
        // animation is marked inactive.
        if (coinsAnimStartTime > 0f)
        {
            if (TimeManager.time - coinsAnimStartTime > coinsAnimDuration)
            {
                GameAudioManager.Instance.StopSound("menu_money_in");
                coinsAnim.StopSpawn();
                coinsAnimStartTime = -1f;
            }
        }
    }

	private void OnDisable()
	{
	    // Stops the looping coin sound if the panel closes while the animation is still running.
	    GameAudioManager.Instance.StopSound("menu_money_in");
	}

	// Signals
	//-----------------------------------------------
	public void Signal_OnAcceptAllRelease()
	{
        GiftingManager.Instance.OnAcceptAll();
	}

    public void Signal_OnRequestRelease()
    {
        UIRoot.Instance.ShowSendGiftsPanel(true);
    }

	public void Signal_OnInviteRelease()
	{
        PlayWithFriendsManager.Instance.InviteFriendsByNativeSelector(null);
	}

	private void Signal_OnActualItemChanged(int idx)
	{
		// Ignored during a fill, because the pool and scrollerEntries are being replaced.
		if (fillingScroller )
			return;

		// First layout: pool slot j shows entry idx + j - scrollerPlus. With idx 0 and
		// scrollerPlus 1, slot 0 maps to -1 and is hidden, and slot 1 shows entry 0.
		if (prevActualItemIdx < 0f)
		{
			for (int j = 0; j < howManyItemsOnScroller; j++)
			{
				int poolIdx = j;
				int itemId = (idx + j) - scrollerPlus;

                GameObject go = scrollerController.GetItemFromPool(poolIdx,false);

				if (go != null)
				{
					// Out-of-range slots are parked at position -5, moved out of the content
					// transform and deactivated.
					if (itemId < 0 || itemId >= scrollerEntries.Count)
					{
						go.transform.localPosition = scrollerController.IdxToLocalPosition(-5f);
						go.transform.SetParent(scrollerController.transform.parent, false);
						if (go.activeSelf)
							go.SetActive(false);
					}
					else
					{
						go.transform.SetParent(scrollerContentTransform, false);
						go.transform.localPosition = scrollerController.IdxToLocalPosition(itemId);
						go.GetComponent<UIGiftRequestItem>().Setup(scrollerEntries[itemId]);
						if (!go.activeSelf)
							go.SetActive(true);
					}
				}
			}
		}
		else
		if (prevActualItemIdx > idx)
		{
			for (int i = 0; i < prevActualItemIdx - idx; i++)
			{
				GameObject go = scrollerController.GetItemFromPool(howManyItemsOnScroller - 1,false);
				scrollerController.ItemsPool().RemoveAt(howManyItemsOnScroller - 1);
				scrollerController.ItemsPool().Insert(0, go);

				int itemId = prevActualItemIdx - i - scrollerPlus - 1;

				if (itemId < 0 || itemId >= scrollerEntries.Count)
				{
					go.transform.localPosition = scrollerController.IdxToLocalPosition(-5f);
					go.transform.SetParent(scrollerController.transform.parent, false);
					if (go.activeSelf)
						go.SetActive(false);
				}
				else
				{
					go.transform.SetParent(scrollerContentTransform, false);
					go.transform.localPosition = scrollerController.IdxToLocalPosition(itemId);
					go.GetComponent<UIGiftRequestItem>().Setup(scrollerEntries[itemId]);
					if (!go.activeSelf)
						go.SetActive(true);
				}
			}
		}
		else
		if (idx > prevActualItemIdx)
		{
			for (int i = 0; i < idx - prevActualItemIdx; i++)
			{
				GameObject go = scrollerController.GetItemFromPool(0,false);
				scrollerController.ItemsPool().RemoveAt(0); 
				scrollerController.ItemsPool().Add(go);

				int itemId = (prevActualItemIdx + i) + (int)howManyItemsOnScreen + scrollerPlus;

				if (itemId < 0 || itemId >= scrollerEntries.Count)
				{
					go.transform.localPosition = scrollerController.IdxToLocalPosition(-5f);
					go.transform.SetParent(scrollerController.transform.parent, false);
					if (go.activeSelf)
						go.SetActive(false);
				}
				else
				{
					go.transform.SetParent(scrollerContentTransform, false);
					go.transform.localPosition = scrollerController.IdxToLocalPosition(itemId);
					go.GetComponent<UIGiftRequestItem>().Setup(scrollerEntries[itemId]);
					if (!go.activeSelf)
						go.SetActive(true);
				}
			}
		}

		prevActualItemIdx = idx;
	}

	private IEnumerator FillScroller()
	{
		// fillingScroller stops recycling, and ActivateBlock holds input until DeactivateBlock at
		// the end.
		fillingScroller = true;

		UIRoot.Instance.PlayWithFriendsPage.ActivateBlock();

		acceptAllButton.SetActive(false);
		requestButton.SetActive(false);
		inviteButton.SetActive(false);

		// Snapping and auto-deactivation are turned off and the content is hidden while the pool
		// is rebuilt.
		scrollerController.snappingOn = false;
		scrollerController.disactivateItemsOutOfScroll = false;
		scrollerController.scrollerContent.SetActive(false);

		noGiftsGo.SetActive(false);
		scrollerRootGo.SetActive(true);

		// Forces a full layout on the next index change.
		prevActualItemIdx = - 1;
        // Waits up to 5 seconds for the friend and app-request queries, then goes on with whatever
        // data has arrived.
        if (PlayWithFriendsManager.Instance.IsFriendsRequesting || PlayWithFriendsManager.Instance.IsAskingForPendingApprequests )
		{
			loadingFeedback.SetActive(true);
			float timer = Time.time;
            do
            {
				yield return null;

            } while (Time.time - timer < 5f && ( PlayWithFriendsManager.Instance.IsFriendsRequesting || PlayWithFriendsManager.Instance.IsAskingForPendingApprequests ) );
		}

		loadingFeedback.SetActive(false);

		// Load entries
		Dictionary<string, GiftToken>	gifts				= GiftingManager.Instance.GetGifts();
        Dictionary<string, GiftToken>	giftRequests		= GiftingManager.Instance.GetGiftRequests();
        Dictionary<string, GiftToken>	giftSuggestions		= GiftingManager.Instance.GetGiftSuggestions();
		List<GiftToken>					entries				= new List<GiftToken>();

        foreach ( KeyValuePair<string, GiftToken> pair in gifts )
			entries.Add( pair.Value );

        foreach ( KeyValuePair<string, GiftToken> pair in giftRequests )
			entries.Add( pair.Value );

        foreach ( KeyValuePair<string, GiftToken> pair in giftSuggestions )
			entries.Add( pair.Value );

		scrollerEntries					= entries;

		int howMany						= scrollerEntries.Count;
		int howManyChild				= scrollerController.ItemsPoolSize();

		howManyItemsOnScroller			= (int)howManyItemsOnScreen + scrollerPlus + scrollerPlus;

		int totScrollerEntries			= scrollerEntries.Count;

		// Objects are only created for the first howManyItemsOnScroller iterations; itemsCount
		// ends equal to tot.
		int tot = Mathf.Max(howManyItemsOnScroller, totScrollerEntries);
		int itemsCount = 0;
		int cc = 0;
		for (int i = 0; i < tot; i++)
		{
			itemsCount++;
			if (i < howManyItemsOnScroller)
			{
				GameObject goPooled;

				// Objects already in the pool are reused. Missing ones are created from the prefab
				// with the computed itemSize as their height.
				if (i < howManyChild)
					goPooled = scrollerController.GetItemFromPool(i, true);
				else
				{
					goPooled = Instantiate<GameObject>(requestItemPrefab.gameObject, scrollerController.transform.localPosition, Quaternion.identity);
					goPooled.name = "item" + itemsCount;
					goPooled.transform.SetParent(scrollerContentTransform, false);
					RectTransform r = goPooled.GetComponent<RectTransform>();
					r.anchoredPosition = Vector2.zero;
					r.localScale = Vector3.one;
					r.sizeDelta = new Vector2(r.sizeDelta.x, scrollerController.itemSize);
					cc++;
				}
			}

			// Yields a frame after more than 12 new objects, to spread creation over several
			// frames.
			if (i < howMany - 1 && cc > 12)
			{
				yield return null;
				cc = 0;
			}
		}

		// Detaches pooled children whose index is at or above the entry count, going from the
		// highest index down.
		for (int i = howManyChild - 1; i >= howMany; i--)
			scrollerController.DeattachChild(i);

		scrollerController.Init(howMany, 0);

		noGiftsGo.SetActive(howMany <= 0);

		// The popup counter advances only when the list comes back empty after a gift was
		// accepted. A config value of -1 means the parameter is absent, and the logic is then
		// skipped.
		if (howMany <= 0 && acceptedAGift)
		{
			acceptedAGift = false;

			int giftPopUpCounterConfTimeWaitTime = ConfigurationManager.Instance.GetGeneralParameter("giftPopupCounterWaitTime", -1);
			if (giftPopUpCounterConfTimeWaitTime != -1)
			{
				// The server timestamp is in milliseconds, so dividing by 1000 gives seconds for
				// comparison with the wait time.
				int curTime = (int)(PlayerData.Instance.currentServerUnixTimestamp / 1000d);

				if (curTime - Manager<UserPlayerPrefsHandler>.Get().GetGiftPopupLastCounterUpdateDate() >= giftPopUpCounterConfTimeWaitTime)
				{
					int giftPopupCounter = Manager<UserPlayerPrefsHandler>.Get().GetGiftPopupCounter();
					++giftPopupCounter;

					int giftPopUpConfCounterMax = ConfigurationManager.Instance.GetGeneralParameter("giftPopupCounter", -1);

					// Example: with a wait time of 3600 and a max of 3, the third qualifying empty
					// inbox (each at least an hour apart) shows the panel if a friend can receive
					// a gift. The counter then resets to 0.
					if (giftPopUpConfCounterMax != -1 && giftPopupCounter >= giftPopUpConfCounterMax)
					{
						if (AreThereSomeAvailableFriendsToGift())
							UIRoot.Instance.ShowSendGiftsPanel(false);

						giftPopupCounter = 0;
					}

					Manager<UserPlayerPrefsHandler>.Get().SetGiftPopupCounter(giftPopupCounter);
					Manager<UserPlayerPrefsHandler>.Get().SetGiftPopupLastCounterUpdateDate(curTime);
				}
			}
		}

		scrollerRootGo.SetActive(!noGiftsGo.activeInHierarchy);

		if (itemsCount > 0)
		{
			// Drag range example: 12 entries with 5 on screen gives 12 - 5 + 1 + 0.45 = 8.45. With
			// 3 entries, -0.55 is raised to 0.45.
			scrollerController.SetupMinMaxDragIdx(-0.45f, Mathf.Max(0.45f, (totScrollerEntries - (int)howManyItemsOnScreen + 1) + 0.45f));
			fillingScroller = false;
			// fillingScroller is cleared before this call, since Signal_OnActualItemChanged
			// returns early while it is set. The saved index is used only if it is still within
			// the entry count.
			scrollerController.SetScrollActualItemIdx(lastScrollerActualItemIdx < howMany ? lastScrollerActualItemIdx : 0);
		}

		scrollerController.snappingOn					= true;
		scrollerController.disactivateItemsOutOfScroll	= disactivateItemsOutOfScroll;
		scrollerController.scrollerContent.SetActive(true);

		// Accept-all appears with two or more entries. Request, and invite if allowed, appear with
		// zero or one entry.
		acceptAllButton.SetActive(howMany > 1);
		requestButton.SetActive(howMany <= 1);
		inviteButton.SetActive(inviteButtonAvailable && !(howMany > 1));

		fillingScroller = false;
		scrollerController.enabled = true;

		// Unblock input here
		UIRoot.Instance.PlayWithFriendsPage.DeactivateBlock();

        GiftingManager.Instance.ResetCoroutineData();
	}

	// Utility
    //-----------------------------------------------
    private bool AreThereSomeAvailableFriendsToGift()
    {
        // Collects game friends and invitable Facebook users that pass the gifting checks. The
        // result is true if any game friend has a non-empty user_id or any Facebook user is
        // collected.
        List<UIFriendData> sortedList = new List<UIFriendData>();

        List<soccer.friend_info> udataFriendList = PlayWithFriendsManager.Instance.GetFriendsList();
        // A null list is treated as empty.
        if (udataFriendList == null)
            udataFriendList = new List<soccer.friend_info>();
        List<FacebookUser> facebookFriendList = PlayWithFriendsManager.Instance.GetInvitableList();
        if (facebookFriendList == null)
            facebookFriendList = new List<FacebookUser>();
        int totUdataFriends = udataFriendList.Count;
        int totFacebookFriendList = facebookFriendList.Count;
        for (int i = 0; i < totUdataFriends; i++)
        {
            soccer.friend_info friend = udataFriendList[i];
            if (! GiftingManager.Instance.IsFriendUserEnabledForGifting(friend, false))
                continue;

            UIFriendData item = new UIFriendData();
            item.friendInfo = friend;
            sortedList.Add(item);
        }

        for (int i = 0; i < totFacebookFriendList; i++)
        {
            FacebookUser user = facebookFriendList[i];

            if (! GiftingManager.Instance.IsFacebookUserEnabledForGifting(user, false))
                continue;

            UIFriendData item = new UIFriendData();
            item.facebookUser = user;
            sortedList.Add(item);
        }

        int total = sortedList.Count;
        bool thereIsAChanceToSendGifts = false;
        for (int i = 0; i < total; i++)
        {
            UIFriendData friend = sortedList[i];

            if (friend.friendInfo != null && friend.friendInfo.user_id != string.Empty)
                thereIsAChanceToSendGifts = true;

            if (friend.facebookUser != null)
                thereIsAChanceToSendGifts = true;
        }

        if (!thereIsAChanceToSendGifts)
        {
            sortedList.Clear();
            total = 0;
        }

        // CeilToInt(total * 0.5) is positive whenever total is positive; for example, 1 gives 1.
        int howManyItems = Mathf.CeilToInt(total * .5f);
        sortedList.Clear();

        return (howManyItems <= 0) ? false : true;
    }

	private void StopFillScrollerCoroutine()
	{
		// Undoes the scroller changes that FillScroller made, in case it is stopped before
		// reaching its end.
		if (fillScrollerCoroutine != null)
		{
			StopCoroutine(fillScrollerCoroutine);
			fillScrollerCoroutine = null;
			fillingScroller = false;
			scrollerController.disactivateItemsOutOfScroll = disactivateItemsOutOfScroll;
			scrollerController.scrollerContent.SetActive(true);
		}
	}

	public void RefillScroller()
	{
		StopFillScrollerCoroutine();
		fillScrollerCoroutine = StartCoroutine(FillScroller());
	}

    public void LockScroller()
    {
        // Turns off snapping and the scroller component; UnlockScroller turns both back on.
        scrollerController.snappingOn = false;
        scrollerController.enabled = false;
    }

    public void UnlockScroller()
    {
        scrollerController.snappingOn = true;
        scrollerController.enabled = true;
    }

	public void StartGiftRequestExitAnim(UIGiftRequestItem giftRequestItem)
	{
		// Sets the counter to exactly 1 rather than adding to it.
		waitingTotExitAnimCompleted = 1;
		giftRequestItem.StartExitAnim();
	}

	public void SetWaitingExitAnimCompleted(int value)
	{
		waitingTotExitAnimCompleted = value;
	}

	public bool IsWaitingAllExitAnimCompleted()
	{
		return (waitingTotExitAnimCompleted > 0);
	}

	public void OnGiftRequestItemAnimEnded(UIGiftRequestItem giftRequestItem)
	{
		// The counter is lowered with a floor of zero, and acceptedAGift is set for the popup
		// logic in the next FillScroller. The item is parked at position -5 and hidden.
		--waitingTotExitAnimCompleted;
		acceptedAGift = true;

		if (waitingTotExitAnimCompleted < 0)
			waitingTotExitAnimCompleted = 0;

		giftRequestItem.gameObject.transform.localPosition = scrollerController.IdxToLocalPosition(-5f);
		giftRequestItem.gameObject.SetActive(false);
	}

	public void StartGiftAcceptedAnim(UIGiftRequestItem giftRequestItem)
	{
		// Saves the scroll position so the next refill returns to it, then spawns 100 coins at the
		// item's accept button and refreshes the currency bar.
		lastScrollerActualItemIdx = scrollerController.GetActualItemIdx();
		acceptingRequestItem = giftRequestItem;

        UICoinsFeedback.Instance.SpawnCoins(100, giftRequestItem.btAccept.transform.position, 0.1f);

		Manager<CurrencyBarManager>.Get().SetUpdateInterfaceEnabled(true);
		Manager<CurrencyBarManager>.Get().CurrencyBar.UpdateInterface();
	}

    public bool IsCoinsAnimActive()
    {
        return coinsAnimStartTime > 0;
    }

    /// <summary>
    /// Flies coins from startPos to the soft-currency icon. Vertical noise is scaled by 0.167 of
    /// the distance; for example, a distance of 600 gives a factor of 100.2. Update stops the
    /// animation after coinsAnimDuration.
    /// </summary>
    private void StartCoinsAnim(Vector3 startPos)
    {
        Manager<CurrencyBarManager>.Get().SetUpdateInterfaceEnabled(true);
        Manager<CurrencyBarManager>.Get().CurrencyBar.UpdateInterface();

        coinsAnimStartTime = TimeManager.time;

        coinsAnim.transform.position = startPos;
        coinsAnim.startPos = coinsAnim.transform.position;
        coinsAnim.endPos = Manager<CurrencyBarManager>.Get().CurrencyBar.softCurrencyIcon.transform.position;

        float mag = (coinsAnim.startPos - coinsAnim.endPos).magnitude;
        float percOfCameraHeight = mag * 0.167f;
        coinsAnim.noiseVectorMin.y = noiseVectorMinOrig.y * percOfCameraHeight;
        coinsAnim.noiseVectorMax.y = noiseVectorMaxOrig.y * percOfCameraHeight;

        coinsAnim.StartSpawn();

	    GameAudioManager.Instance.PlaySound("menu_money_in", 1.0f, false, true);
	}

    public void StartAcceptAllCoinsAnim()
    {
	    GameAudioManager.Instance.PlaySound("menu_button_collect", false);
        // Cleared so a later failure reported without an item doesn't reach the last single-accept
        // item.
        acceptingRequestItem = null;
        UICoinsFeedback.Instance.SpawnCoins(100, acceptAllButton.transform.position, 0.1f);
        Manager<CurrencyBarManager>.Get().SetUpdateInterfaceEnabled(true);
        Manager<CurrencyBarManager>.Get().CurrencyBar.UpdateInterface();
    }

	public void OnFacebookRequestFailure(UIGiftRequestItem giftRequestItem)
	{
		// The failure goes to the item passed in, or otherwise to the item whose accept is in
		// progress.
		if (giftRequestItem != null)
			giftRequestItem.OnFacebookRequestFailure();
		else
		if (acceptingRequestItem != null)
			acceptingRequestItem.OnFacebookRequestFailure();
	}
}
