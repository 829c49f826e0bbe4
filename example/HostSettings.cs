// Where the scenes point the game: the server stand-in on loopback. The values come from the
// server stand-in's own settings file (copied beside this program), then from the environment
// variables META_PORT, ARENA_PORT, HTTP_PORT and SERVER_SECRET; tests may set the fields directly.
using System;
using System.IO;
using System.Text.Json;

namespace Example
{
    public static class HostSettings
    {
        public const string Host = "127.0.0.1";
        public static int MetaPort = 7001;
        public static int ArenaPort = 7002;
        public static int HttpPort = 7003;
        public static string Secret = "stand-in-secret";

        static HostSettings()
        {
            string file = Path.Combine(AppContext.BaseDirectory, "server.settings.json");
            if (File.Exists(file))
            {
                JsonElement s = JsonDocument.Parse(File.ReadAllText(file)).RootElement;
                MetaPort = s.TryGetProperty("metaPort", out JsonElement v) ? v.GetInt32() : MetaPort;
                ArenaPort = s.TryGetProperty("arenaPort", out v) ? v.GetInt32() : ArenaPort;
                HttpPort = s.TryGetProperty("httpPort", out v) ? v.GetInt32() : HttpPort;
                Secret = s.TryGetProperty("secret", out v) ? v.GetString() : Secret;
            }
            MetaPort = Env("META_PORT", MetaPort);
            ArenaPort = Env("ARENA_PORT", ArenaPort);
            HttpPort = Env("HTTP_PORT", HttpPort);
            Secret = Environment.GetEnvironmentVariable("SERVER_SECRET") ?? Secret;
        }

        static int Env(string name, int fallback)
        {
            return int.TryParse(Environment.GetEnvironmentVariable(name), out int v) ? v : fallback;
        }

        public static string AnalyticsUrl
        {
            get { return "http://" + Host + ":" + HttpPort + "/"; }
        }
    }
}
