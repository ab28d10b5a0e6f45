/*
 * Popup component whose close handler dismisses the newsfeed board first and then pops the top
 * popup from the UI manager.
 */
using UnityEngine;
using UnityEngine.UI;
using DALTETEC.Core;
using StateManagement;

public class UIInputBlockingPopup : MonoBehaviour {
	private void Start() 
	{
	}

	private void Update() 
	{
	}

	public void Signal_OnClosePopup() {
		SoccerNewsfeed.Instance.DismissBoard();
		UIManager.Instance.PopPopup();
	}
}
