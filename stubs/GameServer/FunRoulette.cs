// Stand-in for the Fun Roulette game server: a 60 s round on a wheel of 0-36 and 00, its results,
// bets and wins, in the shapes FunRoulette/ApiHandler.cs and ResultPanel.cs read.
using System.Text.Json.Nodes;

namespace GameServer
{
    public class FunRouletteTable : GameTable
    {
        static readonly HashSet<int> s_Red = new HashSet<int> { 1, 3, 5, 7, 9, 12, 14, 16, 18, 19, 21, 23, 25, 27, 30, 32, 34, 36 };

        public FunRouletteTable(Store store) : base(store, "Fun Roulette", 60) { }

        protected override Result Draw()
        {
            int n = Random.Next(38);
            var r = new Result { drawno = n == 37 ? "00" : n.ToString(), booster = Booster(3) };
            r.extra["color"] = n == 0 || n == 37 ? "green" : s_Red.Contains(n) ? "red" : "black";
            return r;
        }

        /// <summary>A spot's stake is spread over its numbers; a hit pays the hover text's
        /// "Bet x 36/n" (36, 18, 12, 9, 7, 6, 3, 2) on the whole stake of the spot.</summary>
        protected override double Payout(JsonObject draw, Result result)
        {
            if ((string)draw["drawno"] != result.drawno) return 0;
            int n = ((string)draw["label"] ?? "").Split('-').Length;
            return Math.Round((double)draw["drawqty"] * n * (36 / n), 2);
        }

        static object Item(Result r) => new { _id = r.round.ToString(), r.drawno, r.booster, color = r.extra["color"] };

        public static void Map(RouteGroupBuilder api, Store store)
        {
            var table = new FunRouletteTable(store);
            string id = table.Game.gameId;
            void Get(string path, Func<IQueryCollection, object> answer) => GameRoutes.Get(api, path, id, answer);
            void Post(string path, Func<JsonObject, object> answer) => GameRoutes.Post(api, path, id, answer);

            Get("/gettimer", q => new { success = true, time = table.Clock.TimeLeft, gameId = id, type = "timer" });
            Get("/lastfiveresult", q => new { success = true, data = table.History(5).Select(Item) });
            Get("/winresult", q => table.Known(table.Clock.Round)
                ? new { success = true, data = new[] { Item(table.ResultOf(table.Clock.Round)) } }
                : new { success = false, data = Array.Empty<object>() });
            Get("/win", q => new { success = true, winamount = (int)table.Win(q["id"]) });
            Post("/take", body =>
            {
                string user = (string)body["id"];
                table.Take(user);
                lock (store) return new { success = true, updatedBalance = (int)(store.UserById(user)?.balance ?? 0) };
            });
            Post("/createbet", body =>
            {
                double.TryParse((string)body["totalBet"], out double total);
                var draws = (body["draws"] as JsonArray ?? new JsonArray()).OfType<JsonObject>();
                bool ok = table.PlaceBet((string)body["userId"], total, draws.Select(d => (JsonObject)d.DeepClone()));
                return new { success = ok, message = ok ? "Bet placed" : "Insufficient balance" };
            });
            Get("/getBetData", q =>
            {
                var data = new JsonObject();
                foreach (var spot in table.Bets(q["userId"], table.Clock.Round).SelectMany(t => t.draws).GroupBy(d => (string)d["label"]))
                    data[spot.Key] = new JsonArray(new JsonObject { ["sumDrawQty"] = Math.Round(spot.Sum(d => (double)d["drawqty"]), 2) });
                return new { success = true, data };
            });
            GameRoutes.DayResults(api, table, r => (string)r.extra["color"]);
        }
    }
}
