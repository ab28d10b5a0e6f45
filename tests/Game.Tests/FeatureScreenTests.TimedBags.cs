/*
 * Covers bags won in bot free kick matches. Each win fills a bags slot, and pressing a slot on the
 * main page opens the info panel. From the panel a bag is either started on its timer or opened at
 * once for hard currency. OpenBagCards walks the open bag page to its cards and back, and returns
 * the card count.
 */
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>Timed bags won in matches, unlocked and opened from the main page's bags bar.</summary>
public partial class FeatureScreenTests
{
    void WinFreeKickMatch()
    {
        // Reports a bot match as ended; each call fills one more bag slot, as the waits on
        // FullSlotsNumber show.
        ServerConnection.Instance.SendBotMatchEnded(1, 3, 1, 3, 1, false, 4);
    }

    void PressSlot(int slot)
    {
        UITimedBagButton.pressed = false;
        root.MainPage.timedBagsBar.items[slot].GetComponent<UITimedBagButton>().Signal_OnRelease();
    }

    /// <summary>Taps the bag on the open bag page and turns its cards; back leads to the main page.</summary>
    int OpenBagCards()
    {
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "OpenBagPage"), "page " + UIManager.Instance.ActivePageName);
        var page = root.OpenBagMenu;
        page.OpenBag();
        Assert.True(Wait(() => page.isBagCardsReady()));
        while (!page.isBagCardOpen()) page.TapCards();
        var cards = page.Items[0].quantity;
        page.Signal_OnBackRelease();
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "MainPage"));
        return cards;
    }

    [Fact]
    public void WonTimedBagsOpenAfterTheirTimeOrEarlyForBucksWhileTheWalletHoldsThePrice()
    {
        var settings = new ServerSettings();
        // Bag type 1 gets a 2 second wait and a price of 6 per unit of time for opening early.
        settings.TimedBags[1].Seconds = 2;
        settings.TimedBags[1].PricePerTime = 6;
        LogIn(settings);
        var bags = Manager<TimedBagManager>.Get();
        WinFreeKickMatch();
        WinFreeKickMatch();
        Assert.True(Wait(() => bags.FullSlotsNumber() == 2));
        ShowMainPage();
        var panel = root.infoTimedBagPanel.GetComponent<UIInfoTimedBagsPanel>();

        PressSlot(0);
        Assert.True(root.infoTimedBagPanel.activeSelf);
        panel.Signal_OnStartRelease();
        Assert.True(Wait(() => bags.Slots[0].state == TimedBag.TimedBagState.waiting));

        PressSlot(1);
        panel.Signal_OnOpenNowRelease();
        Assert.Equal(3, OpenBagCards());
        // Opening early left 4 hard currency in the wallet.
        Assert.Equal(4UL, PlayerData.Instance.userData.hardCurrency.Value);
        Assert.Null(bags.Slots[1]);

        PressSlot(0);
        Assert.Equal("MainPage", UIManager.Instance.ActivePageName);
        // The server's clock runs in real time.
        System.Threading.Thread.Sleep(2000);
        Assert.True(Wait(() => bags.Slots[0].state == TimedBag.TimedBagState.ready));
        PressSlot(0);
        var coins = PlayerData.Instance.userData.softCurrency.Value;
        Assert.Equal(3, OpenBagCards());
        Assert.Null(bags.Slots[0]);
        Assert.True(Wait(() => PlayerData.Instance.userData.softCurrency.Value > coins));

        WinFreeKickMatch();
        Assert.True(Wait(() => bags.FullSlotsNumber() == 1));
        ShowMainPage();
        PressSlot(0);
        // With 4 left, the early price can't be paid. After 200 frames the page is still MainPage,
        // the bag keeps its slot and the wallet is untouched.
        panel.Signal_OnOpenNowRelease();
        Wait(() => false, 200);
        Assert.Equal("MainPage", UIManager.Instance.ActivePageName);
        Assert.NotNull(bags.Slots[0]);
        Assert.Equal(4UL, PlayerData.Instance.userData.hardCurrency.Value);
    }
}
