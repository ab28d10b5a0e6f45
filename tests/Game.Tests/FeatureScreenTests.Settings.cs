using GameServerStandIn;
using Xunit;

/// <summary>What the server's settings switch on for the session.</summary>
public partial class FeatureScreenTests
{
    [Fact]
    public void AnUpdateTheServerOffersShowsTheUpgradePanelWithItsBonusPaid()
    {
        LogIn(new ServerSettings { ClientUpdateAvailable = true, UpgradeBonus = 5 });
        ShowMainPage();
        var panel = root.upgradeGamePanel;
        Assert.True(Wait(() => panel.activeSelf));
        Assert.Equal(5, panel.GetComponent<UIUpgradeGamePanel>().Amount);
        panel.GetComponent<UIUpgradeGamePanel>().Signal_OnCloseRelease();
        Assert.Equal(15UL, PlayerData.Instance.userData.hardCurrency.Value);
        Assert.False(Wait(() => panel.activeSelf, 30));
    }
}
