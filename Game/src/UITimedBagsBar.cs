/*
 * Fills the main page's timed bag slots from the timed bag manager. Each item in the list is
 * paired with the manager slot at the same index. Items beyond the slot count get a null slot, and
 * all items get one when the manager is missing. Each item is pointed back at this bar. After
 * every setup, the static pressed flag of the timed bag button is cleared.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The main page's bar of timed bag slots, filled from the timed bag manager's slots.
/// </summary>
public class UITimedBagsBar : MonoBehaviour
{
    public List<UITimedBagItem> items = new List<UITimedBagItem>();

    [HideInInspector]
    public UIMainPage mainPage;

    public void OnShow()
    {
        SetupTimedBagItems(false);
    }

    public void SetupTimedBagItems(bool refreshTexts)
    {
        TimedBagManager manager = Manager<TimedBagManager>.Get();
        // A missing manager is treated as zero slots, so every item is still set up with null
        // instead of failing.
        TimedBag[] slots = manager != null ? manager.Slots : new TimedBag[0];
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i] == null)
            {
                continue;
            }
            items[i].bar = this;
            items[i].Setup(i, i < slots.Length ? slots[i] : null);
            if (refreshTexts)
            {
                // Only when asked; OnShow passes false and skips this refresh.
                items[i].UpdateTextOnOpening();
            }
        }
        // Cleared after all items are set up, so a press can be handled again.
        UITimedBagButton.pressed = false;
    }
}
