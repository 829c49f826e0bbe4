// Stand-in for the game's servers: the meta server (TCP), the arena server (TCP) and the tutorial
// analytics web API (HTTP), all on loopback. Frames are a 4-byte big-endian length and MessagePack
// values: requests id, session, name, payload; replies id, response name, server time ms, payload.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using GameDevWare.Serialization;
using GameDevWare.Serialization.MessagePack;

namespace Server
{
    public class ServerSettings
    {
        public int MetaPort = 7001;
        public int ArenaPort = 7002;
        public int HttpPort = 7003;
        public string Secret = "stand-in-secret";
        public int BattleSeconds = 300;
        public int StartMoney = 100;
        public int BuildMs = 5000;
        public int BotThinkMs = 5000;
    }

    public class Connection
    {
        // Client request ids count up from 0, so pushes and errors use an id no request has.
        public const int PUSH_ID = -1;

        private readonly TcpClient client;
        private readonly NetworkStream stream;

        public Connection(TcpClient client)
        {
            this.client = client;
            stream = client.GetStream();
        }

        public void Send(int id, string name, long time, Dictionary<string, object> payload)
        {
            var ms = new MemoryStream();
            ms.Write(new byte[4]);
            var writer = new MsgPackWriter(ms, new SerializationContext());
            writer.Write(id);
            writer.Write(name);
            writer.WriteValue(time, typeof(long));
            writer.WriteValue(payload, typeof(Dictionary<string, object>));
            var frame = ms.ToArray();
            BinaryPrimitives.WriteInt32BigEndian(frame, frame.Length - 4);
            try
            {
                lock (stream)
                {
                    stream.Write(frame);
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
            }
        }

        public async Task<(int id, string session, string name, Dictionary<string, object> payload)> Receive()
        {
            var head = new byte[4];
            await stream.ReadExactlyAsync(head);
            var body = new byte[BinaryPrimitives.ReadInt32BigEndian(head)];
            await stream.ReadExactlyAsync(body);
            var reader = new MsgPackReader(new MemoryStream(body), new SerializationContext(), Endianness.BigEndian);
            int id = reader.ReadInt32();
            string session = reader.ReadString();
            string name = reader.ReadString();
            return (id, session, name, (Dictionary<string, object>)reader.ReadValue(typeof(Dictionary<string, object>)));
        }

        public void Close()
        {
            client.Close();
        }
    }

    public class StandInServer : IDisposable
    {
        private class Ticket
        {
            public Player Player;
            public Connection Connection;
            public int RequestId;
        }

        private readonly ServerSettings settings;
        private readonly object gate = new object();
        private readonly CancellationTokenSource stop = new CancellationTokenSource();
        private readonly List<Connection> connections = new List<Connection>();
        private readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
        private readonly Dictionary<string, Player> metaSessions = new Dictionary<string, Player>();
        private readonly Dictionary<string, (Arena arena, Player player)> arenaSessions = new Dictionary<string, (Arena, Player)>();
        private readonly List<Arena> arenas = new List<Arena>();
        private readonly Dictionary<string, string> tutorialPaths = new Dictionary<string, string>();
        private Catalog catalog;
        private TcpListener meta, arena;
        private HttpListener http;
        private Ticket waiting;
        private long nextPlayerId = 1;

        public StandInServer(ServerSettings settings)
        {
            this.settings = settings;
        }

        // Read when an arena is made, so a test may change them before a battle starts.
        public ServerSettings Settings => settings;
        public int MetaPort { get; private set; }
        public int ArenaPort { get; private set; }
        public int HttpPort { get; private set; }

        public void Start()
        {
            catalog = new Catalog(Path.Combine(AppContext.BaseDirectory, "catalog.json"));
            meta = Listen(settings.MetaPort, OnMeta);
            arena = Listen(settings.ArenaPort, OnArena);
            MetaPort = ((IPEndPoint)meta.LocalEndpoint).Port;
            ArenaPort = ((IPEndPoint)arena.LocalEndpoint).Port;
            HttpPort = settings.HttpPort != 0 ? settings.HttpPort : FreePort();
            http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + HttpPort + "/");
            http.Start();
            Task.Run(ServeHttp);
            Task.Run(TickLoop);
        }

        public void Stop()
        {
            if (stop.IsCancellationRequested)
            {
                return;
            }
            stop.Cancel();
            meta?.Stop();
            arena?.Stop();
            http?.Close();
            lock (gate)
            {
                connections.ForEach(c => c.Close());
            }
        }

        public void Dispose()
        {
            Stop();
        }

        // The last path the analytics API took for the user, or null.
        public string TutorialPath(string userId)
        {
            lock (gate)
            {
                return tutorialPaths.TryGetValue(userId, out var path) ? path : null;
            }
        }

        private static long Now()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private TcpListener Listen(int port, Action<Connection, int, string, string, Dictionary<string, object>> handle)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Task.Run(async () =>
            {
                while (!stop.IsCancellationRequested)
                {
                    TcpClient client;
                    try
                    {
                        client = await listener.AcceptTcpClientAsync(stop.Token);
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    _ = Task.Run(() => Serve(new Connection(client), handle));
                }
            });
            return listener;
        }

        private async Task Serve(Connection c, Action<Connection, int, string, string, Dictionary<string, object>> handle)
        {
            lock (gate)
            {
                connections.Add(c);
            }
            try
            {
                while (true)
                {
                    var rq = await c.Receive();
                    lock (gate)
                    {
                        try
                        {
                            handle(c, rq.id, rq.session, rq.name, rq.payload ?? new Dictionary<string, object>());
                        }
                        catch (Exception e)
                        {
                            Error(c, rq.name + ": " + e.Message);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The client closed the connection, or sent bytes that are no frame.
            }
            finally
            {
                c.Close();
                lock (gate)
                {
                    connections.Remove(c);
                }
            }
        }

        private static Dictionary<string, object> Map(params (string key, object value)[] entries)
        {
            return entries.ToDictionary(e => e.key, e => e.value);
        }

        private void Reply(Connection c, int id, string name, Dictionary<string, object> payload)
        {
            c.Send(id, name, Now(), payload);
        }

        // Errors are pushed, so they reach the client's "serverError" handler even when a callback waits.
        private void Error(Connection c, string message)
        {
            Console.WriteLine("  serverError: " + message);
            c.Send(Connection.PUSH_ID, "serverError", Now(), Map(("message", message)));
        }

        private void OnMeta(Connection c, int id, string session, string name, Dictionary<string, object> p)
        {
            Console.WriteLine("meta " + name + " session=" + (session ?? "-"));
            if (name == "signIn")
            {
                var user = p.GetValueOrDefault("platform") + ":" + p.GetValueOrDefault("platformUserId");
                if (!players.TryGetValue(user, out var player))
                {
                    player = players[user] = new Player { Id = nextPlayerId, Name = "Player " + nextPlayerId++ };
                }
                var sessionId = Guid.NewGuid().ToString("N");
                metaSessions[sessionId] = player;
                Reply(c, id, "signInResponse", Map(("sessionId", sessionId)));
                return;
            }
            if (session == null || !metaSessions.TryGetValue(session, out var me))
            {
                Error(c, name + ": no valid session");
                return;
            }
            var running = arenas.FirstOrDefault(a => !a.Finished && a.Players.Contains(me));
            switch (name)
            {
                case "ping":
                    Reply(c, id, "pongResponse", Map());
                    break;
                case "getSetupData":
                    Reply(c, id, "getSetupDataResponse", Map(("items", catalog.Items)));
                    break;
                case "getPlayerProfile":
                    var inventory = catalog.Ids("RECEIPT").Select(r => (object)Map(("id", Arena.InstanceId(me, r)), ("typeId", r), ("value", 1L))).ToList();
                    Reply(c, id, "getPlayerProfileResponse", Map(("playerId", me.Id), ("inventory", inventory)));
                    break;
                case "getCurrentArena":
                    Reply(c, id, "getCurrentArenaResponse", running == null
                        ? Map(("status", "NOT_ACTIVE"))
                        : Map(("status", "ACTIVE"), ("ip", "127.0.0.1"), ("port", ArenaPort.ToString()), ("token", running.Tokens[me.Id]), ("arenaInfo", running.Info(me))));
                    break;
                case "createTicket":
                    me.Fraction = catalog.Fraction(p.GetValueOrDefault("fraction") as string);
                    if (waiting == null || waiting.Player == me)
                    {
                        waiting = new Ticket { Player = me, Connection = c, RequestId = id };
                        break;
                    }
                    var pvp = NewArena(new List<Player> { waiting.Player, me }, "pvp");
                    TicketReply(waiting.Connection, waiting.RequestId, "createTicketResponse", pvp, waiting.Player);
                    TicketReply(c, id, "createTicketResponse", pvp, me);
                    waiting = null;
                    break;
                case "createTicketWithBot":
                    me.Fraction = catalog.Fraction(p.GetValueOrDefault("fraction") as string);
                    var bot = new Player { Id = nextPlayerId++, Name = "Bot", Fraction = me.Fraction, Bot = true };
                    TicketReply(c, id, "createTicketWithBotResponse", NewArena(new List<Player> { bot, me }, "bot"), me);
                    break;
                case "createTicketForTutorial":
                    var phase = p.GetValueOrDefault("tutorialPhase") as string;
                    if (phase != "phase_1" && phase != "phase_2")
                    {
                        Error(c, "unknown tutorial phase " + phase);
                        break;
                    }
                    me.Fraction = catalog.Fraction(null);
                    var tutor = new Player { Id = nextPlayerId++, Name = "Bot", Fraction = me.Fraction, Bot = true };
                    TicketReply(c, id, "createTicketForTutorialResponse", NewArena(new List<Player> { tutor, me }, phase), me);
                    break;
                case "removeTicket":
                    // A waiting ticket is dropped; a running battle is left, and the other side wins it.
                    string status = "NOT_FOUND";
                    if (waiting != null && waiting.Player == me)
                    {
                        waiting = null;
                        status = "SUCCESS";
                    }
                    else if (running != null)
                    {
                        End(running, running.Players.First(x => x != me).Id);
                        status = "SUCCESS";
                    }
                    Reply(c, id, "removeTicketResponse", Map(("status", status)));
                    break;
                default:
                    Error(c, "unknown request " + name);
                    break;
            }
        }

        private Arena NewArena(List<Player> arenaPlayers, string mode)
        {
            var a = new Arena(catalog, arenaPlayers, mode, settings);
            arenas.Add(a);
            return a;
        }

        private void TicketReply(Connection c, int id, string name, Arena a, Player p)
        {
            Reply(c, id, name, Map(("ip", "127.0.0.1"), ("port", ArenaPort), ("token", a.Tokens[p.Id])));
        }

        private void OnArena(Connection c, int id, string session, string name, Dictionary<string, object> p)
        {
            Console.WriteLine("arena " + name + " session=" + (session ?? "-"));
            if (name == "signIn")
            {
                var token = p.GetValueOrDefault("token") as string;
                var a = arenas.FirstOrDefault(x => !x.Finished && x.Tokens.ContainsValue(token));
                if (a == null)
                {
                    Error(c, "no running arena for token " + token);
                    return;
                }
                var sessionId = Guid.NewGuid().ToString("N");
                arenaSessions[sessionId] = (a, a.Players.First(x => a.Tokens[x.Id] == token));
                Reply(c, id, "signInResponse", Map(("sessionId", sessionId)));
                return;
            }
            if (session == null || !arenaSessions.TryGetValue(session, out var s))
            {
                Error(c, name + ": no valid session");
                return;
            }
            string error = null;
            switch (name)
            {
                case "getArenaInfo":
                    Reply(c, id, "getArenaInfoResponse", s.arena.Info(s.player));
                    return;
                case "readyToBattle":
                    s.arena.Ready(s.player, c, Now());
                    break;
                case "makeBuilding":
                    error = s.arena.MakeBuilding(s.player, Convert.ToInt64(p["receiptId"]), Convert.ToInt32(p["i"]), Convert.ToInt32(p["j"]), Now());
                    break;
                case "makeUnit":
                    error = s.arena.MakeUnit(s.player, Convert.ToInt64(p["receiptId"]), Convert.ToInt32(p["buildingId"]), Now());
                    break;
                default:
                    error = "unknown request " + name;
                    break;
            }
            if (error != null)
            {
                Error(c, error);
                return;
            }
            Reply(c, id, name + "Response", Map());
        }

        private void End(Arena a, long? winnerId)
        {
            a.Finished = true;
            foreach (var w in a.Watchers.Values)
            {
                w.Send(Connection.PUSH_ID, "battleEndResponse", Now(), Map(("winnerId", winnerId)));
            }
        }

        private async Task TickLoop()
        {
            while (!stop.IsCancellationRequested)
            {
                try
                {
                    await Task.Delay(Arena.TICK_MS, stop.Token);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
                lock (gate)
                {
                    long now = Now();
                    foreach (var a in arenas.Where(x => x.Running && !x.Finished))
                    {
                        var tick = a.Step(now, out bool ended, out long? winnerId);
                        foreach (var w in a.Watchers.Values)
                        {
                            w.Send(Connection.PUSH_ID, "tickResponse", now, tick);
                        }
                        if (ended)
                        {
                            End(a, winnerId);
                        }
                    }
                    arenas.RemoveAll(x => x.Finished);
                }
            }
        }

        private async Task ServeHttp()
        {
            while (!stop.IsCancellationRequested)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = await http.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    string body = await new StreamReader(ctx.Request.InputStream).ReadToEndAsync();
                    var form = body.Split('&', StringSplitOptions.RemoveEmptyEntries).Select(f => f.Split('=', 2))
                        .ToDictionary(f => WebUtility.UrlDecode(f[0]), f => WebUtility.UrlDecode(f.Length > 1 ? f[1] : ""));
                    var answer = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(Analytics(form)));
                    ctx.Response.ContentType = "application/json";
                    ctx.Response.OutputStream.Write(answer);
                    ctx.Response.Close();
                }
                catch (Exception e)
                {
                    Console.WriteLine("http request dropped: " + e.Message);
                }
            }
        }

        // sig is md5 of api_id, every other field but sig and random as key=value in sorted key
        // order, and the secret, as HTTPRequest signs it.
        private Dictionary<string, string> Analytics(Dictionary<string, string> form)
        {
            var method = form.GetValueOrDefault("method");
            var user = form.GetValueOrDefault("user_id") ?? "";
            Console.WriteLine("http " + method + " user=" + user);
            var keys = form.Keys.Where(k => k != "api_id" && k != "sig" && k != "random").ToList();
            keys.Sort();
            var signed = form.GetValueOrDefault("api_id") + string.Concat(keys.Select(k => k + "=" + form[k])) + settings.Secret;
            var sig = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(signed)));
            if (!string.Equals(sig, form.GetValueOrDefault("sig"), StringComparison.OrdinalIgnoreCase))
            {
                return new Dictionary<string, string> { ["status"] = "error", ["message"] = "wrong sig" };
            }
            if (method != "setMyTutorial")
            {
                return new Dictionary<string, string> { ["status"] = "error", ["message"] = "unknown method " + method };
            }
            var path = form.GetValueOrDefault("tutorial_path") ?? "";
            lock (gate)
            {
                tutorialPaths[user] = path;
            }
            return new Dictionary<string, string> { ["status"] = "ok", ["user_id"] = user, ["tutorial_path"] = path };
        }
    }
}
