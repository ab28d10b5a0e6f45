/*
 * A base for selectable list items that holds an id, a product type and a selection state, with
 * virtual hooks for subclasses. SetupById stores the id and routes selection through
 * SetSelectFeedback. TriggerItemClicked raises ItemClicked with the item itself as sender.
 */
using System;
using UnityEngine;

public class UIGenericItem : MonoBehaviour
{
    public event EventHandler ItemClicked;

    protected bool isSelected;

    protected UIRewardPickerPage.ProductType productType;

    protected int itemId;

    public bool IsSelected
    {
        get { return isSelected; }
    }

    public UIRewardPickerPage.ProductType ProductType
    {
        get { return productType; }
    }

    public int ItemId
    {
        get { return itemId; }
    }

    public virtual void SetupById(int id, bool isSelected, int rewardAmount = 0)
    {
        // The parameter hides the field of the same name, hence this.isSelected.
        this.isSelected = isSelected;
        itemId = id;
        // The base SetSelectFeedback writes isSelected too. An override that skips base keeps the
        // value set above.
        SetSelectFeedback(isSelected);
    }

    public virtual void SetSelectFeedback(bool val)
    {
        isSelected = val;
    }

    public virtual void RefreshBundleData()
    {
    }

    public virtual void OnWillDestroy()
    {
    }

    public virtual string GetWantedNextPage()
    {
        return null;
    }

    protected void TriggerItemClicked()
    {
        // No subscribers means no event is raised.
        if (ItemClicked != null)
        {
            ItemClicked(this, EventArgs.Empty);
        }
    }
}
