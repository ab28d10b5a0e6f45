/*
 * Drives the in-game options popup for sound and music. On entry it sets a pause overriding state,
 * localizes the labels, matches both toggles to the audio manager's current flags and starts the
 * enter animation. Toggle signals flip the manager's sound or music flag. Close signals set the
 * exiting flag and clear the animator's "entering" bool. Update then waits until the animator
 * reaches the state in pageExitId before it removes the overriding state and pops the popup, so
 * teardown happens only after the exit animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIOptionsPopupIngame : MonoBehaviour
{
	public Text tfClose;

	public Text tfTitle;

	public Text tfAudio;

	public Text tfMusic;

	public UIToggleGameObjectSwapper audioToggle;

	public UIToggleGameObjectSwapper musicToggle;

	public Animator anim;

	private bool exiting;

	/// <summary>
	/// Update compares this with the current full path hash to detect that the exit animation has
	/// gone back to the start state.
	/// </summary>
	public static int pageExitId = Animator.StringToHash("Base Layer.PopupStart");

	protected void OnBackButtonAction()
	{
		Signal_BtCloseRelease();
	}

	private void OnEnter(UIPopup popup)
	{
		Manager<StateManagement.AppStateManager>.Get().SetOverridingState(StateManagement.State.Ingame_Pause, "IngameOptions");
		tfTitle.text = LocalizationManager.Instance.GetLocaleString("ingameoptions_title");
		tfAudio.text = LocalizationManager.Instance.GetLocaleString("options_audio");
		tfMusic.text = LocalizationManager.Instance.GetLocaleString("options_music");
		// The on/off labels are found by child path on every entry, so renaming the "gfxOn/on" or
		// "gfxOff/off" children stops them from being localized.
		audioToggle.transform.Find("gfxOn/on").GetComponent<Text>().text = LocalizationManager.Instance.GetLocaleString("button_on");
		audioToggle.transform.Find("gfxOff/off").GetComponent<Text>().text = LocalizationManager.Instance.GetLocaleString("button_off");
		musicToggle.transform.Find("gfxOn/on").GetComponent<Text>().text = LocalizationManager.Instance.GetLocaleString("button_on");
		musicToggle.transform.Find("gfxOff/off").GetComponent<Text>().text = LocalizationManager.Instance.GetLocaleString("button_off");
		GameAudioManager.Instance.PlaySound("menu_panel");
		// The toggles read the manager's live flags rather than any stored value, so they match
		// settings changed elsewhere.
		audioToggle.IsOn = GameAudioManager.Instance.SoundsEnabled;
		musicToggle.IsOn = GameAudioManager.Instance.MusicsEnabled;
		// Starting at normalized time 0.4 skips the first part of the enter clip.
		anim.Play("PopupEnter", 0, 0.4f);
		anim.SetBool("entering", value: true);
		exiting = false;
	}

	private void Signal_OnAudioSwitch(bool isOn)
	{
		if (!UIRoot.IsInputValid)
		{
			return;
		}
		GameAudioManager.Instance.PlaySound("click");
		// The isOn argument is ignored and the manager's current flag is inverted, so each toggle
		// event causes exactly one flip.
		if (GameAudioManager.Instance.SoundsEnabled)
		{
			GameAudioManager.Instance.DisableSounds();
		}
		else
		{
			GameAudioManager.Instance.EnableSounds();
		}
	}

	private void Signal_OnMusicSwitch(bool isOn)
	{
		if (!UIRoot.IsInputValid)
		{
			return;
		}
		GameAudioManager.Instance.PlaySound("click");
		if (GameAudioManager.Instance.MusicsEnabled)
		{
			GameAudioManager.Instance.DisableMusics();
		}
		else
		{
			GameAudioManager.Instance.EnableMusics();
		}
	}

	public void Signal_BtCloseRelease()
	{
		if (UIRoot.IsInputValid)
		{
			GameAudioManager.Instance.PlaySound("click");
			ClosePopupInternal();
		}
	}

	public void Signal_BtUnPauseRelease()
	{
		if (UIRoot.IsInputValid)
		{
			GameAudioManager.Instance.PlaySound("click");
			ClosePopupInternal();
		}
	}

	private void ClosePopupInternal()
	{
		// The exiting flag lets the sound and animator change happen once per entry however often
		// close is pressed; OnEnter clears it again.
		if (!exiting)
		{
			GameAudioManager.Instance.PlaySound("menu_panel");
			exiting = true;
			anim.SetBool("entering", value: false);
		}
	}

	private void Update()
	{
		if (exiting && anim.GetCurrentAnimatorStateInfo(0).fullPathHash == pageExitId)
		{
			Manager<StateManagement.AppStateManager>.Get().RemoveOverridingState();
			Manager<UIManager>.Get().PopPopup();
		}
	}
}
