using System.Linq;
using GameServerStandIn;
using Xunit;

/// <summary>The prize wheel (spin and win): the daily free spin and its prize, a second spin that day.</summary>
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
    public void TheFreeSpinFromTheMinigamesPanelStopsOnTheServersPrizeWhichTheWalletHolds()
    {
        LogIn(ConfiguredWheels());
        ShowMainPage();
        Assert.True(GameManager.FreeSpinAvailable);
        root.MainPage.startPageMenu.Signal_OnMinigamesRelease();
        UIRoot.lastInputTime = -1f;
        root.minigamesPanel.GetComponent<UIMinigamesPanel>().Signal_OnSpinAndWinRelease();
        var coins = Coins();
        var cash = Cash();

        var prize = SpinFree().Prize;
        Assert.Contains(prize, ConfigurationManager.Instance.GetSpinPrizesFree());
        var amount = (ulong)prize.amount;
        Assert.True(Wait(() => Coins() + Cash() == coins + cash + amount));
        Assert.Equal(prize.type == "coins" ? coins + amount : coins, Coins());
        Assert.False(GameManager.FreeSpinAvailable);
        var posted = SoccerGoliath.Instance.PostedEvents.Last(e => e.Name == "spin_win").Parameters;
        Assert.Equal(new object[] { false, prize.type, prize.amount }, new[] { posted["is_gold_spin"], posted["prize_type"], posted["prize_amount"] });
    }

    [Fact]
    public void ASecondFreeSpinTheSameDayIsRefusedAndSpinThenAsksTheStoreWhichLeavesItUnpaid()
    {
        LogIn(ConfiguredWheels());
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
