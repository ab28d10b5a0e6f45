/*
 * Shows a localized yes/no popup and, once its exit animation finishes, pops it from UIManager and
 * passes the answer to the configured callback. Configure sets the texts and the callback. OnEnter
 * plays the entry animation and subscribes to page changes. Every close path only starts the exit
 * animation, which Update watches for.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIYesOrNoPopup : MonoBehaviour
{
	public delegate void YesOrNoResponse(bool isYes);
	
	public Text tfDescr;
	public Text tfNo;
	public Text tfYes;
	public Text tfTitle;	
	public Animator anim;
	private YesOrNoResponse callback;
	private bool exiting;
	private bool confirmed;
	/// <summary>
	/// Hash of the animator state that marks the end of the exit animation; Update compares layer
	/// 0's current state against it.
	/// </summary>
	public static int pageExitId = Animator.StringToHash("Base Layer.PopupStart");
	
	/// <summary>
	/// A page change closes the popup with whatever answer is set, which is false unless Yes was
	/// pressed first.
	/// </summary>
	public void UIManager_OnChangingPage(object sender, UIManager.OnChangingPageEventArgs e)
	{
		ClosePopupInternal();
	}

    /// <summary>
    /// The back button counts as No.
    /// </summary>
    protected void OnBackButtonAction()
    {
        Signal_BtNoRelease();
    }
    
	private void OnEnter(UIPopup popup)
	{
		GameAudioManager.Instance.PlaySound("menu_panel",false);		
		anim.Play ("PopupEnter" , 0 , 0.1f);
		anim.SetBool("entering",true);
		exiting = false;
		confirmed = false;
		UIManager.Instance.OnChangingPage += UIManager_OnChangingPage;
	}

	/// <summary>
	/// confirmed changes only before closing starts, so the first button pressed decides the
	/// answer.
	/// </summary>
	public void Signal_BtYesRelease()
	{
		if(!exiting)
			confirmed = true;
		GameAudioManager.Instance.PlaySound("click",false);
        ClosePopupInternal();
	}
	
	public void Signal_BtNoRelease()
	{
		if(!exiting)
			confirmed = false;
        GameAudioManager.Instance.PlaySound("click",false);
		ClosePopupInternal();
	}

	public void Configure(string titleId, string descrId, string yesId, string noId, YesOrNoResponse callback)
	{
		tfTitle.text = LocalizationManager.Instance.GetLocaleString(titleId);
		tfDescr.text = LocalizationManager.Instance.GetLocaleString(descrId);
		// Empty ids fall back to the menu_yes and menu_no strings.
		if(!string.IsNullOrEmpty(yesId))
		{
			tfYes.text = LocalizationManager.Instance.GetLocaleString(yesId);
		}
		else
		{
			tfYes.text = LocalizationManager.Instance.GetLocaleString("menu_yes");
		}
		if(!string.IsNullOrEmpty(noId))
		{
			tfNo.text = LocalizationManager.Instance.GetLocaleString(noId);
		}
		else
		{
			tfNo.text = LocalizationManager.Instance.GetLocaleString("menu_no");
		}
		this.callback = callback;
	}

	
	/// <summary>
	/// Repeated calls do nothing once exiting is set, so the sound and the animation change happen
	/// only once.
	/// </summary>
	private void ClosePopupInternal()
	{
		if(exiting)
			return;
		GameAudioManager.Instance.PlaySound("menu_panel",false);		
		exiting = true;
		anim.SetBool("entering",false);
	}

	private void Update()
	{
		if (exiting)
		{
			if (anim.GetCurrentAnimatorStateInfo(0).fullPathHash == pageExitId)
			{
                // Unsubscribing here pairs with the subscription made in OnEnter.
                UIManager.Instance.OnChangingPage -= UIManager_OnChangingPage;
                UIManager.Instance.PopPopup();
				if(callback != null)
				{
					callback(confirmed);
				}
			}
		}
	}

}
