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

    public class ServerSettings
    {
        public int Port = 8443;
        public float BotWaitSeconds = 5f;
        public float MatchStartDelaySeconds = 3f;
        public int TurnTimeoutMs = 15000;
        public int MatchDurationSeconds = 60;
        public int PenaltyKicks = 5;
        public int RunSeconds;
        public string CertificatePath;
        public string[] Weathers = { "sunny", "rain", "snow" };

        /// <summary>The products a new account starts with (product id to quantity; a ball's quantity is its level).</summary>
        public Dictionary<int, int> StartingProducts = new Dictionary<int, int>();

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

        /// <summary>The states of the game's tutorial, and those that end with a finished bot match (the shooting
        /// race match; the free-kick match with its goalkeeping): by then the states before each are done too.</summary>
        public int TutorialStates = 8;
        public int[] TutorialMatchStates = { 1, 6 };

        /// <summary>A tier's match: a shooting race on its clock (extra time once when level) or a shoot-out of Kicks
        /// kicks each, then sudden death, ended level by its clock; the winner's prize (after the tier's taxes) and
        /// the xp of a win and a loss.</summary>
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

        /// <summary>The bags by category, as the configuration's purchases and bags list them.</summary>
        public Dictionary<string, BagOffer> Bags = new Dictionary<string, BagOffer>
        {
            { "common", new BagOffer { Price = 250, Currency = "coins", Cards = 3, CardId = 6000 } },
            { "premium", new BagOffer { Price = 50, Currency = "cash", Cards = 6, CardId = 6006 } },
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

        public static ServerSettings Parse(string[] args)
        {
            // The program's new players start the tutorial, owning the classic ball as the configuration's balls start it.
            ServerSettings settings = new ServerSettings { NewAccountTutorialState = 0, StartingProducts = { { 5000, 1 } } };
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
                    case "--certificate":
                        settings.CertificatePath = value;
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
