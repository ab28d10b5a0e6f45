/*
 * Asks the player whether to rate, runs the approve or deny callback given to Setup for the first
 * button pressed, then plays the closing animation and removes itself from the popup stack by name
 * once the animator reaches its PopupStart state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIRateIntermediatePopup : MonoBehaviour
{
    /**
     * 	Self references
     */
    public Animator anim;
    private static int pageExitId = Animator.StringToHash("Base Layer.PopupStart");
    private static int pageAnimExitId = Animator.StringToHash("Base Layer.PopupExit");

    public GameObject[] AndroidDisabledItems;


    private bool exiting;

    private Action approveBehaviour;
    private Action denyBehaviour;

    /// <summary>
    /// Cleared by the first button press and reset in OnEnter, so a second tap cannot run a
    /// callback twice.
    /// </summary>
    private bool inputEnabled = true;
    /// <summary>
    /// Setup must run before a button press for the callbacks to fire; null callbacks are skipped.
    /// It also deactivates every object in AndroidDisabledItems.
    /// </summary>
    public void Setup(Action approveBehaviour, Action denyBehaviour)
    {
        this.approveBehaviour = approveBehaviour;
        this.denyBehaviour = denyBehaviour;


        foreach(GameObject g in AndroidDisabledItems)
        {
            g.SetActive(false);
        }
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCancelRelease();
    }

    private void OnEnter(UIPopup popup)
    {
        anim.Play("PopupStart");
        anim.SetBool("entering", true);
        exiting = false;
        inputEnabled = true;
    }

    public void Signal_OnCancelRelease()
    {
        if (!inputEnabled)
        {
            return;
        }

        inputEnabled = false;
        GameAudioManager.Instance.PlaySound("click", false);

        if (denyBehaviour != null)
        {
            denyBehaviour();
        }

        ClosePopupInternal();
    }

    public void Signal_OnRateRelease()
    {
        if (!inputEnabled)
        {
            return;
        }

        inputEnabled = false;
        GameAudioManager.Instance.PlaySound("click", false);

        if (approveBehaviour != null)
        {
            approveBehaviour();
        }
        
        ClosePopupInternal();
    }

    private void ClosePopupInternal()
    {
        if (exiting)
        {
            return;
        }

        exiting = true;
        anim.SetBool("entering", false);
    }

    private void Update()
    {
        if (exiting)
        {
            // Checked each frame while exiting; the popup is removed only after the animator
            // returns to the state hashed in pageExitId.
            if (anim.GetCurrentAnimatorStateInfo(0).fullPathHash == pageExitId)
            {
                UIManager.Instance.RemovePopupFromStack("RateIntermediatePopup");
            }
        }
    }
}
