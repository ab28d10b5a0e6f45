/*
 * Lists a character's owned customization items and equips the one picked. Openers set the static
 * requestedSlot and prevPage before navigating; on show, CurrentSlot is taken from requestedSlot
 * and the cells are built. Each cell's ItemClicked goes to OnItemClicked, which equips through
 * PlayerCustomizationDataManager, syncs the server and refreshes every cell's selection. Cells are
 * destroyed on hide and before each rebuild.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The customization of one character (striker or goalkeeper): a cell for each item the player owns for
/// it; the picked item is put on the character, saved and sent to the server. Back returns to the page it
/// was opened from.
/// </summary>
public class UICustomizePage : MonoBehaviour
{
    public enum SlotEnum
    {
        striker,
        goalkeaper
    }

    public static string prevPage = "MainPage";

    /// <summary>
    /// Static, and written back on a slot change, so the page reopens on the last chosen slot.
    /// </summary>
    public static SlotEnum requestedSlot = SlotEnum.striker;

    public Transform itemsContainer;

    public UIItemPickerItem itemPrefab;

    private readonly List<UIGenericItem> items = new List<UIGenericItem>();

    public SlotEnum CurrentSlot { get; private set; }

    private void Signal_OnShow(UIPage page)
    {
        CurrentSlot = requestedSlot;
        RefreshScroller();
        UIRoot.InputsEnabled = true;
    }

    private void Signal_OnHide(UIPage page)
    {
        ClearItems();
    }

    /// <summary>
    /// Lists the slot's owned items of every group (narrowed by the debug search), the equipped ones
    /// selected.
    /// </summary>
    public void RefreshScroller()
    {
        ClearItems();
        CharacterFilterFlag character = CurrentSlot == SlotEnum.striker ? CharacterFilterFlag.Striker : CharacterFilterFlag.Goalkeeper;
        Transform root = itemsContainer != null ? itemsContainer : transform;
        // Cells are added group by group in the enum's order.
        foreach (CharacterCustomizationModelSO.EquipmentUIGroups group in Enum.GetValues(typeof(CharacterCustomizationModelSO.EquipmentUIGroups)))
        {
            foreach (CustomizationItemData data in Manager<CharacterCustomizationManager>.Get().GetFilteredItems(character, group, true, true, true, UIDebugSearchItems.GetSearchString()))
            {
                UIItemPickerItem item = Instantiate(itemPrefab, root, false);
                item.gameObject.SetActive(true);
                // The equipped check uses the data slot of CurrentSlot, so switching slots changes
                // which cells are selected.
                item.SetupById(data.id, soccer.PlayerCustomizationDataManager.Get().IsEquipped(DataSlot(), data.id, true));
                item.ItemClicked += OnItemClicked;
                items.Add(item);
            }
        }
    }

    public void Signal_OnSlotRelease(int slot)
    {
        // 0 is striker and 1 is goalkeaper.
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

    private void OnItemClicked(object sender, EventArgs e)
    {
        GameAudioManager.Instance.PlaySound("click");
        soccer.PlayerCustomizationDataManager customization = soccer.PlayerCustomizationDataManager.Get();
        // A refused equip leaves the server and the selection marks untouched.
        if (!customization.Equip(DataSlot(), ((UIGenericItem)sender).ItemId))
        {
            return;
        }
        customization.SynchServer();
        foreach (UIGenericItem item in items)
        {
            // Every cell is re-queried, not just the clicked one, so the marks match IsEquipped
            // after the change.
            item.SetSelectFeedback(customization.IsEquipped(DataSlot(), item.ItemId, true));
        }
    }

    private int DataSlot()
    {
        return CurrentSlot == SlotEnum.striker ? soccer.PlayerCustomizationData.DataSlot.STRIKER : soccer.PlayerCustomizationData.DataSlot.GOALKEEPER;
    }

    private void ClearItems()
    {
        foreach (UIGenericItem item in items)
        {
            // Each cell gets OnWillDestroy before its object is destroyed.
            item.OnWillDestroy();
            Destroy(item.gameObject);
        }
        items.Clear();
    }
}
