public class TimedBag
{
    public enum TimedBagState 
    {
        collected,
        waiting,
        ready
    }
    
    public int timeMax = 0;

    public TimedBagState state = TimedBagState.collected;

    public TimedBagData data;

    public int slotId = 0;

    // Public epoch cached on bag reception. Useful to display notification of list of bag but keeping the bag reference for potentially a long time.
    public int expirationTimeReceived = 0;
    public int remainingTimeReceived = 0;

    /// <summary>
    /// The screen is refreshed only when the main page or reward page is the active page.
    /// UIManager.Instance.ActivePage must be non-null whenever either page exists.
    /// </summary>
    public void setState(TimedBagState _state)
    {
        state = _state;
        if (UIRoot.Instance.MainPage != null && UIRoot.Instance.MainPage.transform == UIManager.Instance.ActivePage.transform)
        {
            UIRoot.Instance.MainPage.timedBagsBar.OnShow();
            UIRoot.Instance.MainPage.SetupElements();
        }
        if (UIRoot.Instance.RewardPage != null && UIRoot.Instance.RewardPage.transform == UIManager.Instance.ActivePage.transform)
        {
            UIRoot.Instance.RewardPage.SetupElements(false);
        }
    }
}
