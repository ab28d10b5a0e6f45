/*
 * Runs the minigames popup, which offers the spin wheel and bag shopping, and keeps the currency
 * bar, badges and free-cash button current. OnShow sets texts, badges and the currency bar, then
 * starts the enter animation. Update polls the animator to tell the active page when entering
 * ends, and removes the panel once an exit returns to PopupStart. Every notice to the active page
 * goes by SendMessage, which needs no receiver. A shared counter hides the listed elements while
 * wheel or shop popups cover the panel. The spin description is rewritten from connection and spin
 * state.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIMinigamesPanel : MonoBehaviour
{
	/// <summary>
	/// Full-path hashes compared with layer 0's current state. Entering counts as done when
	/// PopupEnter reaches normalized time 1. Exiting counts as done when the animator is back in
	/// PopupStart.
	/// </summary>
	static int pageExitId = Animator.StringToHash("Base Layer.PopupStart");
	static int pageEnterId = Animator.StringToHash("Base Layer.PopupEnter");
	public Text tfSpinAndWinTitle;
	public Text tfSpinAndWinDescr;
	public Text tfBagsTitle;
	public Text tfBagsDescr;
	public Animator anim;
	public RectTransform currencyBarPlaceholder;
	public UIFreeCashButton btFreeCashButton;
	public GameObject bagBadgeGo;
	public Text tfBagBadge;
	

	public GameObject spinBadgeGo;
	public Text tfSpinBadge;
	public ParticleSystem fxSpinAndWinParticles;

	/// <summary>
	/// Set by the first OnShow; OnEnable refreshes the bag badge only after that.
	/// </summary>
	bool initialized = false;

	/// <summary>
	/// These flags record which spin line was last written, so UpdateMinigamesTimer rewrites the
	/// description only when the state changes, or once a second for the countdown. A timer of -1
	/// means no countdown text has been written yet.
	/// </summary>
	bool isMinigamesConnected = true;
	bool isFreeSpinAvailable = false;
	bool isGoldSpinAvailable = false;
	float freeSpinUpdateTextTimer = -1f;

	/// <summary>
	/// While true, Update polls for the end of the enter animation.
	/// </summary>
	bool checkIfEnterFinished;
	/// <summary>
	/// Set when ClosePopupInternal has already sent OnStartRemoveMinigamesPanel, so OnDisable does
	/// not send it a second time.
	/// </summary>
	bool startRemoveMsgSent;

	/// <summary>
	/// Static and reset by OnHide, so it covers one showing: no sound, the animator jumps to the
	/// end of PopupEnter, and the appeared notice goes out at once.
	/// </summary>
	public static bool NoEnterAnim = false;

	bool exiting;
	public List<GameObject> disactivablesElements;
	/// <summary>
	/// Counts how many covering popups currently hide the elements. Example: wheel appears (1),
	/// shop appears (2), shop starts removal (1); the elements stay hidden until the wheel starts
	/// removal (0).
	/// </summary>
	int disableElementsCounter = 0;

	#region monoevents
	public void OnShow()
	{
		this.initialized = true;

		// The forced reset sets the counter to zero and shows the elements, even if the last
		// showing ended with a popup still open.
		ReEnableElementsForFPS(true);

		this.tfSpinAndWinTitle.text = LocalizationManager.Instance.GetLocaleString("minigames_spin_title");
		this.tfSpinAndWinDescr.text = LocalizationManager.Instance.GetLocaleString("minigames_spin_descr");
		this.tfBagsTitle.text = LocalizationManager.Instance.GetLocaleString("minigames_bags_title");
		this.tfBagsDescr.text = LocalizationManager.Instance.GetLocaleString("minigames_bags_descr");

		// Clears the description that was just set. It stays empty until UpdateMinigamesTimer
		// finds a spin state to write.
		InitMinigamesTimer();
		
		Manager<CurrencyBarManager>.Get().ShowCurrencyBar(currencyBarPlaceholder, true);
		// The free-cash button works only when connected and not in offline login mode.
		bool canUseService = ServerConnection.Instance.IsConnected() && !PlayerData.Instance.loginData.offlineMode;
		btFreeCashButton.Setup(this.gameObject);
		btFreeCashButton.button.interactable = canUseService;
	
		UpdateBagBadge();
		UpdateSpinBadge();

		if (!NoEnterAnim)
		{
			GameAudioManager.Instance.PlaySound("menu_panel");
		}

		// The active page hears OnMinigamesPanelAppearing before any animation starts.
		UIManager.Instance.ActivePage.SendMessage("OnMinigamesPanelAppearing", SendMessageOptions.DontRequireReceiver);
		checkIfEnterFinished = true;
		startRemoveMsgSent = false;

		if (NoEnterAnim)
		{
			// Normalized time 1 puts the animator at the end of PopupEnter, so the appeared notice
			// is sent here and the Update polling is turned off.
			anim.Play("PopupEnter", 0, 1f);
			UIManager.Instance.ActivePage.SendMessage("OnMinigamesPanelAppeared", SendMessageOptions.DontRequireReceiver);
			checkIfEnterFinished = false;
		}
		else
		{
			anim.Play("PopupStart");
		}

		// The entering flag drives the animator; ClosePopupInternal clears it to start the exit.
		anim.SetBool("entering", true);
		exiting = false;
	}

	public void OnHide()
	{
		NoEnterAnim = false;
	}

	void UpdateBagBadges()
	{
		UpdateBagBadge();
	}

	void UpdateInterface()
	{
		UpdateSpinBadge();
	}

	/// <summary>
	/// Each wheel or shop appearance raises the hide counter and each start of removal lowers it,
	/// so these calls must come in pairs.
	/// </summary>
	void OnWheelPanelAppeared()
	{
		DisableElementsForFPS();
	}

	void OnStartRemoveWheelPanel()
	{
		ReEnableElementsForFPS();
	}

	void OnWheelPanelRemoved()
	{
		// After the wheel or shop popup is gone, the currency bar is shown again in this panel's
		// placeholder.
		UpdateCurrencyBar();
	}

	void OnShopPopupRemoved()
	{
		UpdateCurrencyBar();
	}

	void OnShopPopupAppeared()
	{
		DisableElementsForFPS();
	}

	void OnStartRemoveShopPopup()
	{
		ReEnableElementsForFPS();
	}

	protected void OnBackButtonAction()
	{
		// The back key uses the same path as the back button and is ignored while exiting.
		if (this.exiting) return;
		Signal_OnBackRelease();
	}
	#endregion

	#region public interface

	public void Signal_OnSpinAndWinRelease()
	{
		// Taps are ignored while exiting, or while UIRoot reports inputs disabled or invalid.
		if (this.exiting) return;
		if (!UIRoot.InputsEnabled) return;
		if (!UIRoot.IsInputValid)  return;
		
		GameAudioManager.Instance.PlaySound("click");

		UIRoot.Instance.ShowWheelPanel();
	}

	public void Signal_OnBagsRelease()
	{
		if (this.exiting) return;
		if (!UIRoot.InputsEnabled) return;
		if (!UIRoot.IsInputValid)  return;

		//[PROMOCIONES MINIJUEGOS (BOLSAS O SPIN)]
		SoccerPromotions promosInstance = SoccerPromotions.Instance;
		if (promosInstance != null)
		{
			// Two events fire: first the generic ENTER_MINIGAME, then ENTER_MINIGAME_BAGS, built
			// by putting BAGS in place of $.
			promosInstance.TriggerPromotionEvent("ENTER_MINIGAME");
			string eventName = "ENTER_MINIGAME_$";
			eventName = eventName.Replace("$", "BAGS");
			promosInstance.TriggerPromotionEvent(eventName);

		}
		
		GameAudioManager.Instance.PlaySound("click");

		// These static shop flags are set before the shop popup is pushed.
		UIShopPopup.fromMinigamesMenu = true;
		UIShopScrollerPage.areaToBeShownAtStartup = "Bags";
		UIManager.Instance.PushPopup("ShopScrollerPage");
	}

	public void Signal_OnBackRelease()
	{
		if (this.exiting) return;
		
		GameAudioManager.Instance.PlaySound("click");

		ClosePopupInternal();
	}

	public void Signal_OnFreeCoinsRelease()
	{
		if (!UIRoot.InputsEnabled) return; 
		if (!UIRoot.IsInputValid) return;
		if (this.exiting) return;
		
		GameAudioManager.Instance.PlaySound("click");

		UIRoot.Instance.ShowFreeCashPopup();
	}
	#endregion

	#region private methods

	void UpdateCurrencyBar()
	{
		Manager<CurrencyBarManager>.Get().ShowCurrencyBar(currencyBarPlaceholder, true);
	}
	
	void UpdateBagBadge()
	{
		// Adds up the owned quantities over six bag categories, counting missing info as 0.
		// Example: 2 common plus 1 vipPromo shows "3". At zero the badge is hidden and its text is
		// left as it was.
		PlayerData.ProductInfo pci = PlayerData.Instance.GetBagsInfo(ConfigurationManager.Instance.GetBagInfo(BagData.BagCategory.common).id);
		int commonBags = (pci == null ? 0 : pci.quantity);
		pci = PlayerData.Instance.GetBagsInfo(ConfigurationManager.Instance.GetBagInfo(BagData.BagCategory.premium).id);
		int premiumBags = (pci == null ? 0 : pci.quantity);
		pci = PlayerData.Instance.GetBagsInfo(ConfigurationManager.Instance.GetBagInfo(BagData.BagCategory.vip).id);
		int vipBags = (pci == null ? 0 : pci.quantity);
		pci = PlayerData.Instance.GetBagsInfo(ConfigurationManager.Instance.GetBagInfo(BagData.BagCategory.commonPromo).id);
		int commonPromoBags = (pci == null ? 0 : pci.quantity);
		pci = PlayerData.Instance.GetBagsInfo(ConfigurationManager.Instance.GetBagInfo(BagData.BagCategory.premiumPromo).id);
		int premiumPromoBags = (pci == null ? 0 : pci.quantity);
		pci = PlayerData.Instance.GetBagsInfo(ConfigurationManager.Instance.GetBagInfo(BagData.BagCategory.vipPromo).id);
		int vipPromoBags = (pci == null ? 0 : pci.quantity);

		int numBags = commonBags + premiumBags + vipBags + commonPromoBags + premiumPromoBags + vipPromoBags;
		int bags = numBags;
		bagBadgeGo.SetActive(bags > 0);
		if (bags > 0)
		{
			tfBagBadge.text = bags.ToString();
		}
	}

	void UpdateSpinBadge()
	{
		// Shows the daily spins left; the badge is hidden at zero or below.
		int spinsLeft = PlayerData.Instance.GetDailySpinLeft();
		spinBadgeGo.SetActive(spinsLeft > 0);
		if (spinsLeft > 0)
		{
			tfSpinBadge.text = spinsLeft.ToString();
		}
	}

	/// <summary>
	/// Only starts the exit: the page is told removal has begun and entering is cleared. Update
	/// removes the panel once the animator reaches PopupStart.
	/// </summary>
	void ClosePopupInternal()
	{
		if (this.exiting) return;

		startRemoveMsgSent = true;
		UIManager.Instance.ActivePage.SendMessage("OnStartRemoveMinigamesPanel", SendMessageOptions.DontRequireReceiver);

		this.exiting = true;
		anim.SetBool("entering", false);
	}

	void InitMinigamesTimer()
	{
		tfSpinAndWinDescr.text = string.Empty;
		// Seeds the connection flag with the current state, so a loss of connection is only
		// noticed if the panel was connected when shown.
		isMinigamesConnected = ServerConnection.Instance.IsConnected() && !PlayerData.Instance.loginData.offlineMode;
		isFreeSpinAvailable = false;
		isGoldSpinAvailable = false;
		freeSpinUpdateTextTimer = -1f;
	}

	/// <summary>
	/// Chooses one state: connection just lost (empty line, written once), daily gold spin (written
	/// once), free spin with no daily spins (written once), or neither (countdown, rewritten each
	/// second). The else-if order makes gold spins win over free spins.
	/// </summary>
	void UpdateMinigamesTimer()
	{
		bool modifyTimerText = false;
		string freeCashText = string.Empty;

		bool curStateIsConnected = false;
		curStateIsConnected = ServerConnection.Instance.IsConnected() && !PlayerData.Instance.loginData.offlineMode;

		if (!curStateIsConnected)
		{
			if (isMinigamesConnected)
			{
				modifyTimerText = true;
				freeCashText = string.Empty;
				isMinigamesConnected = false;
			}
		}
		else
		{
			# region gold spin available
			if (PlayerData.Instance.GetDailySpinLeft() > 0 && !isGoldSpinAvailable)
			{
				modifyTimerText = true;
				isGoldSpinAvailable = true;
				freeCashText = LocalizationManager.Instance.GetLocaleString("spin_minigames_gold_spin_available");
				freeSpinUpdateTextTimer = -1f;
			}
			#endregion

			# region free spin available
			else if (GameManager.FreeSpinAvailable && PlayerData.Instance.GetDailySpinLeft() <= 0 && !isFreeSpinAvailable)
			{
				modifyTimerText = true;
				isFreeSpinAvailable = true;
				freeCashText = LocalizationManager.Instance.GetLocaleString("spin_minigames_free_spin_available");
				freeSpinUpdateTextTimer = -1f;
			}
			#endregion

			#region no free spin available
			else if (PlayerData.Instance.GetDailySpinLeft() == 0 && !GameManager.FreeSpinAvailable)
			{
				isFreeSpinAvailable = false;
				if (TimeManager.time - freeSpinUpdateTextTimer > 1f)
				{
					modifyTimerText = true;
					freeSpinUpdateTextTimer = TimeManager.time;

					// Example: 3725 seconds becomes a TimeSpan of 1h 2m 5s, which GetTimeString
					// formats and which replaces $ in the localized line.
					int seconds = (int)GameManager.Instance.TimeToNextFreeSpin();

					// A negative remaining time is clamped to 0, so the countdown never shows a
					// negative span.
					if (seconds < 0f)
					{
						seconds = 0;
					}

					System.TimeSpan ts = new System.TimeSpan(0, 0, seconds);

					string timeString = GameManager.Instance.GetTimeString(ts, true);

					string cashText = LocalizationManager.Instance.GetLocaleString("spin_minigames_free_spin_not_available");
					cashText = cashText.Replace("$", timeString);
					freeCashText = cashText;
				}
			}
			#endregion
		}

		if (modifyTimerText)
		{
			// The description is always the base text, a newline, then the state line, which is
			// empty after a disconnect.
			tfSpinAndWinDescr.text = LocalizationManager.Instance.GetLocaleString("minigames_spin_descr") + "\n" + freeCashText;
		}
	}

	void DisableElementsForFPS()
	{
		// Each call raises the counter and hides every listed element, even if they are already
		// hidden.
		this.disableElementsCounter++;
		int count = disactivablesElements.Count;
		for (int i = 0; i < count; i++)
		{
			disactivablesElements[i].SetActive(false);
		}
	}

	/// <summary>
	/// Without forcing, it lowers the counter. Reaching zero or below shows all elements and clamps
	/// the counter to 0, so extra re-enables never need extra disables to balance them.
	/// </summary>
	void ReEnableElementsForFPS(bool forced = false)
	{
		if (forced)
		{
			this.disableElementsCounter = 0;
		}
		else
		{
			this.disableElementsCounter--;
		}
		if (this.disableElementsCounter <= 0)
		{
			int count = disactivablesElements.Count;
			for (int i = 0; i < count; i++)
			{
				disactivablesElements[i].SetActive(true);
			}
			this.disableElementsCounter = 0;
		}
	}

	#endregion

	#region monobehaviour methods
	void OnEnable()
	{
		// Refreshes the bag count when the panel is reactivated after its first showing.
		if (this.initialized)
		{
			this.UpdateBagBadge();
		}
	}

	void OnDisable()
	{
		// The active page gets the start-removal and removed notices in that order, even when the
		// panel is disabled without running its exit.
		if (UIManager.Instance != null &&
			UIManager.Instance.ActivePage != null)
		{
			if (!startRemoveMsgSent)
			{
				UIManager.Instance.ActivePage.SendMessage("OnStartRemoveMinigamesPanel", SendMessageOptions.DontRequireReceiver);
			}
			UIManager.Instance.ActivePage.SendMessage("OnMinigamesPanelRemoved", SendMessageOptions.DontRequireReceiver);
		}
	}

	void Awake()
	{
		
	}

	// Update is called once per frame
	void Update()
	{
		// While the connection state is None, nothing here runs: no enter or exit polling and no
		// timer.
		if (ServerConnection.Instance.CurrentState == ServerConnection.ConnectionState.None)
		{
			return;
		}

		if (checkIfEnterFinished && !this.exiting)
		{
			if (anim.GetCurrentAnimatorStateInfo(0).fullPathHash == pageEnterId)
			{
				if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
				{
					UIManager.Instance.ActivePage.SendMessage("OnMinigamesPanelAppeared", SendMessageOptions.DontRequireReceiver);
					checkIfEnterFinished = false;
				}
			}
		}

		UpdateMinigamesTimer();

		if (this.exiting)
		{
			if (anim.GetCurrentAnimatorStateInfo(0).fullPathHash == pageExitId)
			{
				UIRoot.Instance.RemoveMinigamesPanel();
			}
		}
	}

	#endregion
}
