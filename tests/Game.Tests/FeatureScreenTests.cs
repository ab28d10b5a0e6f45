using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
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
    readonly UIRoot root;
    GameServer server;

    public FeatureScreenTests()
    {
        BootScene.Build(null, null);
        root = UIRoot.Instance;
        Assert.True(EngineLoop.RunUntil(() => ConfigurationManager.Instance != null && ConfigurationManager.Instance.dataReady, 300));
    }

    public void Dispose()
    {
        server?.Dispose();
    }

    /// <summary>Starts the game server stand-in, points the game's server at it (127.0.0.1) and logs in as the
    /// start does, until the player's data has come with the session.</summary>
    void LogIn(ServerSettings settings)
    {
        settings.Port = 0;
        server = new GameServer(settings);
        server.Start();
        ServerConnection.Instance.serverDataList[0].url = "127.0.0.1:" + server.Port;
        LoginManager.Instance.PreloaderLogin("test");
        Assert.True(Wait(() => PlayerData.Instance.dataPlayerReady));
    }

    static bool Wait(Func<bool> condition, int frames = 1500)
    {
        for (var i = 0; i < frames && !condition(); i++)
        {
            EngineLoop.Frame();
            Thread.Sleep(2);
        }
        return condition();
    }

    /// <summary>A prefab as the project holds it: its inspector fields of engine types point at parts of its own
    /// hierarchy, the inspector sets the rest.</summary>
    static T Prefab<T>(string name, Action<T> inspector = null) where T : Component
    {
        var go = EngineLoop.SceneObject(name, typeof(RectTransform));
        go.SetActive(false);
        var c = go.AddComponent<T>();
        Fill(c, go, 3);
        inspector?.Invoke(c);
        return c;
    }

    static void Fill(object target, GameObject owner, int depth)
    {
        for (var type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
        {
            foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                var t = f.FieldType;
                if (f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))) continue;
                if (t.IsValueType && t.IsSerializable && !t.IsPrimitive && !t.IsEnum && t.Assembly == target.GetType().Assembly && depth > 0)
                {
                    var boxed = f.GetValue(target);
                    Fill(boxed, owner, depth - 1);
                    f.SetValue(target, boxed);
                }
                if (f.GetValue(target) != null) continue;
                if (t == typeof(GameObject)) f.SetValue(target, Part(owner, f.Name));
                else if (typeof(Component).IsAssignableFrom(t) && t.Assembly == typeof(GameObject).Assembly && !t.IsAbstract)
                {
                    var part = Part(owner, f.Name);
                    f.SetValue(target, t == typeof(Transform) || t == typeof(RectTransform) ? part.GetComponent(t) : part.AddComponent(t));
                }
                else if (t == typeof(string)) f.SetValue(target, "");
                else if (t.IsArray) f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(target, Activator.CreateInstance(t));
                else if (depth > 0 && t.IsClass && t.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
                    && t.GetConstructor(Type.EmptyTypes) != null)
                {
                    var value = Activator.CreateInstance(t);
                    Fill(value, owner, depth - 1);
                    f.SetValue(target, value);
                }
            }
        }
    }

    static GameObject Part(GameObject owner, string name)
    {
        var go = EngineLoop.SceneObject(name, typeof(RectTransform));
        go.transform.SetParent(owner.transform, false);
        return go;
    }

    /// <summary>The shop page with the section and item prefabs the configuration names.</summary>
    UIShopScrollerPage Shop()
    {
        var shop = root.ShopScrollerPage;
        var section = Prefab<UIShopDefaultSection>("ShopDefaultSection");
        var item = Prefab<UIShopDefaultItem>("ShopItem");
        shop.ShopSectionsPrefabs = new List<UIScrollableArea> { section };
        shop.ShopItemsPrefabs = new List<UIShopPurchaseItem> { item };
        shop.deafultFallbackShopItem = item;
        UIShopScrollerPage.shopOpenedFromFooter = false;
        shop.gameObject.SetActive(true);
        shop.OnShow();
        Assert.True(EngineLoop.RunUntil(() => shop.shopScroller.IsBuilt, 30));
        return shop;
    }

    List<UIShopPurchaseItem> ShopItems(string section)
    {
        return root.ShopScrollerPage.shopScroller.GetArea(section).GetComponentsInChildren<UIShopPurchaseItem>(true).ToList();
    }

    [Fact]
    public void TheShopListsTheConfiguredItemsAndABagIsBoughtWithTheWallet()
    {
        LogIn(new ServerSettings());
        Shop();
        Assert.Equal(new[] { "coins_small", "coins_big" }, ShopItems("Coins").Select(i => i.CurrentData.id));
        var bags = ShopItems("Bags");
        Assert.Equal(new[] { "bag_common", "bag_premium" }, bags.Select(i => i.CurrentData.id));
        Assert.Equal("250", bags[0].transform.Find("tfProductPrice").GetComponent<Text>().text);

        UIOpenBagPage.hasBoughtBag = false;
        var cards = Manager<BallsManager>.Get().GetBallByQuantityId(6000);
        bags[0].Signal_OnBuyRelease();
        Assert.True(UIOpenBagPage.hasBoughtBag);
        Assert.Equal(BagData.BagCategory.common, UIShopPopup.SelectedBagCategory);
        Assert.True(Wait(() => cards.Quantity == 3));
        Assert.Equal(750UL, PlayerData.Instance.userData.softCurrency.Value);
    }

    [Fact]
    public void CoinsAreBoughtInTheStoreWhichLeavesAnUnpaidPurchaseWithoutCoins()
    {
        Shop();
        ShopItems("Coins")[0].Signal_OnBuyRelease();
        EngineLoop.Run(30);

        Assert.EndsWith("coins_small", Assert.Single(SoccerInApps.Instance.Store.Requests).fullProductId);
        Assert.Equal(0UL, PlayerData.Instance.userData.softCurrency.Value);
        Assert.Equal(0UL, PlayerData.Instance.userData.hardCurrency.Value);
    }

    [Fact]
    public void ABagTheWalletCannotPayIsRefusedAndTheShopScrollsToTheCurrency()
    {
        var shop = Shop();
        UIOpenBagPage.hasBoughtBag = false;
        PlayerData.Instance.AddSoftCurrency(249);
        shop.shopScroller.ScrollTo(500f);

        ShopItems("Bags")[0].Signal_OnBuyRelease();
        EngineLoop.Run(15);

        Assert.False(UIOpenBagPage.hasBoughtBag);
        Assert.Equal(0f, shop.shopScroller.ScrollPosition);
        Assert.Equal(249UL, PlayerData.Instance.userData.softCurrency.Value);
    }

    /// <summary>A card of the balls panel holding the player's ball.</summary>
    UIBallItem BallCard(BallObj ball)
    {
        var container = EngineLoop.SceneObject("BallItemContainer", typeof(RectTransform), typeof(CanvasGroup));
        var prefab = Prefab<UIBallItem>("BallItem", b =>
        {
            var enter = Part(b.upgradeButton.gameObject, "enter_anim");
            enter.AddComponent<CanvasGroup>();
            enter.AddComponent<Animation>();
        });
        var card = UnityEngine.Object.Instantiate(prefab, container.transform, false);
        card.gameObject.SetActive(true);
        card.ballObj = ball;
        return card;
    }

    [Fact]
    public void ABallUpgradeIsPaidAtItsLevelsCostWhenTheServerConfirmsIt()
    {
        // The player holds the classic ball at level 2, with the cards for level 3, and 1000 coins.
        LogIn(new ServerSettings { StartingProducts = { { 5000, 2 }, { 6000, 5 } } });
        var card = BallCard(Manager<BallsManager>.Get().GetBall(5000));
        var ball = card.ballObj;
        Assert.Equal(2, ball.Level);
        Assert.Equal(CostData.CurrencyType.SoftCurrency, ball.CostType);
        Assert.Equal(100, ball.UpgradeCost);

        card.Signal_OnBallUpgradeRelease();
        Assert.Equal(2, ball.Level);
        Assert.True(Wait(() => ball.Level == 3));
        Assert.Equal(900UL, PlayerData.Instance.userData.softCurrency.Value);
    }

    [Fact]
    public void ABallUpgradeTheWalletCannotPayIsRefusedAndOpensTheShop()
    {
        PlayerData.Instance.initializeForOffline();
        var ball = Manager<BallsManager>.Get().GetBall(5000);
        Manager<BallsManager>.Get().UpdateBallQuantity(ball.ID, 1, ball.getQuantityForTheNextLevel(0));
        var card = BallCard(ball);
        PlayerData.Instance.AddSoftCurrency(card.ballObj.UpgradeCost - 1);
        card.Signal_OnBallUpgradeRelease();

        Assert.Equal("ShopScrollerPage", UIManager.Instance.FrontPopup.name);
        Assert.Equal(1, card.ballObj.Level);
        Assert.Equal((ulong)card.ballObj.UpgradeCost - 1, PlayerData.Instance.userData.softCurrency.Value);
    }

    [Fact]
    public void TheLeaderboardOpensFromTheUserPanelAndShowsTheEntriesTheServerSends()
    {
        LogIn(new ServerSettings());
        UIRoot.InputsEnabled = true;
        UIManager.Instance.GoToPage("MainPage");
        EngineLoop.Run(5);
        UIRoot.lastInputTime = -1f;
        var popup = root.leaderboardPopup;

        root.MainPage.userPanel.Signal_OnLeaderboardsClick();
        Assert.Same(popup.GetComponent<UIPopup>(), UIManager.Instance.FrontPopup);
        Assert.True(Wait(() => popup.ShownEntries == 1));
        var row = popup.itemsContainer.GetComponentsInChildren<UILeaderboardItem>().Single();
        Assert.Equal(PlayerData.Instance.userData.user_name, row.tfUserName.text);
    }

    [Fact]
    public void TheGiftsInboxListsTheGiftsHeldAndAnAcceptedOneLeavesIt()
    {
        var gifts = GiftingManager.Instance;
        gifts.OnAcceptAll();
        gifts.AddGift(new GiftToken { giftType = GiftToken.GiftType.GIFT_TYPE_GIFT, giftId = "g1", displayName = "Ann", amount = 100, isFake = true });
        gifts.AddGift(new GiftToken { giftType = GiftToken.GiftType.GIFT_TYPE_REQUEST, giftId = "r1", displayName = "Bob", amount = 50, isFake = true });
        UIManager.Instance.GoToPage("MainPage");
        EngineLoop.Run(2);
        UIPlayWithFriendsPage.requestedSection = UIPlayWithFriendsPage.Sections.playSection;
        UIManager.Instance.GoToPage("PlayWithFriendsPage");
        var inbox = root.PlayWithFriendsPage.giftSection.GetComponentInChildren<UIPlayWithFriendsInboxSection>(true);

        root.PlayWithFriendsPage.Signal_OnGiftSectionRelease();
        EngineLoop.Run(5);
        var rows = inbox.GetComponentsInChildren<UIGiftRequestItem>().Where(r => r.Token != null).ToList();
        Assert.Equal(new[] { "Ann", "Bob" }, rows.Select(r => r.tfName.text));
        Assert.False(root.PlayWithFriendsPage.IsBlocked);

        rows[0].Signal_OnAcceptRelease();
        Assert.True(EngineLoop.RunUntil(() => !rows[0].gameObject.activeSelf, 60));
        Assert.Equal(new[] { "r1" }, gifts.GetGifts().Keys.Concat(gifts.GetGiftRequests().Keys));
        Assert.True(rows[1].gameObject.activeSelf);
        root.PlayWithFriendsPage.Signal_OnPlaySectionRelease();
    }

    [Fact]
    public void TheLanguagePanelSwitchesTheTexts()
    {
        var panel = root.languagePanel.GetComponent<UILanguagePanel>();
        panel.LanguageItemPrefab = Prefab<UILanguageItem>("LanguageItem").gameObject;
        LocalizationManager.Instance.ChangeLanguage("en");
        Assert.Equal("Menu shop", LocalizationManager.Instance.GetLocaleString("menu_shop"));

        root.ShowLanguagePanel();
        Assert.Equal(new[] { "system", "en", "es" }, panel.languageItems.Select(i => i.langId));
        panel.languageItems.Single(i => i.langId == "es").Signal_OnClick();
        panel.Signal_OnConfirmRelease();

        Assert.Equal("[es] Menu shop", LocalizationManager.Instance.GetLocaleString("menu_shop"));
    }
}
