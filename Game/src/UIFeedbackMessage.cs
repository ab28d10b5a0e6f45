/*
 * Setup stores a title, a message and an OK action in static fields before the message is shown.
 * OnShow moves them into the instance, sets the background's alpha and takes the pending action.
 * OK and back both remove the message and then run the action.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message with a title and an OK button over a dimmed background; OK runs the given action.
/// </summary>
public class UIFeedbackMessage : MonoBehaviour
{
    private static string pendingTitle;

    private static string pendingMessage;

    private static Action pendingAction;

    public Text tfTitle;

    public Text tfMessage;

    public Image background;

    private Action onOk;

    public string Message { get; private set; }

    public static void Setup(string title, string msg, Action pFun)
    {
        pendingTitle = title;
        pendingMessage = msg;
        pendingAction = pFun;
    }

    public void OnShow(float bgAlpha)
    {
        Message = pendingMessage;
        onOk = pendingAction;
        // The pending action is used up here. Title and message stay pending and are shown again
        // on the next show unless Setup is called.
        pendingAction = null;
        if (tfTitle != null)
        {
            tfTitle.text = pendingTitle;
        }
        if (tfMessage != null)
        {
            tfMessage.text = pendingMessage;
        }
        if (background != null)
        {
            Color c = background.color;
            c.a = bgAlpha;
            background.color = c;
        }
        GameAudioManager.Instance.PlaySound("menu_panel");
    }

    public void Signal_OnOkRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        // The action is taken and cleared first, so a second press runs nothing. It runs only
        // after the message has been removed.
        Action action = onOk;
        onOk = null;
        UIRoot.Instance.RemoveFeedbackMessage();
        if (action != null)
        {
            action();
        }
    }

    protected void OnBackButtonAction()
    {
        Signal_OnOkRelease();
    }
}
