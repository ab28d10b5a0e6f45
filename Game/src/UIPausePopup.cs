/*
 * Runs the in-match pause popup. OnEnter sets the pause overriding state and labels the quit
 * button for the gameplay type and the ToTheBitterEndOngoing flag; Update relabels it if that flag
 * turns on while the popup is open. Each button records its choice in quit, options or endMatch
 * and starts the exit animation. Once the animator returns to the pageExitId state, Update pops
 * this popup and acts on the choice: it aborts practice, pushes QuitConfirmPopup, pushes
 * OptionsIngamePopup, ends the match on the server, or just clears the overriding state.
 */
using System;
using Soccer;
using UnityEngine;
using UnityEngine.UI;

public class UIPausePopup : MonoBehaviour
{
	public Text tfOptions;

	public Text tfQuit;

	public Text tfMenu;

	public Animator anim;

	private bool exiting;

	private bool quit;

	private bool options;

	private bool endMatch;

	/// <summary>
	/// True while the label reads a quit text and false once it reads end match, so Update relabels
	/// only once.
	/// </summary>
	private bool configuredForQuit = true;

	public static int pageExitId = Animator.StringToHash("Base Layer.PopupStart");

	protected void OnBackButtonAction()
	{
		Signal_BtContinueRelease();
	}

	private void OnEnter(UIPopup popup)
	{
		Manager<StateManagement.AppStateManager>.Get().SetOverridingState(StateManagement.State.Ingame_Pause, null);
		bool flag = GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.Tutorial || GameManager.Instance.CurrentGameplay == GameManager.GameplayTypes.Practice;
		tfMenu.text = LocalizationManager.Instance.GetLocaleString("menu_menu");
		tfOptions.text = LocalizationManager.Instance.GetLocaleString("pausepopup_options");
		string text;
		if (flag)
		{
			text = LocalizationManager.Instance.GetLocaleString("pausepopup_quit");
			configuredForQuit = true;
		}
		else if (Manager<GameplayManager>.Get().ToTheBitterEndOngoing)
		{
			text = LocalizationManager.Instance.GetLocaleString("end_match");
			configuredForQuit = false;
		}
		else
		{
			text = LocalizationManager.Instance.GetLocaleString("pausepopup_quit_match");
			configuredForQuit = true;
		}
		tfQuit.text = text;
		GameAudioManager.Instance.PlaySound("menu_panel");
		anim.Play("PopupEnter", 0, 0.4f);
		anim.SetBool("entering", value: true);
		exiting = false;
		quit = false;
		options = false;
		endMatch = false;
	}

	public void RemovePopup()
	{
		// Closes without the panel sound and without unpausing match time, though the master time
		// source is still resumed.
		ClosePopupInternal(canPlayNow: false);
	}

	public void CrashClick()
	{
		while (true)
		{
			UnityEngine.Object.Destroy(GameObject.Find("Game").transform);
		}
	}

	public void Signal_BtQuitRelease()
	{
		if (UIRoot.IsInputValid)
		{
			// The flag is read at press time, not taken from the label chosen in OnEnter.
			if (Manager<GameplayManager>.Get().ToTheBitterEndOngoing)
			{
				quit = false;
				endMatch = true;
			}
			else
			{
				quit = true;
				endMatch = false;
			}
			GameAudioManager.Instance.PlaySound("click");
			ClosePopupInternal();
		}
	}

	public void Signal_BtContinueRelease()
	{
		if (UIRoot.IsInputValid)
		{
			GameAudioManager.Instance.PlaySound("click");
			ClosePopupInternal();
		}
	}

	public void Signal_BtOptionsRelease()
	{
		if (UIRoot.IsInputValid)
		{
			options = true;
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

	private void ClosePopupInternal(bool canPlayNow = true)
	{
		// The exiting guard makes the close steps run once per entry; with canPlayNow false the
		// sound and UnPauseMatchTime are skipped.
		if (!exiting)
		{
			if (canPlayNow)
			{
				GameAudioManager.Instance.PlaySound("menu_panel");
				Manager<GameplayManager>.Get().UnPauseMatchTime();
			}
			TimeManager.Instance.MasterSource.Resume();
			exiting = true;
			anim.SetBool("entering", value: false);
		}
	}

	private void Update()
	{
		if (configuredForQuit && Manager<GameplayManager>.Get().ToTheBitterEndOngoing)
		{
			tfQuit.text = LocalizationManager.Instance.GetLocaleString("end_match");
			configuredForQuit = false;
		}
		if (exiting && anim.GetCurrentAnimatorStateInfo(0).fullPathHash == pageExitId)
		{
			Manager<UIManager>.Get().PopPopup();
			// The options and confirmation branches leave the pause overriding state in place.
			if (quit)
			{
				if (Manager<GameplayManager>.Get().GetStateData().isPractice)
				{
					Manager<StateManagement.AppStateManager>.Get().RemoveOverridingState();
					UIManager.Instance.PopPopup();
					if (quit)
					{
						GameManager.Instance.OnAbortMatch("quit");
					}
				}
				else
				{
					Manager<UIManager>.Get().PushPopup("QuitConfirmPopup");
				}
			}
			else if (options)
			{
				Manager<UIManager>.Get().PushPopup("OptionsIngamePopup");
			}
			else if (endMatch)
			{
				Manager<StateManagement.AppStateManager>.Get().RemoveOverridingState();
				UIManager.Instance.PopPopup();
				// Player inputs are turned off before the server is asked to end the game.
				Manager<GameplayManager>.Get().GetStateData().playerInputs.enabled = false;
				ServerConnection.Instance.EndGame();
			}
			else
			{
				Manager<StateManagement.AppStateManager>.Get().RemoveOverridingState();
			}
		}
	}
}
