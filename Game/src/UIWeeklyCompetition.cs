using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main page's weekly competition banner with the time left in the week.
/// </summary>
public class UIWeeklyCompetition : MonoBehaviour
{
    public Text tfTitle;

    public CountdownShower countdown;

    public void Setup(string titleId, float secondsLeft)
    {
        if (tfTitle != null)
        {
            tfTitle.text = LocalizationManager.Instance.GetLocaleString(titleId);
        }
        if (countdown != null)
        {
            countdown.SetRemainigTime(secondsLeft);
        }
        gameObject.SetActive(secondsLeft > 0f);
    }

    public void Signal_OnRelease()
    {
        UIManager.Instance.PushPopup("LeaderboardPopup");
    }
}
