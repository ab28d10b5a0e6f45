// Stands in for the game server: the program the client's ServerConnection talks to over TLS.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace GameServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            ServerSettings settings = ServerSettings.Parse(args);
            using (GameServer server = new GameServer(settings))
            {
                server.Start();
                Console.WriteLine("GameServer listening on 127.0.0.1:" + server.Port + " (TLS)");
                if (settings.RunSeconds > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(settings.RunSeconds));
                }
                else
                {
                    Thread.Sleep(Timeout.Infinite);
                }
            }
            return 0;
        }
    }

    public partial class ServerSettings
    {
        public int Port = 8443;
        public float BotWaitSeconds = 5f;
        // A 1v1 starts once both players are ready; past this fallback (longer than the match-making page's wait) it starts anyway.
        public float MatchStartDelaySeconds = 15f;
        public int TurnTimeoutMs = 15000;
        public int MatchDurationSeconds = 60;
        public int PenaltyKicks = 5;
        public int RunSeconds;
        public string CertificatePath;
        public string[] Weathers = { "sunny", "rain", "snow" };

        /// <summary>The products a new account starts with (product id to quantity; a ball's quantity is its level): the
        /// customization items the configuration marks as owned by default.</summary>
        public Dictionary<int, int> StartingProducts = new Dictionary<int, int>
        {
            { 100, 1 }, { 110, 1 }, { 120, 1 }, { 130, 1 }, { 140, 1 }, { 150, 1 }, { 160, 1 },
        };

        /// <summary>The items a new account starts with equipped, by customization slot (the ids as a list): the classic
        /// ball, unless it owns a ball, whose first is equipped.</summary>
        public Dictionary<int, string> StartingEquipment = new Dictionary<int, string> { { soccer.PlayerCustomizationData.DataSlot.BALL, "5000" } };

        /// <summary>The upgrade products of the balls by purchase id, priced by the ball's level as the configuration's
        /// other purchases.</summary>
        public Dictionary<string, PricedProduct> UpgradeProducts = new Dictionary<string, PricedProduct>
        {
            { "5", new PricedProduct { Prices = new[] { 50, 100 }, Currencies = new[] { "coins", "coins" } } },
            { "6", new PricedProduct { Prices = new[] { 150, 300 }, Currencies = new[] { "coins", "cash" } } },
        };

        /// <summary>The entry fee of each tier by its id, as the configuration's tiers list them.</summary>
        public Dictionary<int, int> TierFees = new Dictionary<int, int> { { 1, 100 }, { 2, 500 }, { 3, 2000 }, { 4, 100 } };

        /// <summary>The rules of each tier by its id, as the configuration's tiers give them; a tier not listed plays a
        /// shoot-out of PenaltyKicks kicks on a clock of MatchDurationSeconds.</summary>
        public Dictionary<int, TierRule> TierRules = new Dictionary<int, TierRule>
        {
            { 1, new TierRule { Race = true, Prize = 162 } },
            { 2, new TierRule { Race = true, Prize = 810 } },
            { 3, new TierRule { Race = true, Prize = 3240 } },
            { 4, new TierRule { Prize = 162 } },
        };

        /// <summary>A level shooting race gets this much extra time once.</summary>
        public int ExtraTimeSeconds = 10;

        /// <summary>The tutorial state a new account starts in (the game's tutorial counts its states from 0); from
        /// TutorialStates on, a new account has the tutorial done.</summary>
        public int NewAccountTutorialState = 8;

        /// <summary>The level a new account starts at.</summary>
        public int NewAccountLevel = 1;

        /// <summary>The states of the game's tutorial, and those that end with a finished bot match (the shooting
        /// race match; the free-kick match with its goalkeeping): by then the states before each are done too.</summary>
        public int TutorialStates = 8;
        public int[] TutorialMatchStates = { 1, 6 };

        /// <summary>A tier's match: a shooting race on its clock (extra time once when level) or a shoot-out of Kicks
        /// kicks each, then sudden death, ended level by its clock; the winner's prize (after the tier's taxes) and
        /// the xp of a win and a loss (as the configuration read at the start gives them).</summary>
        public sealed class TierRule
        {
            public bool Race;
            public int Kicks = 5;
            public int Duration = 180;
            public int Prize;
            public int XpWin = 20;
            public int XpLose = 5;
        }

        public TierRule Rule(int tier)
        {
            TierRule rule;
            return TierRules.TryGetValue(tier, out rule) ? rule : new TierRule { Kicks = PenaltyKicks, Duration = MatchDurationSeconds };
        }

        /// <summary>The bags by category, as the configuration's purchases and bags list them (the prices as the configuration
        /// read at the start gives them).</summary>
        public Dictionary<string, BagOffer> Bags = new Dictionary<string, BagOffer>
        {
            { "common", new BagOffer { Price = 250, Currency = "coins", Cards = 3, CardId = 6000 } },
            { "premium", new BagOffer { Price = 50, Currency = "cash", Cards = 6, CardId = 6006 } },
        };

        /// <summary>The deal each new account is offered: cards of one ball, named by the ball's id and added by its cards'
        /// quantity id, as the configuration's balls list them.</summary>
        public int DealBallId = 5006;
        public int DealCardId = 6006;
        /// <summary>The timed bags by id, as the configuration's timed bags list them: the lowest tier whose won matches
        /// give one, its unlock time, the bucks per started span of time to open it early, and what it holds.</summary>
        public Dictionary<int, TimedBagOffer> TimedBags = new Dictionary<int, TimedBagOffer>
        {
            { 1, new TimedBagOffer { TierId = 1, Seconds = 3600, PricePerTime = 1, TimePerPrice = 600, Cards = 3, CardId = 6000, CoinsMin = 50, CoinsMax = 100 } },
        };

        /// <summary>The session's switches: the rate prompt, an update of the client to invite to (and the bucks given
        /// for it), the A/B test groups (test name to group), video ads and interstitials, and the daily bonus.</summary>
        public bool RateItEnabled;
        public bool ClientUpdateAvailable;
        public int UpgradeBonus;
        public Dictionary<string, string> AbTests = new Dictionary<string, string>();
        public bool VideoAds;
        public bool Interstitials;
        public long DailyBonus;

        /// <summary>The cup event under way (0: none), as the configuration's cup events list them (2 is the weekly
        /// competition), open for entries for EventSeconds from the server's start, its results shown EventResultsSeconds
        /// more; the players' country.</summary>
        public int CurrentEvent;
        public int EventSeconds = 7 * 24 * 3600;
        public int EventResultsSeconds = 24 * 3600;
        public string Country = "US";
        public Dictionary<int, CupEvent> Events = new Dictionary<int, CupEvent>
        {
            { 1, new CupEvent { Id = 1, Lives = 3, Fee = 100, Stages = new[] { 1, 2, 3, 4 }, Prizes = new Dictionary<int, int> { { 2, 150 }, { 3, 500 } } } },
            { 2, new CupEvent { Id = 2, Competition = true, Lives = 3, Fee = 100, Stages = new[] { 11, 12, 13, 14 }, Prizes = new Dictionary<int, int> { { 12, 150 }, { 13, 500 } } } },
        };

        public sealed class PricedProduct
        {
            public int[] Prices;
            public string[] Currencies;
        }

        /// <summary>A bag's price and the cards it holds (of one ball, by its quantity id).</summary>
        public sealed class BagOffer
        {
            public int Price;
            public string Currency;
            public int Cards;
            public int CardId;
        }

        /// <summary>A timed bag's tier, unlock time, early opening price and contents.</summary>
        public sealed class TimedBagOffer
        {
            public int TierId;
            public int Seconds;
            public int PricePerTime;
            public int TimePerPrice;
            public int Cards;
            public int CardId;
            public int CoinsMin;
            public int CoinsMax;
        }

        /// <summary>A cup event's lives, entry fee, stages in order (the last one, reached by winning the one before, has no match) and the coins of the stages that give a prize;
        /// a competition awards the points won at its end.</summary>
        public sealed class CupEvent
        {
            public int Id;
            public bool Competition;
            public int Lives;
            public int Fee;
            public int[] Stages;
            public Dictionary<int, int> Prizes;
        }

        public static ServerSettings Parse(string[] args)
        {
            // The program's new players start the tutorial, owning the classic ball as the configuration's balls start it.
            ServerSettings settings = new ServerSettings { NewAccountTutorialState = 0, StartingProducts = { { 5000, 1 } } };
            settings.ReadConfiguration(HostContent());
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                string value = args[i + 1];
                switch (args[i])
                {
                    case "--port":
                        settings.Port = int.Parse(value);
                        break;
                    case "--bot-wait":
                        settings.BotWaitSeconds = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "--match-start-delay":
                        settings.MatchStartDelaySeconds = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                        break;
                    case "--turn-timeout-ms":
                        settings.TurnTimeoutMs = int.Parse(value);
                        break;
                    case "--match-duration":
                        settings.MatchDurationSeconds = int.Parse(value);
                        break;
                    case "--penalty-kicks":
                        settings.PenaltyKicks = int.Parse(value);
                        break;
                    case "--run-seconds":
                        settings.RunSeconds = int.Parse(value);
                        break;
                    case "--weathers":
                        settings.Weathers = value.Split(',');
                        break;
                    case "--tutorial-state":
                        settings.NewAccountTutorialState = int.Parse(value);
                        break;
                    case "--level":
                        settings.NewAccountLevel = int.Parse(value);
                        break;
                    case "--certificate":
                        settings.CertificatePath = value;
                        break;
                    case "--timed-bag-seconds":
                        foreach (TimedBagOffer bag in settings.TimedBags.Values)
                        {
                            bag.Seconds = int.Parse(value);
                        }
                        break;
                    case "--free-spin-seconds":
                        settings.FreeSpinSeconds = int.Parse(value);
                        break;
                    case "--rate-it":
                        settings.RateItEnabled = bool.Parse(value);
                        break;
                    case "--client-update":
                        settings.ClientUpdateAvailable = bool.Parse(value);
                        break;
                    case "--upgrade-bonus":
                        settings.UpgradeBonus = int.Parse(value);
                        break;
                    case "--abtest":
                        settings.AbTests[value.Split('=')[0]] = value.Substring(value.IndexOf('=') + 1);
                        break;
                    case "--video-ads":
                        settings.VideoAds = bool.Parse(value);
                        break;
                    case "--video-ads-daily-max":
                        settings.VideoAdsDailyMax = int.Parse(value);
                        break;
                    case "--interstitials":
                        settings.Interstitials = bool.Parse(value);
                        break;
                    case "--event":
                        settings.CurrentEvent = int.Parse(value);
                        break;
                    case "--event-lives":
                        foreach (CupEvent cup in settings.Events.Values)
                        {
                            cup.Lives = int.Parse(value);
                        }
                        break;
                    case "--event-seconds":
                        settings.EventSeconds = int.Parse(value);
                        break;
                    case "--event-results-seconds":
                        settings.EventResultsSeconds = int.Parse(value);
                        break;
                    case "--daily-bonus":
                        settings.DailyBonus = long.Parse(value);
                        break;
                    case "--configuration":
                        settings.ReadConfiguration(value);
                        break;
                    default:
                        throw new ArgumentException("unknown option " + args[i]);
                }
            }
            return settings;
        }
    }

    /// <summary>
    /// Accepts TLS clients on 127.0.0.1 and gives each a session on its own thread.
    /// </summary>
    public sealed class GameServer : IDisposable
    {
        private readonly ServerSettings settings;
        private readonly TcpListener listener;
        private readonly X509Certificate2 certificate;
        private readonly Lobby lobby;
        private readonly List<ClientSession> sessions = new List<ClientSession>();
        private Thread acceptThread;
        private volatile bool running;

        public GameServer(ServerSettings settings)
        {
            this.settings = settings;
            certificate = SelfSignedCertificate.Create(settings.CertificatePath);
            listener = new TcpListener(IPAddress.Loopback, settings.Port);
            lobby = new Lobby(settings);
        }

        public int Port
        {
            get { return ((IPEndPoint)listener.LocalEndpoint).Port; }
        }

        public Lobby Lobby
        {
            get { return lobby; }
        }

        public void Start()
        {
            listener.Start();
            running = true;
            lobby.Start();
            acceptThread = new Thread(AcceptLoop);
            acceptThread.IsBackground = true;
            acceptThread.Start();
        }

        private void AcceptLoop()
        {
            while (running)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    break;
                }
                catch (ObjectDisposedException)
                {
                    break;
                }
                Thread thread = new Thread(() => Serve(client));
                thread.IsBackground = true;
                thread.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            client.NoDelay = true;
            SslStream stream = new SslStream(client.GetStream(), false);
            try
            {
                stream.AuthenticateAsServer(certificate, false, SslProtocols.Tls12, false);
            }
            catch (Exception e)
            {
                Console.WriteLine("GameServer: TLS handshake failed: " + e.Message);
                client.Close();
                return;
            }
            ClientSession session = new ClientSession(client, stream, lobby);
            lock (sessions)
            {
                sessions.Add(session);
            }
            session.Run();
            lock (sessions)
            {
                sessions.Remove(session);
            }
        }

        /// <summary>Going down drops the connected clients too.</summary>
        public void Dispose()
        {
            running = false;
            listener.Stop();
            lobby.Stop();
            lock (sessions)
            {
                foreach (ClientSession session in sessions)
                {
                    session.Close();
                }
            }
        }
    }
}
