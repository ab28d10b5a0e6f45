/*
 * Shows or hides a badge for one promo, using the badge object or, when none is set, this object.
 * The label and countdown are optional.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A promo badge (footer, main page): shows while a promo runs, with its remaining time.
/// </summary>
public class UIPromoBadgeController : MonoBehaviour
{
    public GameObject badge;

    public CountdownShower countdown;

    public Text tfLabel;

    public string PromoId { get; private set; }

    public bool IsShown
    {
        // Reads the same object that ShowPromo and HidePromo switch on and off.
        get { return badge != null ? badge.activeSelf : gameObject.activeSelf; }
    }

    public void ShowPromo(string promoId, string labelId, float remainingSeconds)
    {
        PromoId = promoId;
        // An empty label id leaves the label text as it was.
        if (tfLabel != null && !string.IsNullOrEmpty(labelId))
        {
            tfLabel.text = LocalizationManager.Instance.GetLocaleString(labelId);
        }
        if (countdown != null)
        {
            // A remaining time of zero or less hides the countdown but still passes the value to
            // it.
            countdown.gameObject.SetActive(remainingSeconds > 0f);
            countdown.SetRemainigTime(remainingSeconds);
        }
        (badge != null ? badge : gameObject).SetActive(true);
    }

    public void HidePromo()
    {
        PromoId = null;
        (badge != null ? badge : gameObject).SetActive(false);
    }
}
