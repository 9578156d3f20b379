// Stand-in for the Zero Roulette game server: a single-zero wheel (0-36) on a 60 s round, the
// client's countdown wrapping to 59. A draw wins when its drawno comes up; its label names the
// numbers its spot covers, and the pay follows the client's hover texts: a straight x 35, else
// 36 / numbers (split x 18, street x 12, corner x 9, line x 6, dozen and column x 3, halves x 2).
using System.Globalization;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class ZeroRouletteTable : GameTable
    {
        static readonly HashSet<int> s_Red = new HashSet<int> { 1, 3, 5, 7, 9, 12, 14, 16, 18, 19, 21, 23, 25, 27, 30, 32, 34, 36 };

        public ZeroRouletteTable(Store store) : base(store, "Zero Roulette", 60) { }

        public static string Color(string drawno) => drawno == "0" ? "green" : s_Red.Contains(int.Parse(drawno)) ? "red" : "black";

        protected override Result Draw() => new Result { drawno = Random.Next(37).ToString(), booster = Booster(3) };

        protected override double Payout(JsonObject draw, Result result)
        {
            if ((string)draw["drawno"] != result.drawno) return 0;
            int numbers = ((string)draw["label"] ?? "").Split('-').Length;
            return (double)draw["drawqty"] * numbers * (numbers == 1 ? 35 : 36 / numbers);
        }

        static object Item(Result r) => new { _id = "zr-" + r.round, r.drawno, r.booster, color = Color(r.drawno) };

        public static void Map(RouteGroupBuilder api, Store store)
        {
            var table = new ZeroRouletteTable(store);
            string id = table.Game.gameId;

            GameRoutes.Get(api, "/gettimer", id, q => new { time = table.Clock.TimeLeft, gameId = id, type = "timer" });
            GameRoutes.Get(api, "/lastresults", id, q => new { success = true, data = table.History(10).Select(Item) });
            GameRoutes.Get(api, "/winresult", id, q => table.Known(table.Clock.Round)
                ? Results.Json(new { success = true, data = new[] { Item(table.ResultOf(table.Clock.Round)) } })
                : Results.Json(new { success = false, message = "Result not declared yet" }));
            GameRoutes.Get(api, "/win", id, q => new { success = true, winamount = (int)Math.Round(table.Win(q["id"])) });
            GameRoutes.Post(api, "/take", id, body =>
            {
                string userId = (string)body["id"];
                double win = table.Take(userId);
                lock (store) return new { success = true, winamount = (int)Math.Round(win), updatedBalance = store.UserById(userId)?.balance ?? 0 };
            });
            GameRoutes.Post(api, "/createbet", id, body =>
            {
                double.TryParse((string)body["totalBet"], NumberStyles.Float, CultureInfo.InvariantCulture, out double total);
                var draws = (body["draws"] as JsonArray ?? new JsonArray()).OfType<JsonObject>();
                return table.PlaceBet((string)body["userId"], total, draws)
                    ? Results.Json(new { success = true, message = "Bet placed" })
                    : Results.Json(new { success = false, message = "Insufficient balance" });
            });
            // This round's bets, keyed by label as ApiHandler.ProcessPreviousBetData reads them.
            GameRoutes.Get(api, "/getBetData", id, q =>
            {
                string userId = q["userId"];
                var draws = table.Bets(userId, table.Clock.Round).SelectMany(t => t.draws).ToList();
                if (draws.Count == 0) return Results.Json(new { success = true, data = (object)null });
                var data = draws.GroupBy(d => (string)d["label"]).ToDictionary(g => g.Key, g => g
                    .GroupBy(d => (string)d["drawno"]).Select(n => new { _id = n.Key, drawno = n.Key, sumDrawQty = n.Sum(d => (double)d["drawqty"]) }));
                return Results.Json(new { success = true, data });
            });
            GameRoutes.DayResults(api, table, r => Color(r.drawno));
        }
    }
}
