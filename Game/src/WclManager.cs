using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The world championship league: the countries' leaderboard the server sends, the player's
/// country and own points, the tickets to play, and the award when the season ends. While the
/// progress screens show, the leaderboard is asked again every refresh period.
/// </summary>
public class WclManager : Manager<WclManager>
{
    public class UserScore
    {
        public long winnings;
    }

    public static bool MainPageLoaded;

    public float refreshPeriod = 30f;

    public string serverScoreboard;

    public soccer.leaderboard_country_entry userCountry = new soccer.leaderboard_country_entry();

    public UserScore userData = new UserScore();

    public event Action<int> OnUserScoredPoints;

    public event EventHandler OnLeaderboardUpdated;

    private List<soccer.leaderboard_country_entry> countries = new List<soccer.leaderboard_country_entry>();

    private bool updateGraphic;

    private float refreshTimer;

    private bool showEndPage;

    public IList<soccer.leaderboard_country_entry> Countries
    {
        get { return countries; }
    }

    public soccer.seasonal_leaderboard_country_result LastCountryResult { get; private set; }

    public soccer.leaderboard_award LastAward { get; private set; }

    public bool SeasonEnded { get; private set; }

    public bool UpdatingGraphic
    {
        get { return updateGraphic; }
    }

    public void OnLeaderboardReceived(soccer.seasonal_leaderboard_response response)
    {
        if (response == null)
        {
            return;
        }
        countries = response.country_leaderboard ?? new List<soccer.leaderboard_country_entry>();
        countries.Sort((a, b) => a.rank.CompareTo(b.rank));
        if (response.user_leaderboard != null)
        {
            userCountry = response.user_leaderboard;
        }
        if (OnLeaderboardUpdated != null)
        {
            OnLeaderboardUpdated(this, EventArgs.Empty);
        }
    }

    public void OnCountryLeaderboardReceived(soccer.seasonal_leaderboard_country_result response)
    {
        LastCountryResult = response;
    }

    public void OnRewardReceived(soccer.seasonal_leaderboard_result data)
    {
        if (data != null)
        {
            LastAward = data.award;
        }
    }

    /// <summary>The season's result the login brings: its end page, with the award to collect, shows once the main
    /// page has loaded.</summary>
    public void OnLeaderboardsEnded(soccer.seasonal_leaderboard_result data)
    {
        SeasonEnded = true;
        OnRewardReceived(data);
        showEndPage = true;
    }

    /// <summary>
    /// The coins of a won stage count as the player's points for the country.
    /// </summary>
    public void OnPlayerHasWonRewards(List<SpecialEventReward> rewards)
    {
        int points = 0;
        if (rewards != null)
        {
            foreach (SpecialEventReward reward in rewards)
            {
                if (reward.type == SpecialEventReward.Type.Currency)
                {
                    points += reward.quantity;
                }
            }
        }
        if (points <= 0)
        {
            return;
        }
        // The listeners show the stored points plus the new ones, so they hear of them before they are stored.
        if (OnUserScoredPoints != null)
        {
            OnUserScoredPoints(points);
        }
        userData.winnings += points;
        if (userCountry != null)
        {
            userCountry.winnings += points;
        }
    }

    /// <summary>
    /// The country's score leaves with the event; the player's own contribution stays for the results screens.
    /// </summary>
    public void RemoveUserCountryScore()
    {
        if (userCountry != null)
        {
            userCountry.winnings = 0;
        }
        SeasonEnded = false;
    }

    /// <summary>
    /// The tickets the player holds for the active (or visible) event; -1 when the event uses no
    /// ticket.
    /// </summary>
    public int GetTicketsQuantity()
    {
        SpecialEventsManager events = Manager<SpecialEventsManager>.Get();
        SpecialEventDescription description = null;
        if (events != null && events.HasActiveEvent())
        {
            description = events.GetActiveEvent().thisEvent;
        }
        else if (events != null && events.HasVisibleEvent())
        {
            description = events.GetVisibleEvent().thisEvent;
        }
        int productId;
        if (description == null || !int.TryParse(description.ticketProductId, out productId))
        {
            return -1;
        }
        PlayerData.ProductInfo info = PlayerData.Instance.GetProductInfo(productId);
        return info != null && info.quantity > 0 ? info.quantity : 0;
    }

    public void ToggleUpdateGraphic(bool update, bool requestNow)
    {
        updateGraphic = update;
        refreshTimer = refreshPeriod;
        if (update && requestNow)
        {
            RequestLeaderboard();
        }
    }

    private void Update()
    {
        if (showEndPage && MainPageLoaded)
        {
            showEndPage = false;
            UIRoot.Instance.OnSpecialEventEndReward();
        }
        if (!updateGraphic)
        {
            return;
        }
        refreshTimer -= Time.unscaledDeltaTime;
        if (refreshTimer <= 0f)
        {
            refreshTimer = refreshPeriod;
            RequestLeaderboard();
        }
    }

    private void RequestLeaderboard()
    {
        if (ServerConnection.Instance != null && ServerConnection.Instance.IsConnected())
        {
            ServerConnection.Instance.SeasonalLeaderboardRequest();
        }
    }
}
