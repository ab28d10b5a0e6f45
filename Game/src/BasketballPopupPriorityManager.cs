using UnityEngine;

/// <summary>
/// Keeps the popups that open by themselves from piling up: once a high-priority popup (urgent
/// news, offers) has been shown, the low-priority ones (rate, like) wait until the next reset.
/// </summary>
public class BasketballPopupPriorityManager : MonoBehaviour
{
    public static BasketballPopupPriorityManager Instance { get; private set; }

    public bool HighPriorityPopupShown { get; private set; }
    public bool LowPriorityPopupShown { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void IsShownHightPriorityPopup()
    {
        HighPriorityPopupShown = true;
    }

    public void IsShowLowPriorityPopup()
    {
        LowPriorityPopupShown = true;
    }

    public bool CanShowLowPriorityPopup()
    {
        return !HighPriorityPopupShown;
    }

    public void ResetHightPriorityPopup()
    {
        HighPriorityPopupShown = false;
        LowPriorityPopupShown = false;
    }
}
