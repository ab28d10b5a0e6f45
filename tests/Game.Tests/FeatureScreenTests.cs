using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GameServerStandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The feature screens (shop, balls, language, special events …) driven through their own button handlers,
/// on the boot scene's managers and the UI objects the screens' scene holds.
/// </summary>
public partial class FeatureScreenTests : EngineTest, IDisposable
{
    /// <summary>
    /// The UIRoot singleton after BootScene.Build; the tests reach every page and panel through it.
    /// </summary>
    readonly UIRoot root;
    /// <summary>
    /// Set only by LogIn, so it stays null in tests that never log in.
    /// </summary>
    GameServer server;

    /// <summary>
    /// xUnit makes a new instance for each test, so every test rebuilds the boot scene here and
    /// gets its own Dispose.
    /// </summary>
    public FeatureScreenTests()
    {
        BootScene.Build(null, null);
        root = UIRoot.Instance;
        // The null check comes first because Instance may not exist yet. The assertion fails the
        // test outright if the configuration is not ready within 300 frames.
        Assert.True(EngineLoop.RunUntil(() => ConfigurationManager.Instance != null && ConfigurationManager.Instance.dataReady, 300));
    }

    public void Dispose()
    {
        // The null-conditional covers tests such as the bag refusal, gifts and language tests,
        // which never call LogIn.
        server?.Dispose();
    }

    /// <summary>Starts the game server stand-in, points the game's server at it (127.0.0.1) and logs in as the
    /// start does, until the player's data has come with the session.</summary>
    void LogIn(ServerSettings settings)
    {
        settings.Port = 0;
        server = new GameServer(settings);
        server.Start();
        // Only the first server entry is redirected.
        ServerConnection.Instance.serverDataList[0].url = "127.0.0.1:" + server.Port;
        // Waits up to Wait's default 1500 frames for dataPlayerReady before the caller goes on.
        LoginManager.Instance.PreloaderLogin("test");
        Assert.True(Wait(() => PlayerData.Instance.dataPlayerReady));
    }

    /// <summary>Waits for the main page the login ends on once the downloads the stand-in cannot serve time out,
    /// with the player's equipment (the server's copy) put on.</summary>
    static void WaitForMainPage()
    {
        // FrameTime is static, so the old value is kept and restored in finally even when the
        // assertion throws; otherwise later tests would run at 0.25.
        var frameTime = EngineLoop.FrameTime;
        EngineLoop.FrameTime = 0.25f;
        try
        {
            Assert.True(Wait(() => UIManager.Instance.ActivePageName == "MainPage" && Manager<BallsManager>.Get().CurrentBall != null));
        }
        finally
        {
            EngineLoop.FrameTime = frameTime;
        }
    }

    /// <summary>
    /// Checks the condition before each frame and once more after the loop, so a condition that
    /// turns true on the last frame still counts. With frames 0, no frame runs and only the final
    /// check happens. Wait(() =&gt; false, n) always returns false after n frames, which the tests
    /// use as a fixed pause.
    /// </summary>
    static bool Wait(Func<bool> condition, int frames = 1500)
    {
        for (var i = 0; i < frames && !condition(); i++)
        {
            EngineLoop.Frame();
            // Gives real time between frames for work done outside the loop, such as replies over
            // the local socket; 1500 frames sleep at least 3 seconds.
            Thread.Sleep(2);
        }
        return condition();
    }

    /// <summary>The shop as the main page's footer opens it, built with the sections the configuration lists.</summary>
    UIShopScrollerPage Shop()
    {
        // Resets input gating so the footer press below is accepted even after earlier presses in
        // the same test.
        UIRoot.InputsEnabled = true;
        UIRoot.lastInputTime = -1f;
        UIManager.Instance.GoToPage("MainPage");
        // A few frames let the main page settle before its footer is pressed.
        EngineLoop.Run(5);
        FooterManager.Instance.Footer.Signal_OnShopButtonRelease();
        var shop = root.ShopScrollerPage;
        Assert.Same(shop.GetComponent<UIPopup>(), UIManager.Instance.FrontPopup);
        // The scroller builds over frames. The tests then read three of the four areas, Coins,
        // Bags and Deals, by name.
        Assert.True(EngineLoop.RunUntil(() => shop.shopScroller.IsBuilt, 60));
        Assert.Equal(4, shop.shopScroller.AreaCount);
        return shop;
    }

    /// <summary>
    /// GetComponentsInChildren without true skips inactive items; hierarchy order is kept, and the
    /// tests compare ids in that order.
    /// </summary>
    List<T> ShopItems<T>(string section) where T : UIShopPurchaseItem
    {
        return root.ShopScrollerPage.shopScroller.GetArea(section).GetComponentsInChildren<T>().ToList();
    }

    [Fact]
    public void TheShopListsTheConfiguredItemsAndABagIsBoughtWithTheWallet()
    {
        LogIn(new ServerSettings());
        Shop();
        Assert.Equal(new[] { "coins_small", "coins_big" }, ShopItems<UIShopPurchaseItem>("Coins").Select(i => i.CurrentData.id));
        var bags = ShopItems<UIShopPurchaseItem>("Bags");
        Assert.Equal(new[] { "bag_common", "bag_premium" }, bags.Select(i => i.CurrentData.id));
        Assert.Equal("250", bags[0].transform.Find("tfProductPrice").GetComponent<Text>().text);

        // The flag is static and outlives the test, so it is cleared before the buy it is meant to
        // detect.
        UIOpenBagPage.hasBoughtBag = false;
        // The card record is taken before the buy so its quantity can be watched rising to 3.
        var cards = Manager<BallsManager>.Get().GetBallByQuantityId(6000);
        bags[0].Signal_OnBuyRelease();
        Assert.True(UIOpenBagPage.hasBoughtBag);
        Assert.Equal(BagData.BagCategory.common, UIShopPopup.SelectedBagCategory);
        Assert.True(Wait(() => cards.Quantity == 3));
        // The common bag is priced at 250, so the 1000 coins drop to 750.
        Assert.Equal(750UL, PlayerData.Instance.userData.softCurrency.Value);
    }

    [Fact]
    public void CoinsAreBoughtInTheStoreWhichLeavesAnUnpaidPurchaseWithoutCoinsAndTheFooterLeadsOnToCustomize()
    {
        LogIn(new ServerSettings());
        WaitForMainPage();
        Shop();
        ShopItems<UIShopPurchaseItem>("Coins")[0].Signal_OnBuyRelease();
        // After 30 frames exactly one store request exists, and both currencies are still at their
        // start of 1000 coins and 10 cash.
        EngineLoop.Run(30);

        Assert.EndsWith("coins_small", Assert.Single(SoccerInApps.Instance.Store.Requests).fullProductId);
        Assert.Equal(1000UL, PlayerData.Instance.userData.softCurrency.Value);
        Assert.Equal(10UL, PlayerData.Instance.userData.hardCurrency.Value);

        FooterManager.Instance.Footer.Signal_OnCustomizeButtonRelease();
        Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.ActivePageName == "HubPage" && UIManager.Instance.FrontPopup == null, 60));
    }

    [Fact]
    public void TheShopShowsTheDealWhichIsBoughtWithEitherCurrencyAndRefusedWhenTheWalletIsShort()
    {
        LogIn(new ServerSettings());
        // The shop is opened only once the deal manager holds its single card; otherwise the Deals
        // area could be empty.
        Assert.True(Wait(() => Manager<DealsManager>.Get().GetThisDealNumberOfCards() == 1));
        Shop();
        var card = ShopItems<UIShopBallItem>("Deals").Single();
        var wallet = PlayerData.Instance;
        Assert.Equal(5006, card.Ball.ID);
        Assert.Equal("150", card.tfPrice.text);

        // First buy: 150 coins, 1000 becomes 850 and the card count goes 0 to 3. The card then
        // switches to cash, and the second buy takes 10 cash to 5 and the count to 6.
        card.Signal_OnBuyRelease();
        Assert.True(Wait(() => card.Ball.Quantity == 3));
        Assert.Equal(850UL, wallet.userData.softCurrency.Value);
        Assert.Equal("cash", card.Currency);
        card.Signal_OnBuyRelease();
        Assert.True(Wait(() => card.Ball.Quantity == 6));
        Assert.Equal(5UL, wallet.userData.hardCurrency.Value);

        // The last buy costs 900 coins and the wallet holds 850: the card refuses it and nothing is sent.
        Assert.Equal("900", card.tfPrice.text);
        card.Signal_OnBuyRelease();
        // A pause so that a purchase wrongly sent would have time to show in the wallet before the
        // checks.
        Wait(() => false, 100);
        Assert.Equal(850UL, wallet.userData.softCurrency.Value);
        Assert.Equal(6, card.Ball.Quantity);
        Assert.Equal(1, Manager<DealsManager>.Get().GetThisDealCard(0).GetRemaining());
    }

    [Fact]
    public void ABagTheWalletCannotPayIsRefusedAndTheShopScrollsToTheCurrency()
    {
        // No login here. The asserted 249 after AddSoftCurrency shows a wallet that started empty,
        // one coin short of the 250 bag.
        var shop = Shop();
        UIOpenBagPage.hasBoughtBag = false;
        PlayerData.Instance.AddSoftCurrency(249);
        // Scrolled away first so the later return to position 0 proves the refusal scrolled the
        // shop.
        shop.shopScroller.ScrollTo(500f);

        ShopItems<UIShopPurchaseItem>("Bags")[0].Signal_OnBuyRelease();
        EngineLoop.Run(15);

        Assert.False(UIOpenBagPage.hasBoughtBag);
        Assert.Equal(0f, shop.shopScroller.ScrollPosition);
        Assert.Equal(249UL, PlayerData.Instance.userData.softCurrency.Value);
    }

    [Fact]
    public void TheBallsPanelListsBothBallsEquipsOneAndPaysAnUpgradeOrRefusesOneTheWalletCannotPay()
    {
        // The player holds both balls at level 2 with the cards for level 3, 1000 coins and 10 cash.
        LogIn(new ServerSettings { StartingProducts = { { 5000, 2 }, { 6000, 5 }, { 5006, 2 }, { 6006, 5 } } });
        WaitForMainPage();
        UIRoot.InputsEnabled = true;
        UIRoot.lastInputTime = -1f;
        FooterManager.Instance.Footer.Signal_OnCustomizeButtonRelease();
        Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.ActivePageName == "HubPage", 30));
        root.HubPage.Signal_OnBallsRelease();
        var cards = root.ballsPanel.GetComponent<UIBallsPanel>().newScroller.Items;
        Assert.True(EngineLoop.RunUntil(() => cards.Count(c => c.gameObject.activeSelf) == 2, 60));
        var classic = cards.Single(c => c.ballObj.ID == 5000);
        var flame = cards.Single(c => c.ballObj.ID == 5006);

        flame.Signal_OnEquipRelease();
        Assert.Same(flame.ballObj, Manager<BallsManager>.Get().CurrentBall);
        Assert.Equal(5006, Manager<BallsCustomizationDataManager>.Get().GetPlayerEquippedBall());

        Assert.Equal(100, classic.ballObj.UpgradeCost);
        // With the bar's counting off (as the match-making page leaves it), the coins paid count down.
        Manager<CurrencyBarManager>.Get().SetLerpingActiveForBoth(false);
        // Collects every text the bar shows frame by frame. More than two distinct values shows a
        // count-down rather than a jump from 1000 to 900.
        var coinsShown = new HashSet<string>();
        var bar = Manager<CurrencyBarManager>.Get().CurrencyBar;
        classic.Signal_OnBallUpgradeRelease();
        // Right after the press the level is still 2; the upgrade lands on later frames, which the
        // wait below covers.
        Assert.Equal(2, classic.ballObj.Level);
        Assert.True(Wait(() => { coinsShown.Add(bar.tfSoftCurrency.text); return classic.ballObj.Level == 3 && bar.tfSoftCurrency.text == "900"; }));
        Assert.True(coinsShown.Count > 2, string.Join(", ", coinsShown));
        Assert.Equal(900UL, PlayerData.Instance.userData.softCurrency.Value);

        // The flame ball's next level costs 300 cash: refused, and the shop opens.
        Assert.Equal(CostData.CurrencyType.HardCurrency, flame.ballObj.CostType);
        flame.Signal_OnBallUpgradeRelease();
        Assert.Equal("ShopScrollerPage", UIManager.Instance.FrontPopup.name);
        // The pause gives a wrongly paid upgrade time to show before the level and the 10 cash are
        // checked.
        Wait(() => false, 50);
        Assert.Equal(2, flame.ballObj.Level);
        Assert.Equal(10UL, PlayerData.Instance.userData.hardCurrency.Value);
    }

    /// <summary>The deal's card in the shop and the balls panel show the balls' names from the texts.</summary>
    [Fact]
    public void TheDealCardAndTheBallsPanelShowTheBallsNames()
    {
        LogIn(new ServerSettings { StartingProducts = { { 5000, 1 }, { 5006, 1 } } });
        WaitForMainPage();
        Assert.True(Wait(() => Manager<DealsManager>.Get().GetThisDealNumberOfCards() == 1));
        Shop();
        Assert.Equal("Flame", ShopItems<UIShopBallItem>("Deals").Single().tfName.text);

        FooterManager.Instance.Footer.Signal_OnCustomizeButtonRelease();
        Assert.True(EngineLoop.RunUntil(() => UIManager.Instance.ActivePageName == "HubPage" && UIManager.Instance.FrontPopup == null, 60));
        root.HubPage.Signal_OnBallsRelease();
        var cards = root.ballsPanel.GetComponent<UIBallsPanel>().newScroller.Items;
        Assert.True(EngineLoop.RunUntil(() => cards.Count(c => c.gameObject.activeSelf) == 2, 60));
        // Ordered by ID, 5000 then 5006, so the names compare in a fixed order whatever order the
        // scroller uses.
        Assert.Equal(new[] { "Classic", "Flame" }, cards.Where(c => c.gameObject.activeSelf).OrderBy(c => c.ballObj.ID).Select(c => c.tfName.text));
    }

    [Fact]
    public void TheLeaderboardOpensFromTheUserPanelAndShowsTheEntriesTheServerSends()
    {
        LogIn(new ServerSettings());
        UIRoot.InputsEnabled = true;
        UIManager.Instance.GoToPage("MainPage");
        EngineLoop.Run(5);
        // Clears the input timestamp left by page navigation so the leaderboard click is accepted.
        UIRoot.lastInputTime = -1f;
        var popup = root.leaderboardPopup;

        root.MainPage.userPanel.Signal_OnLeaderboardsClick();
        Assert.Same(popup.GetComponent<UIPopup>(), UIManager.Instance.FrontPopup);
        Assert.True(Wait(() => popup.ShownEntries == 1));
        var row = popup.itemsContainer.GetComponentsInChildren<UILeaderboardItem>().Single();
        Assert.Equal(PlayerData.Instance.userData.user_name, row.tfUserName.text);
        // The one row is the player's own and shows the first rank sprite.
        Assert.Same(popup.itemPrefab.ranksSprites[0], row.importantRankImage.sprite);
    }

    [Fact]
    public void TheGiftsInboxListsTheGiftsHeldAndAnAcceptedOneLeavesIt()
    {
        var gifts = GiftingManager.Instance;
        // Accepting everything first clears gifts held from earlier tests, since the manager is a
        // singleton.
        gifts.OnAcceptAll();
        gifts.AddGift(new GiftToken { giftType = GiftToken.GiftType.GIFT_TYPE_GIFT, giftId = "g1", displayName = "Ann", amount = 100, isFake = true });
        gifts.AddGift(new GiftToken { giftType = GiftToken.GiftType.GIFT_TYPE_REQUEST, giftId = "r1", displayName = "Bob", amount = 50, isFake = true });
        UIManager.Instance.GoToPage("MainPage");
        EngineLoop.Run(2);
        // Set before GoToPage so the page opens on the play section; the gift section is then
        // opened by its own button.
        UIPlayWithFriendsPage.requestedSection = UIPlayWithFriendsPage.Sections.playSection;
        UIManager.Instance.GoToPage("PlayWithFriendsPage");
        var inbox = root.PlayWithFriendsPage.giftSection.GetComponentInChildren<UIPlayWithFriendsInboxSection>(true);

        root.PlayWithFriendsPage.Signal_OnGiftSectionRelease();
        EngineLoop.Run(5);
        // Rows without a token are skipped, leaving only the rows bound to the two added gifts.
        var rows = inbox.GetComponentsInChildren<UIGiftRequestItem>().Where(r => r.Token != null).ToList();
        Assert.Equal(new[] { "Ann", "Bob" }, rows.Select(r => r.tfName.text));
        Assert.False(root.PlayWithFriendsPage.IsBlocked);

        rows[0].Signal_OnAcceptRelease();
        Assert.True(EngineLoop.RunUntil(() => !rows[0].gameObject.activeSelf, 60));
        // After accepting g1 only r1 remains, across gifts and requests together.
        Assert.Equal(new[] { "r1" }, gifts.GetGifts().Keys.Concat(gifts.GetGiftRequests().Keys));
        Assert.True(rows[1].gameObject.activeSelf);
        // Leaves the page on its play section.
        root.PlayWithFriendsPage.Signal_OnPlaySectionRelease();
    }

    [Fact]
    public void TheLanguagePanelSwitchesTheTexts()
    {
        var panel = root.languagePanel.GetComponent<UILanguagePanel>();
        // English is forced first, so the switch to Spanish is seen from a known starting
        // language.
        LocalizationManager.Instance.ChangeLanguage("en");
        Assert.Equal("Shop", LocalizationManager.Instance.GetLocaleString("menu_shop"));

        root.ShowLanguagePanel();
        Assert.Equal(new[] { "system", "en", "es" }, panel.languageItems.Select(i => i.langId));
        panel.languageItems.Single(i => i.langId == "es").Signal_OnClick();
        panel.Signal_OnConfirmRelease();

        Assert.Equal("Tienda", LocalizationManager.Instance.GetLocaleString("menu_shop"));
    }
}
