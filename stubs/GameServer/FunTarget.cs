// Stand-in for the Fun Target game server: a 60 s round drawing a number 0-9, a booster and the
// centre ball's random value; a stake on the drawn number wins 10x (the odds of one number in ten).
using System.Globalization;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class FunTarget : GameTable
    {
        public const int Balls = 10;

        public FunTarget(Store store) : base(store, "Fun Target", 60) { }

        protected override Result Draw()
        {
            var result = new Result { drawno = Random.Next(10).ToString(), booster = Booster(3) };
            result.extra["randomvalue"] = Random.Next(Balls);
            return result;
        }

        protected override double Payout(JsonObject draw, Result result) =>
            (int)draw["drawno"] == int.Parse(result.drawno) ? (double)draw["drawqty"] * 10 : 0;

        static object Item(Result r) => new { _id = r.round.ToString(), drawno = int.Parse(r.drawno), r.booster, randomvalue = (int)r.extra["randomvalue"] };

        public static void Map(RouteGroupBuilder api, Store store)
        {
            var table = new FunTarget(store);
            Result Last() => table.History(1)[0];

            string id = table.Game.gameId;
            void Get(string path, Func<IQueryCollection, object> answer) => GameRoutes.Get(api, path, id, answer);
            void Post(string path, Func<JsonObject, object> answer) => GameRoutes.Post(api, path, id, answer);

            Get("/gettimer", q => new { time = table.Clock.TimeLeft, gameId = id, type = "timer" });
            Get("/lastresults", q => new { success = true, data = table.History(10).Select(Item) });
            Get("/winresult", q => new { success = true, data = new[] { Item(Last()) } });
            Get("/checkwheel", q => new { success = true, random = (int)Last().extra["randomvalue"] });
            Get("/getlastwinnumber", q => new { success = true, random = (int)Last().extra["randomvalue"] });
            Get("/win", q => new { success = true, winamount = (int)table.Win(q["id"]) });
            Post("/take", body =>
            {
                table.Take((string)body["id"]);
                lock (store) return new { success = true, updatedBalance = store.UserById((string)body["id"])?.balance ?? 0 };
            });
            Post("/createbet", body =>
            {
                double.TryParse((string)body["totalBet"], NumberStyles.Float, CultureInfo.InvariantCulture, out double total);
                var draws = body["draws"]?.AsArray().Select(d => d.AsObject()) ?? Enumerable.Empty<JsonObject>();
                return table.PlaceBet((string)body["userId"], total, draws)
                    ? new { success = true, message = "Bet placed" } : new { success = false, message = "Bet not placed" };
            });
            Get("/getBetData", q =>
            {
                string userId = q["userId"];
                var last = Last().drawno;
                var data = table.Bets(userId, table.Clock.Round).SelectMany(t => t.draws)
                    .GroupBy(d => (int)d["drawno"])
                    .Select(g => new { _id = g.Key.ToString(), sumDrawQty = g.Sum(d => (int)d["drawqty"]), resultDrawno = last, resultBooster = "1" });
                return new { success = true, data };
            });
            Get("/getloaddata", q => new
            {
                success = true,
                winBalance = (int)table.Win(q["id"]),
                winnerno = Last().drawno,
                draws = table.Bets(q["id"], table.Clock.Round).SelectMany(t => t.draws)
                    .Select(d => new { drawno = d["drawno"].ToString(), drawqty = (int)d["drawqty"], drawtotal = (int)d["drawtotal"], label = d["drawno"].ToString() }),
            });
            GameRoutes.DayResults(api, table, r => "");
        }
    }
}
