using System;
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

    /// <summary>An account at the career's unlock level enters the career; on its map a chapter's stage opens only with the
    /// stars the chapter needs; below the unlock level the main page's career entry is locked.</summary>
    [Fact]
    public void TheCareerOpensAtItsLevelAndAChapterWithItsStars()
    {
        LogIn(new ServerSettings { NewAccountLevel = CareerManager.CAREER_UNLOCK_LEVEL });
        ShowMainPage();
        var menu = root.MainPage.startPageMenu;
        Assert.True(menu.careerButton.interactable);
        menu.Signal_OnCareerRelease();
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "Career3DPage", 300));
        var career = CareerManager.Instance;
        Assert.Equal((0, 3), (career.GetPlayerStars(), career.GetChapterData(1).requiredStars));
        root.Career3DPage.Signal_OnStageRelease(career.GetChapterData(1).stages[0].ID);
        Assert.False(root.careerTierPanel.activeSelf);
        root.Career3DPage.Signal_OnStageRelease(career.GetChapterData(0).stages[0].ID);
        Assert.True(root.careerTierPanel.activeSelf);

        root.RemoveCareerTierPanel();
        CareerManager.CAREER_UNLOCK_LEVEL++;
        root.Career3DPage.Signal_OnBackRelease();
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "MainPage", 300));
        Assert.False(menu.careerButton.interactable);
        CareerManager.CAREER_UNLOCK_LEVEL--;
    }

    /// <summary>The options popup's sign-in refuses with no account set and the popup opens again; with one it signs in as
    /// that account, and the popup then has no sign-in button.</summary>
    [Fact]
    public void TheOptionsPopupSignsInAsTheAccountSetAndRefusesWithNone()
    {
        LogIn(new ServerSettings());
        ShowMainPage();
        root.MainPage.Signal_OnOptionsRelease();
        var options = UIManager.Instance.FrontPopup.GetComponent<UIOptionsPopup>();
        Assert.True(options.btConnect.gameObject.activeSelf);
        options.Signal_OnConnectRelease();
        Assert.True(Wait(() => UIRoot.InputsEnabled && UIManager.Instance.FrontPopup == options.GetComponent<UIPopup>(), 300));
        Assert.False(SoccerFacebook.Instance.IsLoggedIn);
        Assert.Equal(soccer.create_session.realm_enum.GUEST, PlayerData.Instance.loginData.realm);

        Environment.SetEnvironmentVariable(SoccerFacebook.AccountSetting, "fb1;Ann");
        try
        {
            UIRoot.lastInputTime = -1f;
            options.Signal_OnConnectRelease();
            Assert.True(Wait(() => UIRoot.InputsEnabled && PlayerData.Instance.userData.diplay_name == "Ann" && UIManager.Instance.ActivePageName == "MainPage"));
        }
        finally
        {
            Environment.SetEnvironmentVariable(SoccerFacebook.AccountSetting, null);
        }
        Assert.Equal(soccer.create_session.realm_enum.FACEBOOK, PlayerData.Instance.loginData.realm);
        UIRoot.lastInputTime = -1f;
        root.MainPage.Signal_OnOptionsRelease();
        Assert.False(options.btConnect.gameObject.activeSelf);
    }

    /// <summary>The main page's sign-in with prize, refused with no account set: the wait panel closes and input is back.</summary>
    [Fact]
    public void TheMainPageSignInWithPrizeRefusedLeavesTheMainPageUsable()
    {
        LogIn(new ServerSettings());
        ShowMainPage();
        root.MainPage.LoginWithFacebookWithPrize();
        Assert.True(Wait(() => UIRoot.InputsEnabled && !root.waitConnectionPanelGo.activeSelf, 300));
        Assert.False(SoccerFacebook.Instance.IsLoggedIn);
        Assert.Equal("MainPage", UIManager.Instance.ActivePageName);
    }

    /// <summary>A career stage won from its card on the map: the reward page's coins count up to the wallet the server
    /// holds, the stage's fee taken and its prize paid.</summary>
    [Fact]
    public void AWonCareerStageShowsTheWalletWithItsFeeTakenAndItsPrizePaid()
    {
        LogIn(new ServerSettings { NewAccountLevel = CareerManager.CAREER_UNLOCK_LEVEL });
        ShowMainPage();
        root.MainPage.startPageMenu.Signal_OnCareerRelease();
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "Career3DPage", 300));
        var stage = CareerManager.Instance.GetChapterData(0).stages[0];
        root.Career3DPage.Signal_OnStageRelease(stage.ID);
        root.careerTierPanel.GetComponent<UICareerTierPanel>().tierItem.Signal_OnPressed();
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "IngamePage", 600));
        Manager<Soccer.GameplayManager>.Get().ShowEndMinigame(3);
        Assert.True(Wait(() => UIManager.Instance.ActivePageName == "RewardPage", 300));
        var wallet = (ulong)(1000 - stage.entryFee + stage.winPrize);
        Assert.True(Wait(() => PlayerData.Instance.userData.softCurrency.Value == wallet));
        Wait(() => false, 150);
        Assert.Equal(wallet.ToString("N0"), Manager<CurrencyBarManager>.Get().CurrencyBar.tfSoftCurrency.text);
    }
}
