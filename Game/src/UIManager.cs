using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pages and popups under this object: one page shows at a time (GoToPage, telling
/// OnChangingPage listeners first), popups stack over it (PushPopup, PopPopup). The UI's own time
/// source runs on unscaled time.
/// </summary>
public class UIManager : Manager<UIManager>
{
    public class OnChangingPageEventArgs : EventArgs
    {
        public string OldPageName { get; private set; }

        public string NewPageName { get; private set; }

        public OnChangingPageEventArgs(string oldPageName, string newPageName)
        {
            OldPageName = oldPageName;
            NewPageName = newPageName;
        }
    }

    public event EventHandler<OnChangingPageEventArgs> OnChangingPage;

    private readonly Dictionary<string, UIPage> pages = new Dictionary<string, UIPage>();

    private readonly Dictionary<string, UIPopup> popups = new Dictionary<string, UIPopup>();

    private readonly List<UIPopup> popupStack = new List<UIPopup>();

    private bool pausedGame;

    public TimeSource UITimeSource { get; private set; }

    public UIPage ActivePage { get; private set; }

    public string ActivePageName
    {
        get { return ActivePage != null ? ActivePage.name : null; }
    }

    public string PreviousPageName { get; private set; }

    public UIPopup FrontPopup
    {
        get { return popupStack.Count > 0 ? popupStack[popupStack.Count - 1] : null; }
    }

    public int PopupCount
    {
        get { return popupStack.Count; }
    }

    protected override void Awake()
    {
        base.Awake();
        UITimeSource = new TimeSource();
        RegisterChildren();
    }

    private void Start()
    {
        RegisterChildren();
    }

    private void Update()
    {
        UITimeSource.Advance(Time.unscaledDeltaTime);
    }

    /// <summary>
    /// Registers every page and popup under this object by its GameObject name and hides them.
    /// </summary>
    public void RegisterChildren()
    {
        foreach (UIPage page in GetComponentsInChildren<UIPage>(true))
        {
            RegisterPage(page);
        }
        foreach (UIPopup popup in GetComponentsInChildren<UIPopup>(true))
        {
            RegisterPopup(popup);
        }
    }

    public void RegisterPage(UIPage page)
    {
        if (page == null || pages.ContainsKey(page.name))
        {
            return;
        }
        pages[page.name] = page;
        if (page != ActivePage)
        {
            page.gameObject.SetActive(false);
        }
    }

    public void RegisterPopup(UIPopup popup)
    {
        if (popup == null || popups.ContainsKey(popup.name))
        {
            return;
        }
        popups[popup.name] = popup;
        if (!popupStack.Contains(popup))
        {
            popup.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A page not registered yet (added under this object after its start) is looked up among the
    /// children.
    /// </summary>
    public UIPage GetPage(string pageName)
    {
        UIPage page;
        if (pageName == null)
        {
            return null;
        }
        if (!pages.TryGetValue(pageName, out page))
        {
            RegisterChildren();
            pages.TryGetValue(pageName, out page);
        }
        return page;
    }

    public UIPopup GetPopup(string popupName)
    {
        UIPopup popup;
        if (popupName == null)
        {
            return null;
        }
        if (!popups.TryGetValue(popupName, out popup))
        {
            RegisterChildren();
            popups.TryGetValue(popupName, out popup);
        }
        return popup;
    }

    /// <summary>
    /// Hides the active page and shows the named one; listeners of OnChangingPage hear of it
    /// first. Going to the page already shown only tells it again that it shows.
    /// </summary>
    public void GoToPage(string pageName)
    {
        UIPage page = GetPage(pageName);
        if (page == null)
        {
            Debug.LogError("UIManager: no page named " + pageName);
            return;
        }
        if (page == ActivePage)
        {
            page.Show();
            return;
        }

        string oldName = ActivePageName;
        if (OnChangingPage != null)
        {
            OnChangingPage(this, new OnChangingPageEventArgs(oldName, pageName));
        }

        UIPage oldPage = ActivePage;
        PreviousPageName = oldName;
        ActivePage = page;
        if (oldPage != null)
        {
            oldPage.Hide();
        }
        page.Show();
    }

    public void PushPopup(string popupName)
    {
        UIPopup popup = GetPopup(popupName);
        if (popup == null)
        {
            Debug.LogError("UIManager: no popup named " + popupName);
            return;
        }
        if (popupStack.Contains(popup))
        {
            popupStack.Remove(popup);
        }
        popupStack.Add(popup);
        popup.Show();
        UpdateGamePause();
    }

    /// <summary>
    /// Moves a popup already in the stack to the front; false when it is not shown.
    /// </summary>
    public bool BringPopupToFront(string popupName)
    {
        UIPopup popup = GetPopup(popupName);
        if (popup == null || !popupStack.Contains(popup))
        {
            return false;
        }
        popupStack.Remove(popup);
        popupStack.Add(popup);
        return true;
    }

    public void PopPopup()
    {
        UIPopup popup = FrontPopup;
        if (popup == null)
        {
            return;
        }
        popupStack.RemoveAt(popupStack.Count - 1);
        popup.Hide();
        UpdateGamePause();
    }

    public void RemovePopupFromStack(string popupName)
    {
        UIPopup popup = GetPopup(popupName);
        if (popup != null && popupStack.Remove(popup))
        {
            popup.Hide();
            UpdateGamePause();
        }
    }

    public void ClearPopups()
    {
        while (popupStack.Count > 0)
        {
            PopPopup();
        }
    }

    public bool IsPopupShown(string popupName)
    {
        UIPopup popup = GetPopup(popupName);
        return popup != null && popupStack.Contains(popup);
    }

    /// <summary>
    /// The game time stops while a popup that pauses the game is in the stack, and runs again when
    /// the last one leaves.
    /// </summary>
    private void UpdateGamePause()
    {
        bool pause = false;
        foreach (UIPopup p in popupStack)
        {
            pause |= p.pausesGame;
        }
        if (TimeManager.Instance == null || pause == pausedGame)
        {
            return;
        }
        pausedGame = pause;
        if (pause)
        {
            TimeManager.Instance.MasterSource.Pause();
        }
        else
        {
            TimeManager.Instance.MasterSource.Resume();
        }
    }

    public void PauseCurrentPage()
    {
        if (ActivePage != null)
        {
            ActivePage.Pause();
        }
    }

    public void ResumeCurrentPage()
    {
        if (ActivePage != null)
        {
            ActivePage.Resume();
        }
    }
}
