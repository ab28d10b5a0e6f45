/*
 * Tests the player data of the boot scene against the bundled configuration, with no server: each
 * test builds sessions through Session, drives the engine loop step by step and checks balances,
 * items, saved preferences, purchases, timed bags and deals. The constructor builds the scene and
 * waits for configuration data before every test, so the tests can rely on the configuration being
 * ready.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

/// <summary>The player's profile, wallet, in-app purchases, deals and timed bags, on the boot scene's objects
/// with the bundled configuration and no server.</summary>
public class PlayerDataTests : EngineTest
{
    /// <summary>
    /// The id that Session puts into every session; the restart test expects GetPPUserDataId to
    /// return it from saved preferences.
    /// </summary>
    const string UserId = "0b7d3c2a-1111-4222-8333-944455556666";

    public PlayerDataTests()
    {
        BootScene.Build(null, null);
        // Fails the test if the configuration manager has not reported dataReady within 300 loop
        // steps.
        Assert.True(EngineLoop.RunUntil(() => ConfigurationManager.Instance != null && ConfigurationManager.Instance.dataReady, 300));
        // The login stores the realm it signs in with before the session arrives.
        PlayerPrefs.SetString(ServerConnection.realmID, soccer.create_session.realm_enum.GUEST.ToString());
    }

    /// <summary>
    /// Only level, soft and hard currency change between tests; the name and token stay fixed, and
    /// the restart test expects the token under the guest key, which matches the GUEST realm set
    /// above.
    /// </summary>
    static soccer.session_state Session(int level, ulong coins, ulong bucks)
    {
        return new soccer.session_state
        {
            user_id = UserId,
            user_display_name = "Guest_7",
            user_level = level,
            user_coins = coins,
            user_bucks = bucks,
            authentication_token = "token-7",
        };
    }

    [Fact]
    public void SavedPlayerDataReadsBackAfterARestart()
    {
        PlayerData.Instance.Initialize(Session(3, 500, 20));
        PlayerData.Instance.SetABTestButtonOrder(2);
        Manager<UserPlayerPrefsHandler>.Get().AddNewItem(42);
        Manager<UserPlayerPrefsHandler>.Get().UpdateItemsList();
        // Saving before the objects are destroyed lets the Reload below read the values back from
        // storage.
        PlayerPrefs.Save();

        // Destroying both objects and reloading the preferences stands in for a restart of the
        // game.
        Object.DestroyImmediate(PlayerData.Instance.gameObject);
        Object.DestroyImmediate(Manager<UserPlayerPrefsHandler>.Get().gameObject);
        PlayerPrefs.Reload();
        var fired = new List<int>();
        // Subscribing before the new objects are added catches any trigger fired while they start;
        // the test expects none.
        Manager<ClientTriggersManager>.Get().OnTriggerFired += (uid, trigger) => fired.Add(trigger.id);
        var data = BootScene.Add<PlayerData>();
        var prefs = BootScene.Add<UserPlayerPrefsHandler>();

        // These are checked before Initialize, so they can only come from the saved preferences.
        Assert.Equal(2, data.ABTestGroup);
        Assert.Equal(UserId, data.GetPPUserDataId());
        data.Initialize(Session(3, 500, 20));
        Assert.Equal(new[] { 42 }, prefs.GetNewItemsList());
        Assert.Equal("token-7", PlayerPrefs.GetString(ServerConnection.tokenGuestID));
        Assert.Empty(fired);
    }

    [Fact]
    public void ServerUpdatesLeaveOutUncollectedRewardsAndAddItemsOnce()
    {
        var data = PlayerData.Instance;
        data.Initialize(Session(3, 200, 10));

        // The 100 career reward is not collected, so the server's 500 shows as 400.
        data.OnCareerServerRewardReceived(false, 100);
        data.UpdateProduct("8000", soccer.user_info_update.type_enum.CURRENCY_TYPE_SOFT, 500);
        Assert.Equal(400UL, data.userData.softCurrency.Value);
        // Once a reward is collected, the same 500 update shows in full.
        data.OnCareerClientRewardCollected(false, 150);
        data.UpdateProduct("8000", soccer.user_info_update.type_enum.CURRENCY_TYPE_SOFT, 500);
        Assert.Equal(500UL, data.userData.softCurrency.Value);

        data.UpdateProduct("42", soccer.user_info_update.type_enum.ADD_ITEM, 7);
        data.UpdateProduct("42", soccer.user_info_update.type_enum.ADD_ITEM, 7);
        data.UpdateProduct("40001", soccer.user_info_update.type_enum.ADD_ITEM, 1);
        data.UpdateProduct("40001", soccer.user_info_update.type_enum.ADD_ITEM, 1);
        // Item 42 ends at 1 after two adds of 7, while 40001 adds up to 2, so the two ids are
        // counted differently.
        Assert.Equal(1, data.GetProductInfo(42).quantity);
        Assert.Equal(2, data.GetProductInfo(40001).quantity);
    }

    [Fact]
    public void ACompetitionPrizeOfTheSessionIsPaidOnceWhenTheMainPageShowsIt()
    {
        var session = Session(3, 500, 20);
        session.shop_card_data = new soccer.shop_cards();
        session.tutorial_data = new soccer.tutorial_shown { index = -1 };
        session.leaderboard_result_data = new soccer.leaderboard_result_info_list { winnings = 300 };
        session.leaderboard_result_data.leaderboards.Add(new soccer.leaderboard_result
        {
            type = soccer.leaderboard_result.result_type.WORLD,
            award = new soccer.leaderboard_award { type = soccer.leaderboard_award.result_type.SOFT_CURRENCY, amount = 300 },
        });
        // SessionStateReceived is private, so reflection feeds it the session as if the server had
        // sent it.
        typeof(ServerConnection).GetMethod("SessionStateReceived", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ServerConnection.Instance, new object[] { session });
        // 500 less the 300 winnings: the prize is held back until the main page shows it.
        Assert.Equal(200UL, PlayerData.Instance.userData.softCurrency.Value);

        GameManager.Instance.CheckCompetitionPrize();
        // The second call pays nothing more, so 200 + 300 = 500.
        GameManager.Instance.CheckCompetitionPrize();

        Assert.Equal(500UL, PlayerData.Instance.userData.softCurrency.Value);
        Assert.True(UIRoot.Instance.competitionPrizePanel.activeSelf);
    }

    [Fact]
    public void AnInAppPurchaseEndsUnpaidAndGrantsNothing()
    {
        PlayerData.Instance.Initialize(Session(3, 500, 20));
        UIRoot.Instance.ShopScrollerPage.OnCurrencyReleased(ConfigurationManager.Instance.GetProductInfo("coins_small"));
        EngineLoop.Run(5);

        Assert.Equal(500UL, PlayerData.Instance.userData.softCurrency.Value);
        Assert.Equal(20UL, PlayerData.Instance.userData.hardCurrency.Value);
        // The store got exactly one request, yet both balances are unchanged and no purchase stays
        // in progress.
        Assert.Single(SoccerInApps.Instance.Store.Requests);
        Assert.False(SoccerInApps.Instance.UserIsPurchaser);
        Assert.False(SoccerInApps.Instance.PurchaseIsInProgress);
    }

    [Fact]
    public void ATimedBagOpensOnlyWhenItsTimeHasRun()
    {
        var bags = Manager<TimedBagManager>.Get();
        bags.Initialize(new List<soccer.user_timed_bag> { new soccer.user_timed_bag { id = 1, slot_id = 0, remaining_time = 2 } });
        var bag = bags.Slots[0];

        EngineLoop.Run(55);
        Assert.Equal(TimedBag.TimedBagState.waiting, bag.state);
        Assert.False(bags.IsThereBagReady());
        // 2 seconds less 55 steps leaves 0.1 to 0.2 seconds, which fits steps of about a thirtieth
        // of a second (2 − 55/30 ≈ 0.17); six more steps use up the rest.
        Assert.InRange(bags.TimeToOpeningBags(), 0.1f, 0.2f);
        EngineLoop.Run(6);
        Assert.Equal(TimedBag.TimedBagState.ready, bag.state);
        Assert.True(bags.IsThereBagReady());
    }

    /// <summary>
    /// Counts only the deals-ending notices; the other callbacks do nothing.
    /// </summary>
    class DealListener : DealsManager.IListener
    {
        public int ending;
        public void OnDealsChanged() { }
        public void OnDealsAreEnding() { ending++; }
        public void OnDealCardUpdated(int idx, DealsManager.ShopCard card) { }
    }

    [Fact]
    public void ADealExpiresAtItsTime()
    {
        var deals = Manager<DealsManager>.Get();
        var listener = new DealListener();
        deals.Subscribe(listener);
        EngineLoop.Run(30);

        var cards = new soccer.shop_cards { seconds_remaining = 10f };
        cards.cards.Add(new soccer.shop_card { id = 1001, quantity = 3, remaining = 2, max_buyable = 2 });
        deals.SetupDeals(cards);

        // With 10 seconds on the deal, the ending notice comes when 4.5 to 5 seconds remain.
        Assert.True(EngineLoop.RunUntil(() => listener.ending > 0, 400));
        Assert.InRange(deals.GetThisDealRemainingTime(), 4.5f, 5f);
        EngineLoop.RunUntil(() => deals.GetThisDealRemainingTime() <= 0f, 400);
        Assert.InRange(deals.GetThisDealRemainingTime(), -0.1f, 0f);
        // The countdown reaches zero without a second ending notice.
        Assert.Equal(1, listener.ending);
    }
}
