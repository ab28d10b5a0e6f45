/*
 * Fills one row from a product id and an amount text, given directly or taken from a server
 * update. The id is parsed to a number to test for soft or hard currency, and that test picks both
 * the name key and the icon. Other products use product_ plus the id and leave the icon sprite
 * unchanged. Free clears the texts and the stored values and deactivates the row.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of a pack's content: the product's icon, name and amount; pooled (Free empties it).
/// </summary>
public class UIPrizeItem : MonoBehaviour
{
    public Image icon;

    public Image bgGrey;

    public Text tfName;

    public Text tfAmount;

    public string ProductId { get; private set; }

    public string Amount { get; private set; }

    public void FillProduct(soccer.user_info_update update)
    {
        // For example, product 5 with a delta of 200 becomes id "5" and amount "+200".
        FillProduct(update.product_id.ToString(), "+" + update.delta_amount);
    }

    public void FillProduct(string productId, string amount)
    {
        ProductId = productId;
        Amount = amount;
        int id;
        // A non-numeric id parses as 0, so the currency tests see 0 while the name key still uses
        // the raw string.
        int.TryParse(productId, out id);
        if (tfAmount != null)
        {
            tfAmount.text = amount;
        }
        if (tfName != null)
        {
            tfName.text = LocalizationManager.Instance.GetLocaleString(NameId(id, productId));
        }
        if (icon != null && Manager<UIData>.Get() != null)
        {
            if (PlayerData.ProductIsSoftCurrency(id))
            {
                icon.sprite = Manager<UIData>.Get().softCurrencyBaseIcon;
            }
            else if (PlayerData.ProductIsHardCurrency(id))
            {
                icon.sprite = Manager<UIData>.Get().hardCurrencyBaseIcon;
            }
        }
    }

    public void Free()
    {
        ProductId = null;
        Amount = null;
        if (tfName != null)
        {
            tfName.text = string.Empty;
        }
        if (tfAmount != null)
        {
            tfAmount.text = string.Empty;
        }
        gameObject.SetActive(false);
    }

    private static string NameId(int id, string productId)
    {
        if (PlayerData.ProductIsSoftCurrency(id))
        {
            return "type_coins";
        }
        if (PlayerData.ProductIsHardCurrency(id))
        {
            return "type_cash";
        }
        return "product_" + productId;
    }
}
