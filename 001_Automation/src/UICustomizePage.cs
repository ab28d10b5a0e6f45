using UnityEngine;

/// <summary>
/// The customization of one character (striker or goalkeeper): its item cells; back returns to
/// the page it was opened from.
/// </summary>
public class UICustomizePage : MonoBehaviour
{
    public enum SlotEnum
    {
        striker,
        goalkeaper
    }

    public static string prevPage = "MainPage";

    public static SlotEnum requestedSlot = SlotEnum.striker;

    public Transform itemsContainer;

    public SlotEnum CurrentSlot { get; private set; }

    private void Signal_OnShow(UIPage page)
    {
        CurrentSlot = requestedSlot;
        RefreshScroller();
        UIRoot.InputsEnabled = true;
    }

    private void Signal_OnHide(UIPage page)
    {
        foreach (UIGenericItem item in Items())
        {
            item.OnWillDestroy();
        }
    }

    public void RefreshScroller()
    {
        foreach (UIGenericItem item in Items())
        {
            item.RefreshBundleData();
        }
    }

    public void Signal_OnSlotRelease(int slot)
    {
        CurrentSlot = (SlotEnum)slot;
        requestedSlot = CurrentSlot;
        RefreshScroller();
    }

    public void Signal_OnBackRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        string page = string.IsNullOrEmpty(prevPage) ? "MainPage" : prevPage;
        GameManager.Instance.OnChangingToPage(page);
        UIManager.Instance.GoToPage(page);
    }

    private UIGenericItem[] Items()
    {
        Transform root = itemsContainer != null ? itemsContainer : transform;
        return root.GetComponentsInChildren<UIGenericItem>(true);
    }
}
