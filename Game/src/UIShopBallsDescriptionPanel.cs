using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The description of a ball offered in the shop's deals (by its deal card index).
/// </summary>
public class UIShopBallsDescriptionPanel : MonoBehaviour
{
    public Text tfTitle;

    public int CardIdx { get; private set; }

    public bool IsShown { get; private set; }

    public void OnShow(int cardIdx)
    {
        CardIdx = cardIdx;
        IsShown = true;
        if (tfTitle != null)
        {
            tfTitle.text = LocalizationManager.Instance.GetLocaleString("shop_deal_ball");
        }
    }

    public void OnHide()
    {
        IsShown = false;
    }

    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.RemoveShopBallsDescriptionPanel();
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }
}
