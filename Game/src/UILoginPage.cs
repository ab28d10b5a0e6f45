using UnityEngine;

/// <summary>
/// The login page: play as guest (connects to the server), log in with Facebook, or play
/// offline. forceHideAll hides its buttons once (after a lost session, while the re-login
/// message shows).
/// </summary>
public class UILoginPage : MonoBehaviour
{
    public static bool forceHideAll;

    public GameObject buttonsRoot;

    private void Signal_OnShow(UIPage page)
    {
        if (buttonsRoot != null)
        {
            buttonsRoot.SetActive(!forceHideAll);
        }
        forceHideAll = false;
        UIRoot.InputsEnabled = true;
    }

    public void Signal_OnGuestRelease()
    {
        if (!UIRoot.IsInputValid)
        {
            return;
        }
        GameAudioManager.Instance.PlaySound("click");
        LoginManager.Instance.PreloaderLogin("login page");
    }

    public void Signal_OnFacebookRelease()
    {
        if (!UIRoot.IsInputValid)
        {
            return;
        }
        GameAudioManager.Instance.PlaySound("click");
        LoginManager.Instance.LoginWithFacebook(LoginManager.ConnectionSituation.Facebook);
    }

    /// <summary>
    /// Offline play as the stored guest: the player data are set up for offline and the main page
    /// opens.
    /// </summary>
    public void OnBtOfflineRelease()
    {
        string guid = PlayerPrefs.GetString(ServerConnection.tokenGuestID, string.Empty);
        PlayerData.Instance.loginData = new PlayerData.LoginData();
        PlayerData.Instance.loginData.realm = soccer.create_session.realm_enum.GUEST;
        PlayerData.Instance.loginData.push_notification_token = PluginsUtils.GetRemoteNotificationToken();
        PlayerData.Instance.loginData.authentication_token = guid;
        PlayerData.Instance.loginData.username = string.Empty;
        PlayerData.Instance.loginData.password = string.Empty;
        PlayerData.Instance.loginData.offlineMode = true;
        PlayerData.Instance.initializeForOffline();
        ConfigurationManager.Instance.InitializeCharacterCustomizationManager();
        Manager<soccer.PlayerCustomizationDataHolder>.Get().ReadPlayerDataFromPrefs(true);
        UIRoot.Instance.RemovePanelsOfflineMode();
        GameManager.Instance.OnChangingToPage("MainPage", false);
        UIManager.Instance.GoToPage("MainPage");
    }
}
