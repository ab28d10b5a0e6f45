/*
 * Collect popup that, after the base popup is shown, writes the reward quantity and the player's
 * country flag into both the cup layout and the no-cup layout.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIWCCollectPopup : UISpecialEventCupCollectPopup 
{
    [Header("Points Section - Cup")]
    [SerializeField] private Text  pointsCount;
    [SerializeField] private Image flagImage;

    [Header("Points Section - No cup")]
    [SerializeField] private Text  pointsCountNoCup;
    [SerializeField] private Image flagImageNoCup;

    #region Inherited API
    protected override void OnShow(UIPopup popup)
    {
        // Both counts default to 1 when no ExtraItem reward is present; with several ExtraItem
        // entries the last quantity wins.
        pointsCountNoCup.text = "1";
        pointsCount.text      = "1";
        base.OnShow(popup);

        if (rewards != null)
        {
            for (int i = 0; i < rewards.Count; i++)
            {
                if (rewards[i].type == SpecialEventReward.Type.ExtraItem)
                {
                    pointsCountNoCup.text = rewards[i].quantity.ToString();
                    pointsCount.text      = rewards[i].quantity.ToString();
                }
            }
        }

        // One flag sprite is shared by both layouts.
        Sprite flagSprite = Manager<UIData>.Get().GetCountryFlagSprite(Manager<WclManager>.Get().userCountry.country_code);

        flagImage.sprite       = flagSprite;
        flagImageNoCup.sprite  = flagSprite;
    }
    #endregion
}
