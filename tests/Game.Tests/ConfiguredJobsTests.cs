using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using AssetBundles2;
using ConfigHost;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>The jobs the configuration's sections drive, from the start with the configuration host's bundles and the game
/// server stand-in: the career, the stadium, career snap and special event downloads, the stadium's dressing, the bot's
/// chat and the official kit in the shop.</summary>
public class ConfiguredJobsTests : EngineTest, IDisposable
{
    static readonly string[][] Bundles = { new[] { "Linux_stadiums", "stadiums_base" }, new[] { "Linux_career_snaps", "career_snaps_base" }, new[] { "Linux_se", "se_base" } };
    readonly GameServer server;
    readonly ConfigHostServer host;
    readonly MatchScene scene;

    public ConfiguredJobsTests()
    {
        GameManager.ForceBotEnabled = false;
        GameManager.BotEnabled = false;
        server = new GameServer(new ServerSettings { Port = 0, BotWaitSeconds = 0.2f });
        server.Start();
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        host = new ConfigHostServer(Path.GetFullPath(Path.Combine(BootScene.ResourcesFolder, "..", "..", "stubs", "ConfigHost", "content")), port);
        host.Start();
        AssetBundleDownloadsManager.PauseAssetBundles();
        scene = new MatchScene("127.0.0.1:" + server.Port, host.Url);
        LoginManager.Instance.PreloaderLogin("start");
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "MainPage", 3000));
        AssetBundleDownloadsManager.ResumeAssetBundles();
    }

    public void Dispose()
    {
        GameManager.isInCareerMode = false;
        ServerConnection.Instance.DisconnectFromServer();
        string error;
        foreach (var bundle in Bundles)
        {
            var loaded = AssetBundleManager2.GetLoadedAssetBundle(bundle[0], bundle[1], out error);
            if (loaded != null) loaded.Unload(true);
            AssetBundleManager2.AbortAssetBundleDownload(bundle[0], bundle[1]);
        }
        foreach (var manifest in Manifests) AssetBundleManager2.SetAssetBundleManifest(manifest, null);
        EngineLoop.Reset();
        host.Dispose();
        server.Dispose();
    }

    static void Step()
    {
        EngineLoop.Frame();
        Thread.Sleep(2);
    }

    static bool Wait(Func<bool> condition, int frames)
    {
        return EngineLoop.RunUntil(() => { Thread.Sleep(2); return condition(); }, frames);
    }

    /// <summary>The career map lists its chapters and stages; a stage card opened from the map is played as its mini
    /// game until its clock ends, a shot at the crossbar scores a hit and one into the box stack each box it knocks
    /// down, the reward page records the stars the score is worth, and with no life left playing again offers the refill;
    /// a later login gives the stars back.</summary>
    [Theory]
    [InlineData(1, Soccer.GameplayManager.MiniGameType.Crossbar, 540f, 1, 2)]
    [InlineData(2, Soccer.GameplayManager.MiniGameType.BoxTakedown, 150f, 6, 3)]
    public void StagePressedOnTheMapIsPlayedAsItsMiniGameToItsStars(int stageId, Soccer.GameplayManager.MiniGameType type, float swipe, int score, int stars)
    {
        var root = UIRoot.Instance;
        root.MainPage.PlayCareerClick();
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "Career3DPage", 300));
        var career = CareerManager.Instance;
        Assert.Equal(0, root.Career3DPage.VisualizedChapterId);
        Assert.Equal(new[] { 2, 2 }, new[] { 0, 1 }.Select(c => career.GetChapterData(c).stages.Count));

        root.Career3DPage.Signal_OnStageRelease(stageId);
        var stage = career.GetStageData(stageId);
        var panel = root.careerTierPanel.GetComponent<UICareerTierPanel>();
        Assert.Same(stage, panel.Stage);
        Assert.True(Wait(() => CareerSnapsDownloadsManager.Get().GetIsRequestInCache("career_snaps_base"), 600));
        panel.tierItem.Signal_OnPressed();
        Assert.Equal("IngamePage", UIManager.Instance.ActivePageName);
        Assert.Equal(type, scene.Data.miniGameType);
        Assert.True(type == Soccer.GameplayManager.MiniGameType.Crossbar ? CrossbarChallengeManager.Get().ChallengeOngoing() : BoxTakedownChallengeManager.Get().ChallengeOngoing());

        // The stage's clock runs out; finishing it is worth its first star, and each scored point reaches the next.
        if (swipe > 0f)
        {
            Assert.True(Wait(() => scene.Data.playerInputs.inputsEnabled, 300));
            scene.Swipe(0f, swipe);
        }
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "RewardPage", 12000), "page " + UIManager.Instance.ActivePageName);
        Assert.Equal(score, (int)GameManager.Instance.PlayerHits);
        Assert.Equal(stars, stage.starsWon);
        Assert.Equal(stars, stage.stars);
        Assert.Equal(stars, career.GetChapterData(0).stars);
        // The server takes the stage's fee and pays its prize once: the game's wallet and the next login's agree.
        var coins = 1000UL - (ulong)stage.entryFee + (ulong)stage.winPrize;
        Assert.True(Wait(() => PlayerData.Instance.userData.softCurrency.Value == coins, 300), "coins " + PlayerData.Instance.userData.softCurrency.Value);
        var next = new Opponent(server.Port, PlayerData.Instance.loginData.authentication_token);
        Assert.True(Wait(() => next.State != null, 300));
        Assert.Equal(coins, next.State.user_coins);

        career.Health = 0;
        root.RewardPage.Signal_OnPlayAgainRelease();
        Assert.True(root.careerRefillPanel.activeSelf);

        // A later start's map holds no stars until its login's career status gives them back.
        stage.stars = career.GetChapterData(0).stars = 0;
        LoginManager.Instance.PreloaderLogin("again");
        Assert.True(Wait(() => stage.stars == stars && career.GetChapterData(0).stars == stars, 300), "stars " + stage.stars);
    }

    /// <summary>The bundles download once the configuration names them; a free-kick bot match is played on its tier's
    /// stadium, dressed from the stadium bundle, and on the reward page the bot answers the player's chat phrase.</summary>
    [Fact]
    public void BotMatchOnItsDressedStadiumEndsWithTheBotAnsweringAChatPhrase()
    {
        Assert.True(Wait(() => TiersAndStadiumsDownloadsManager.Get().GetIsRequestInRam("stadiums_base")
            && SpecialEventsDownloadsManager.Get().GetIsRequestInCache("se_base"), 900));
        var root = UIRoot.Instance;
        root.MainPage.startPageMenu.Signal_OnFreeKicksRelease();
        Assert.True(Wait(() => root.TiersPage.tiersScroller.Items.Count > 0, 300));
        var tier = ConfigurationManager.Instance.tiersData[GameManager.Instance.CurrentTierId];
        tier.pointsToWin = 2;
        root.TiersPage.GetActualTiers().Signal_OnPressed();
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "IngamePage", 3000), "page " + UIManager.Instance.ActivePageName);

        var stadium = StageGraphicManager.Instance.LoadedStage;
        Assert.True(Wait(() => StadiumPersonalization.Get().currentStadiumNumber == tier.stadiumId, 100));
        Assert.Equal("flag_" + tier.stadiumId, stadium.transform.Find("Flag").GetComponent<Renderer>().material.mainTexture.name);
        Assert.Equal(StadiumPersonalization.Get().GetStadiumConfiguration(tier.stadiumId).tintGroups[0].tint1,
            stadium.transform.Find("seats").GetComponent<Renderer>().material.GetColor("_Color1"));

        var data = scene.Data;
        for (var frame = 0; frame < 9000 && UIManager.Instance.ActivePageName != "RewardPage"; frame++)
        {
            if (data.playerInputs.inputsEnabled) scene.Swipe(40f * (frame % 3 - 1), 330f);
            else Step();
        }
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "RewardPage", 600), "page " + UIManager.Instance.ActivePageName + " ended " + ServerConnection.Instance.IsMatchEnded + " " + root.IngamePage.PlayerHits + "-" + root.IngamePage.OpponentHits);
        var chat = root.RewardPage.chatMenu;
        chat.Signal_OnChatRelease((int)ChatManager.ChatIDs.chat_fk_1);
        Assert.True(Wait(() => chat.opponentBalloon.gameObject.activeSelf, 600));
        var botPhrases = new[] { BotChatAI.wonEmoticons, BotChatAI.wonPhrasesFK, BotChatAI.loseEmoticons, BotChatAI.losePhrasesFK }.SelectMany(p => p);
        Assert.Contains((int)chat.LastShownChat, botPhrases);
        Assert.Equal(LocalizationManager.Instance.GetLocaleString(chat.LastShownChat.ToString()), chat.opponentBalloon.text);
    }

    /// <summary>The shop shows the common bag at the hosted configuration's price, which the server (reading the
    /// configuration the host serves) charges; with fewer coins than that the bag is refused.</summary>
    [Fact]
    public void ABagCostsWhatTheShopShowsForTheHostedConfiguration()
    {
        server.Lobby.Settings.ReadConfiguration(ServerSettings.HostContent());
        var shop = UIRoot.Instance.ShopScrollerPage;
        // A bought bag opens on the open-bag page; the shop is opened again from the footer for the next.
        Func<UIShopPurchaseItem> bag = () =>
        {
            if (UIManager.Instance.ActivePageName == "OpenBagPage") UIRoot.Instance.OpenBagMenu.Signal_OnBackRelease();
            if (!shop.gameObject.activeInHierarchy) FooterManager.Instance.Footer.Signal_OnShopButtonRelease();
            Assert.True(Wait(() => shop.shopScroller.GetArea("Bags") != null && shop.shopScroller.GetArea("Bags").GetComponentsInChildren<UIShopPurchaseItem>().Length > 0, 300));
            return shop.shopScroller.GetArea("Bags").GetComponentsInChildren<UIShopPurchaseItem>()[0];
        };
        Assert.Equal("bag_common", bag().CurrentData.id);
        var price = int.Parse(bag().transform.Find("tfProductPrice").GetComponent<UnityEngine.UI.Text>().text);

        // Bought until the wallet holds less than the price; the next is refused.
        for (var bought = 1; bought <= 1000 / price; bought++)
        {
            bag().Signal_OnBuyRelease();
            Assert.True(Wait(() => PlayerData.Instance.userData.softCurrency.Value == 1000UL - (ulong)(bought * price), 300), "coins " + PlayerData.Instance.userData.softCurrency.Value);
            Assert.True(Wait(() => UIManager.Instance.ActivePageName == "OpenBagPage", 300));
        }
        UIOpenBagPage.hasBoughtBag = false;
        bag().Signal_OnBuyRelease();
        Wait(() => false, 100);
        Assert.False(UIOpenBagPage.hasBoughtBag);
        Assert.Equal(1000UL % (ulong)price, PlayerData.Instance.userData.softCurrency.Value);
        var next = new Opponent(server.Port, PlayerData.Instance.loginData.authentication_token);
        Assert.True(Wait(() => next.State != null, 300));
        Assert.Equal(PlayerData.Instance.userData.softCurrency.Value, next.State.user_coins);
    }

    /// <summary>The footer's kit button opens the shop on its kits section, which shows the configured kit's product; putting
    /// on one of the kit's items puts on the whole kit.</summary>
    [Fact]
    public void OfficialKitShowsInTheShopAndGoesOnWhole()
    {
        var kit = OfficialKitsManager.Get().GetOfficialKitDescription(1);
        FooterManager.Instance.Footer.Signal_OnShopButtonReleaseOfficialKit(kit.id);
        var shop = UIRoot.Instance.ShopScrollerPage;
        Assert.True(Wait(() => shop.gameObject.activeInHierarchy && shop.shopScroller.GetArea("Kits") != null, 900), "kits section");
        var kitsSection = shop.shopScroller.GetArea("Kits");
        Assert.True(Wait(() => kitsSection.GetComponentsInChildren<UIShopDefaultItem>(true).Length > 0, 900), "kit item");
        Assert.Equal(kit.purchaseId, kitsSection.GetComponentsInChildren<UIShopDefaultItem>(true).Single().CurrentData.id);

        var items = CharacterCustomizationManager.Get().GetCustomizationItemsOfOfficialKit(kit.hash).Select(i => i.id).ToArray();
        Assert.Equal(kit.itemIds, items);
        Assert.True(Wait(() => CustomizationDownloadsManager.Get().BundleCacheReady() && CharacterCustomizationManager.Get().GetCustomizationItem(items[0]).modelInCache, 900), "kit model");
        CharacterCustomizationManager.Get().RequestLoadPackages(new System.Collections.Generic.List<string> { "customization_base" });
        Assert.True(Wait(() => CustomizationDownloadsManager.Get().GetIsRequestInRam("customization_base"), 300), "kit bundle");
        Assert.True(soccer.PlayerCustomizationDataManager.Get().Equip(soccer.PlayerCustomizationData.DataSlot.STRIKER, items[0]), "kit equipped");
        var striker = soccer.PlayerCustomizationDataManager.Get().GetCustomizationHandlerForSlot(soccer.PlayerCustomizationData.DataSlot.STRIKER);
        Assert.Subset(new System.Collections.Generic.HashSet<int>(striker.GetEquippedItems()), new System.Collections.Generic.HashSet<int>(items));
    }
}
