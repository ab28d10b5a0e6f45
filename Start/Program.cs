using System;
using System.IO;
using System.Threading;
using StateManagement;
using UnityEngine;

/// <summary>
/// The start: does the engine's part. It builds the objects the boot scene holds, runs the frame loop
/// for the number of frames given on the command line and prints the game's log.
///
///   Start.exe [frames] [--config-host http://127.0.0.1:8090] [--server 127.0.0.1:8443] [--play]
///
/// The configuration (and asset bundle) host defaults to the stand-in's http://127.0.0.1:8090; without it
/// running the bundled files are used. With --server the game logs in there once its configuration is ready
/// (the preloader's login); without it no login is made. --play presses Play as a player would.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        var frames = 300;
        string configHost = "http://127.0.0.1:8090";
        string server = null;
        var play = false;
        for (var i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--config-host": configHost = args[++i]; break;
                case "--server": server = args[++i]; break;
                case "--play": play = true; break;
                default: frames = int.Parse(args[i]); break;
            }
        }

        Application.persistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH")
            ?? Path.Combine(Path.GetTempPath(), "game-data");
        Directory.CreateDirectory(Application.persistentDataPath);

        BootScene.Build(configHost, server);
        UIManager.Instance.OnChangingPage += (sender, e) => Debug.Log("[Start] page " + e.OldPageName + " -> " + e.NewPageName);
        var loginStarted = false;
        var clock = System.Diagnostics.Stopwatch.StartNew();
        for (var frame = 0; frame < frames; frame++)
        {
            EngineLoop.Frame();
            if (server != null && !loginStarted && ConfigurationManager.Instance.dataReady)
            {
                loginStarted = true;
                LoginManager.Instance.PreloaderLogin("start");
            }
            // The network thread runs in real time: with a server, frames keep pace with the clock.
            if (server != null) Thread.Sleep(Math.Max(1, (int)((frame + 1) * EngineLoop.FrameTime * 1000f - clock.ElapsedMilliseconds)));
            if (play) DevicePlayer.Act();
        }

        var configuration = ConfigurationManager.Instance;
        var user = PlayerData.Instance.userData;
        Debug.Log("Configuration: dataReady=" + configuration.dataReady + " version=" + configuration.GetUsedConfigurationVersion());
        Debug.Log("Server: connected=" + ServerConnection.Instance.IsConnected() + " state=" + ServerConnection.Instance.CurrentState);
        Debug.Log("Player: " + user.diplay_name + " level " + user.level + " coins " + user.softCurrency + " bucks " + user.hardCurrency);
        Debug.Log("UI: page=" + UIManager.Instance.ActivePageName + " popup=" + (UIManager.Instance.FrontPopup != null ? UIManager.Instance.FrontPopup.name : "none"));
        var bar = Manager<CurrencyBarManager>.Get().HasCurrencyBar ? Manager<CurrencyBarManager>.Get().CurrencyBar : null;
        if (bar != null) Debug.Log("Currency bar: coins " + bar.tfSoftCurrency.text + " bucks " + bar.tfHardCurrency.text + " shown=" + bar.gameObject.activeInHierarchy);
        var footer = FooterManager.Instance != null ? FooterManager.Instance.Footer : null;
        if (footer != null) Debug.Log("Footer: shown=" + footer.gameObject.activeInHierarchy);
        Debug.Log("App state after " + frames + " frames: " + Manager<AppStateManager>.Get().StringDump());
        PlayerPrefs.Save();
        return 0;
    }
}

/// <summary>With --play, acts as the player on the device would: presses Play on the main page and picks
/// the first tier card.</summary>
static class DevicePlayer
{
    static bool playPressed, tierPressed;

    public static void Act()
    {
        var page = UIManager.Instance.ActivePageName;
        if (page == "MainPage" && !playPressed)
        {
            playPressed = true;
            Debug.Log("[Start] pressing Play");
            UIRoot.Instance.MainPage.startPageMenu.Signal_OnPlayRelease();
        }
        else if (page == "TiersPage" && !tierPressed)
        {
            var tiers = UIRoot.Instance.TiersPage.tiersScroller.Items;
            if (tiers.Count == 0) return;
            tierPressed = true;
            Debug.Log("[Start] tiers page shows " + tiers.Count + " tiers; pressing the first");
            tiers[0].Signal_OnPressed();
        }
    }
}
