/*
 * Drives one ball card in the menus. Setup binds a BallObj and its category styling, then
 * SetupStatus fills in the level, experience text and bar, three five-step stat bars, and the lock
 * and equipped states. AddExp animates experience gains, started from AnimateExpFromPrevToCurrent
 * or AnimateExpFromCurrentToActual, and ToggleUpgradeUi reveals the upgrade button, its cost and
 * the preview pips once the threshold is reached. Tapping upgrade either sends the player to the
 * shop or asks BallsManager to upgrade and plays UpgradingBall, which drains and refills the bar
 * before rebuilding the card. The flags upgradingBall, addingExp, canUpgradeButton and hasUpdated
 * are shared between these coroutines and taps, and Setup must run first because it fills
 * ballCategoryData and the stat label references.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DALTETEC.Math;

using Soccer;

public class UIBallItem : MonoBehaviour
{
	[Header("VFX")]
	public ParticleSystem upgradeFX;
	
	[Header("Animations")]
	public Animation levelAnim;

	[Header ("Icon and Misc UI")]
	public Image icoImage;
	public Image titleBG;
	public Image expCircle;
	public Image expBar;
	public Image currencyIcon;
	public Image currencyIconCash;
	public Text tfLevel;
	public Text tfName;
	public Text tfExp;
	public Text tfMaxLvl;
	public Text tfUpgradeButtonLabel;
	public Text tfUpgradeButtonCost;
	public Text tfUnlockLabel;
	public Text tfEquippedLabel;
	public Text tfDebugId;

	[Serializable]
	struct UIStats{
		public bool isThere;
		public GameObject container;
		public Image stats_active;
		public Image stats_background;
		public Transform stats_upgrade;
		public Text stats_label;
	}
	
	[SerializeField]private UIStats Stat1;						// Power
	[SerializeField]private UIStats Stat2;						// Precision
	[SerializeField]private UIStats Stat3;						// Curve

	[Header ("Ui MISC info")]
	public Image statsBG;
	public Transform efcPerkStartPos;
	public bool IsInShop;
	public bool IsToken;

	[Header ("Panels")]
	public CanvasGroup barLightFX;		
	[SerializeField]public CanvasGroup upgradeGO;
	public CanvasGroup upgradeButton;
	public CanvasGroup LockedObj;
	public CanvasGroup EquippedObj;
	public CanvasGroup upgradeArrow;

	[Header ("BackGrounds")]
	public Image background;
	public Image iconBackground;
	public Image titleGradient;
	public Image[] backgroundAdded;

	[HideInInspector]public BallObj ballObj;

	/// <summary>
	/// Filled from the Stat rows' labels on the first Setup; SetupStatus writes through them, so it
	/// needs Setup to have run once.
	/// </summary>
	private Text tfStat1Label;
	private Text tfStat2Label;
	private Text tfStat3Label;
	
	/// <summary>
	/// Experience count the card treats as already shown; AnimateExpFromCurrentToActual animates
	/// only the difference between the ball's real quantity and this value.
	/// </summary>
	private int currentQ;

	private bool initialized;
	private bool upgradingBall;

	private CanvasGroup enterCanvas;
	private Animation enterAnim;
	private BallsManager.UIBallCategoryData ballCategoryData;

	/// <summary>
	/// Equip taps are ignored while this is false; Setup clears it when showing previous
	/// experience, and AddExp or an upgrade-ready ToggleUpgradeUi sets it again.
	/// </summary>
	private bool hasUpdated = false;
	private bool addingExp = false;
	/// <summary>
	/// Cleared when an upgrade starts and set again at the end of UpgradingBall, so repeated taps
	/// cannot send a second upgrade mid-animation.
	/// </summary>
	private bool canUpgradeButton = true;

	private void Awake()
	{
		// Requires a child named enter_anim under the upgrade button carrying both a CanvasGroup
		// and an Animation; ToggleUpgradeUi and UpgradingBall drive that animation.
		Transform enterAnimTransform = upgradeButton.transform.Find("enter_anim");
		enterCanvas = enterAnimTransform.GetComponent<CanvasGroup>();
		enterAnim = enterAnimTransform.GetComponent<Animation>();

	}

	public void Setup(BallObj _ballObj, bool usePrevExp = false, bool forceUnlocked= false)
	{
		ballObj = _ballObj;
		// Category styling is looked up once per Setup and reused by every later refresh, so a
		// ball whose category changes needs Setup called again.
		ballCategoryData = Manager<UIData>.Get().GetBallCategoryData(ballObj.BallData.category);
		
		// With usePrevExp the card starts on the older quantity and stays unequippable until an
		// experience animation or upgrade-ready state marks it updated.
		hasUpdated = !usePrevExp;

		Stat1.stats_background.color = ballCategoryData.skillBarItemColor;
		Stat2.stats_background.color = ballCategoryData.skillBarItemColor;
		Stat3.stats_background.color = ballCategoryData.skillBarItemColor;

		if(!initialized)
		{
			tfStat1Label = Stat1.stats_label;
			tfStat2Label = Stat2.stats_label;
			tfStat3Label = Stat3.stats_label;
			
			initialized = true;
		}

		// Clears particles left over from a previous ball when this card is reused.
		upgradeFX.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

		tfUpgradeButtonLabel.text = LocalizationManager.Instance.GetLocaleString("stat_upgrade");

		GameUtils.Reset(levelAnim);
		levelAnim.Stop();
		
		upgradingBall = false;
		addingExp = false;

		// Both busy flags are reset above before the refresh, since SetupStatus stops any running
		// coroutine that would otherwise have cleared them.
		SetupStatus(usePrevExp, forceUnlocked);
	}

	public void ShowEquippedLabel(bool _value = true)
	{
		EquippedObj.alpha = _value? 1 : 0;
	}
	
	public void SetupStatus(bool usePrevExp = false, bool forceUnlocked = false, bool forceShowAnim = false)
	{
		// Cancels any experience or upgrade animation still running on this card, so the values
		// below are drawn from scratch.
		StopAllCoroutines();

		currentQ = ballObj.getQuantity(false);
		
		canUpgradeButton = true;

		int quantity = ballObj.getQuantity(usePrevExp);
		// Quantity needed for the next level. For a level 0 ball shown as unlocked, the threshold
		// for index 1 is used instead, together with level text "1" and the stat values at 191,
		// 196 and 201, so the card previews the ball at its first level.
		int newQuantity = ballObj.getQuantityForTheNextLevel(0);
		newQuantity = (ballObj.Level == 0 && forceUnlocked ? ballObj.getQuantityForTheNextLevel(1) : newQuantity);
		
		upgradeArrow.transform.localScale = Vector3.one;
		upgradeGO.GetComponent<CanvasGroup>().alpha = 0;
		tfLevel.color = Color.white;
		tfExp.color = Color.white;
		// Hides the first CanvasGroup found on tfExp's parent or its children.
		tfExp.transform.parent.GetComponentInChildren<CanvasGroup>().alpha = 0;

		((CanvasGroup) transform.parent.GetComponent<CanvasGroup>()).ToggleCanvasGroup(true);

		if (ballObj != null) 
		{
			// Level and experience text start invisible; their final colour is set at 283 once the
			// lock state is known.
			tfExp.color = Color.clear;
			tfLevel.color = Color.clear;
			if(tfName != null)
			{
				tfName.text = ballObj.BallData.BallName;
				tfName.color = ballCategoryData.nameColor;
				tfName.GetComponent<Outline>().effectColor = ballCategoryData.outlineColor;
			}

			bool isMaxLevel = ballObj.Level == ballObj.BallData.MaxLevel;

			if(tfMaxLvl != null)
			{
				tfMaxLvl.gameObject.SetActive(isMaxLevel);
			}
			tfExp.gameObject.SetActive(!isMaxLevel);

			if(isMaxLevel)
			{
				if(tfMaxLvl != null)
				{
					tfMaxLvl.text = LocalizationManager.Instance.GetLocaleString("stats_max");
				}
			}
			else
			{
				// Negative quantities are shown as 0, for example "0/10" rather than "-2/10".
				tfExp.text = Mathf.Clamp(quantity, 0, int.MaxValue).ToString() + "/" + newQuantity.ToString();
			}

			tfLevel.text = (ballObj.Level == 0 && forceUnlocked ? "1" : ballObj.Level.ToString());

			tfStat1Label.text = LocalizationManager.Instance.GetLocaleString("ball_power");
			tfStat2Label.text = LocalizationManager.Instance.GetLocaleString("ball_accuracy");
			tfStat3Label.text = LocalizationManager.Instance.GetLocaleString("ball_curve");

			int statValue = ballObj.Level == 0 && forceUnlocked ? ballObj.NextUpgradePower(0) : ballObj.SkillPower;
			// Each stat runs from 0 to 5 steps of 0.2: a value of 3 gives 0.6 active fill and 0.4
			// background fill, and values of 5 or more fill the bar completely.
			float tempF = Mathf.Clamp(statValue * 0.2f, 0.0f, 1.0f);
			Stat1.stats_active.fillAmount = tempF;
			Stat1.stats_background.fillAmount = 1 - tempF;

			statValue = ballObj.Level == 0 && forceUnlocked ? ballObj.NextUpgradeAccuracy(0) : ballObj.SkillAccuracy;
			tempF = Mathf.Clamp(statValue * 0.2f, 0.0f, 1.0f);
			Stat2.stats_active.fillAmount = tempF;
			Stat2.stats_background.fillAmount = 1 - tempF;
					
			statValue = ballObj.Level == 0 && forceUnlocked ? ballObj.NextUpgradeCurve(0) : ballObj.SkillCurve;
			tempF = Mathf.Clamp(statValue * 0.2f, 0.0f, 1.0f);
			Stat3.stats_active.fillAmount = tempF;
			Stat3.stats_background.fillAmount = 1 - tempF;
			
			// A quantity strictly above the threshold, or a maxed ball, gets the fixed
			// upgrade-ready colour that ToggleUpgradeUi and AddExp use as Color32(106, 232, 96).
			// An exact match keeps the category colour here, although ToggleUpgradeUi at 236 may
			// recolour it.
			Color barColor = quantity > newQuantity || ballObj.Level == ballObj.BallData.MaxLevel ? new Color(0.41568627450980392156862745098039f, 0.90980392156862745098039215686275f, 0.37647058823529411764705882352941f, 1) : ballCategoryData.barsColor;
			
			expBar.color = barColor;
			expCircle.color = barColor;

			iconBackground.sprite = ballCategoryData.backgroundIcon;
			background.color = ballCategoryData.backgroundColor;
			if(backgroundAdded != null && backgroundAdded.Length > 0)
			{
				for (int i = 0; i < backgroundAdded.Length; i++) 
				{
					backgroundAdded[i].sprite = ballCategoryData.addedBgSprite;
				}
			}

			if(titleGradient != null)
			{
				titleGradient.color = ballCategoryData.gradientColor;
			}
			

			statsBG.color = ballCategoryData.skillBarColor;
			tfExp.GetComponent<Outline>().effectColor = ballCategoryData.expOutlineColor;
			tfLevel.GetComponent<Outline>().effectColor = ballCategoryData.expOutlineColor;
					
			// Fraction of the way to the next level: 7 of 10 gives 0.7. Anything at or over the
			// threshold is capped at 1, and a maxed ball always shows a full bar.
			float xScale = Mathf.Clamp01((float)quantity / (float)newQuantity);
			expBar.transform.localScale = new Vector3(ballObj.Level < ballObj.BallData.MaxLevel ? Mathf.Clamp01(xScale) : 1, 1,1);			
			
			// Never true while previous experience is shown; in that case AddExp switches the
			// upgrade UI on later, once the animated count reaches the threshold.
			bool canLevelUp = ballObj.Level < ballObj.BallData.MaxLevel && ballObj.CanLevelUp() && !usePrevExp;

			ToggleUpgradeUi(canLevelUp, forceShowAnim);

			ShowEquippedLabel(ballObj == Manager<BallsManager>.Get().CurrentBall);
			tfEquippedLabel.text = LocalizationManager.Instance.GetLocaleString("ball_equipped");
			
			// setup icon and buttons
			bool showBall = ballObj.IsUnLoked() || forceUnlocked;
			
			if(showBall)
			{
				icoImage.sprite = ballObj.GetBallIconForUi();
			}
			else
			{
				// Locked cards hide the upgrade panel and disable its tap handler, even if
				// ToggleUpgradeUi just enabled them.
				upgradeGO.alpha = 0;
				
				OnTapEvent onTap = upgradeButton.GetComponent<OnTapEvent>();
				if(onTap != null)
				{
					onTap.enabled = false;
				}

				upgradeButton.ToggleCanvasGroup(false);

				icoImage.sprite = ballCategoryData.disabledIcon;
				
				if(tfName != null)
				{
					tfName.text = LocalizationManager.Instance.GetLocaleString("menu_locked");
				}
				
				// The $ in the localized text is replaced with the ball's MinTier.
				tfUnlockLabel.text = LocalizationManager.Instance.GetLocaleString("unlock_ball_level").Replace("$", ballObj.BallData.MinTier.ToString());

				// The bar and circle get one fixed locked colour, overriding the category and
				// upgrade-ready colours set above.
				expBar.color = new Color32(12, 66, 60, 255);

				expCircle.color = new Color32(12, 66, 60, 255);

				tfExp.color = Color.clear;
				tfLevel.color = Color.clear;
			}

			if (LockedObj != null)
			{
				LockedObj.alpha = showBall ? 0 : 1;
				// The lock overlay blocks raycasts only while visible, so taps reach the card
				// beneath once the ball is shown.
				LockedObj.blocksRaycasts = !showBall;
			}

			// These final assignments decide text visibility from showBall alone, overriding the
			// earlier clear colour and the locked branch.
			tfLevel.color = showBall? Color.white : Color.clear;
			tfExp.color = showBall ? Color.white : Color.clear;

			tfDebugId.text = ballObj.ID.ToString();

			SetFontSize();

			tfDebugId.gameObject.SetActive(false);
		}
	}

	public void AnimateExpFromPrevToCurrent()
	{
		// Animates from the previous quantity (statQType -1 makes AddExp start at
		// getQuantity(true)) by the gain since then.
		StartCoroutine(AddExp(ballObj, ballObj.Quantity - ballObj.PrevQuantity, -1));
	}

	public void AnimateExpFromCurrentToActual()
	{
		// While an upgrade or another experience animation runs, the request is queued rather than
		// cancelling that coroutine.
		if(upgradingBall || addingExp)
		{
			StartCoroutine(AnimateExpFromCurrentToActualDelayed());
		}
		else
		{
			StopAllCoroutines();
			// Starts at currentQ (statQType 0), so only the gain not yet displayed is animated.
			StartCoroutine(AddExp(ballObj, ballObj.getQuantity(false) - currentQ, 0));
		}
	}

	IEnumerator AnimateExpFromCurrentToActualDelayed()
	{
		while(upgradingBall || addingExp)
		{
			yield return null;
		}

		// The gain is computed only after waiting, against whatever currentQ the finished
		// animation left behind.
		StartCoroutine(AddExp(ballObj, ballObj.getQuantity(false) - currentQ, 0));
		yield break;
	}

	/// <summary>
	/// Shows or hides the upgrade controls and the preview pips. When canUpgrade is true it also
	/// colours the bar, picks the currency icon, writes the cost and marks the card as updated;
	/// showAnim plays the ready sound and the entry animation.
	/// </summary>
	private void ToggleUpgradeUi(bool canUpgrade, bool showAnim = true)
	{
		if(canUpgrade)
		{
			Color color = new Color32(106, 232, 96, 255);
			if(expBar != null)
			{
				expBar.color = color;
			}
			if(expCircle != null)
			{
				expCircle.color = color;
			}

			// Update Upgrade Cost 
			bool isSoft = ballObj.CostType == CostData.CurrencyType.SoftCurrency;
			// Soft cost shows currencyIcon with the soft sprite. Hard cost outside the shop shows
			// currencyIconCash when it exists. Otherwise currencyIcon is reused with the hard
			// sprite. The activeSelf checks skip SetActive calls that would change nothing.
			if (isSoft)
			{
				currencyIcon.sprite = Manager<UIData>.Get().softCurrencyBaseIcon;
				if (currencyIconCash != null && currencyIconCash.gameObject.activeSelf)
				{
					currencyIconCash.gameObject.SetActive(false);
				}
				if (!currencyIcon.gameObject.activeSelf)
				{
					currencyIcon.gameObject.SetActive(true);
				}
			}
			else if (currencyIconCash != null && !IsInShop) 
			{
				currencyIconCash.sprite = Manager<UIData>.Get().hardCurrencyBaseIcon;
				if (!currencyIconCash.gameObject.activeSelf)
				{
					currencyIconCash.gameObject.SetActive(true);
				}
				if (currencyIcon.gameObject.activeSelf)
				{
					currencyIcon.gameObject.SetActive(false);
				}
			}
			else
			{
				if (!currencyIcon.gameObject.activeSelf)
				{
					currencyIcon.gameObject.SetActive(true);
				}
				if (currencyIconCash != null && currencyIconCash.gameObject.activeSelf)
				{
					currencyIconCash.gameObject.SetActive(false);
				}
				currencyIcon.sprite = Manager<UIData>.Get().hardCurrencyBaseIcon;
			}

			tfUpgradeButtonCost.text = ballObj.UpgradeCost.ToString();

			if (IsInShop)
			{
				// Shop cards move both icons to the same fixed offset.
				currencyIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,-25);
				if (currencyIconCash != null)
				{
					currencyIconCash.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,-25);
				}
			}

			// Update Animation setup

			enterCanvas.alpha = 0;
			// Rewinds the entry animation to its first frame with the canvas hidden, so it starts
			// invisible whether or not it is played at 472.
			enterAnim["token_upgrade_show"].normalizedTime = 0;
			enterAnim.Sample();
			
			if(showAnim)
			{
				GameAudioManager.Instance.PlaySound("menu_stats_upgrade_ready", false);
			}

			hasUpdated = true;
		}
		
		// Accuracy
		Transform upgradeTrans = Stat2.stats_upgrade;
		upgradeTrans.GetComponent<Animation>().enabled = canUpgrade;
		if(canUpgrade)
		{
			upgradeTrans.GetComponent<Animation>().Play();
		}

		// Enables only the pips between the current stat value and the next level's value. For
		// example, accuracy 2 going to 3 turns on child 2 alone, and all five are off when
		// canUpgrade is false.
		for (int i = 0; i < 5; i++)
		{
			Image image = upgradeTrans.GetChild(i).GetComponent<Image>();
			bool activate = i >= ballObj.SkillAccuracy && i < ballObj.NextUpgradeAccuracy(0) && canUpgrade;
			
			if(image.enabled != activate)
			{
				image.enabled = activate;
			}
		}
		
		// Power

		upgradeTrans = Stat1.stats_upgrade;
		upgradeTrans.GetComponent<Animation>().enabled = canUpgrade;
		if (canUpgrade)
		{
			upgradeTrans.GetComponent<Animation>().Play();
		} 

		for (int i = 0; i < 5; i++)
		{
			Image image = upgradeTrans.GetChild(i).GetComponent<Image>();
			bool activate = i >= ballObj.SkillPower && i < ballObj.NextUpgradePower(0) && canUpgrade;

			if(image.enabled != activate)
			{
				image.enabled = activate;
			}
		}
		
		// Curve

		upgradeTrans = Stat3.stats_upgrade;
		upgradeTrans.GetComponent<Animation>().enabled = canUpgrade;
		if (canUpgrade)
		{
			upgradeTrans.GetComponent<Animation>().Play();
		}
 
		for (int i = 0; i < 5; i++)
		{
			Image image = upgradeTrans.GetChild(i).GetComponent<Image>();
			bool activate = i >= ballObj.SkillCurve && i < ballObj.NextUpgradeCurve(0) && canUpgrade;

			if(image.enabled != activate)
			{
				image.enabled = activate;
			}
		}

		// The bar light effect is always hidden and unmasked here; AddExp switches it on only for
		// its short sweep.
		barLightFX.transform.parent.GetComponent<RectMask2D>().enabled = false;
		barLightFX.ToggleCanvasGroup(false, true);
		
		upgradeButton.ToggleCanvasGroup(canUpgrade, true);
		upgradeGO.ToggleCanvasGroup(canUpgrade);
		
		OnTapEvent tap = upgradeButton.GetComponent<OnTapEvent>();
		if(tap != null)
		{
			tap.enabled = canUpgrade;
		}

		if(showAnim)
		{
			enterAnim["token_upgrade_show"].speed = 1;
			enterAnim.Rewind();
			enterAnim.Play();
		}
		
		upgradeArrow.ToggleCanvasGroup(canUpgrade, true);
	}

	private void SetFontSize()
	{
		//some languages need smaller fonts.
		int biggerFont;

		// German uses 22; every other language uses 24.
		switch(LocalizationManager.Instance.CurrentLangId)
		{
			case "de":
				biggerFont = 22;
				break;
			default:
				biggerFont = 24;
				break;

		}

		Stat1.stats_label.fontSize = biggerFont;
		Stat2.stats_label.fontSize = biggerFont;
		Stat3.stats_label.fontSize = biggerFont;
	
	}

	public void Signal_OnPlusOneCheatRelease()
	{
	}

	public void Signal_OnPlusFiveCheatRelease()
	{
	}
	
	public void Signal_OnBallUpgradeRelease()
	{
		// Token cards ignore taps while the shop scroller page is open.
		if(IsToken && UIRoot.Instance.ShopScrollerPage.gameObject.activeInHierarchy) return;

		// Blocks taps during an upgrade animation and for maxed balls, and, outside the shop,
		// whenever a popup is in front.
		if(!canUpgradeButton || ballObj.Level == ballObj.BallData.MaxLevel) return;
		if(UIManager.Instance.FrontPopup != null && !IsInShop) return;
		
		GameAudioManager.Instance.PlaySound("click", false);

		// The cost is read at index Level-1, so a level 1 ball pays the first entry of
		// UpgradeCosts.
		if(!PlayerData.Instance.CanAfford(ballObj.CostType, ballObj.BallData.UpgradeCosts[ballObj.Level-1]))
		{
			// Tells the shop which area to open on; when the shop is already open it scrolls there
			// over 0.3 seconds instead.
			UIShopScrollerPage.areaToBeShownAtStartup = ballObj.CostType == CostData.CurrencyType.SoftCurrency ? "Coins" : "Cash";

			if(UIRoot.Instance.ShopScrollerPage.gameObject.activeInHierarchy)
			{
				UIRoot.Instance.ShopScrollerPage.shopScroller.AnimateTo(ballObj.CostType == CostData.CurrencyType.HardCurrency ? "Cash" : "Coins", 0.3f);
			
				if(UIRoot.Instance.shopBallsDescriptionPanel.gameObject.activeInHierarchy)
				{
					UIRoot.Instance.RemoveShopBallsDescriptionPanel();
				}
			}
			else
			{
				UIShopScrollerPage.shopOpenedFromFooter = false;
				UIManager.Instance.PushPopup("ShopScrollerPage");				
				
				if(UIRoot.Instance.OpenBagMenu.gameObject.activeInHierarchy)
				{
					UIRoot.Instance.OpenBagMenu.ToggleTapListeners(false);
				}
			}

			return;
		}

		GameAudioManager.Instance.PlaySound("menu_stats_upgrade_pressed", false);

		// Locked until UpgradingBall finishes and sets it back.
		canUpgradeButton = false;

		if(upgradeFX != null)
		{
			upgradeFX.Play();
		}
		
		// Only the currency bar of the page currently showing is told to animate the spend; on
		// other pages no bar is enabled.
		if(UIRoot.Instance.ballsPanel.activeInHierarchy)
		{
			Manager<CurrencyBarManager>.Get().EnableLerpingForType(ballObj.CostType == CostData.CurrencyType.HardCurrency);
		}
		else if(UIManager.Instance.ActivePageName=="OpenBagPage")
		{
			UIManager.Instance.ActivePage.GetComponent<UIOpenBagPage>().EnableCurrencyBar(ballObj.CostType);
		}
		else if(UIManager.Instance.ActivePageName=="SpecialEventCupRewardPage")
		{
			UIManager.Instance.ActivePage.GetComponent<UISpecialEventCupRewardPage>().EnableCurrencyBar(ballObj.CostType);
		}
		
		Manager<BallsManager>.Get().SendUpgradeBall(ballObj);
		if(SoccerAnalyticsEvents.Instance != null)
		{
			SoccerAnalyticsEvents.Instance.OnUpgradeBall(ballObj.ID, ballObj.CostType == CostData.CurrencyType.HardCurrency, ballObj.UpgradeCost);
		}
		
		// Cancels any running experience animation; addingExp is reset by hand because the
		// cancelled AddExp cannot reach its own reset.
		StopAllCoroutines();
		addingExp = false;
        FooterManager.Instance.RequestUpdate();
		StartCoroutine(UpgradingBall());
	}

	public void Signal_OnEquipRelease()
	{
		if(ballObj == null) return;		
		// Equipping waits until the ball is unlocked, no animation is running and the card has
		// been marked updated.
		if(!ballObj.IsUnLoked() || upgradingBall || addingExp || !hasUpdated) return;
		
		if(Manager<BallsManager>.Get().CurrentBall == ballObj) return;
		
		GameAudioManager.Instance.PlaySound("click", false);
		
		Manager<BallsManager>.Get().onEquipBall(ballObj);
		
		// Redraws this card so the equipped label reflects the new current ball.
		SetupStatus(false, false);
		
		UIBallsPanel ballPanel = UIRoot.Instance.ballsPanel.GetComponent<UIBallsPanel>();
		if(ballPanel != null && ballPanel.gameObject.activeInHierarchy)
		{
			ballPanel.OnEquipBall();
			// Assumes the active page carries a UIHubPage whenever the balls panel is visible.
			UIManager.Instance.ActivePage.GetComponent<UIHubPage>().statsIndicator.UpdateSkillsValues();
		}
	}

	/// <summary>
	/// Counts the displayed experience up by one unit every 0.42 seconds, from a start chosen by
	/// statQType: 0 uses currentQ, -1 the previous quantity and anything else the current one. A
	/// zero or negative amount runs no steps. At the end it shows the upgrade UI if the threshold
	/// was reached, then refreshes the whole card.
	/// </summary>
	IEnumerator AddExp(BallObj obj, int amount, int statQType)
	{
		if(obj.Level != obj.BallData.MaxLevel)
		{
			addingExp = true;

			float duration = 0.42f;
			float t = duration;

			int quantity = statQType == 0 ? currentQ : obj.getQuantity(statQType == -1);
			int totalQuantity = obj.getQuantityForTheNextLevel(0);
			
			//reset the colour to white in case the user doesn't hit 'upgrade' instantly after activating this ball
			tfExp.color = Color.white;
			tfLevel.color = Color.white;

			Color color = new Color32(106, 232, 96, 255);
			currentQ = quantity;
			if(currentQ >= totalQuantity)
			{
				expBar.color = color;
				expCircle.color = color;
			}

			// Each pass is one frame; t counts down the current unit's 0.42 seconds and currentQ
			// holds the value being reached.
			while(currentQ < quantity + amount && (t > 0 && (currentQ + amount) > 0))
			{
				// At the start of each unit the count text animation restarts, and the bar
				// animation restarts too if this unit reaches the threshold.
				if(t == duration)
				{
					GameUtils.Reset(tfExp.transform.parent.GetComponent<Animation>());
					tfExp.transform.parent.GetComponent<Animation>().Stop();
					tfExp.transform.parent.GetComponent<Animation>().Play();

					if(currentQ + 1 >= totalQuantity)
					{
						GameUtils.Reset(expBar.transform.parent.GetComponent<Animation>());
						expBar.transform.parent.GetComponent<Animation>().Stop();
						expBar.transform.parent.GetComponent<Animation>().Play();
					}
				}

				t -= TimeManager.deltaTime;

				if(t > 0.2f)
				{
					// The fill moves during the first 0.12 seconds of the unit: at t 0.42 the
					// blend is 0, and at t 0.3 it is 1. Lerp clamps the larger values that follow,
					// so for 3 of 10 the bar slides from 0.3 to 0.4 and then holds there.
					float tempF = Mathf.Lerp((float)currentQ / (float)totalQuantity, (float)(currentQ+1)/ (float)totalQuantity, 1 - ((t - 0.3f) / (duration - 0.3f)));
					expBar.transform.localScale = new Vector3(Mathf.Clamp01(tempF),1,1);
				}

				// The number only changes once the text animation is 12 percent through, so the
				// new value lands during the bump.
				if(tfExp.transform.parent.GetComponent<Animation>()["token_increase_exp_text"].normalizedTime >= 0.12f)
				{
					if(currentQ+1 >= totalQuantity)
					{
						expBar.color = color;
						expCircle.color = color;
						tfExp.GetComponent<Outline>().effectColor = new Color32(40, 100, 40, 255);
					}

					tfExp.text = (currentQ+1).ToString() + "/" + totalQuantity.ToString();
				}
				
				if(t < 0)
				{
					++currentQ;
					
					t = duration;

					// Reaching the threshold plays a 0.45 second light sweep across the bar and
					// then pauses 0.1 seconds before the next unit.
					if(currentQ == totalQuantity || (quantity > totalQuantity && currentQ == quantity))
					{
						expBar.color = color;
						expCircle.color = color;
						tfExp.GetComponent<Outline>().effectColor = new Color32(40, 100, 40, 255);
						
						barLightFX.ToggleCanvasGroup(true, true);
						barLightFX.transform.parent.GetComponent<RectMask2D>().enabled = true;
						
						barLightFX.GetComponent<Animation>()["lightEffectMovingOnX"].speed = 1.2f;
						barLightFX.GetComponent<Animation>().Stop();
						GameUtils.Reset(barLightFX.GetComponent<Animation>());
						barLightFX.GetComponent<Animation>().Play();

						yield return new WaitForSeconds(0.45f);
						barLightFX.GetComponent<Animation>().Stop();

						barLightFX.ToggleCanvasGroup(false, true);
						barLightFX.transform.parent.GetComponent<RectMask2D>().enabled = false;

						yield return new WaitForSeconds(0.1f);
					}					
				}

				yield return null;
			}
			
			if(quantity + amount >= totalQuantity)
			{
				yield return new WaitForSeconds(0.45f);
				ToggleUpgradeUi(true);
			}
		}
		
		// A maxed ball skips straight here. SetupStatus stops all coroutines, including this one,
		// but the flag reset below still runs because no yield follows it.
		hasUpdated = true;
		SetupStatus();

		addingExp = false;
	}

	/// <summary>
	/// Waits about half a second of UI time and then ends without touching the card.
	/// </summary>
	IEnumerator AddingLevel()
	{
		float duration = 0.5f;
		float t = duration;
		
		while(t > 0)
		{
			t -= UIManager.Instance.UITimeSource.DeltaTime;
			yield return null;
		}

		yield break;
	}

	/// <summary>
	/// Plays the upgrade sequence: fade out the button, bounce the arrow, drain the bar, play the
	/// level animation, wait for BallsManager to finish updating, then refill the bar with the
	/// experience left over for the new level.
	/// </summary>
	IEnumerator UpgradingBall()
	{
		upgradingBall = true;

		CanvasGroup group = upgradeButton.GetComponent<CanvasGroup>();
		CanvasGroup group2 = upgradeGO.GetComponent<CanvasGroup>();

		// Without upgradeFX the entry animation and the fade are skipped, and the sequence starts
		// at the arrow bounce.
		if(upgradeFX != null)
		{
			enterAnim["token_upgrade_show"].speed = 1;
			enterAnim.Play();

			yield return new WaitForSeconds(0.05f);
			enterAnim["token_upgrade_show"].speed = 0;
			
			yield return new WaitForSeconds(0.08f);
			upgradeFX.Play();

			float delay = 0.2f;
			while(delay > 0)
			{
				delay -= TimeManager.deltaTime;
				
				// Fades both groups over 0.2 seconds: at 0.2 remaining alpha is 1, and at 0.1 it
				// is 0.5.
				group.alpha = delay * 5;
				group2.alpha = delay * 5;
				yield return null;
			}
			
			enterAnim["token_upgrade_show"].speed = 1;
		}
		
		tfExp.GetComponent<Outline>().effectColor = new Color32(40, 100, 40, 255);		
		
		group.alpha = 1;
		group2.alpha = 1;
		group.interactable = false;
		
		OnTapEvent tap = group.GetComponent<OnTapEvent>();
		if(tap != null)
	    {
			tap.enabled = false;
		}
		
		tfExp.color = Color.white;
		tfLevel.color = Color.white;
		barLightFX.transform.parent.GetComponent<RectMask2D>().enabled = false;

		barLightFX.ToggleCanvasGroup(false, true);
		upgradeButton.ToggleCanvasGroup(false, true);
		upgradeGO.ToggleCanvasGroup(false, true);

		upgradeArrow.ToggleCanvasGroup(true, true);
		upgradeArrow.transform.localScale = Vector3.one;

		// The bar's drain is labelled against this threshold, read as the upgrade begins.
		int oldQuantity = ballObj.getQuantityForTheNextLevel(0);
		
		float duration = 0.15f;
		float t = duration;
		float scaleX = 1;
		
		while(t > 0)
		{
			t -= UIManager.Instance.UITimeSource.DeltaTime;
			yield return null;
			
			scaleX = DALTETECEasing.EaseInBounce(duration - t, 1f,-1f, duration);
			upgradeArrow.transform.localScale = Vector3.one * scaleX;
		}
		
		upgradeArrow.ToggleCanvasGroup(false, true);
		upgradeArrow.transform.localScale = Vector3.one;

		duration = 0.45f;
		t = duration;
		scaleX = 1;
		while(t > 0)
		{
			t -= UIManager.Instance.UITimeSource.DeltaTime;
			
			// Empties the bar over 0.45 seconds while counting down; with a threshold of 10,
			// halfway shows "5/10", and a maxed ball shows the max text instead.
			scaleX = Mathf.Clamp01(Mathf.Lerp(1f, 0f, (duration - t) / duration));

			expBar.transform.localScale = new Vector3(scaleX, 1, 1);
			int value = (int)((float)scaleX * oldQuantity);
			tfExp.text = (ballObj.getCurrentLevel() == ballObj.BallData.MaxLevel) ?  LocalizationManager.Instance.GetLocaleString("stats_max") : value.ToString() + "/" + oldQuantity.ToString();
			yield return null;
		}
		
		expBar.transform.localScale = new Vector3(0, 1, 1);

		float animDuration = levelAnim.clip.length;
		float animT = animDuration;

		duration = 0.2f;
		bool changed = false;

		GameAudioManager.Instance.PlaySoundDelayed("menu_number_stats", 0.2f);
		levelAnim.enabled = true;
		GameUtils.Reset(levelAnim);
		levelAnim.Play();

		if(UIRoot.Instance.ballsPanel.activeInHierarchy)
		{
			UIRoot.Instance.ballsPanel.GetComponent<UIBallsPanel>().ShowPerkFeedback(efcPerkStartPos.position, ballCategoryData.category);
		}

		// Runs the level clip until half a second of it remains, switching the level number to the
		// new level 0.2 seconds in.
		while(animT > 0.5f)
		{
			animT -= 		UIManager.Instance.UITimeSource.DeltaTime;
			yield return null;
			
			if(!changed && animT <= animDuration - duration)
			{
				changed = true;
				tfLevel.text = ballObj.Level.ToString();
			}
		}

		// Called on the balls panel whether or not it is visible.
		UIRoot.Instance.ballsPanel.GetComponent<UIBallsPanel>().SetupCategoryDescription();

		if(Manager<BallsManager>.Get().waitingUpdateData)
		{
			UIRoot.Instance.ShowWaitingPanel(LocalizationManager.Instance.GetLocaleString("feedback_please_wait"),true,0f);
		}

		// Holds the sequence, behind a waiting panel, until BallsManager reports its update data
		// arrived, so the refill below uses the new values.
		while(Manager<BallsManager>.Get().waitingUpdateData)
		{
			yield return null;
		}

		UIRoot.Instance.RemoveWaitingPanel();

		expBar.transform.localScale = new Vector3(0, 1, 1);
		
		// A maxed ball is drawn as 1 of 1, giving a full bar.
		int quantity = ballObj.getCurrentLevel() == ballObj.BallData.MaxLevel ? 1 : ballObj.getQuantity(false);
		int newQuantity = ballObj.getCurrentLevel() == ballObj.BallData.MaxLevel ? 1 : ballObj.getQuantityForTheNextLevel(0);

		if(quantity > 0)
		{
			upgradeArrow.ToggleCanvasGroup(false, true);
			expBar.color = ballObj.getCurrentLevel() == ballObj.BallData.MaxLevel ? (Color)new Color32(106, 232, 96, 255) : ballCategoryData.barsColor;
			expCircle.color = expBar.color;
			upgradeGO.alpha = 0;
			
			upgradeButton.ToggleCanvasGroup(false, true);

			// Refill time grows with the leftover quantity: 0.05 seconds per unit, so 4 units take
			// 0.2 seconds. A maxed ball takes 0.2 seconds for its single unit.
			duration = (ballObj.getCurrentLevel() == ballObj.BallData.MaxLevel ? 0.2f : 0.05f) * quantity;
			t = duration;
			while(t > 0)
			{
				t -= UIManager.Instance.UITimeSource.DeltaTime;
				yield return null;
				
				scaleX = Mathf.Lerp(0, (float)quantity / (float)newQuantity, (duration - t) / duration);
				int value = (int)((float)scaleX * newQuantity);
				
				scaleX = Mathf.Clamp01(scaleX);
				expBar.transform.localScale = new Vector3(scaleX, 1, 1);
				tfExp.text = (ballObj.getCurrentLevel() == ballObj.BallData.MaxLevel) ? LocalizationManager.Instance.GetLocaleString("stats_max") : value.ToString() + "/" + newQuantity.ToString();
			}
		}
		
		// If the leftover already covers the next threshold, the upgrade UI reappears after 0.35
		// seconds so the player can upgrade again.
		if(quantity >= newQuantity && ballObj.getCurrentLevel() < ballObj.BallData.MaxLevel)
		{
			Color color = new Color32(106, 232, 96, 255);
			if(expBar != null)
			{
				expBar.color = color;
			}
			if(expCircle != null)
			{
				expCircle.color = color;
			}

			yield return new WaitForSeconds(0.35f);

			ToggleUpgradeUi(true);
			yield return null;
		}
		
		// Rebuilds the card with the entry animation. The flags below are still restored, because
		// this coroutine runs on until its next yield and none follows.
		SetupStatus(false, false, true);

		canUpgradeButton = true;
		upgradingBall = false;
	}


}
