// Stand-in for the Triple Fun game server: a 120 s round that draws three digits "d-d-d" with a
// booster; a bet names the last 1, 2 or 3 digits (single, double, triple) and pays at the odds of
// the draw. Routes as FunTripleChance's ApiHandler and ResultPanel read them.
using System.Globalization;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class FunTripleChance : GameTable
    {
        FunTripleChance(Store store) : base(store, "Triple Fun", 120) { }

        protected override Result Draw() => new Result { drawno = $"{Random.Next(10)}-{Random.Next(10)}-{Random.Next(10)}", booster = Booster(3) };

        /// <summary>A single, double or triple that matches the last digits pays 10, 100 or 1000 times its stake.</summary>
        protected override double Payout(JsonObject draw, Result result)
        {
            string number = (string)draw["drawno"] ?? "";
            bool hit = number.Length >= 1 && number.Length <= 3 && result.drawno.Replace("-", "").EndsWith(number);
            return hit ? (double)draw["drawtotal"] * Math.Pow(10, number.Length) : 0;
        }

        public static void Map(RouteGroupBuilder api, Store store)
        {
            var table = new FunTripleChance(store);
            string id = table.Game.gameId;
            var inv = CultureInfo.InvariantCulture;
            object Draws(IEnumerable<Result> results) => results.Select(r => new { _id = r.round.ToString(), r.drawno, r.booster });

            GameRoutes.Route(api, "GET", "/gettimer", id, (q, _) => Results.Json(new { time = table.Clock.TimeLeft, gameId = id, type = "timer" }));
            GameRoutes.Route(api, "GET", "/getloaddata", id, (q, _) => Results.Json(new
            {
                success = true,
                winBalance = (int)table.Win(q.Query["id"]),
                winnerno = table.History(1)[0].drawno,
                draws = new object[0]
            }));
            GameRoutes.Route(api, "GET", "/lastfiveresult", id, (q, _) => Results.Json(new { success = true, data = Draws(table.History(5)) }));
            GameRoutes.Route(api, "GET", "/winresult", id, (q, _) => Results.Json(new { success = true, data = Draws(table.History(1)) }));
            GameRoutes.Route(api, "GET", "/win", id, (q, _) => Results.Json(new { success = true, winamount = (int)table.Win(q.Query["id"]) }));
            GameRoutes.Route(api, "POST", "/take", id, (q, body) =>
            {
                string userId = (string)body["id"];
                table.Take(userId);
                lock (store) return Results.Json(new { success = true, updatedBalance = store.UserById(userId)?.balance ?? 0 });
            });
            GameRoutes.Route(api, "POST", "/createbet", id, (q, body) =>
            {
                double.TryParse((string)body["totalBet"], NumberStyles.Float, inv, out double total);
                var draws = body["draws"]?.AsArray().Select(d => d.AsObject()) ?? Enumerable.Empty<JsonObject>();
                return table.PlaceBet((string)body["userId"], total, draws)
                    ? Results.Json(new { success = true, message = "Bet placed" })
                    : Results.Json(new { success = false, message = "Insufficient balance" });
            });
            GameRoutes.Route(api, "GET", "/getBetData", id, (q, _) =>
            {
                var last = table.ResultOf(table.Clock.Round - 1);
                var bets = table.Bets(q.Query["userId"], table.Clock.Round).SelectMany(t => t.draws)
                    .GroupBy(d => (string)d["drawno"])
                    .Select(g => new { _id = g.Key, sumDrawQty = g.Sum(d => (int)d["drawqty"]), resultDrawno = last.drawno, resultBooster = last.booster });
                return Results.Json(new { success = true, data = bets });
            });
            GameRoutes.DayResults(api, table, r => "", r => r.drawno.Replace("-", ""));
        }
    }
}
