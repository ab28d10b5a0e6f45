/*
 * Tracks one selected reward cell among the UIGenericItem children of the container, or of this
 * object when no container is set. Click events are wired while the page shows and unwired on
 * hide. A click records the cell and updates the selection feedback of every cell. Continue goes
 * to the page the selected cell asks for, or MainPage. A bag response marks the data as received
 * and makes each cell reload its bundle data.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A page where the player picks one reward among item cells (customization items or balls); a
/// bag response while it shows refreshes the cells.
/// </summary>
public class UIRewardPickerPage : MonoBehaviour
{
    public enum ProductType
    {
        item,
        ball
    }

    public Transform itemsContainer;

    public bool BagDataReceived { get; private set; }

    public UIGenericItem SelectedItem { get; private set; }

    private void Signal_OnShow(UIPage page)
    {
        BagDataReceived = false;
        SelectedItem = null;
        foreach (UIGenericItem item in Items())
        {
            // Removing before adding keeps a single subscription per cell even if the page is
            // shown twice without a hide.
            item.ItemClicked -= OnItemClicked;
            item.ItemClicked += OnItemClicked;
        }
        UIRoot.InputsEnabled = true;
    }

    private void Signal_OnHide(UIPage page)
    {
        foreach (UIGenericItem item in Items())
        {
            item.ItemClicked -= OnItemClicked;
        }
    }

    public void OnBagDataResponse()
    {
        BagDataReceived = true;
        foreach (UIGenericItem item in Items())
        {
            item.RefreshBundleData();
        }
    }

    public void Signal_OnContinueRelease()
    {
        // Continue does nothing until a cell has been clicked.
        if (SelectedItem == null)
        {
            return;
        }
        GameAudioManager.Instance.PlaySound("click");
        string next = SelectedItem.GetWantedNextPage();
        GameManager.Instance.OnChangingToPage(string.IsNullOrEmpty(next) ? "MainPage" : next);
        UIManager.Instance.GoToPage(string.IsNullOrEmpty(next) ? "MainPage" : next);
    }

    private void OnItemClicked(object sender, System.EventArgs e)
    {
        // A sender that is not a UIGenericItem gives null, which then clears the feedback on every
        // cell.
        SelectedItem = sender as UIGenericItem;
        foreach (UIGenericItem item in Items())
        {
            item.SetSelectFeedback(item == SelectedItem);
        }
    }

    private IEnumerable<UIGenericItem> Items()
    {
        Transform root = itemsContainer != null ? itemsContainer : transform;
        // Passing true includes inactive children, so hidden cells are wired and refreshed too.
        return root.GetComponentsInChildren<UIGenericItem>(true);
    }
}
