/*
 * Shows a season-end award and lets the player collect it once. When the page is shown,
 * Signal_OnShow copies the league manager's last award and asks the server again if the static
 * SendServerRequest flag is set. OnRewardResponse then replaces Award with the server's and
 * enables collecting. Refresh derives every visible element from Award, ShowCollect and the static
 * AwardConsumed flag. Collecting credits the matching currency, marks the award consumed, drops
 * the user's country score and returns to the main page.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The end of a world championship season: the event, the award the player won (asked from the
/// server when SendServerRequest, or the login's), and the collect button that puts it in the wallet shown once (the
/// server has paid it).
/// </summary>
public class UIWCEndRewardPage : MonoBehaviour
{
    /// <summary>
    /// Static, so it carries over between showings of the page. Signal_OnShow clears it at once, so
    /// one setting sends only one request.
    /// </summary>
    public static bool SendServerRequest;

    public static bool AwardReceived;

    /// <summary>
    /// Static and never cleared in this class. After one collect, the button stays hidden and
    /// Signal_OnCollectRelease returns early on every later showing.
    /// </summary>
    public static bool AwardConsumed;

    public LocalizedText eventName;

    public Text tfAward;

    public GameObject awardRoot;

    public Button collectButton;

    [HideInInspector]
    public bool ShowCollect;

    public SpecialEventDescription VisibleEvent { get; private set; }

    public soccer.leaderboard_award Award { get; private set; }

    public void SetVisibleEvent(SpecialEventDescription desc)
    {
        VisibleEvent = desc;
    }

    private void Signal_OnShow(UIPage page)
    {
        if (VisibleEvent != null && eventName != null)
        {
            eventName.SetLocalizationId(VisibleEvent.nameId);
        }
        // Starts from the manager's cached award so something shows before or without a server
        // answer. It is null when the manager is absent.
        Award = Manager<WclManager>.Get() != null ? Manager<WclManager>.Get().LastAward : null;
        if (SendServerRequest)
        {
            SendServerRequest = false;
            AwardReceived = false;
            ServerConnection.Instance.SpecialEventAwardRequest();
        }
        Refresh();
        UIRoot.InputsEnabled = true;
    }

    public void OnRewardResponse(soccer.seasonal_leaderboard_result data)
    {
        AwardReceived = true;
        // A null response clears the award, which hides awardRoot and the button in Refresh.
        Award = data != null ? data.award : null;
        ShowCollect = true;
        Refresh();
    }

    public void Signal_OnCollectRelease()
    {
        // Without AwardConsumed, a double tap would credit the currency twice.
        if (!ShowCollect || AwardConsumed)
        {
            return;
        }
        GameAudioManager.Instance.PlaySound("click");
        AwardConsumed = true;
        // Awards of any other type are marked consumed but credit nothing.
        if (Award != null && Award.amount > 0)
        {
            if (Award.type == soccer.leaderboard_award.result_type.HARD_CURRENCY)
            {
                PlayerData.Instance.AddHardCurrency(Award.amount);
            }
            else if (Award.type == soccer.leaderboard_award.result_type.SOFT_CURRENCY)
            {
                PlayerData.Instance.AddSoftCurrency(Award.amount);
            }
        }
        if (Manager<WclManager>.Get() != null)
        {
            Manager<WclManager>.Get().RemoveUserCountryScore();
        }
        Refresh();
        Signal_OnBackRelease();
    }

    public void Signal_OnBackRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        GameManager.Instance.OnChangingToPage("MainPage");
        UIManager.Instance.GoToPage("MainPage");
    }

    private void Refresh()
    {
        // An amount of 0 or less counts as no award: it hides awardRoot, blanks tfAward and hides
        // the button.
        bool hasAward = Award != null && Award.amount > 0;
        if (awardRoot != null)
        {
            awardRoot.SetActive(hasAward);
        }
        if (tfAward != null)
        {
            tfAward.text = hasAward ? Award.amount.ToString() : string.Empty;
        }
        if (collectButton != null)
        {
            collectButton.gameObject.SetActive(ShowCollect && hasAward && !AwardConsumed);
        }
    }
}
