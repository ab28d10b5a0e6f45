/*
 * Shows the player's soft and hard currency amounts as text, either written at once or counted
 * from the shown value to the new one over a short time. UpdateInterface and
 * UpdateInterfaceCurrency read PlayerData and, when lerping is on, store a start value, target,
 * duration and start time; Update then advances each count every frame and rewrites the text.
 * Turning a Lerping setter off while its count runs ends that count at its target, which
 * UpdateCurrencyBar uses to snap both amounts before turning lerping back on. The plus-button
 * signals open the shop popup at the matching area, and Update copies both icon positions into
 * static fields.
 */
using UnityEngine;
using UnityEngine.UI;
using DALTETEC.Core;

public class UICurrencyBar : MonoBehaviour 
{
	#region SERIALIZED VARIABLES
	public Text tfHardCurrency;
	public Text tfSoftCurrency;

	public Button btHardCurrencyPlus;
	public Button btSoftCurrencyPlus;
	public Button btHardCurrencyAux;
	public Button btSoftCurrencyAux;

	public Image hardCurrencyIcon;
	public Image softCurrencyIcon;
	/// <summary>
	/// Tint given to a currency icon by the Disable...PlusButton methods; the Enable methods
	/// restore white.
	/// </summary>
	public Color icoDisabledColor;

	public Animator hardCurrencyAnim;
	public Animator softCurrencyAnim;

	public Animation hardCurrencyStarAnim;
	public Animation softCurrencyStarAnim;

	#endregion

	#region PUBLIC VARIABLES
	/// <summary>
	/// When false, UpdateInterface and UpdateInterfaceCurrency return at once and the shown amounts
	/// stay as they are; a count already running still finishes in Update.
	/// </summary>
	[HideInInspector]
	public bool updateInterfaceEnabled = true;

	/// <summary>
	/// Both lerp flags start false, so until a setter or UpdateCurrencyBar turns them on, every
	/// update writes the new amount straight into the text.
	/// </summary>
	private bool lerpingSoftCurrencyEnabled = false;
	private int lerpingSoftCurrencyStartValue = 0;
	/// <summary>
	/// Whether the count's start value carried the '+' suffix; together with
	/// lerpingSoftCurrencyValueToIsOver it decides in Update when the suffix appears or goes.
	/// </summary>
	private bool lerpingSoftCurrencyStartValueIsOver = false;
	private int lerpingSoftCurrencyValueTo = 0;
	private bool lerpingSoftCurrencyValueToIsOver = false;
	/// <summary>
	/// Intermediate value computed each frame in Update; it equals the target once the count ends.
	/// </summary>
	private int lerpingSoftCurrencyValue = 0;
	/// <summary>
	/// Seconds the soft count takes, set from the size of the change: 0.75 for a difference up to
	/// 100, 1.5 above.
	/// </summary>
	private float lerpingSoftCurrencyDuration = 0f;
	// -1f means that lerpingSoftCurrency is not running
	private float lerpingSoftCurrencyTimer = -1f;

	private bool lerpingHardCurrencyEnabled = false;
	private int lerpingHardCurrencyStartValue = 0;
	private int lerpingHardCurrencyValueTo = 0;
	private int lerpingHardCurrencyValue = 0;
	/// <summary>
	/// Seconds the hard count takes: 0.75 under a difference of 20, 1 up to 100, 1.5 above; for
	/// example 50 to 130 is a difference of 80 and takes 1 second.
	/// </summary>
	private float lerpingHardCurrencyDuration = 0f;
	// -1f means that lerpingHardCurrency is not running
	private float lerpingHardCurrencyTimer = -1f;

	private bool debugLogEnabled = false;

	/// <summary>
	/// Soft amount currently displayed (after CurrencyTrim) and the start point of the next count;
	/// together with currentSoftCurrencyValueIsOver it matches the text.
	/// </summary>
	private OInt currentSoftCurrencyValue;
	private bool currentSoftCurrencyValueIsOver = false;
	/// <summary>
	/// Hard amount currently displayed and the start point of the next hard count; unlike the soft
	/// side it is never trimmed and never gets a '+'.
	/// </summary>
	private int currendHardCurrencyValue = 0;

	/// <summary>
	/// Set every frame in Update from the icon positions; being static, they hold whatever the last
	/// bar to run Update wrote.
	/// </summary>
	public static Vector3 COINS_POS;
	public static Vector3 CASH_POS;

	#endregion

	#region DYNAMIC METHODS
	/// <summary>
	/// Write-only. Turning it off while a count runs (timer above zero) ends the count at once: the
	/// shown value and '+' state jump to the target and the bounce stops. Turning it on starts
	/// nothing by itself.
	/// </summary>
	public bool LerpingSoftCurrencyEnabled
	{
		set {
			lerpingSoftCurrencyEnabled = value;
			if(!lerpingSoftCurrencyEnabled && lerpingSoftCurrencyTimer > 0f) {
				lerpingSoftCurrencyTimer = -1f;
				currentSoftCurrencyValue = (OInt)lerpingSoftCurrencyValueTo;
				currentSoftCurrencyValueIsOver = lerpingSoftCurrencyValueToIsOver;

				tfSoftCurrency.text = StringUtils.FormatGroupSeparator(currentSoftCurrencyValue.Value);
				
				if(currentSoftCurrencyValueIsOver)
					tfSoftCurrency.text += "+";

				StopSoftCurrencyAnim();
			}
		}
	}

	/// <summary>
	/// Turning it off while a hard count runs writes the target text, marks the count idle and
	/// stops the bounce.
	/// </summary>
	public bool LerpingHardCurrencyEnabled
	{
		set {
			lerpingHardCurrencyEnabled = value;
			if(!lerpingHardCurrencyEnabled && lerpingHardCurrencyTimer > 0f) {
				lerpingHardCurrencyTimer = -1f;
				
				tfHardCurrency.text = StringUtils.FormatGroupSeparator(lerpingHardCurrencyValueTo);

				StopHardCurrencyAnim();
			}
		}
	}
	
	/// <summary>
	/// Shows the current amounts without counting: lerping is switched off (ending any running
	/// count at its target), the text is written directly, then lerping is switched on for later
	/// updates whatever it was before.
	/// </summary>
	public void UpdateCurrencyBar(bool userPrevValue = false)
	{
		LerpingSoftCurrencyEnabled = false;
		LerpingHardCurrencyEnabled = false;
		
		UpdateInterface(userPrevValue);
		
		LerpingSoftCurrencyEnabled = true;
		LerpingHardCurrencyEnabled = true;
	}

	/// <summary>
	/// A call with no arguments binds here rather than to the overload with the optional parameter,
	/// and reads the current, not the previous, amounts.
	/// </summary>
	public void UpdateInterface()
	{
		UpdateInterface(false);
	}

	/// <summary>
	/// Reads both amounts from PlayerData, the stored previous ones when userPrevValue is true. For
	/// each currency, with lerping on it starts a count from the shown value if anything changed;
	/// with lerping off it writes the text and shown value at once.
	/// </summary>
	public void UpdateInterface(bool userPrevValue = false)
	{
		if(debugLogEnabled)
			Debug.Log("[UICurrencyBar] UpdateInterface: updateInterfaceEnabled = " + updateInterfaceEnabled);
		
		if(!updateInterfaceEnabled)
			return;
		
		PlayerData.UserData data = PlayerData.Instance.userData;
		
		// soft currency
		int softCurrency = GameUtils.CurrencyTrim((userPrevValue ? (int)data.prevSoftCurrency.Value : (int)data.softCurrency.Value));

		bool isSoftCurrencyOver = GameUtils.IsCurrencyOver((userPrevValue ? (int)data.prevSoftCurrency.Value : (int)data.softCurrency.Value));

		int hardCurrency = (userPrevValue ? (int)data.prevHardCurrency.Value : (int)data.hardCurrency.Value);
		
		if(lerpingSoftCurrencyEnabled)
		{
			lerpingSoftCurrencyStartValue = currentSoftCurrencyValue.Value;
			lerpingSoftCurrencyStartValueIsOver = currentSoftCurrencyValueIsOver;
			
			// A change in the '+' state alone also starts a count; the number stays the same and
			// the suffix changes when Update decides.
			if(lerpingSoftCurrencyStartValue != softCurrency || lerpingSoftCurrencyStartValueIsOver != isSoftCurrencyOver)
			{
				if(Mathf.Abs(lerpingSoftCurrencyStartValue - softCurrency) <= 100)
					lerpingSoftCurrencyDuration = 0.75f;
				else
					lerpingSoftCurrencyDuration = 1.5f;
			
				// Setting the timer is what makes Update pick the count up; starting from the
				// shown value lets a new count continue from whatever is on screen, even
				// mid-count.
				lerpingSoftCurrencyTimer = TimeManager.time;
				lerpingSoftCurrencyValueTo = softCurrency;
				lerpingSoftCurrencyValueToIsOver = isSoftCurrencyOver;
				lerpingSoftCurrencyValue = lerpingSoftCurrencyStartValue;

				// The bounce animation plays only for increases; a decrease counts down without
				// it.
				if(lerpingSoftCurrencyStartValue < softCurrency)
					StartSoftCurrencyAnim();

				if(debugLogEnabled)
					Debug.Log("[UICurrencyBar] UpdateInterface: lerpingSoftCurrency start value = " + lerpingSoftCurrencyStartValue + ", to value " + lerpingSoftCurrencyValueTo);
			}
		}
		else
		{
			tfSoftCurrency.text = StringUtils.FormatGroupSeparator(softCurrency);
			currentSoftCurrencyValue = softCurrency;
			currentSoftCurrencyValueIsOver = GameUtils.IsCurrencyOver((userPrevValue ? (int)data.prevSoftCurrency.Value : (int)data.softCurrency.Value));
			
			if(currentSoftCurrencyValueIsOver)
				tfSoftCurrency.text += "+";
		}
		
		// hard currency
		if(lerpingHardCurrencyEnabled)
		{
			// Same scheme as the soft side, but with three duration bands and no '+' state.
			lerpingHardCurrencyStartValue = currendHardCurrencyValue;
			
			if(lerpingHardCurrencyStartValue != hardCurrency)
			{
				float diff = Mathf.Abs(lerpingHardCurrencyStartValue - hardCurrency);
				if(diff < 20)
					lerpingHardCurrencyDuration = 0.75f;
				else if(diff <= 100)
					lerpingHardCurrencyDuration = 1f;
				else
					lerpingHardCurrencyDuration = 1.5f;
			
				lerpingHardCurrencyTimer = TimeManager.time;
				lerpingHardCurrencyValueTo = hardCurrency;
				lerpingHardCurrencyValue = lerpingHardCurrencyStartValue;

				if(lerpingHardCurrencyStartValue < hardCurrency)
					StartHardCurrencyAnim();

				if(debugLogEnabled)
					Debug.Log("[UICurrencyBar] UpdateInterface: lerpingHardCurrency start value = " + lerpingHardCurrencyStartValue + ", to value " + lerpingHardCurrencyValueTo);
			}
		}
		else
		{
			tfHardCurrency.text = StringUtils.FormatGroupSeparator(hardCurrency);
			currendHardCurrencyValue = hardCurrency;
		}
	}

	/// <summary>
	/// Updates only one currency, soft when the argument is true and hard otherwise, always from
	/// the current (not previous) PlayerData amount.
	/// </summary>
	public void UpdateInterfaceCurrency(bool softCurrency)
	{
		if(!updateInterfaceEnabled)
			return;
		
		PlayerData.UserData data = PlayerData.Instance.userData;

		if(softCurrency)
		{
			if(lerpingSoftCurrencyEnabled)
			{
				lerpingSoftCurrencyStartValue = currentSoftCurrencyValue.Value;
				
				// This lerp branch compares and targets the untrimmed soft amount and leaves both
				// '+' flags as they were; Update trims each intermediate value before showing it.
				if(lerpingSoftCurrencyStartValue != (int)data.softCurrency.Value)
				{
					if(Mathf.Abs(lerpingSoftCurrencyStartValue - (int)data.softCurrency.Value) <= 100)
						lerpingSoftCurrencyDuration = 0.75f;
					else
						lerpingSoftCurrencyDuration = 1.5f;
				
					lerpingSoftCurrencyTimer = TimeManager.time;
					lerpingSoftCurrencyValueTo = (int)data.softCurrency.Value;
					lerpingSoftCurrencyValue = lerpingSoftCurrencyStartValue;

					if(lerpingSoftCurrencyStartValue < (int)data.softCurrency.Value)
						StartSoftCurrencyAnim();

					if(debugLogEnabled)
						Debug.Log("[UICurrencyBar] UpdateInterface: lerpingSoftCurrency start value = " + lerpingSoftCurrencyStartValue + ", to value " + lerpingSoftCurrencyValueTo);
				}
			}
			else
			{
				tfSoftCurrency.text = StringUtils.FormatGroupSeparator(GameUtils.CurrencyTrim(data.softCurrency.Value));
				currentSoftCurrencyValue = GameUtils.CurrencyTrim(data.softCurrency.Value);
				currentSoftCurrencyValueIsOver = GameUtils.IsCurrencyOver(data.softCurrency.Value);
				
				if(currentSoftCurrencyValueIsOver)
					tfSoftCurrency.text += "+";
			}
		}
		else
		{
			if(lerpingHardCurrencyEnabled)
			{
				lerpingHardCurrencyStartValue = currendHardCurrencyValue;
				
				if(lerpingHardCurrencyStartValue != (int)data.hardCurrency.Value)
				{
					float diff = Mathf.Abs(lerpingHardCurrencyStartValue - (int)data.hardCurrency.Value);
					if(diff < 20)
						lerpingHardCurrencyDuration = 0.75f;
					else if(diff <= 100)
						lerpingHardCurrencyDuration = 1f;
					else
						lerpingHardCurrencyDuration = 1.5f;
				
					lerpingHardCurrencyTimer = TimeManager.time;
					lerpingHardCurrencyValueTo = (int)data.hardCurrency.Value;
					lerpingHardCurrencyValue = lerpingHardCurrencyStartValue;

					if(lerpingHardCurrencyStartValue < (int)data.hardCurrency.Value)
						StartHardCurrencyAnim();

					if(debugLogEnabled)
						Debug.Log("[UICurrencyBar] UpdateInterface: lerpingHardCurrency start value = " + lerpingHardCurrencyStartValue + ", to value " + lerpingHardCurrencyValueTo);
				}
			}
			else
			{
				tfHardCurrency.text = StringUtils.FormatGroupSeparator((int)data.hardCurrency.Value);
				currendHardCurrencyValue = (int)data.hardCurrency.Value;
			}
		}
	}

	/// <summary>
	/// Plays the entry state and sets the bouncing parameter, which StopSoftCurrencyAnim clears
	/// when a count ends or is cut short.
	/// </summary>
	public void StartSoftCurrencyAnim()
	{
		softCurrencyAnim.Play("currencybar_onadd_enter");
		softCurrencyAnim.SetBool("bouncing", true);
	}

	public void StartHardCurrencyAnim()
	{
		hardCurrencyAnim.Play("currencybar_onadd_enter");
		hardCurrencyAnim.SetBool("bouncing", true);
	}

	public void StopSoftCurrencyAnim()
	{
		softCurrencyAnim.SetBool("bouncing", false);
	}

	public void StopHardCurrencyAnim()
	{
		hardCurrencyAnim.SetBool("bouncing", false);
	}

	/// <summary>
	/// The plus and aux buttons may be unassigned and are skipped if null; the icon and star
	/// animation are used without a check. The star animation is shown again and reset.
	/// </summary>
	public void EnableHardCurrencyPlusButton()
	{
		if(btHardCurrencyPlus != null)
			btHardCurrencyPlus.gameObject.SetActive(true);

		if(btHardCurrencyAux != null)
			btHardCurrencyAux.interactable = true;

		hardCurrencyIcon.color = Color.white;

		hardCurrencyStarAnim.gameObject.SetActive(true);

		GameUtils.Reset(hardCurrencyStarAnim);
	}

	/// <summary>
	/// Reverses EnableHardCurrencyPlusButton: hides the plus button, makes the aux button
	/// non-interactive, tints the icon with icoDisabledColor and hides the star animation.
	/// </summary>
	public void DisableHardCurrencyPlusButton()
	{
		if(btHardCurrencyPlus != null)
			btHardCurrencyPlus.gameObject.SetActive(false);

		if(btHardCurrencyAux != null)
			btHardCurrencyAux.interactable = false;

		hardCurrencyIcon.color = icoDisabledColor;

		hardCurrencyStarAnim.gameObject.SetActive(false);
	}

	/// <summary>
	/// Soft counterpart of EnableHardCurrencyPlusButton, with the same null handling.
	/// </summary>
	public void EnableSoftCurrencyPlusButton()
	{
		if(btSoftCurrencyPlus != null)
			btSoftCurrencyPlus.gameObject.SetActive(true);

		if(btSoftCurrencyAux != null)
			btSoftCurrencyAux.interactable = true;

		softCurrencyIcon.color = Color.white;

		softCurrencyStarAnim.gameObject.SetActive(true);

		GameUtils.Reset(softCurrencyStarAnim);
	}

	public void DisableSoftCurrencyPlusButton()
	{
		if(btSoftCurrencyPlus != null)
			btSoftCurrencyPlus.gameObject.SetActive(false);

		if(btSoftCurrencyAux != null)
			btSoftCurrencyAux.interactable = false;

		softCurrencyIcon.color = icoDisabledColor;

		softCurrencyStarAnim.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Writes a soft amount straight to the text without touching the count state; if a count is
	/// running, the next Update overwrites it with the count's value.
	/// </summary>
	public void SetSoftCurrencyValue(ulong value)
	{
		tfSoftCurrency.text = StringUtils.FormatGroupSeparator(GameUtils.CurrencyTrim(value));
		currentSoftCurrencyValue = GameUtils.CurrencyTrim(value);
		currentSoftCurrencyValueIsOver = GameUtils.IsCurrencyOver(value);
		
		if(currentSoftCurrencyValueIsOver)
			tfSoftCurrency.text += "+";
	}

	/// <summary>
	/// The ulong is cast to int for both display and storage.
	/// </summary>
	public void SetHardCurrencyValue(ulong value)
	{
		tfHardCurrency.text = StringUtils.FormatGroupSeparator((int)value);
		
		currendHardCurrencyValue = (int)value;
	}
	#endregion

	#region SIGNALS

	/// <summary>
	/// Ignored while inputs are off or invalid, while a stat upgrade runs in a visible skills
	/// panel, or in the three timed-bags tutorial states. If the front popup is already the shop
	/// page it scrolls to the Coins area in 0.3 seconds; otherwise it sets the shop's startup area,
	/// pushes the shop popup and sends it OnSoftCurrencyPlusRelease, which needs no receiver.
	/// </summary>
	public void Signal_OnSoftCurrencyPlusRelease()
	{
		if (!UIRoot.InputsEnabled) return;
		if (!UIRoot.IsInputValid) return;

		if (UIRoot.Instance.skillsPanel.activeInHierarchy && UISkillsPanel.upgradingStat)
			return;

		if (Manager<TutorialManager>.Get().IsInState(typeof(BeforeTimedBagsTutorial))
			|| Manager<TutorialManager>.Get().IsInState(typeof(TimedBagsTutorial))
			|| Manager<TutorialManager>.Get().IsInState(typeof(OpenTimedBagsTutorial)))
			return;

		GameAudioManager.Instance.PlaySound("click", false);

		UIPopup popup = UIManager.Instance.FrontPopup;
		if (popup != null)
		{
			UIShopScrollerPage page = UIManager.Instance.FrontPopup.GetComponent<UIShopScrollerPage>();
			if (page != null)
			{
				page.shopScroller.AnimateTo("Coins", 0.3f);
				return;
			}
		}

		UIShopScrollerPage.areaToBeShownAtStartup = "Coins";
		UIShopScrollerPage.shopOpenedFromFooter = false;
		UIManager.Instance.PushPopup("ShopScrollerPage");
		UIManager.Instance.FrontPopup.SendMessage("OnSoftCurrencyPlusRelease", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Same checks and flow as the soft signal, targeting the Cash area and sending
	/// OnHardCurrencyPlusRelease.
	/// </summary>
	public void Signal_OnHardCurrencyPlusRelease()
	{
		if(!UIRoot.InputsEnabled) return;
		if(!UIRoot.IsInputValid) return;

		if (UIRoot.Instance.skillsPanel.activeInHierarchy && UISkillsPanel.upgradingStat)
			return;

		if (Manager<TutorialManager>.Get().IsInState(typeof(BeforeTimedBagsTutorial))
			|| Manager<TutorialManager>.Get().IsInState(typeof(TimedBagsTutorial))
			|| Manager<TutorialManager>.Get().IsInState(typeof(OpenTimedBagsTutorial)))
			return;

		GameAudioManager.Instance.PlaySound("click", false);

		UIPopup popup = UIManager.Instance.FrontPopup;
		if (popup != null)
		{
			UIShopScrollerPage page = UIManager.Instance.FrontPopup.GetComponent<UIShopScrollerPage>();
			if (page != null)
			{
				page.shopScroller.AnimateTo("Cash", 0.3f);
				return;
			}
		}

		UIShopScrollerPage.areaToBeShownAtStartup = "Cash";
		UIShopScrollerPage.shopOpenedFromFooter = false;
		UIManager.Instance.PushPopup("ShopScrollerPage");
		UIManager.Instance.FrontPopup.SendMessage("OnHardCurrencyPlusRelease", SendMessageOptions.DontRequireReceiver);
	}
	#endregion

	#region MONOBEHAVIOUR METHODS

	/// <summary>
	/// On each enable the hard star animation is hidden and the soft one reset; the Enable and
	/// Disable plus-button methods change them afterwards.
	/// </summary>
	void OnEnable()
	{
		hardCurrencyStarAnim.gameObject.SetActive(false);

		GameUtils.Reset(softCurrencyStarAnim);
	}

	/// <summary>
	/// Runs even when updateInterfaceEnabled is false. Each running count sets t = elapsed /
	/// duration, capped at 1, and shows ceil(start + (to - start) * t); for example 100 to 200 over
	/// 1.5 seconds shows 150 after 0.75 seconds. At t = 1 it shows the exact target, resets the
	/// timer to -1 and stops the bounce.
	/// </summary>
	void Update()
	{
		if (softCurrencyIcon != null)
		{
			COINS_POS = softCurrencyIcon.transform.position;
		}

		if (hardCurrencyIcon != null)
		{
			CASH_POS = hardCurrencyIcon.transform.position;
		}
		
		if(lerpingSoftCurrencyEnabled && lerpingSoftCurrencyTimer > 0f)
		{
			float timerValue = (TimeManager.time - lerpingSoftCurrencyTimer) / lerpingSoftCurrencyDuration;
			if(timerValue > 1f)
				timerValue = 1f;
			// CeilToInt rounds up in both directions, so a decreasing count shows one more than
			// the exact value between whole numbers.
			lerpingSoftCurrencyValue = Mathf.CeilToInt(lerpingSoftCurrencyStartValue + (lerpingSoftCurrencyValueTo - lerpingSoftCurrencyStartValue) * timerValue);
			
			if(timerValue >= 1f)
			{
				lerpingSoftCurrencyValue = lerpingSoftCurrencyValueTo;
				lerpingSoftCurrencyTimer = -1f;

				StopSoftCurrencyAnim();

				if(debugLogEnabled)
					Debug.Log("[UICurrencyBar] Update: lerpingSoftCurrency ended..");
			}
			
			currentSoftCurrencyValue = GameUtils.CurrencyTrim(lerpingSoftCurrencyValue);
			
			// When the start and target '+' states differ, losing the '+' happens on the first
			// frame while gaining it waits until t reaches 1, so a new '+' only appears next to
			// the final number.
			if(lerpingSoftCurrencyStartValueIsOver && lerpingSoftCurrencyValueToIsOver)
				currentSoftCurrencyValueIsOver = true;
			else if(!lerpingSoftCurrencyStartValueIsOver && !lerpingSoftCurrencyValueToIsOver)
				currentSoftCurrencyValueIsOver = false;
			else
			{
				if(timerValue >= 1f || !lerpingSoftCurrencyValueToIsOver)
					currentSoftCurrencyValueIsOver = lerpingSoftCurrencyValueToIsOver;
				else
					currentSoftCurrencyValueIsOver = lerpingSoftCurrencyStartValueIsOver;
			}

			tfSoftCurrency.text = StringUtils.FormatGroupSeparator(currentSoftCurrencyValue.Value);
			
			if(currentSoftCurrencyValueIsOver)
				tfSoftCurrency.text += "+";
		}
		
		if(lerpingHardCurrencyEnabled && lerpingHardCurrencyTimer > 0f)
		{
			float timerValue = (TimeManager.time - lerpingHardCurrencyTimer) / lerpingHardCurrencyDuration;
			if(timerValue > 1f)
				timerValue = 1f;
			lerpingHardCurrencyValue = Mathf.CeilToInt(lerpingHardCurrencyStartValue + (lerpingHardCurrencyValueTo - lerpingHardCurrencyStartValue) * timerValue);
			
			if(timerValue >= 1f)
			{
				lerpingHardCurrencyValue = lerpingHardCurrencyValueTo;
				lerpingHardCurrencyTimer = -1f;

				StopHardCurrencyAnim();

				if(debugLogEnabled)
					Debug.Log("[UICurrencyBar] Update: lerpingHardCurrency ended..");
			}

			// Hard counts are shown untrimmed and without '+'.
			currendHardCurrencyValue = lerpingHardCurrencyValue;
			tfHardCurrency.text = StringUtils.FormatGroupSeparator(currendHardCurrencyValue);
		}
	}

	#endregion
}
