using Mit_VideoAds;
using UnityEngine;

/// <summary>With --free-cash, acts as the player: presses Guest on the login page; on the main page opens the free cash
/// popup from the user panel's upper button and presses Collect, opens it again from the main page's free coins button
/// and presses Collect again, then opens it three times more there to watch a video each. The wallet, the user panel's
/// button and the popup's state are logged before each press; the start ends after.</summary>
static class FreeCashPlayer
{
    public static bool Enabled, Done;
    static bool guestPressed;
    static int step, wait = 90;

    public static void Act()
    {
        var page = UIManager.Instance.ActivePageName;
        if (page == "LoginPage" && !guestPressed && !UIRoot.Instance.waitConnectionPanelGo.activeSelf)
        {
            guestPressed = true;
            UIRoot.Instance.GetComponentInChildren<UILoginPage>(true).Signal_OnGuestRelease();
        }
        if (page != "MainPage" || UIRoot.Instance.MainPage.userPanel == null || Done || --wait > 0) return;
        wait = 90;
        var popup = UIRoot.Instance.freeCashGo.GetComponent<UIFreeCashPopup>();
        var panel = UIRoot.Instance.MainPage.userPanel;
        Debug.Log("[Start] coins " + PlayerData.Instance.userData.softCurrency + " (the bar shows " + Manager<CurrencyBarManager>.Get().CurrencyBar.tfSoftCurrency.text + "), videos played " + VideoAdsManager.VideosPlayed + ", user panel's button: " + panel.UpperButtonTitle.text + " / " + panel.UpperButtonSubtitle.text + " (next bonus in " + (int)GameManager.Instance.TimeToNextFreeCoinsBonus() + "s)");
        if (step % 2 == 0 && step < 10)
        {
            if (step == 0) panel.Signal_OnFreeCashClick();
            else UIRoot.Instance.MainPage.Signal_OnFreeCoinsRelease();
            Debug.Log("[Start] free cash popup shown " + UIRoot.Instance.freeCashGo.activeSelf + ": collect " + popup.tfCollect.text + ", watch video button on " + popup.watchButton.interactable);
        }
        else if (step < 4)
        {
            Debug.Log("[Start] pressing Collect");
            popup.Signal_OnCollectRelease();
        }
        else if (step < 10 && popup.watchButton.interactable)
        {
            Debug.Log("[Start] pressing Watch video");
            popup.Signal_OnWatchVideoRelease();
        }
        Done = ++step > 10;
    }
}
