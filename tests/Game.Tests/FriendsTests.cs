using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading;
using GameServerStandIn;
using ProtoBuf;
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
    Friend bob;

    public FriendsTests()
    {
        server = new GameServer(new ServerSettings { Port = 0, BotWaitSeconds = 60f, MatchStartDelaySeconds = 0.5f });
        server.Start();
        BootScene.Build(null, "127.0.0.1:" + server.Port);
        root = UIRoot.Instance;
        Assert.True(EngineLoop.RunUntil(() => ConfigurationManager.Instance != null && ConfigurationManager.Instance.dataReady, 300));
        LoginManager.Instance.PreloaderLogin("test");
        Assert.True(Wait(() => PlayerData.Instance.dataPlayerReady && ServerConnection.Instance.CurrentState == ClientState.Offgame));
        UIManager.Instance.GoToPage("MainPage");
        EngineLoop.Run(5);
        UIRoot.InputsEnabled = true;
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable(SoccerFacebook.AccountSetting, null);
        bob?.Close();
        ServerConnection.Instance?.DisconnectFromServer();
        server.Dispose();
    }

    static bool Wait(Func<bool> condition, int frames = 1500)
    {
        return EngineLoop.RunUntil(() => { Thread.Sleep(2); return condition(); }, frames);
    }

    void Press(Action button)
    {
        UIRoot.lastInputTime = -1f;
        EngineLoop.Run(40);
        button();
    }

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
        bob = new Friend(server.Port, "fb2;Bob", "fb1");
        Environment.SetEnvironmentVariable(SoccerFacebook.AccountSetting, "fb1;Ann;fb2");
        root.MainPage.LoginWithFacebookWithPrize();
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
        for (var i = 0; i < 2; i++) bob.Send(new req { type = req.type_enum.gift_action_request, gift_action_request_data = new gift_action { type = gift_action_type.ACCEPT_GIFT, gift_id = gift.gift_id } });
        Assert.Equal(1100, bob.WaitFor(req.type_enum.user_info_update).user_info_update_data[0].final_amount);
        Assert.Equal(new[] { gift_action_result.status_type.OK, gift_action_result.status_type.FAILED },
            Enumerable.Range(0, 2).Select(_ => bob.WaitFor(req.type_enum.gift_action_response).gift_action_response_data.status).ToArray());

        // Bob's gift waits in Ann's inbox until she accepts it.
        var coins = PlayerData.Instance.userData.softCurrency.Value;
        bob.Send(new req { type = req.type_enum.gift_action_request, gift_action_request_data = new gift_action { type = gift_action_type.SEND_GIFT, to_user_ids = { ann } } });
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
        Assert.Contains(SoccerFacebook.Instance.LoggedCalls, c => c.StartsWith("AppRequest"));
        Assert.False(PlayWithFriendsManager.Instance.IsAskingForPendingApprequests);

        // Ann challenges Bob to free kicks from the friends list; Bob takes it and both are in the match.
        Press(root.PlayWithFriendsPage.Signal_OnHomeRelease);
        Press(FriendsList().Single(r => r.leaderboardEntry.user_id == bob.Id).Signal_OnChallengeRelease);
        Assert.Equal("ChallengeTiersPage", UIManager.Instance.ActivePageName);
        Press(root.GetComponentInChildren<UIChallengeTiersPage>().GetActualTiers().Signal_OnPressed);
        var challenge = bob.WaitFor(req.type_enum.match_request).match_request_data;
        Assert.Equal((ann, GameManager.GameplayTypes.Penaltykick), (challenge.opponent_id, ConfigurationManager.Instance.tiersData[challenge.tier_id].gameplayType));
        bob.Send(new req { type = req.type_enum.ENTER_GAME_QUEUE_REQUEST, enter_game_queue_request_data = new enter_game_queue_request { tier_id = challenge.tier_id, opponent_id = ann, is_challenge = true } });
        Assert.Equal(ann, bob.WaitFor(req.type_enum.game_starting).game_starting_data.opponent_id);
        bob.Send(new req { type = req.type_enum.match_routine_ready });
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "IngamePage" && ServerConnection.Instance.CurrentState == ClientState.Playing, 900), "page " + UIManager.Instance.ActivePageName);
        Assert.Equal(bob.Id, TurnManager.Instance.OpponentId);
        Assert.NotNull(bob.WaitFor(req.type_enum.game_started));
    }

    [Fact]
    public void WithNoAccountSetTheSignInIsRefusedAndTheGameGoesOn()
    {
        root.MainPage.LoginWithFacebookWithPrize();
        Assert.True(Wait(() => UIRoot.InputsEnabled, 200));

        Assert.False(SoccerFacebook.Instance.IsLoggedIn);
        Assert.Equal(create_session.realm_enum.GUEST, PlayerData.Instance.loginData.realm);
        Assert.Equal(ClientState.Offgame, ServerConnection.Instance.CurrentState);
        Press(root.MainPage.userPanel.Signal_OnLeaderboardsClick);
        Assert.Same(root.leaderboardPopup.GetComponent<UIPopup>(), UIManager.Instance.FrontPopup);
    }

    /// <summary>A second player's client: signs in with its social token, names its social friends, and reads
    /// what the server sends it.</summary>
    sealed class Friend
    {
        static readonly GameDTO Model = new GameDTO();
        readonly TcpClient client;
        readonly SslStream stream;
        readonly List<req> received = new List<req>();
        public readonly string Id;

        public Friend(int port, string token, string friends)
        {
            client = new TcpClient("127.0.0.1", port);
            stream = new SslStream(client.GetStream(), false, (s, c, ch, e) => true);
            stream.AuthenticateAsClient("127.0.0.1");
            new Thread(Read) { IsBackground = true }.Start();
            Send(new req { type = req.type_enum.session_token_request, create_session_data = new create_session { realm = create_session.realm_enum.FACEBOOK, authentication_token = token } });
            Id = WaitFor(req.type_enum.session_state_data).session_state_data.user_id;
            Send(new req { type = req.type_enum.GET_FRIENDS_REQUEST, add_friend_data = friends });
        }

        public void Send(req message)
        {
            Model.SerializeWithLengthPrefix(stream, ClientSession.Wrap(message), typeof(envelope), PrefixStyle.Fixed32BigEndian, 0);
        }

        void Read()
        {
            try
            {
                while (true)
                {
                    var message = ClientSession.Open((envelope)Model.DeserializeWithLengthPrefix(stream, null, typeof(envelope), PrefixStyle.Fixed32BigEndian, 0));
                    lock (received) received.Add(message);
                }
            }
            catch (Exception) { }
        }

        /// <summary>Takes the first message of the type not taken yet, waiting (with the game's frames running) up to
        /// five seconds.</summary>
        public req WaitFor(req.type_enum type)
        {
            req found = null;
            Wait(() =>
            {
                lock (received) found = received.FirstOrDefault(m => m.type == type);
                return found != null;
            }, 2500);
            Assert.True(found != null, "no " + type);
            lock (received) received.Remove(found);
            return found;
        }

        public void Close()
        {
            client.Close();
        }
    }
}
