/*
 * Shows a timed bag's two prize texts and a countdown, and turns button presses into server
 * requests for that bag. OnShow stores the bag and its slot item before any null check, so Bag is
 * set even when the bag has no data and the texts are left as they were. The action handlers read
 * Bag and do nothing once OnHide has cleared it. Each action plays a click, calls the server, then
 * has the root remove the panel.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The content and opening time of a timed bag, opened from its slot.
/// </summary>
public class UIInfoTimedBagsPanel : MonoBehaviour
{
    public Text tfCoins;

    public Text tfCards;

    public CountdownShower countdown;

    public TimedBag Bag { get; private set; }

    public UITimedBagItem Item { get; private set; }

    public void OnShow(TimedBag bag, UITimedBagItem timeBagItem)
    {
        Bag = bag;
        Item = timeBagItem;
        if (bag == null || bag.data == null)
        {
            return;
        }
        if (tfCoins != null)
        {
            tfCoins.text = LocalizationManager.Instance.GetLocaleString(bag.data.coinsPrizeDesc);
        }
        if (tfCards != null)
        {
            tfCards.text = LocalizationManager.Instance.GetLocaleString(bag.data.cardsPrizeDesc);
        }
        if (countdown != null)
        {
            // A waiting bag counts down from the time the server sent; every other state shows the
            // bag's full time, TimeMax.
            countdown.SetRemainigTime(bag.state == TimedBag.TimedBagState.waiting ? bag.remainingTimeReceived : bag.data.TimeMax);
        }
    }

    public void Signal_OnStartRelease()
    {
        // Start applies only to a bag in the collected state; in any other state the tap does
        // nothing and the panel stays open.
        if (Bag == null || Bag.state != TimedBag.TimedBagState.collected)
        {
            return;
        }
        GameAudioManager.Instance.PlaySound("click");
        ServerConnection.Instance.StartTimedBag(Bag.slotId);
        UIRoot.Instance.RemoveInfoTimedBagPanel();
    }

    public void Signal_OnOpenNowRelease()
    {
        // Only a ready bag is refused here; a bag in any other state is sent to the server to open
        // now.
        if (Bag == null || Bag.state == TimedBag.TimedBagState.ready)
        {
            return;
        }
        GameAudioManager.Instance.PlaySound("click");
        ServerConnection.Instance.OpenTimedBagNow(Bag);
        UIRoot.Instance.RemoveInfoTimedBagPanel();
    }

    public void OnHide()
    {
        Bag = null;
        Item = null;
        // Resets the static pressed flag on UITimedBagButton, which all slot buttons share.
        UITimedBagButton.pressed = false;
    }

    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.RemoveInfoTimedBagPanel();
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }
}
