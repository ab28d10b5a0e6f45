/*
 * Runs the game's own rating popup. Setup stores the actions for rating and for cancelling, and
 * entering the popup fills the localized title and description. Rate, cancel and back all go
 * through Close. Close plays a click, clears both stored actions and removes the popup from the
 * stack. Only then does it run the chosen action. Setup must run before each showing, because
 * Close clears the actions.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's own "rate us" popup: rating or declining runs the rate service's behaviour.
/// </summary>
public class UIUserRatePopup : MonoBehaviour
{
    public Text tfTitle;

    public Text tfDescr;

    private Action onRate;

    private Action onCancel;

    public void Setup(Action rateBehaviour, Action cancelBehaviour)
    {
        onRate = rateBehaviour;
        onCancel = cancelBehaviour;
    }

    private void OnEnter(UIPopup popup)
    {
        if (tfTitle != null)
        {
            tfTitle.text = LocalizationManager.Instance.GetLocaleString("rate_title");
        }
        if (tfDescr != null)
        {
            tfDescr.text = LocalizationManager.Instance.GetLocaleString("rate_descr");
        }
        GameAudioManager.Instance.PlaySound("menu_panel");
    }

    public void Signal_OnRateRelease()
    {
        Close(onRate);
    }

    public void Signal_OnCancelRelease()
    {
        Close(onCancel);
    }

    /// <summary>
    /// Back counts as declining and runs the cancel action.
    /// </summary>
    protected void OnBackButtonAction()
    {
        Signal_OnCancelRelease();
    }

    private void Close(Action action)
    {
        GameAudioManager.Instance.PlaySound("click");
        // The chosen action is already held in the parameter, so clearing the fields first means a
        // second press finds nothing to run.
        onRate = null;
        onCancel = null;
        // The popup leaves the stack before the action runs, so the action runs with this popup
        // already removed.
        UIManager.Instance.RemovePopupFromStack(name);
        if (action != null)
        {
            action();
        }
    }
}
