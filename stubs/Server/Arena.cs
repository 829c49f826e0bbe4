// Stand-in for the game's arena server rules: one battle on the 18x32 grid (1080x1920 field) with
// buildings, unit production, mines, units walking to the nearest enemy, and the battle's end.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Server
{
    public class Player
    {
        public long Id;
        public string Name;
        public string Fraction;
        public bool Bot;
    }

    public class Arena
    {
        public const int TICK_MS = 200;
        private const int CELL = 60;
        private const int BUILDING_RADIUS = 60;
        private const int UNIT_MS = 3000;
        private const int MAX_QUEUE = 3;
        private const int MINE_STACK = 10;
        private const int MINE_MS = 4000;

        private class Actor
        {
            public int Id;
            public string Type;
            public long TypeId;
            public long OwnerId;
            public double X, Y, LookX, LookY;
            public int? I, J;
            public int Life;
            public long? ProducedFromId;
            public long NextHitAt;
            public readonly List<long> Queue = new List<long>();
            public readonly Dictionary<string, Dictionary<string, object>> Processes = new Dictionary<string, Dictionary<string, object>>();

            public bool Built => Type == "BUILDING" && Life > 0 && !Processes.ContainsKey("UNDER_CONSTRUCTION");
        }

        public readonly List<Player> Players;
        public readonly Dictionary<long, string> Fractions = new Dictionary<long, string>();
        public readonly Dictionary<long, string> Tokens = new Dictionary<long, string>();
        public readonly Dictionary<long, Connection> Watchers = new Dictionary<long, Connection>();
        public bool Running, Finished;

        private readonly Catalog catalog;
        private readonly ServerSettings settings;
        private readonly bool botActive;
        private readonly Dictionary<long, int> money = new Dictionary<long, int>();
        private readonly List<Actor> actors = new List<Actor>();
        private long startedAt, finishedAt, nextBotThink, tick;
        private int nextId = 1;

        // mode: "pvp", "bot", "phase_1" or "phase_2". The first player's base is at the top rows (small
        // y), the second player's is mirrored at the bottom rows; the client shows the first player
        // inverted, so bot arenas list the bot first.
        public Arena(Catalog catalog, List<Player> players, string mode, ServerSettings settings)
        {
            this.catalog = catalog;
            this.settings = settings;
            Players = players;
            botActive = mode == "bot";
            foreach (var p in players)
            {
                money[p.Id] = settings.StartMoney;
                Fractions[p.Id] = p.Fraction;
                Tokens[p.Id] = Guid.NewGuid().ToString("N");
                AddBuilding(p, catalog.MainBuilding(p.Fraction), Row(p, 1), Col(p, 8), 0, false);
            }
            var human = players.First(p => !p.Bot);
            if (mode == "phase_1")
            {
                AddBuilding(human, 41, Row(human, 4), Col(human, 4), 0, false);
                AddBuilding(human, 59, Row(human, 4), Col(human, 12), 0, false);
            }
        }

        public static long InstanceId(Player p, long receiptId)
        {
            return p.Id * 1000 + receiptId;
        }

        public List<object> ReceiptInstances(Player p)
        {
            return catalog.Ids("RECEIPT").Select(r => (object)new Dictionary<string, object> { ["id"] = InstanceId(p, r), ["typeId"] = r }).ToList();
        }

        public Dictionary<string, object> Info(Player self)
        {
            return new Dictionary<string, object>
            {
                ["selfPlayerId"] = self.Id,
                ["arenaPlayerProfiles"] = Players.Select(p => (object)new Dictionary<string, object>
                {
                    ["playerId"] = p.Id, ["fraction"] = Fractions[p.Id], ["playerName"] = p.Name, ["avatarUrl"] = "",
                    ["receipts"] = ReceiptInstances(p)
                }).ToList()
            };
        }

        // The battle starts once every human player is ready; a player joining a running battle just watches.
        public void Ready(Player p, Connection c, long now)
        {
            Watchers[p.Id] = c;
            if (!Running && Players.All(x => x.Bot || Watchers.ContainsKey(x.Id)))
            {
                Running = true;
                startedAt = now;
                finishedAt = now + settings.BattleSeconds * 1000L;
                nextBotThink = now + settings.BotThinkMs;
            }
        }

        private int Row(Player p, int i)
        {
            return p == Players[0] ? i : 30 - i;
        }

        private int Col(Player p, int j)
        {
            return p == Players[0] ? j : 16 - j;
        }

        private void AddBuilding(Player p, long typeId, int i, int j, long now, bool construct)
        {
            var a = new Actor
            {
                Id = nextId++, Type = "BUILDING", TypeId = typeId, OwnerId = p.Id, I = i, J = j,
                X = (j + 1) * CELL, Y = (i + 1) * CELL, LookY = p == Players[0] ? 1 : -1, Life = catalog.Number(typeId, "hitPoints")
            };
            actors.Add(a);
            if (construct)
            {
                AddProcess(a, "UNDER_CONSTRUCTION", ("startedAt", now), ("finishedAt", now + settings.BuildMs));
            }
            else
            {
                Complete(a, now);
            }
        }

        private void AddProcess(Actor a, string type, params (string, object)[] values)
        {
            var process = new Dictionary<string, object> { ["id"] = nextId++, ["processType"] = type };
            foreach (var (k, v) in values)
            {
                process[k] = v;
            }
            a.Processes[type] = process;
        }

        private void Complete(Actor a, long now)
        {
            a.Processes.Remove("UNDER_CONSTRUCTION");
            if (catalog.BuildingType(a.TypeId) == "MINE_BUILDING")
            {
                AddProcess(a, "PERMANENT_MINING", ("resourceStackSize", MINE_STACK), ("nextStackProductionTime", now + MINE_MS));
            }
            if (catalog.MakesUnits(a.TypeId))
            {
                AddProcess(a, "MAKING_UNIT", ("startedAt", null), ("finishedAt", null), ("typeIds", new List<object>()));
            }
        }

        private bool Meets(long owner, Dictionary<string, object> input)
        {
            long typeId = Convert.ToInt64(input["typeId"]), value = Convert.ToInt64(input["value"]);
            long have = typeId == Catalog.MONEY ? money[owner] : actors.Count(a => a.OwnerId == owner && a.TypeId == typeId && (a.Type == "UNIT" || a.Built));
            switch ((string)input["operand"])
            {
                case "EQ": return have == value;
                case "GT": return have > value;
                case "GTE": return have >= value;
                case "LT": return have < value;
                case "LTE": return have <= value;
                default: return have != value;
            }
        }

        // Checks the receipt instance and its inputs, then spends the price (the first input's value).
        private string Pay(Player p, long instanceId, string produceType, out long produceTypeId)
        {
            long receipt = instanceId - p.Id * 1000;
            produceTypeId = 0;
            if (!Running || Finished)
            {
                return "battle is not running";
            }
            if (catalog.Type(receipt) != "RECEIPT" || catalog.Type(catalog.Produces(receipt)) != produceType)
            {
                return "no " + produceType + " receipt " + instanceId;
            }
            var inputs = catalog.Inputs(receipt);
            if (!inputs.All(x => Meets(p.Id, x)))
            {
                return "receipt conditions not met";
            }
            money[p.Id] -= Convert.ToInt32(inputs[0]["value"]);
            produceTypeId = catalog.Produces(receipt);
            return null;
        }

        private bool Free(int i, int j)
        {
            return i >= 0 && j >= 0 && i <= 30 && j <= 16 &&
                   !actors.Any(a => a.Type == "BUILDING" && Math.Abs(a.I.Value - i) < 2 && Math.Abs(a.J.Value - j) < 2);
        }

        public string MakeBuilding(Player p, long instanceId, int i, int j, long now)
        {
            if (!Free(i, j))
            {
                return "cell " + i + "," + j + " is taken or outside the field";
            }
            var error = Pay(p, instanceId, "BUILDING", out long typeId);
            if (error == null)
            {
                AddBuilding(p, typeId, i, j, now, true);
            }
            return error;
        }

        public string MakeUnit(Player p, long instanceId, int buildingId, long now)
        {
            var b = actors.FirstOrDefault(a => a.Id == buildingId && a.OwnerId == p.Id && a.Built);
            if (b == null || !catalog.ProduceReceipts(b.TypeId).Contains(instanceId - p.Id * 1000))
            {
                return "building " + buildingId + " cannot make receipt " + instanceId;
            }
            if (b.Queue.Count >= MAX_QUEUE)
            {
                return "queue is full";
            }
            var error = Pay(p, instanceId, "UNIT", out long typeId);
            if (error == null)
            {
                b.Queue.Add(typeId);
            }
            return error;
        }

        // One step of the rules; answers the tick payload, and the winner once the battle ends.
        public Dictionary<string, object> Step(long now, out bool ended, out long? winnerId)
        {
            // An actor that died in the last step was sent once more with its life; it goes now.
            var fallen = actors.Where(a => a.Life <= 0 && a.Type == "BUILDING" && catalog.BuildingType(a.TypeId) == "MAIN_BUILDING").Select(a => a.OwnerId).ToList();
            actors.RemoveAll(a => a.Life <= 0);
            foreach (var a in actors.ToList())
            {
                if (a.Processes.TryGetValue("UNDER_CONSTRUCTION", out var c) && now >= (long)c["finishedAt"])
                {
                    Complete(a, now);
                }
                if (a.Processes.TryGetValue("PERMANENT_MINING", out var m) && now >= (long)m["nextStackProductionTime"])
                {
                    money[a.OwnerId] += MINE_STACK;
                    m["nextStackProductionTime"] = now + MINE_MS;
                }
                if (a.Processes.TryGetValue("MAKING_UNIT", out var mk))
                {
                    Produce(a, mk, now);
                }
            }
            foreach (var u in actors.Where(a => a.Type == "UNIT" && a.Life > 0).ToList())
            {
                Fight(u, now);
            }
            if (botActive && now >= nextBotThink)
            {
                nextBotThink = now + settings.BotThinkMs;
                BotThink(Players.First(p => p.Bot), now);
            }
            ended = fallen.Count > 0 || now >= finishedAt;
            winnerId = fallen.Count == 1 ? Players.First(p => p.Id != fallen[0]).Id : (long?)null;
            return new Dictionary<string, object>
            {
                ["tick"] = tick++,
                ["actors"] = actors.Select(Dto).ToList(),
                ["playerTickInfos"] = Players.Select(p => (object)new Dictionary<string, object> { ["playerId"] = p.Id, ["resourceQuantity"] = money[p.Id] }).ToList(),
                ["currentTickMillis"] = now,
                ["startedAtMillis"] = startedAt,
                ["finishedAtMillis"] = finishedAt
            };
        }

        private void Produce(Actor b, Dictionary<string, object> mk, long now)
        {
            if (mk["startedAt"] != null && now >= (long)mk["finishedAt"])
            {
                long typeId = b.Queue[0];
                b.Queue.RemoveAt(0);
                double dir = b.OwnerId == Players[0].Id ? 1 : -1;
                var unit = new Actor
                {
                    Id = nextId++, Type = "UNIT", TypeId = typeId, OwnerId = b.OwnerId, ProducedFromId = b.Id,
                    X = b.X, Y = b.Y + dir * (BUILDING_RADIUS + catalog.Number(typeId, "widthRadius")), LookY = dir,
                    Life = catalog.Number(typeId, "hitPoints")
                };
                AddProcess(unit, "UNIT_BASIC_LOGIC", ("actionType", "IDLE"));
                actors.Add(unit);
                mk["startedAt"] = mk["finishedAt"] = null;
            }
            if (mk["startedAt"] == null && b.Queue.Count > 0)
            {
                mk["startedAt"] = now;
                mk["finishedAt"] = now + UNIT_MS;
            }
            mk["typeIds"] = b.Queue.Select(t => (object)t).ToList();
        }

        private double Radius(Actor a)
        {
            return a.Type == "BUILDING" ? BUILDING_RADIUS : catalog.Number(a.TypeId, "widthRadius");
        }

        // Nearest enemy unit within aggro radius, else the nearest enemy building; attack when in reach, else walk.
        private void Fight(Actor u, long now)
        {
            Func<Actor, double> dist = a => Math.Sqrt((a.X - u.X) * (a.X - u.X) + (a.Y - u.Y) * (a.Y - u.Y));
            var enemies = actors.Where(a => a.OwnerId != u.OwnerId && a.Life > 0).OrderBy(dist).ToList();
            var target = enemies.FirstOrDefault(a => a.Type == "UNIT" && dist(a) <= catalog.Number(u.TypeId, "aggroRadius") + Radius(a))
                         ?? enemies.FirstOrDefault(a => a.Type == "BUILDING");
            var logic = u.Processes["UNIT_BASIC_LOGIC"];
            if (target == null)
            {
                logic["actionType"] = "IDLE";
                return;
            }
            double d = dist(target), reach = Radius(u) + Radius(target) + catalog.Number(u.TypeId, "attackRange");
            if (d > 0)
            {
                u.LookX = (target.X - u.X) / d;
                u.LookY = (target.Y - u.Y) / d;
            }
            if (d < reach + 1)
            {
                logic["actionType"] = "ATTACK";
                if (now >= u.NextHitAt)
                {
                    target.Life -= catalog.Number(u.TypeId, "damage");
                    u.NextHitAt = now + catalog.HitInterval(u.TypeId);
                }
                return;
            }
            logic["actionType"] = "MOVE";
            double step = Math.Min(catalog.Number(u.TypeId, "speed") * TICK_MS / 1000.0, d - reach);
            u.X += u.LookX * step;
            u.Y += u.LookY * step;
        }

        // The bot makes a unit where it can, else builds one of each building its main building offers.
        private void BotThink(Player bot, long now)
        {
            var own = actors.Where(a => a.OwnerId == bot.Id).ToList();
            foreach (var b in own.Where(a => a.Built && a.Processes.ContainsKey("MAKING_UNIT")))
            {
                if (catalog.ProduceReceipts(b.TypeId).Any(r => MakeUnit(bot, InstanceId(bot, r), b.Id, now) == null))
                {
                    return;
                }
            }
            var main = own.FirstOrDefault(a => a.Type == "BUILDING" && catalog.BuildingType(a.TypeId) == "MAIN_BUILDING");
            if (main == null)
            {
                return;
            }
            foreach (var r in catalog.ProduceReceipts(main.TypeId).Where(r => !own.Any(a => a.TypeId == catalog.Produces(r))))
            {
                var spot = Enumerable.Range(1, 4).SelectMany(k => new[] { 2, 6, 10, 14 }.Select(j => (i: Row(bot, 1 + 3 * k), j: Col(bot, j))))
                    .FirstOrDefault(c => Free(c.i, c.j), (i: -1, j: -1));
                if (MakeBuilding(bot, InstanceId(bot, r), spot.i, spot.j, now) == null)
                {
                    return;
                }
            }
        }

        private object Dto(Actor a)
        {
            return new Dictionary<string, object>
            {
                ["type"] = a.Type, ["x"] = a.X, ["y"] = a.Y, ["id"] = a.Id, ["ownerId"] = a.OwnerId,
                ["processes"] = a.Processes.Values.Cast<object>().ToList(),
                ["i"] = a.I, ["j"] = a.J, ["life"] = a.Life, ["typeId"] = a.TypeId, ["producedFromId"] = a.ProducedFromId,
                ["lookAt"] = new Dictionary<string, object> { ["x"] = a.LookX, ["y"] = a.LookY }
            };
        }
    }
}
