using UnityEngine;

/// <summary>
/// Marks an object as a popup of the UIManager, known by its object's name; popups stack over the
/// active page, drawn in the scene's order of the root's children. A popup that pausesGame stops the game time
/// while it is in the stack.
/// </summary>
public class UIPopup : MonoBehaviour
{
    public string onShowMessage = string.Empty;

    public string onHideMessage = string.Empty;

    public bool pausesGame;

    public bool IsShown { get; private set; }

    public void Show()
    {
        IsShown = true;
        gameObject.SetActive(true);
        UIHandlerInvoker.Notify(this, onShowMessage, UIHandlerInvoker.ShowHandlers);
    }

    public void Hide()
    {
        if (!IsShown)
        {
            return;
        }
        IsShown = false;
        UIHandlerInvoker.Notify(this, onHideMessage, UIHandlerInvoker.HideHandlers);
        gameObject.SetActive(false);
    }
}
