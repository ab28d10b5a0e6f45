/*
 * Part of the server client that owns the connection. Connect runs on the network thread, opens a
 * TCP connection with a timeout, and completes a TLS handshake. Only after the handshake does it
 * publish the client, stream, reader and writer under clientLock. Any loss, whether a read error,
 * a thread end, a missed session state or a missed ping, ends in CatchExceptionEvent. That method
 * closes the socket without stopping the loop, goes offline and tells GameManager and every
 * connection listener. Coroutines on the main thread time the session state and send pings.
 * Replies update the smoothed round trip times that sync waits subtract.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using ProtoBuf;
using UnityEngine;

/// <summary>
/// The connection itself: the TLS client the network thread opens, its state checks, the round
/// trip time and the failure paths that end in the connection listeners.
/// </summary>
public partial class ServerConnection
{
    public const int CLIENT_VERSION_ANDROID = 100;
    public const string realmID = "realm_id";
    public const string tokenGuestID = "token_guest_id";
    public const string tokenFBID = "token_fb_id";
    public const string alternateTokenID = "alternate_token_id";
    public const float FADE_DURATION = 0.5f;
    /// <summary>
    /// Used whenever a server entry gives no parseable port.
    /// </summary>
    public const int DefaultPort = 8443;

    public static ServerConnection Instance { get; private set; }

    /// <summary>
    /// The connection situations other code compares CurrentState with.
    /// </summary>
    public static class ConnectionState
    {
        /// <summary>
        /// None and Disconnected are both Offline, so they compare equal. Connected means the
        /// Offgame state.
        /// </summary>
        public const ClientState None = ClientState.Offline;
        public const ClientState Disconnected = ClientState.Offline;
        public const ClientState Connected = ClientState.Offgame;
    }
    public static int CLIENT_VERSION = CLIENT_VERSION_ANDROID;

    /// <summary>
    /// Set on every resume from pause.
    /// </summary>
    public static bool resumeFromPause;
    public static bool retryUpgrade;
    public static bool disableServerConnectionTimeout;
    public static bool initPlayerDataArrived;
    public static bool initSessionStateArrived;

    private static readonly GameDTO basketballDTO = new GameDTO();

    /// <summary>
    /// Volatile, so a write made on another thread is seen by OnThreadEnded without taking the
    /// lock.
    /// </summary>
    private volatile bool readExceptionOccurred;
    private bool tokenHasChanged;
    private Coroutine sessionStateCheck_coroutine;
    private Coroutine playerStateCheck_coroutine;
    private soccer.req lastRequest;

    /// <summary>
    /// Parses "host:port" (or "tls://host:port") of a server entry. A missing port gives DefaultPort.
    /// </summary>
    public static void ParseServerUrl(string url, out string host, out int port)
    {
        // Defaults are kept for a null or empty url.
        host = "127.0.0.1";
        port = DefaultPort;
        if (string.IsNullOrEmpty(url))
        {
            return;
        }
        string address = url;
        int scheme = address.IndexOf("://", StringComparison.Ordinal);
        if (scheme >= 0)
        {
            address = address.Substring(scheme + 3);
        }
        int slash = address.IndexOf('/');
        if (slash >= 0)
        {
            address = address.Substring(0, slash);
        }
        int colon = address.LastIndexOf(':');
        // A colon at position 0 is not a port separator, so ":9000" stays the host. A non-numeric
        // port leaves DefaultPort but still removes the text after the colon.
        if (colon > 0)
        {
            int parsed;
            if (int.TryParse(address.Substring(colon + 1), out parsed))
            {
                port = parsed;
            }
            address = address.Substring(0, colon);
        }
        // An empty host after stripping keeps the loopback default.
        if (address.Length > 0)
        {
            host = address;
        }
    }

    private static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
    {
        if (errors != SslPolicyErrors.None)
        {
            Debug.Log("ServerConnection: accepting server certificate with " + errors);
        }
        return true;
    }

    /// <summary>
    /// Opens the TLS connection to the current server. Runs on the network thread.
    /// </summary>
    private void Connect()
    {
        string host;
        int port;
        ParseServerUrl(currentServerData != null ? currentServerData.url : null, out host, out port);
        // Failure paths return with connectedToServer false and no exception, so the caller checks
        // that flag.
        tryingConnecting = true;
        TcpClient newClient = new TcpClient();
        SslStream newStream = null;
        try
        {
            IAsyncResult result = newClient.BeginConnect(host, port, null, null);
            // Waits up to default_timeout seconds. A timeout or a refused connection closes the
            // client at once.
            if (!result.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(default_timeout)) || !newClient.Connected)
            {
                newClient.Close();
                lock (clientLock)
                {
                    connectedToServer = false;
                }
                return;
            }
            newClient.EndConnect(result);
            // Disables Nagle's algorithm, so small messages go out without being batched.
            newClient.NoDelay = true;
            newStream = new SslStream(newClient.GetStream(), false, ValidateServerCertificate);
            // Runs the TLS handshake against host and throws on failure, which leads to the catch
            // below.
            newStream.AuthenticateAsClient(host);
        }
        catch (Exception e)
        {
            Debug.Log("ServerConnection: connection to " + host + ":" + port + " failed: " + e.Message);
            if (newStream != null)
            {
                newStream.Close();
            }
            newClient.Close();
            lock (clientLock)
            {
                connectedToServer = false;
            }
            return;
        }
        // Shared state changes only after the handshake succeeds, so other threads never see a
        // half-open stream. exceptionCatched is cleared so IsConnected can report true again.
        lock (clientLock)
        {
            client = newClient;
            stream = newStream;
            reader = new BinaryReader(stream);
            writer = new BinaryWriter(stream);
            connectedToServer = true;
            threadLooping = true;
            exceptionCatched = false;
        }
    }

    private bool ClientIsConnectedSafe()
    {
        lock (clientLock)
        {
            // Also reports false while Close or Connect holds the lock midway.
            if (!connectedToServer || client == null || client.Client == null || !client.Connected || stream == null)
            {
                return false;
            }
            try
            {
                // A socket that polls readable with nothing to read has been closed by the server. Only the network thread
                // asks: its reads would race another thread's poll, which then sees the data read away as a close.
                if (System.Threading.Thread.CurrentThread == networkThread && client.Client.Poll(0, SelectMode.SelectRead) && client.Client.Available == 0)
                {
                    connectedToServer = false;
                    return false;
                }
            }
            catch (SocketException)
            {
                // A socket that errors or is already disposed counts as closed and clears
                // connectedToServer.
                connectedToServer = false;
                return false;
            }
            catch (ObjectDisposedException)
            {
                connectedToServer = false;
                return false;
            }
            return true;
        }
    }

    public bool IsConnected()
    {
        // Stays false after CatchExceptionEvent until a new Connect or a restart clears
        // exceptionCatched.
        return ClientIsConnectedSafe() && !exceptionCatched;
    }

    private void CloseSSLStream()
    {
        lock (clientLock)
        {
            if (stream != null)
            {
                try
                {
                    stream.Close();
                }
                catch (Exception)
                {
                }
                stream = null;
            }
        }
    }

    private void Close(bool stopThread)
    {
        // Only stopThread clears threadLooping. CatchExceptionEvent passes false. Restarts and
        // OnDestroy pass true.
        if (stopThread)
        {
            threadLooping = false;
        }
        // The TLS stream is closed before the client that owns the socket.
        CloseSSLStream();
        lock (clientLock)
        {
            if (client != null)
            {
                try
                {
                    client.Close();
                }
                catch (Exception)
                {
                }
                client = null;
            }
            reader = null;
            writer = null;
            connectedToServer = false;
        }
        sessionStateArrived = false;
    }

    private void FindReferences()
    {
        if (uiMng == null)
        {
            uiMng = UIManager.Instance;
        }
        if (levelManager == null)
        {
            levelManager = LevelManager.Instance;
        }
        if (TaskExecutorScriptRef == null)
        {
            TaskExecutorScriptRef = TaskExecutorScript.Get();
            if (TaskExecutorScriptRef == null)
            {
                // With no executor found, this object gets its own.
                TaskExecutorScriptRef = gameObject.AddComponent<TaskExecutorScript>();
            }
        }
        if (uiMatchMakingPage == null && UIRoot.Instance != null)
        {
            uiMatchMakingPage = UIRoot.Instance.MatchMakingPage;
        }
    }

    private void ClientConnectedCallback()
    {
        Debug.Log("ServerConnection: connected to " + (currentServerData != null ? currentServerData.url : string.Empty));
        tryingConnecting = false;
        serverReachable = true;
        problemsWithNetwork = false;
        // Resets the reconnection budget after each successful connection.
        retryReconnections = 4;
        CurrentState = ClientState.Connecting;
        // Login waits until canLoginToServer allows it.
        if (canLoginToServer)
        {
            LoginToServer();
        }
    }

    private void OnConnectionFailed()
    {
        Debug.Log("ServerConnection: connection failed");
        tryingConnecting = false;
        connectionHasFailed = true;
        serverReachable = false;
        CurrentState = ClientState.Offline;
        // Clearing the thread reference lets a later start create a new thread.
        networkThread = null;
        NotifyConnectionLost(false);
        if (UIRoot.Instance != null && UIRoot.Instance.waitConnectionPanelGo != null)
        {
            UIWaitConnectionPanel panel = UIRoot.Instance.waitConnectionPanelGo.GetComponent<UIWaitConnectionPanel>();
            if (panel != null)
            {
                panel.OnConnectionFailed();
            }
        }
    }

    private void OnThreadEnded()
    {
        networkThread = null;
        // Read before connectedToServer is cleared, because CurrentState is what tells whether a
        // session was live.
        bool wasConnected = CurrentState != ClientState.Offline;
        connectedToServer = false;
        // A read error always reports a loss. Otherwise the loss is reported only for a live
        // session whose loop was not stopped on purpose. Example: RestartGame sets isLoggingOut
        // and calls Close(true), so no report is made.
        if (readExceptionOccurred || (wasConnected && !isLoggingOut && threadLooping))
        {
            CatchExceptionEvent("Connection closed", "network thread");
        }
        // Restored so the next network thread starts looping.
        threadLooping = true;
    }

    private void NotifyConnectionLost(bool relogin)
    {
        if (allConnectionStateListener == null)
        {
            return;
        }
        // Iterates over a copy, so a listener may unregister during its callback.
        List<IConnectionStateListener> listeners = new List<IConnectionStateListener>(allConnectionStateListener);
        for (int i = 0; i < listeners.Count; i++)
        {
            listeners[i].OnConnectionLost(relogin);
        }
    }

    /// <summary>
    /// A lost or broken connection: the match state is dropped, the client goes offline, the network
    /// error panel offers to retry, and every connection listener is told.
    /// </summary>
    private void CatchExceptionEvent(string message, string context)
    {
        // Stops repeat reports once a loss has already taken the client offline.
        if (exceptionCatched && CurrentState == ClientState.Offline)
        {
            return;
        }
        Debug.Log("ServerConnection: " + message + " (" + context + ")");
        exceptionCatched = true;
        problemsWithNetwork = true;
        multiplayerMatchActive = false;
        multiplayerMatchWillStart = false;
        sessionStateArrived = false;
        StopSessionStateCheck();
        // Closes without stopping the loop.
        Close(false);
        CurrentState = ClientState.Offline;
        if (GameManager.Instance != null)
        {
            GameManager.Instance.OnConnectionLost(true, true);
        }
        NotifyConnectionLost(false);
    }

    public void RestartServer()
    {
        Close(true);
        if (networkThread != null)
        {
            // Waits at most 1000 ms for the old thread, then drops it either way.
            networkThread.Join(1000);
            networkThread = null;
        }
        exceptionCatched = false;
        threadLooping = true;
        StartServer();
    }

    public void RestartGame()
    {
        // Set only around Close, so the thread's ending isn't reported as a lost connection.
        isLoggingOut = true;
        Close(true);
        // The old thread is not joined, only forgotten.
        networkThread = null;
        isLoggingOut = false;
        exceptionCatched = false;
        threadLooping = true;
        isLoggingIn = true;
        sessionStateHasBeenReceived = false;
        CurrentState = ClientState.Offline;
        if (UIManager.Instance != null)
        {
            UIRoot.Instance.RemoveWaitingPanel();
            UIManager.Instance.GoToPage("LoginPage");
        }
        if (GameManager.Instance != null)
        {
            GameManager.Instance.OnChangingToPage("LoginPage", false);
        }
    }

    private void ResetLastRequest()
    {
        lastRequest = null;
    }

    public void EnableConnectionTimeout()
    {
        disableServerConnectionTimeout = false;
    }

    public void DisableConnectionTimeout()
    {
        disableServerConnectionTimeout = true;
        // Enabling the timeout again does not restart this check.
        StopSessionStateCheck();
    }

    private void StartSessionStateCheck()
    {
        // Stops any earlier timer first, so only one session state timer runs.
        StopSessionStateCheck();
        watingForSessionState_coroutine = StartCoroutine(SessionStateCheck(timeoutTime));
    }

    private IEnumerator SessionStateCheck(float timeout)
    {
        yield return new WaitForSeconds(timeout);
        watingForSessionState_coroutine = null;
        if (!sessionStateArrived)
        {
            // Counts as a lost connection, marked as a timeout.
            isTimeOut = true;
            CatchExceptionEvent("Session state did not arrive", "session state check");
        }
    }

    private void StopSessionStateCheck()
    {
        if (watingForSessionState_coroutine != null)
        {
            StopCoroutine(watingForSessionState_coroutine);
            watingForSessionState_coroutine = null;
        }
    }

    public void StopPlayerStateCheck()
    {
        if (playerStateCheck_coroutine != null)
        {
            StopCoroutine(playerStateCheck_coroutine);
            playerStateCheck_coroutine = null;
        }
    }

    private void ForceStopStateChecks()
    {
        StopSessionStateCheck();
        StopPlayerStateCheck();
        if (watingForMatching_coroutine != null)
        {
            StopCoroutine(watingForMatching_coroutine);
            watingForMatching_coroutine = null;
        }
    }

    private IEnumerator ComputeRTTLoop()
    {
        while (true)
        {
            // Pings only while connected with a session and no bot.
            if (IsConnected() && sessionStateArrived && !GameManager.BotEnabled)
            {
                // A ping still unanswered more than kPingInterval seconds after it was sent counts
                // as a lost connection, and the loop ends.
                if (pingResponseNotArrived > 0 && (DateTime.Now - lastPingSent).TotalSeconds > kPingInterval)
                {
                    CatchExceptionEvent("Ping response did not arrive", "ping");
                    yield break;
                }
                lastPingSent = DateTime.Now;
                pingResponseNotArrived++;
                SendPingToServer();
            }
            // Pings every frequencyRTTTime during a multiplayer match, and every kPingInterval
            // otherwise.
            yield return new WaitForSeconds(IsMultiplayerMatchPlaying() ? frequencyRTTTime : kPingInterval);
        }
    }

    private void UpdateRTT(soccer.pang data)
    {
        // Any reply, even a null one, clears the unanswered ping count.
        pingResponseNotArrived = 0;
        if (data == null)
        {
            return;
        }
        // Ticks times 0.0001 is milliseconds, so timestamp must be in milliseconds on the same
        // clock. Example: 5,000,120 minus 5,000,000 gives 120. Negative values clamp to 0.
        float rtt = (float)(DateTime.Now.Ticks * 0.0001 - data.timestamp);
        if (rtt < 0f)
        {
            rtt = 0f;
        }
        lastRTT_Raw = rtt;
        // The first sample is taken as it is, and later samples are blended. With a factor of 0.5,
        // a smoothed 100 and a sample of 120 give 110.
        lastRTT_LERP = lastRTT_LERP <= 0f ? rtt : Mathf.Lerp(lastRTT_LERP, rtt, lerpRTTFactor);
        // Only positive opponent values update the opponent figures. Opponent smoothing starts
        // over only when its stored value is negative.
        if (data.opponent_rtt > 0)
        {
            lastOpponentRTT_Raw = (float)data.opponent_rtt;
            lastOpponentRTT_LERP = lastOpponentRTT_LERP < 0f ? lastOpponentRTT_Raw : Mathf.Lerp(lastOpponentRTT_LERP, lastOpponentRTT_Raw, lerpRTTFactor);
        }
    }

    /// <summary>
    /// The smoothed round trip time in milliseconds.
    /// </summary>
    public float GetRTT()
    {
        return lastRTT_LERP;
    }

    public float GetRawRTT()
    {
        return lastRTT_Raw;
    }

    /// <summary>
    /// Both sides' smoothed round trip times added up, in seconds.
    /// </summary>
    public float GetConnectionRTTTotalSumMS()
    {
        // Opponent time counts only when positive. Example: 80 ms plus 120 ms returns 0.2.
        float opponent = lastOpponentRTT_LERP > 0f ? lastOpponentRTT_LERP : 0f;
        return (lastRTT_LERP + opponent) * 0.001f;
    }

    private float ComputeSyncWaitTime(float rawWaitTime)
    {
        float opponent = lastOpponentRTT_LERP > 0f ? lastOpponentRTT_LERP : 0f;
        // Subtracts half of each side's smoothed time, converted to seconds, and floors the result
        // at minWaitTime. Example: a raw 3 s with 100 ms and 200 ms gives 2.85 s.
        float wait = rawWaitTime - (lastRTT_LERP * 0.5f + opponent * 0.5f) * 0.001f;
        return Mathf.Max(minWaitTime, wait);
    }

    private void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            lastApplicationPauseTime = PluginsUtils.GetNativeRealtimeSinceStartup();
            return;
        }
        resumeFromPause = true;
        // A pause longer than pauseLengthForNewSession on a live connection starts a fresh login
        // and waits for a new session state.
        if (lastApplicationPauseTime > 0f && PluginsUtils.GetNativeRealtimeSinceStartup() - lastApplicationPauseTime > pauseLengthForNewSession && IsConnected())
        {
            sessionStateArrived = false;
            LoginToServer();
        }
        // -1 marks that no pause is being timed.
        lastApplicationPauseTime = -1f;
    }

    private void OnDestroy()
    {
        threadLooping = false;
        Close(true);
        // Clears Instance only when it still refers to this object.
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
