/*
 * Starts logins and records why a connection is being made, mirroring the situation into
 * UIWaitConnectionPanel. PreloaderLogin logs in on an open server connection or calls StartServer.
 * LoginWithFacebook hands off to SoccerFacebook and reacts here only to failure. A one-shot
 * callback waits for OnLogin, which reports the result and resets the situation to None.
 */
using System;
using UnityEngine;

public class LoginManager : MonoBehaviour
{
    public enum ConnectionSituation
    {
        None,
        Guest,
        Facebook,
        FacebookPrize,
        FacebookFromOptions,
        FacebookFromShare,
        Google
    }

    public static LoginManager Instance { get; private set; }

    /// <summary>
    /// Set while a Facebook login is under way; cleared on failure or in OnLogin.
    /// </summary>
    public bool isLoggingingFacebook;

    /// <summary>
    /// Holds one pending callback. A new LoginWithFacebook replaces a callback that is still
    /// waiting.
    /// </summary>
    private Action<bool> facebookLoginCallback;
    private ConnectionSituation currentSituation = ConnectionSituation.None;

    public ConnectionSituation CurrentSituation
    {
        get { return currentSituation; }
    }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void PreloaderLogin(string reason, bool showWaitPanel = true)
    {
        Debug.Log("[LoginManager] login: " + reason);
        // The situation is set before the connection check, so it changes even when no connection
        // exists.
        currentSituation = ConnectionSituation.Guest;
        UIWaitConnectionPanel.connectionSituation = ConnectionSituation.Guest;
        ServerConnection connection = ServerConnection.Instance;
        if (connection == null)
        {
            return;
        }
        if (showWaitPanel && UIRoot.Instance != null)
        {
            UIRoot.Instance.ShowWaitConnectionPanel(true);
        }
        // An open connection logs in directly; otherwise StartServer is called instead.
        if (connection.IsConnected())
        {
            connection.LoginToServer();
        }
        else
        {
            connection.StartServer();
        }
    }

    public void LoginWithFacebook(ConnectionSituation situation, Action<bool> callback = null)
    {
        currentSituation = situation;
        UIWaitConnectionPanel.connectionSituation = situation;
        facebookLoginCallback = callback;
        isLoggingingFacebook = true;
        SoccerFacebook.Instance.LogIn(success =>
        {
            // A failed login runs OnLogin at once, so the callback still fires; success does
            // nothing here.
            if (!success)
            {
                isLoggingingFacebook = false;
                OnLogin();
            }
        });
    }

    public void OnLogin()
    {
        // The callback result is true only when Facebook reports logged in and the login realm is
        // FACEBOOK.
        bool wasFacebook = SoccerFacebook.Instance.IsLoggedIn && PlayerData.Instance.loginData.realm == soccer.create_session.realm_enum.FACEBOOK;
        isLoggingingFacebook = false;
        if (facebookLoginCallback != null)
        {
            // Cleared before the call, so each callback runs once.
            Action<bool> callback = facebookLoginCallback;
            facebookLoginCallback = null;
            callback(wasFacebook);
        }
        currentSituation = ConnectionSituation.None;
    }
}
