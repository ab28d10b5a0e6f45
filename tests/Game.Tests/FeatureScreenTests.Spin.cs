using System.Linq;
using GameServerStandIn;
using UnityEngine;
using Xunit;

/// <summary>The prize wheel (spin and win): the daily free spin and its prize, again once due in the session, a second spin
/// that day.</summary>
public partial class FeatureScreenTests
{
    static ulong Cash()
    {
        return PlayerData.Instance.userData.hardCurrency.Value;
    }

    UIWheelPanel SpinFree()
    {
        var wheel = root.wheelPanel.GetComponent<UIWheelPanel>();
        Assert.True(wheel.IsFreeWheel);
        wheel.Signal_OnSpinRelease();
        Assert.True(wheel.IsSpinning);
        Assert.True(Wait(() => wheel.Prize != null));
        return wheel;
    }

    /// <summary>The server's wheels as the configuration the host serves gives them.</summary>
    static ServerSettings ConfiguredWheels()
    {
        var settings = new ServerSettings();
        settings.ReadConfiguration(ServerSettings.HostContent());
        return settings;
    }

    [Fact]
    public void TheFreeSpinFromTheMinigamesPanelStopsOnTheServersPrizeWhichTheWalletHoldsAndComesDueAgainInTheSession()
    {
        var settings = ConfiguredWheels();
        settings.FreeSpinSeconds = 4;
        LogIn(settings);
        WaitForMainPage();
        ShowMainPage();
        Assert.True(GameManager.FreeSpinAvailable);
        root.MainPage.startPageMenu.Signal_OnMinigamesRelease();
        UIRoot.lastInputTime = -1f;
        var minigames = root.minigamesPanel.GetComponent<UIMinigamesPanel>();
        minigames.Signal_OnSpinAndWinRelease();
        var coins = Coins();
        var cash = Cash();

        // The server's tick, which offers a free spin come due, waits until the checks that expect none have run.
        server.Lobby.Stop();
        var wheel = SpinFree();
        var prize = wheel.Prize;
        Assert.Contains(prize, ConfigurationManager.Instance.GetSpinPrizesFree());
        Assert.Equal(prize.amount + " " + prize.type, wheel.sections[wheel.Section].text);
        var amount = (ulong)prize.amount;
        Assert.True(Wait(() => Coins() + Cash() == coins + cash + amount));
        Assert.Equal(prize.type == "coins" ? coins + amount : coins, Coins());
        Assert.False(GameManager.FreeSpinAvailable);
        var posted = SoccerGoliath.Instance.PostedEvents.Last(e => e.Name == "spin_win").Parameters;
        Assert.Equal(new object[] { false, prize.type, prize.amount }, new[] { posted["is_gold_spin"], posted["prize_type"], posted["prize_amount"] });
        server.Lobby.Start();

        // Still logged in once the next free spin is due: the server's event offers it, the notice leads to the free wheel.
        wheel.Signal_OnCloseRelease();
        Assert.True(Wait(() => root.infoWheelPanel.activeSelf, 4000));
        EngineLoop.Run(1);
        Assert.True(GameManager.FreeSpinAvailable);
        Assert.EndsWith(LocalizationManager.Instance.GetLocaleString("spin_minigames_free_spin_available"), minigames.tfSpinAndWinDescr.text);
        root.infoWheelPanel.GetComponent<UIInfoWheelPanel>().Signal_OnSpinRelease();
        var second = SpinFree().Prize;
        Assert.Equal(second.amount + " " + second.type, wheel.sections[wheel.Section].text);
        Assert.True(Wait(() => Coins() + Cash() == coins + cash + amount + (ulong)second.amount));
        wheel.Signal_OnCloseRelease();
        UIRoot.lastInputTime = -1f;
        minigames.Signal_OnSpinAndWinRelease();
        Assert.False(wheel.IsFreeWheel);
        Assert.Contains(SoccerInApps.Instance.GetPriceString(SoccerInApps.Instance.GetSpinProductId()), wheel.tfSpin.text);
    }

    [Fact]
    public void ASecondFreeSpinTheSameDayIsRefusedAndSpinThenAsksTheStoreWhichLeavesItUnpaid()
    {
        LogIn(ConfiguredWheels());
        WaitForMainPage();
        ShowMainPage();
        root.MainPage.Signal_OnSpinAndWinRelease();
        var wheel = SpinFree();
        Assert.True(Wait(() => !wheel.ButtonsFrozen, 100));
        var coins = Coins();
        var cash = Cash();

        // A client still offered the free spin (as the server's daily bonus trigger would tell it).
        GameManager.FreeSpinAvailable = true;
        wheel.Signal_OnCloseRelease();
        root.MainPage.Signal_OnSpinAndWinRelease();
        Assert.True(wheel.IsFreeWheel);
        wheel.Signal_OnSpinRelease();
        Assert.True(wheel.IsSpinning);
        Assert.True(Wait(() => !wheel.IsSpinning));
        Assert.Null(wheel.Prize);
        Assert.False(GameManager.FreeSpinAvailable);
        Assert.True(GameManager.Instance.TimeToNextFreeSpin() > 3600f);
        Assert.False(wheel.IsFreeWheel);

        wheel.Signal_OnSpinRelease();
        Assert.EndsWith("roulette_spin_0", SoccerInApps.Instance.Store.Requests.Last().fullProductId);
        Assert.False(wheel.IsSpinning);
        Wait(() => false, 100);
        Assert.Equal(coins, Coins());
        Assert.Equal(cash, Cash());
    }
}
