using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One slot of the timed bags bar: empty, a bag waiting (with its countdown), or a bag ready to
/// open. Pressing a ready bag opens it; pressing another shows the bag's info.
/// </summary>
public class UITimedBagItem : MonoBehaviour
{
    public GameObject emptyRoot;

    public GameObject bagRoot;

    public Image bagIcon;

    public Text tfState;

    public CountdownShower countdown;

    [HideInInspector]
    public UITimedBagsBar bar;

    public TimedBag Bag { get; private set; }

    public int SlotIndex { get; private set; }

    public void Setup(int slotIndex, TimedBag bag)
    {
        SlotIndex = slotIndex;
        Bag = bag;
        bool hasBag = bag != null;
        if (emptyRoot != null)
        {
            emptyRoot.SetActive(!hasBag);
        }
        if (bagRoot != null)
        {
            bagRoot.SetActive(hasBag);
        }
        if (!hasBag)
        {
            return;
        }
        if (bagIcon != null && Manager<UIData>.Get() != null)
        {
            bagIcon.sprite = Manager<UIData>.Get().GetTimedBadSprite(bag.data.Category);
        }
        UpdateTextOnOpening();
    }

    /// <summary>
    /// The state line: the countdown while the bag opens, "open" once ready.
    /// </summary>
    public void UpdateTextOnOpening()
    {
        if (Bag == null)
        {
            return;
        }
        bool waiting = Bag.state == TimedBag.TimedBagState.waiting;
        if (countdown != null)
        {
            countdown.gameObject.SetActive(waiting);
            if (waiting)
            {
                countdown.SetRemainigTime(Bag.remainingTimeReceived);
            }
        }
        if (tfState != null)
        {
            string id = Bag.state == TimedBag.TimedBagState.ready ? "timed_bag_open" : (waiting ? "timed_bag_opening" : "timed_bag_tap_to_unlock");
            tfState.text = LocalizationManager.Instance.GetLocaleString(id);
        }
    }

    public void Signal_OnRelease()
    {
        if (Bag == null)
        {
            UITimedBagButton.pressed = false;
            return;
        }
        GameAudioManager.Instance.PlaySound("click");
        if (Bag.state == TimedBag.TimedBagState.ready && bar != null && bar.mainPage != null)
        {
            bar.mainPage.GoToOpenBagPage(Bag);
        }
        else
        {
            UIRoot.Instance.ShowInfoTimedBagPanel(Bag, this);
        }
    }
}
