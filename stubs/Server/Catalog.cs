// Stand-in for the meta server's item dictionary: catalog.json, read once, sent as getSetupData and
// read by the arena rules (prices, conditions, hit points, unit stats).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Server
{
    public class Catalog
    {
        public const long MONEY = 14;

        public readonly List<object> Items;
        private readonly Dictionary<long, Dictionary<string, object>> byId = new Dictionary<long, Dictionary<string, object>>();

        public Catalog(string path)
        {
            using (var doc = JsonDocument.Parse(File.ReadAllText(path)))
            {
                Items = (List<object>)((Dictionary<string, object>)FromJson(doc.RootElement))["items"];
            }
            foreach (Dictionary<string, object> item in Items)
            {
                byId[Convert.ToInt64(item["id"])] = item;
            }
        }

        // JSON as plain maps, lists, longs, doubles and strings, the shapes the client's GameData reads.
        private static object FromJson(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    return e.EnumerateObject().ToDictionary(p => p.Name, p => FromJson(p.Value));
                case JsonValueKind.Array:
                    return e.EnumerateArray().Select(FromJson).ToList();
                case JsonValueKind.Number:
                    return e.TryGetInt64(out long l) ? l : (object)e.GetDouble();
                case JsonValueKind.String:
                    return e.GetString();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        public IEnumerable<long> Ids(string type)
        {
            return byId.Where(p => (string)p.Value["type"] == type).Select(p => p.Key);
        }

        public string Type(long id)
        {
            return byId.TryGetValue(id, out var item) ? (string)item["type"] : null;
        }

        private Dictionary<string, object> Payload(long id)
        {
            return (Dictionary<string, object>)byId[id]["typePayload"];
        }

        public string Var(long id, string name)
        {
            var props = (Dictionary<string, object>)Payload(id)["props"];
            var v = ((List<object>)props["vars"]).Cast<Dictionary<string, object>>().FirstOrDefault(d => (string)d["name"] == name);
            return v == null ? null : v["value"].ToString();
        }

        public int Number(long id, string name)
        {
            return int.Parse(Var(id, name) ?? "0");
        }

        public int HitInterval(long unitId)
        {
            var props = (Dictionary<string, object>)Payload(unitId)["props"];
            var mod = ((List<object>)props["mods"]).Cast<Dictionary<string, object>>().First(d => (string)d["type"] == "DAMAGE_HIT_INTERVAL");
            return Convert.ToInt32(((Dictionary<string, object>)mod["value"])["inc"]);
        }

        public string BuildingType(long id)
        {
            return (string)Payload(id)["buildingType"];
        }

        public long[] ProduceReceipts(long buildingId)
        {
            return ((List<object>)Payload(buildingId)["produceReceipts"]).Select(Convert.ToInt64).ToArray();
        }

        public long Produces(long receiptId)
        {
            return Convert.ToInt64(Payload(receiptId)["produceTypeId"]);
        }

        public List<Dictionary<string, object>> Inputs(long receiptId)
        {
            return ((List<object>)Payload(receiptId)["input"]).Cast<Dictionary<string, object>>().ToList();
        }

        public bool MakesUnits(long buildingId)
        {
            return ProduceReceipts(buildingId).Any(r => Type(Produces(r)) == "UNIT");
        }

        // The faction's main building; an unknown faction gets the first main building listed.
        public long MainBuilding(string fraction)
        {
            var mains = Ids("BUILDING").Where(b => BuildingType(b) == "MAIN_BUILDING").ToList();
            return mains.FirstOrDefault(b => Var(b, "fraction") == fraction, mains[0]);
        }

        public string Fraction(string fraction)
        {
            return Var(MainBuilding(fraction), "fraction");
        }
    }
}
