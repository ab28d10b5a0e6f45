using UnityEngine;

/// <summary>
/// The boot's last step and the first stage load at start: DEFAULT_SCENE is the stage loaded when none was
/// played before, and preloading is true while it loads. Once the configuration is ready the login page
/// shows, as after a new configuration's download, and a player who logged in before logs in again.
/// </summary>
public class UIPreloader : MonoBehaviour
{
    public const string DEFAULT_SCENE = "Stage_02";

    public static bool preloading;

    bool done;

    void Update()
    {
        if (done || ConfigurationManager.Instance == null || !ConfigurationManager.Instance.dataReady)
        {
            return;
        }
        done = true;
        if (UIManager.Instance.ActivePage == null)
        {
            UIManager.Instance.GoToPage("LoginPage");
            GameManager.Instance.OnChangingToPage("LoginPage", false);
        }
        if (PlayerPrefs.HasKey(ServerConnection.tokenGuestID))
        {
            LoginManager.Instance.PreloaderLogin("preloader");
        }
    }
}
