/*
 * Drives the main menu's "more" popup. OnShow localizes the labels and shows or hides the Spin&Win
 * and LuckyShot sections based on configuration. It also subscribes to lucky shot status changes
 * and starts the entry animation. The button handlers forward the choice to the active main page,
 * then begin closing by clearing the animator's "entering" flag. Update refreshes the free-spin
 * countdown and badge every frame, and while exiting it removes the popup once the animator is in
 * the PopupStart state. OnHide must be called to drop the subscription that OnShow adds.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
///Script, that handles UI Main more popup window.
/// </summary>
public class UIMainMorePopup : MonoBehaviour
{
	/// <summary>
	/// Update compares this full-path hash with the animator's current state only while exiting, so
	/// reaching PopupStart after a close triggers removal.
	/// </summary>
	private static int pageExitId = Animator.StringToHash("Base Layer.PopupStart");

	public Text spinLabel;
	public Text practiceLabel;

	public Text spinTimeLeft;
	public Text tfTitle;

	public Animator anim;

	public Text TfSpecialBadge;
	public GameObject SpecialBadgeGo;

	[Header("LuckyShot")]
	[SerializeField] private Text tfLuckyShotTitle;
	[SerializeField] private Text tfLuckyShotTimer;
	[SerializeField] private CountdownShower tfLuckyShotCountdown;
	[SerializeField] private Text tfPremiumLuckyShotCount;
	[SerializeField] private GameObject premiumLuckyShotCountGo;

	[Header("Containers")]
	[SerializeField] private GameObject luckyShotContainer;
	[SerializeField] private GameObject spinAndWinContainer;

	/// <summary>
	/// Set by ClosePopupInternal and cleared by OnShow; it blocks repeated closes and enables the
	/// removal check in Update.
	/// </summary>
	private bool exiting = false;

	/// <summary>
	/// Starts at 0, so the first Update refreshes the countdown text as soon as TimeManager.time
	/// passes one second.
	/// </summary>
	private float freeSpinUpdateTextTimer = 0f;

	public void OnShow()
	{
		tfTitle.text = LocalizationManager.Instance.GetLocaleString("menu_extra");
		practiceLabel.text = LocalizationManager.Instance.GetLocaleString("menu_practice");

		//Spin&Win
		if (ConfigurationManager.Instance.SpinAndWinIsEnabled())
		{
			if (!spinAndWinContainer.activeSelf)
				spinAndWinContainer.SetActive(true);

			spinLabel.text = LocalizationManager.Instance.GetLocaleString("spin_title_button");
		}
		else if (spinAndWinContainer.activeSelf)
			spinAndWinContainer.SetActive(false);

		//LuckyShot
		if (ConfigurationManager.Instance.LuckyShotIsEnabled())
		{
			if (!luckyShotContainer.activeSelf)
				luckyShotContainer.SetActive(true);

			tfLuckyShotTitle.text = LocalizationManager.Instance.GetLocaleString("lucky_shot");
			// OnHide removes this handler; calling OnShow twice without OnHide subscribes it
			// twice.
			Manager<LuckyShotManager>.Get().OnLuckyShotStatusUpdate += OnLuckyShotStatusUpdate;

			SetOwnedPremiumShot();

			if (Manager<LuckyShotManager>.Get().FreeShotAvailable)
			{
				tfLuckyShotCountdown.Reset();
				tfLuckyShotTimer.text = LocalizationManager.Instance.GetLocaleString("lucky_shot_free_ready");
				tfLuckyShotCountdown.useActiveText = false;
			}
			else
			{
				tfLuckyShotCountdown.useActiveText = true;
				tfLuckyShotCountdown.targetToReplace = "$";
				float remainingTime = Manager<LuckyShotManager>.Get().GetRemainingTime();
				// Remaining times under half a second are raised to one, so 0.2 displays as a
				// one-second countdown.
				if (remainingTime < 0.5f)
					remainingTime = 1f;


				string currLocaleString = LocalizationManager.Instance.GetLocaleString("lucky_shot_free_in");
				// The countdown replaces "$" with the time, placed on a new line here.
				tfLuckyShotCountdown.SetRemainigTime(remainingTime, currLocaleString + "\n$");
			}
		}
		else if (luckyShotContainer.activeSelf)
			luckyShotContainer.SetActive(false);

		anim.Play("PopupStart");
		anim.SetBool("entering", true);
		GameAudioManager.Instance.PlaySound("menu_panel");
		exiting = false;
	}

	public void OnHide()
	{
		Manager<LuckyShotManager>.Get().OnLuckyShotStatusUpdate -= OnLuckyShotStatusUpdate;
	}

	private void SetOwnedPremiumShot()
	{
		// Counts the free shot as one extra; for example, 2 owned premium shots plus an available
		// free shot shows 3.
		int countText = PlayerData.Instance.GetPremiumLuckyShotOwned() + (Manager<LuckyShotManager>.Get().FreeShotAvailable ? 1 : 0);

		if (countText > 0)
		{
			if (!premiumLuckyShotCountGo.activeSelf)
				premiumLuckyShotCountGo.SetActive(true);

			tfPremiumLuckyShotCount.text = countText.ToString();
		}
		else if (premiumLuckyShotCountGo.activeSelf)
			premiumLuckyShotCountGo.SetActive(false);
	}

	/// <summary>
	/// Called by LuckyShotManager after OnShow subscribes; it rebuilds the countdown from the
	/// current free-shot state.
	/// </summary>
	private void OnLuckyShotStatusUpdate()
	{
		tfLuckyShotCountdown.Reset();
		if (Manager<LuckyShotManager>.Get().FreeShotAvailable)
		{
			tfLuckyShotCountdown.useActiveText = false;
			tfLuckyShotTimer.text = LocalizationManager.Instance.GetLocaleString("lucky_shot_free_ready");
		}
		else
		{
			tfLuckyShotCountdown.useActiveText = true;
			tfLuckyShotCountdown.targetToReplace = "$";

			string localeString = LocalizationManager.Instance.GetLocaleString("lucky_shot_free_in");
			// Unlike OnShow, this also sets activeTextId and separates the text from "$" with a
			// space instead of a newline.
			tfLuckyShotCountdown.activeTextId = localeString + " $";
			float remainingTime = Manager<LuckyShotManager>.Get().GetRemainingTime();
			if (remainingTime < 0.5f)
				remainingTime = 1f;

			tfLuckyShotCountdown.SetRemainigTime(remainingTime, localeString + " $");
		}
	}

	protected void OnBackButtonAction()
	{
		Signal_OnCloseRelease();
	}

	public void Signal_OnCloseRelease()
	{
		// Ignored while UIRoot reports input as invalid; the exiting check stops a second close
		// sound.
		if (!UIRoot.IsInputValid) return;
		if (exiting) return;

		GameAudioManager.Instance.PlaySound("click");
		ClosePopupInternal();
	}

	public void Signal_OnSpinAndWinRelease()
	{
		if (!UIRoot.IsInputValid) return;

		// The action reaches the main page only if the active page has a UIMainPage component, but
		// the popup closes either way.
		UIMainPage currUIMainPage = UIManager.Instance.ActivePage.GetComponent<UIMainPage>();
		if (currUIMainPage != null) currUIMainPage.OnSpinWinClick();

		ClosePopupInternal();
	}

	public void Signal_OnPracticeRelease()
	{
		if (!UIRoot.IsInputValid) return;

		UIMainPage currUIMainPage = UIManager.Instance.ActivePage.GetComponent<UIMainPage>();
		if (currUIMainPage != null) currUIMainPage.PlayPracticeClick();

		ClosePopupInternal();
	}

	public void Signal_OnLuckyShotRelease()
	{
		if (!UIRoot.IsInputValid) return;

		UIMainPage currUIMainPage = UIManager.Instance.ActivePage.GetComponent<UIMainPage>();
		if (currUIMainPage != null) currUIMainPage.OnLuckyShot();

		ClosePopupInternal();
	}

	private void ClosePopupInternal()
	{
		if (exiting) return;

		exiting = true;
		anim.SetBool("entering", false);
	}

	private void Update()
	{
		if (!GameManager.FreeSpinAvailable)
		{
			if (!spinTimeLeft.gameObject.activeInHierarchy)
				spinTimeLeft.gameObject.SetActive(true);

			// Limits the text rebuild to about once per second rather than every frame.
			if (TimeManager.time - freeSpinUpdateTextTimer > 1f)
			{
				freeSpinUpdateTextTimer = TimeManager.time;
				int numberOfSeconds = (int)GameManager.Instance.TimeToNextFreeSpin();
				// Clamps an overdue time to zero so the TimeSpan shows 0 instead of a negative
				// value.
				if (numberOfSeconds < 0)
					numberOfSeconds = 0;

				System.TimeSpan timeSpan = new System.TimeSpan(0, 0, numberOfSeconds);
				string timeRemaining = GameManager.Instance.GetTimeString(timeSpan, true);

				string countDownString = LocalizationManager.Instance.GetLocaleString("spin_minigames_free_spin_not_available");
				// The "$" in the localized text becomes a line break followed by the formatted
				// time.
				countDownString = countDownString.Replace("$", "\n" + timeRemaining);

				spinTimeLeft.text = countDownString;
			}
		}
		else
			spinTimeLeft.text = LocalizationManager.Instance.GetLocaleString("spin_minigames_free_spin_available");

		if (GameManager.FreeSpinAvailable || (PlayerData.Instance.GetDailySpinLeft() > 0))
		{
			SpecialBadgeGo.SetActive(true);
			// Badge value is the daily spins left plus one for an available free spin; for
			// example, 2 left plus a free spin shows 3.
			TfSpecialBadge.text = (PlayerData.Instance.GetDailySpinLeft() + (GameManager.FreeSpinAvailable ? 1 : 0)).ToString();
		}
		else
			SpecialBadgeGo.SetActive(false);

		if (exiting)
		{
			// Checks only layer 0.
			if (anim.GetCurrentAnimatorStateInfo(0).fullPathHash == pageExitId)
				UIRoot.Instance.RemoveMainMorePopup();
		}

	}
}
