/*
 * Keeps the sound and music toggles in line with GameAudioManager and opens the language, credits
 * and social sign-in flows. On enter it reads both audio states, shows the connect button only
 * when the player is not logged in, and reactivates the elementsForFPS objects. Other code can
 * turn those objects off through DisableElementsForFPS. Each audio button flips its setting and
 * then reads it back.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The options popup of the main page (sound, music, language, credits, privacy, social sign-in). Heavy elements
/// are hidden while a full-screen panel covers it.
/// </summary>
public class UIOptionsPopup : MonoBehaviour
{
    public GameObject[] elementsForFPS = new GameObject[0];

    public UIToggleGameObjectSwapper soundToggle;

    public UIToggleGameObjectSwapper musicToggle;

    public Button btConnect;

    private void OnEnter(UIPopup popup)
    {
        if (soundToggle != null)
        {
            soundToggle.IsOn = GameAudioManager.Instance.SoundsEnabled;
        }
        if (musicToggle != null)
        {
            musicToggle.IsOn = GameAudioManager.Instance.MusicsEnabled;
        }
        // The connect button is hidden once the social account is logged in.
        btConnect.gameObject.SetActive(!SoccerFacebook.Instance.IsLoggedIn);
        ReEnableElementsForFPS();
    }

    public void DisableElementsForFPS()
    {
        SetElements(false);
    }

    public void ReEnableElementsForFPS()
    {
        SetElements(true);
    }

    public void Signal_OnSoundRelease()
    {
        if (GameAudioManager.Instance.SoundsEnabled)
        {
            GameAudioManager.Instance.DisableSounds();
        }
        else
        {
            GameAudioManager.Instance.EnableSounds();
        }
        // Read back from the manager instead of negating the toggle, so the toggle shows what the
        // manager reports after the call.
        soundToggle.IsOn = GameAudioManager.Instance.SoundsEnabled;
    }

    public void Signal_OnMusicRelease()
    {
        if (GameAudioManager.Instance.MusicsEnabled)
        {
            GameAudioManager.Instance.DisableMusics();
        }
        else
        {
            GameAudioManager.Instance.EnableMusics();
        }
        musicToggle.IsOn = GameAudioManager.Instance.MusicsEnabled;
    }

    public void Signal_OnLanguageRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.ShowLanguagePanel();
    }

    public void Signal_OnCreditsRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIRoot.Instance.ShowCreditsPanel();
    }

    public void Signal_OnConnectRelease()
    {
        // Ignored while input is off, so a second tap during sign-in sends no second login.
        if (!UIRoot.InputsEnabled)
        {
            return;
        }
        GameAudioManager.Instance.PlaySound("click");
        LoginManager.Instance.LoginWithFacebook(LoginManager.ConnectionSituation.FacebookFromOptions);
        // Input is turned off here; nothing in this class turns it back on.
        UIRoot.InputsEnabled = false;
        UIRoot.Instance.ShowWaitConnectionPanel(false);
    }

    public void Signal_OnCloseRelease()
    {
        GameAudioManager.Instance.PlaySound("click");
        UIManager.Instance.RemovePopupFromStack(name);
    }

    protected void OnBackButtonAction()
    {
        Signal_OnCloseRelease();
    }

    private void SetElements(bool value)
    {
        // Null entries in the array are skipped.
        foreach (GameObject element in elementsForFPS)
        {
            if (element != null)
            {
                element.SetActive(value);
            }
        }
    }
}
