// Stand-in for the Fun AB (Andar Bahar) game server: a 60 s round that draws a joker card and the
// Andar and Bahar cards that end the deal, its bets and wins, in the shapes FunAB/ApiHandler.cs and
// FunAB/ResultPanel.cs read.
using System.Globalization;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class FunABTable : GameTable
    {
        static readonly string[] s_Colours = { "f", "c", "k", "l" };
        /// <summary>The table of the server last built.</summary>
        public static FunABTable Table { get; private set; }

        // The client asks for the result and the win once, at 5 s before the round ends.
        public FunABTable(Store store) : base(store, "Fun AB", 60, 5) { }

        /// <summary>A joker "{colour}_{rank}"; the winning side (type "under" or "bahar") ends on a
        /// card of the joker's rank, the other side on a card of another rank.</summary>
        protected override Result Draw()
        {
            int rank = Random.Next(1, 14), other = (rank + Random.Next(1, 13) - 1) % 13 + 1;
            string colour = s_Colours[Random.Next(4)];
            string match = s_Colours.Where(c => c != colour).ElementAt(Random.Next(3)), rest = s_Colours[Random.Next(4)];
            var r = new Result { drawno = rank.ToString(), booster = Booster(3) };
            bool andar = Random.Next(2) == 0;
            r.extra["color"] = colour;
            r.extra["type"] = andar ? "under" : "bahar";
            r.extra["andarcardno"] = (andar ? rank : other).ToString();
            r.extra["andarcardcolor"] = andar ? match : rest;
            r.extra["baharcardno"] = (andar ? other : rank).ToString();
            r.extra["baharcardcolor"] = andar ? rest : match;
            return r;
        }

        /// <summary>Each draw pays its qty at the odds of one card of 52: a rank 13, a suit 4, the
        /// winning side 2. Split spots spread their stake, so "1-2-3-4-5-6" pays 13/6 of it.</summary>
        protected override double Payout(JsonObject draw, Result result)
        {
            string no = (string)draw["drawno"];
            int odds = no == result.drawno ? 13 : no == (string)result.extra["color"] ? 4 : no == (string)result.extra["type"] ? 2 : 0;
            return (double)draw["drawqty"] * odds;
        }

        static JsonObject Item(Result r)
        {
            var item = new JsonObject { ["_id"] = r.round.ToString(), ["drawno"] = int.Parse(r.drawno), ["booster"] = r.booster, ["random"] = 0 };
            foreach (var pair in r.extra) item[pair.Key] = (string)pair.Value;
            return item;
        }

        public static void Map(RouteGroupBuilder api, Store store)
        {
            var table = Table = new FunABTable(store);
            string id = table.Game.gameId;

            GameRoutes.Get(api, "/gettimer", id, q => new { success = true, time = table.Clock.TimeLeft, gameId = id, type = "timer" });
            GameRoutes.Get(api, "/lastfiveresult", id, q => new { success = true, data = new JsonArray(table.History(5).Select(r => (JsonNode)Item(r)).ToArray()) });
            GameRoutes.Get(api, "/winresult", id, q => table.Known(table.Clock.Round)
                ? new { success = true, data = new JsonArray(Item(table.ResultOf(table.Clock.Round))) }
                : new { success = false, data = new JsonArray() });
            GameRoutes.Get(api, "/getlastwinnumber", id, q =>
            {
                var last = Item(table.History(1)[0]);
                last["success"] = true;
                return last;
            });
            GameRoutes.Get(api, "/win", id, q => new { success = true, winamount = (float)table.Win(q["id"]) });
            GameRoutes.Post(api, "/take", id, body =>
            {
                string user = (string)body["id"];
                table.Take(user);
                lock (store) return new { success = true, updatedBalance = store.UserById(user)?.balance ?? 0 };
            });
            GameRoutes.Post(api, "/createbet", id, body =>
            {
                double.TryParse((string)body["totalBet"], NumberStyles.Float, CultureInfo.InvariantCulture, out double total);
                var draws = (body["draws"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().Select(d => (JsonObject)d.DeepClone());
                bool ok = table.PlaceBet((string)body["userId"], total, draws);
                return new { success = ok, message = ok ? "Bet placed" : "Insufficient balance" };
            });
            // This round's bets by label, or, while its win is untaken, the last round's: the client
            // lights the winning spots from them after the deal.
            GameRoutes.Get(api, "/getBetData", id, q =>
            {
                string userId = q["userId"];
                long round = table.Clock.Round;
                var tickets = table.Bets(userId, round);
                if (tickets.Count == 0 && table.Win(userId) > 0) tickets = table.Bets(userId, --round);
                var last = Item(table.History(1)[0]);
                var data = new JsonObject();
                foreach (var spot in tickets.SelectMany(t => t.draws).GroupBy(d => (string)d["label"]))
                    data[spot.Key] = new JsonArray(new JsonObject
                    {
                        ["label"] = spot.Key, ["sumDrawQty"] = (int)Math.Round(spot.Sum(d => (double)d["drawqty"])),
                        ["resultDrawno"] = last["drawno"].ToString(), ["resultBooster"] = (int)last["booster"], ["resultRandomValue"] = 0,
                        ["resultAndarCardNo"] = (string)last["andarcardno"], ["resultAndarCardColor"] = (string)last["andarcardcolor"],
                        ["resultBaharCardNo"] = (string)last["baharcardno"], ["resultBaharCardColor"] = (string)last["baharcardcolor"],
                    });
                return new { success = true, data };
            });
            GameRoutes.DayResults(api, table, r => (string)r.extra["color"]);
        }
    }
}
