using UnityEngine;

/// <summary>
/// Marks an object as a page of the UIManager, known by its object's name. Showing and hiding it
/// tells the page's own components (see UIHandlerInvoker), unless a message name is set here.
/// </summary>
public class UIPage : MonoBehaviour
{
    public string onShowMessage = string.Empty;

    public string onHideMessage = string.Empty;

    public string onPauseMessage = string.Empty;

    public string onResumeMessage = string.Empty;

    public bool IsShown { get; private set; }

    public bool IsPaused { get; private set; }

    public void Show()
    {
        IsShown = true;
        IsPaused = false;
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
        IsPaused = false;
        UIHandlerInvoker.Notify(this, onHideMessage, UIHandlerInvoker.HideHandlers);
        gameObject.SetActive(false);
    }

    public void Pause()
    {
        if (IsShown && !IsPaused)
        {
            IsPaused = true;
            UIHandlerInvoker.Notify(this, onPauseMessage, UIHandlerInvoker.PauseHandlers);
        }
    }

    public void Resume()
    {
        if (IsShown && IsPaused)
        {
            IsPaused = false;
            UIHandlerInvoker.Notify(this, onResumeMessage, UIHandlerInvoker.ResumeHandlers);
        }
    }
}
