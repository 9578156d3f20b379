// Stand-in for the Head And Tail game server: a coin flip every 31 s (the client's countdown wraps to
// 30), "head" or "tail" with a random value and a booster; a stake on the face drawn pays 2x.
using System.Globalization;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class HeadAndTailTable : GameTable
    {
        HeadAndTailTable(Store store) : base(store, "Head And Tail", 31) { }

        protected override Result Draw()
        {
            var r = new Result { drawno = Random.Next(2) == 0 ? "head" : "tail", booster = Booster(3) };
            r.extra["randomvalue"] = Random.Next(1000);
            return r;
        }

        protected override double Payout(JsonObject draw, Result result) =>
            (string)draw["drawno"] == result.drawno ? (double)draw["drawtotal"] * 2 : 0;

        static object Item(Result r) => new
        {
            _id = r.round.ToString(),
            r.drawno,
            time = r.time.ToString("hh:mm tt", CultureInfo.InvariantCulture),
            r.booster,
            randomvalue = (int)r.extra["randomvalue"],
        };

        /// <summary>This round's stakes of a user, one entry a face.</summary>
        IEnumerable<(string spot, int qty)> Stakes(string userId) => Bets(userId, Clock.Round)
            .SelectMany(t => t.draws).GroupBy(d => (string)d["drawno"]).Select(g => (g.Key, g.Sum(d => (int)d["drawqty"])));

        public static void Map(RouteGroupBuilder api, Store store)
        {
            var table = new HeadAndTailTable(store);
            string id = table.Game.gameId;
            GameRoutes.Get(api, "/gettimer", id, q => new { time = table.Clock.TimeLeft, gameId = id, type = "timer" });
            GameRoutes.Get(api, "/lastresults", id, q => new { success = true, data = table.History(10).Select(Item) });
            GameRoutes.Get(api, "/winresult", id, q => table.Known(table.Clock.Round)
                ? new { success = true, data = new[] { Item(table.ResultOf(table.Clock.Round)) } }
                : (object)new { success = false, message = "Result not declared yet" });
            GameRoutes.Get(api, "/win", id, q => new { success = true, winamount = (int)table.Win(q["id"]) });
            GameRoutes.Post(api, "/take", id, body =>
            {
                string id = (string)body["id"];
                double won = table.Take(id);
                lock (store) return new { success = true, amount = won, updatedBalance = store.UserById(id)?.balance ?? 0 };
            });
            GameRoutes.Post(api, "/createbet", id, body =>
            {
                var draws = body["draws"]?.AsArray().Select(d => d.AsObject()).ToList() ?? new List<JsonObject>();
                double.TryParse((string)body["totalBet"], NumberStyles.Float, CultureInfo.InvariantCulture, out double total);
                return table.PlaceBet((string)body["userId"], total, draws)
                    ? new { success = true, message = "Bet placed" } : new { success = false, message = "Insufficient balance" };
            });
            GameRoutes.Get(api, "/getBetData", id, q =>
            {
                var last = table.History(1)[0];
                return new
                {
                    success = true,
                    data = table.Stakes(q["userId"]).Select(s => new { _id = s.spot, sumDrawQty = s.qty, resultDrawno = last.drawno, resultBooster = last.booster.ToString() }),
                };
            });
            GameRoutes.Get(api, "/getloaddata", id, q => new
            {
                success = true,
                winBalance = (int)table.Win(q["id"]),
                winnerno = table.History(1)[0].drawno,
                draws = table.Stakes(q["id"]).Select(s => new { drawno = s.spot, drawqty = s.qty, drawtotal = s.qty, label = s.spot }),
            });
            GameRoutes.Get(api, "/checkwheel", id, q => new { success = true, random = (int)table.History(1)[0].extra["randomvalue"] });
            GameRoutes.DayResults(api, table, r => "", time: "hh:mm tt");
        }
    }
}
