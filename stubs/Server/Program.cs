// Stand-in for the game's server hosts: reads the settings (server.settings.json beside the program,
// or --settings FILE, then --meta-port, --arena-port, --http-port, --secret, --battle-seconds) and
// runs StandInServer until Ctrl+C.
using System;
using System.IO;
using System.Text.Json;
using System.Threading;

namespace Server
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int at = Array.IndexOf(args, "--settings");
            string file = at >= 0 && at + 1 < args.Length ? args[at + 1] : Path.Combine(AppContext.BaseDirectory, "server.settings.json");
            var settings = File.Exists(file)
                ? JsonSerializer.Deserialize<ServerSettings>(File.ReadAllText(file), new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true })
                : new ServerSettings();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--meta-port": settings.MetaPort = int.Parse(args[i + 1]); break;
                    case "--arena-port": settings.ArenaPort = int.Parse(args[i + 1]); break;
                    case "--http-port": settings.HttpPort = int.Parse(args[i + 1]); break;
                    case "--secret": settings.Secret = args[i + 1]; break;
                    case "--battle-seconds": settings.BattleSeconds = int.Parse(args[i + 1]); break;
                    case "--settings": break;
                    default: throw new ArgumentException("unknown argument " + args[i]);
                }
            }
            using (var server = new StandInServer(settings))
            {
                server.Start();
                Console.WriteLine("meta 127.0.0.1:" + server.MetaPort + ", arena 127.0.0.1:" + server.ArenaPort + ", analytics http://127.0.0.1:" + server.HttpPort + "/");
                var quit = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) =>
                {
                    e.Cancel = true;
                    quit.Set();
                };
                quit.Wait();
            }
        }
    }
}
