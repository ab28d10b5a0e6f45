using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GameServerStandIn;
using soccer;
using UnityEngine;
using Xunit;

/// <summary>
/// Friends, gifts and challenges between a player who signs in with the social network through the game's
/// screens and a friend whom the test plays by speaking envelopes to the game server stand-in.
/// </summary>
public class FriendsTests : EngineTest, IDisposable
{
    readonly GameServer server;
    readonly UIRoot root;
    /// <summary>
    /// Set only by the tests that need a friend; Dispose closes it if it is set.
    /// </summary>
    Opponent bob;

    public FriendsTests()
    {
        server = new GameServer(new ServerSettings { Port = 0, BotWaitSeconds = 60f, MatchStartDelaySeconds = 0.5f });
        server.Start();
        BootScene.Build(null, "127.0.0.1:" + server.Port);
        root = UIRoot.Instance;
        Assert.True(EngineLoop.RunUntil(() => ConfigurationManager.Instance != null && ConfigurationManager.Instance.dataReady, 300));
        LoginManager.Instance.PreloaderLogin("test");
        // Login counts as done only once the player data is ready and the connection is offgame.
        Assert.True(Wait(() => PlayerData.Instance.dataPlayerReady && ServerConnection.Instance.CurrentState == ClientState.Offgame));
        UIManager.Instance.GoToPage("MainPage");
        EngineLoop.Run(5);
        UIRoot.InputsEnabled = true;
    }

    public void Dispose()
    {
        // The setting is process-wide, so it is cleared before the next test runs.
        Environment.SetEnvironmentVariable(SoccerFacebook.AccountSetting, null);
        bob?.Close();
        ServerConnection.Instance?.DisconnectFromServer();
        server.Dispose();
    }

    static bool Wait(Func<bool> condition, int frames = 1500)
    {
        // The 2 ms sleep sits inside the condition, so each frame RunUntil checks is followed by a
        // short pause.
        return EngineLoop.RunUntil(() => { Thread.Sleep(2); return condition(); }, frames);
    }

    /// <summary>
    /// Every button press goes through here: the last input time is reset and 40 frames run, then
    /// the handler is called.
    /// </summary>
    void Press(Action button)
    {
        UIRoot.lastInputTime = -1f;
        EngineLoop.Run(40);
        button();
    }

    /// <summary>
    /// Opens the leaderboard on its friends category and waits for two entries, Ann and Bob.
    /// </summary>
    List<UILeaderboardItem> FriendsList()
    {
        Press(root.MainPage.userPanel.Signal_OnLeaderboardsClick);
        root.leaderboardPopup.Signal_OnCategoryRelease((int)UILeaderboardPopup.LeaderboardCategories.Friends);
        Assert.True(Wait(() => root.leaderboardPopup.ShownEntries == 2));
        return root.leaderboardPopup.itemsContainer.GetComponentsInChildren<UILeaderboardItem>().ToList();
    }

    [Fact]
    public void SignedInPlayerSeesTheFriendSwapsGiftsAndPlaysTheChallenge()
    {
        bob = new Opponent(server.Port, "fb2;Bob", create_session.realm_enum.FACEBOOK);
        Assert.True(Wait(() => bob.Id != null));
        // Bob asks for fb1 as a friend before Ann signs in as fb1.
        bob.Send(new req { type = req.type_enum.GET_FRIENDS_REQUEST, add_friend_data = "fb1" });
        // Ann's setting names Bob's account, fb2, after her own id and name.
        Environment.SetEnvironmentVariable(SoccerFacebook.AccountSetting, "fb1;Ann;fb2");
        root.MainPage.LoginWithFacebookWithPrize();
        // Sign-in is complete once Bob counts as Ann's friend and inputs are enabled again.
        Assert.True(Wait(() => PlayWithFriendsManager.Instance.IsFriend(bob.Id) && UIRoot.InputsEnabled));
        Assert.Equal(StateManagement.State.MainPage, StateManagement.AppStateManager.Get().CurrentMajor);
        Assert.Equal("Ann", PlayerData.Instance.userData.diplay_name);
        string ann = PlayerData.Instance.userData.id;
        var row = FriendsList().Single(r => r.leaderboardEntry.user_id == bob.Id);
        Assert.Equal("Bob", row.tfUserNameTripleLine.text);
        Assert.True(row.challengeBtnsGroup.activeSelf && row.btChallenge.interactable);
        root.leaderboardPopup.Signal_OnCloseRelease();

        // Ann's gift reaches Bob's inbox and pays him once.
        root.ShowSendGiftsPanel();
        root.sendGiftsPanel.GetComponent<UISendGiftsPanel>().Signal_OnSendToAllRelease();
        var gift = bob.WaitFor(req.type_enum.gift_action_request).gift_action_request_data;
        Assert.Equal(("Ann", 100u), (gift.from.display_name, gift.amount));
        // Bob accepts the same gift twice. Only the first pays, taking him to 1100, and the second
        // answer is FAILED.
        for (var i = 0; i < 2; i++) bob.Send(new req { type = req.type_enum.gift_action_request, gift_action_request_data = new gift_action { type = gift_action_type.ACCEPT_GIFT, gift_id = gift.gift_id } });
        Assert.Equal(1100, bob.WaitFor(req.type_enum.user_info_update).user_info_update_data[0].final_amount);
        Assert.Equal(new[] { gift_action_result.status_type.OK, gift_action_result.status_type.FAILED },
            Enumerable.Range(0, 2).Select(_ => bob.WaitFor(req.type_enum.gift_action_response).gift_action_response_data.status).ToArray());

        // Bob's gift waits in Ann's inbox until she accepts it.
        var coins = PlayerData.Instance.userData.softCurrency.Value;
        bob.Send(new req { type = req.type_enum.gift_action_request, gift_action_request_data = new gift_action { type = gift_action_type.SEND_GIFT, to_user_ids = { ann } } });
        // The gift reaches Ann only as an inbox badge; her coins don't change until she accepts
        // it.
        Assert.True(Wait(() => GiftingManager.Instance.GetInboxGiftsBadgeCount() == 1));
        Press(root.MainPage.userPanel.Signal_OnGiftClick);
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "PlayWithFriendsPage", 300));
        Assert.Equal(UIPlayWithFriendsPage.Sections.GiftSection, root.PlayWithFriendsPage.CurrentSection);
        var inbox = root.PlayWithFriendsPage.giftSection.GetComponentInChildren<UIPlayWithFriendsInboxSection>();
        Assert.True(Wait(() => inbox.GetComponentsInChildren<UIGiftRequestItem>().Any(r => r.Token != null), 60));
        var item = inbox.GetComponentsInChildren<UIGiftRequestItem>().Single(r => r.Token != null);
        Assert.Equal("Bob", item.tfName.text);
        item.Signal_OnAcceptRelease();
        Assert.True(Wait(() => PlayerData.Instance.userData.softCurrency.Value == coins + 100UL));
        Assert.Equal(0, GiftingManager.Instance.GetInboxGiftsBadgeCount());
        inbox.Signal_OnInviteRelease();
        // The invite goes out as an AppRequest call in the social network's call log, and no
        // pending requests are being asked for afterwards.
        Assert.Contains(SoccerFacebook.Instance.LoggedCalls, c => c.StartsWith("AppRequest"));
        Assert.False(PlayWithFriendsManager.Instance.IsAskingForPendingApprequests);

        // Two gifts sent while the inbox shows are listed on opening it again; Accept all pays each once and empties it.
        var send = new req { type = req.type_enum.gift_action_request, gift_action_request_data = new gift_action { type = gift_action_type.SEND_GIFT, to_user_ids = { ann } } };
        // Sending the same envelope twice makes two gifts.
        for (var i = 0; i < 2; i++) bob.Send(send);
        Assert.True(Wait(() => GiftingManager.Instance.GetInboxGiftsBadgeCount() == 2));
        Press(root.PlayWithFriendsPage.Signal_OnHomeRelease);
        Press(root.MainPage.userPanel.Signal_OnGiftClick);
        Func<IEnumerable<UIGiftRequestItem>> rows = () => inbox.GetComponentsInChildren<UIGiftRequestItem>().Where(r => r.Token != null);
        Assert.True(Wait(() => rows().Count() == 2, 60));
        inbox.Signal_OnAcceptAllRelease();
        // coins + 300 is the first accepted 100 plus two more gifts of 100 each.
        Assert.True(Wait(() => PlayerData.Instance.userData.softCurrency.Value == coins + 300UL));
        Assert.True(Wait(() => inbox.noGiftsGo.activeSelf && !rows().Any(), 60));
        // Read again once the rows are gone, so a late extra payment would show here.
        Assert.Equal(coins + 300UL, PlayerData.Instance.userData.softCurrency.Value);

        // Ann challenges Bob to free kicks from the friends list; Bob takes it and both play it to one result.
        Press(root.PlayWithFriendsPage.Signal_OnHomeRelease);
        Press(FriendsList().Single(r => r.leaderboardEntry.user_id == bob.Id).Signal_OnChallengeRelease);
        Assert.Equal("ChallengeTiersPage", UIManager.Instance.ActivePageName);
        Press(root.GetComponentInChildren<UIChallengeTiersPage>().GetActualTiers().Signal_OnPressed);
        var challenge = bob.WaitFor(req.type_enum.match_request).match_request_data;
        // The challenge names Ann and a tier whose gameplay is Penaltykick.
        Assert.Equal((ann, GameManager.GameplayTypes.Penaltykick), (challenge.opponent_id, ConfigurationManager.Instance.tiersData[challenge.tier_id].gameplayType));
        // Bob answers by queuing for the same tier, naming Ann and marking it a challenge.
        bob.Send(new req { type = req.type_enum.ENTER_GAME_QUEUE_REQUEST, enter_game_queue_request_data = new enter_game_queue_request { tier_id = challenge.tier_id, opponent_id = ann, is_challenge = true } });
        Assert.Equal(ann, bob.WaitFor(req.type_enum.game_starting).game_starting_data.opponent_id);
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "IngamePage" && ServerConnection.Instance.CurrentState == ClientState.Playing, 900), "page " + UIManager.Instance.ActivePageName);
        Assert.Equal(bob.Id, TurnManager.Instance.OpponentId);
        Assert.NotNull(bob.WaitFor(req.type_enum.game_started));
        var data = Soccer.GameplayManager.Get().GetStateData();
        // Up to 6000 frames: swipe when inputs are on and the ball is active, otherwise just step.
        for (var frame = 0; frame < 6000 && !ServerConnection.Instance.IsMatchEnded; frame++)
        {
            if (data.playerInputs.inputsEnabled && data.ballPhysics.gameObject.activeInHierarchy) ServerConnectionTests.Swipe(data, 0f);
            else ServerConnectionTests.Step();
        }
        var end = ServerConnection.Instance.CurrentEndGameStatus;
        Assert.True(ServerConnection.Instance.IsMatchEnded && Wait(() => bob.Result != null));
        // Each side sees the other's points: Ann's player points are Bob's opponent points, and
        // the other way round.
        Assert.Equal(((int)end.playerPoints, (int)end.opponentPoints), (bob.Result.final_opponent_points, bob.Result.final_player_points));
        // The winner is Ann if her end status says she won, otherwise Bob.
        Assert.Equal(end.GetGameWon() ? ann : bob.Id, bob.Result.winner_id);

        // Back on the main page, Ann challenges Bob again: he gets it and the two play a second 1v1.
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "RewardPage" && root.RewardPage.btBackStandard.gameObject.activeSelf, 900));
        Press(root.RewardPage.Signal_OnBackRelease);
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "MainPage", 300));
        // The current leaderboard is kept so that the wait below needs a new one to arrive before
        // Bob's row is pressed.
        var board = ServerConnection.Instance.LastLeaderboard;
        FriendsList();
        Assert.True(Wait(() => ServerConnection.Instance.LastLeaderboard != board));
        Press(() => root.leaderboardPopup.itemsContainer.GetComponentsInChildren<UILeaderboardItem>().Single(r => r.leaderboardEntry.user_id == bob.Id).Signal_OnChallengeRelease());
        Press(root.GetComponentInChildren<UIChallengeTiersPage>().GetActualTiers().Signal_OnPressed);
        Assert.Equal(ann, bob.WaitFor(req.type_enum.match_request).match_request_data.opponent_id);
        bob.Send(new req { type = req.type_enum.ENTER_GAME_QUEUE_REQUEST, enter_game_queue_request_data = new enter_game_queue_request { tier_id = challenge.tier_id, opponent_id = ann, is_challenge = true } });
        Assert.Equal(ann, bob.WaitFor(req.type_enum.game_starting).game_starting_data.opponent_id);
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "IngamePage" && ServerConnection.Instance.CurrentState == ClientState.Playing, 900), "page " + UIManager.Instance.ActivePageName);
    }

    /// <summary>Bob's challenge shows on Ann's side as a notification: declined, it goes back to him; the next one accepted,
    /// Ann queues for its tier with him and the server starts the 1v1.</summary>
    [Fact]
    public void AFriendsChallengeShowsAsANotificationAndIsDeclinedOrAcceptedIntoTheMatch()
    {
        bob = new Opponent(server.Port, "fb2;Bob", create_session.realm_enum.FACEBOOK);
        Assert.True(Wait(() => bob.Id != null));
        Environment.SetEnvironmentVariable(SoccerFacebook.AccountSetting, "fb1;Ann;fb2");
        root.MainPage.LoginWithFacebookWithPrize();
        Assert.True(Wait(() => PlayWithFriendsManager.Instance.IsFriend(bob.Id) && UIRoot.InputsEnabled));
        string ann = PlayerData.Instance.userData.id;
        // The first tier whose gameplay is Penaltykick.
        int tier = ConfigurationManager.Instance.tiersData.Values.First(t => t.gameplayType == GameManager.GameplayTypes.Penaltykick).id;
        var notifications = SoccerNotification.NotificationsManager.Instance;
        var challenge = new req { type = req.type_enum.match_request, match_request_data = new match_request { opponent_id = ann, tier_id = tier } };

        bob.Send(challenge);
        Assert.True(Wait(() => notifications.Current is SoccerNotification.ChallengeReceivedNotifData));
        notifications.Signal_OnDeclineRelease();
        // Declining reaches Bob as match_request_declined naming Ann, and Ann stays on the main
        // page.
        Assert.Equal(ann, bob.WaitFor(req.type_enum.match_request_declined).match_request_declined_data.opponent_id);
        Assert.Equal("MainPage", UIManager.Instance.ActivePageName);

        bob.Send(challenge);
        Assert.True(Wait(() => notifications.Current is SoccerNotification.ChallengeReceivedNotifData));
        notifications.Signal_OnAcceptRelease();
        // Accepting sends Bob a match_request naming Ann and the same tier.
        var taken = bob.WaitFor(req.type_enum.match_request).match_request_data;
        Assert.Equal((ann, tier), (taken.opponent_id, taken.tier_id));
        bob.Send(new req { type = req.type_enum.ENTER_GAME_QUEUE_REQUEST, enter_game_queue_request_data = new enter_game_queue_request { tier_id = tier, opponent_id = ann, is_challenge = true } });
        Assert.Equal(ann, bob.WaitFor(req.type_enum.game_starting).game_starting_data.opponent_id);
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "IngamePage", 900), "page " + UIManager.Instance.ActivePageName);
        Assert.Equal((bob.Id, tier), (TurnManager.Instance.OpponentId, GameManager.Instance.CurrentTierId));
        // The posted events record both answers, in order.
        Assert.Equal(new object[] { "declined", "accepted" }, SoccerGoliath.Instance.PostedEvents.Where(e => e.Name == "facebook_challenge").Select(e => e.Parameters["action"]));
    }

    [Fact]
    public void WithNoAccountSetTheSignInIsRefusedAndTheGameGoesOn()
    {
        // No account setting is set, so the sign-in is refused: Ann stays a guest and the
        // connection stays offgame.
        root.MainPage.LoginWithFacebookWithPrize();
        Assert.True(Wait(() => UIRoot.InputsEnabled, 200));

        Assert.False(SoccerFacebook.Instance.IsLoggedIn);
        Assert.Equal(create_session.realm_enum.GUEST, PlayerData.Instance.loginData.realm);
        Assert.Equal(ClientState.Offgame, ServerConnection.Instance.CurrentState);
        Press(root.MainPage.userPanel.Signal_OnLeaderboardsClick);
        Assert.Same(root.leaderboardPopup.GetComponent<UIPopup>(), UIManager.Instance.FrontPopup);
    }
}
