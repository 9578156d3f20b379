// Stand-in for the Lucky Card 16 game server: a 60 s round that draws one of 16 cards (rank A/J/Q/K,
// suit S/H/D/C, coded "KS") with a booster; a card bet pays 16 times its stake. Beside the table's
// routes it keeps each accepted bet as a ticket for the retailer info panel (history, report,
// details, cancel, claim all).
using System.Globalization;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class Lucky16Table : GameTable
    {
        const string Ranks = "AJQK", Suits = "SHDC";

        class CardTicket
        {
            public string id;
            public Ticket bet;
            public double played;
            public DateTime time;
            public bool claimed, cancelled;
        }

        readonly List<CardTicket> m_Tickets = new List<CardTicket>();

        Lucky16Table(Store store) : base(store, "Lucky Card 16", 60) { }

        protected override Result Draw()
        {
            int card = Random.Next(16);
            var result = new Result { drawno = $"{Ranks[card / 4]}{Suits[card % 4]}", booster = Booster(4) };
            result.extra["randomvalue"] = card;
            return result;
        }

        protected override double Payout(JsonObject draw, Result result) =>
            (string)draw["drawno"] == result.drawno ? 16 * ((double?)draw["drawqty"] ?? 0) : 0;

        double Won(CardTicket t)
        {
            if (t.cancelled || !Known(t.bet.round)) return 0;
            var result = ResultOf(t.bet.round);
            return t.bet.draws.Sum(d => Payout(d, result)) * result.booster;
        }

        (int code, string name) Status(CardTicket t) =>
            t.cancelled ? (4, "Cancelled") : !Known(t.bet.round) ? (0, "Pending") : Won(t) == 0 ? (1, "Lost")
            : t.claimed ? (3, "Claimed") : (2, "Unclaimed");

        List<CardTicket> TicketsOf(string userId, string from, string to)
        {
            DateTime.TryParse(from, CultureInfo.InvariantCulture, out var start);
            if (!DateTime.TryParse(to, CultureInfo.InvariantCulture, out var end)) end = DateTime.MaxValue.AddDays(-1);
            lock (m_Tickets)
                return m_Tickets.Where(t => t.bet.userId == userId && t.time.Date >= start.Date && t.time.Date <= end.Date)
                    .OrderByDescending(t => t.time).ToList();
        }

        /// <summary>Marks the user's known winning tickets claimed and adds their wins to the balance.</summary>
        (double total, List<CardTicket> claimed) Claim(string userId)
        {
            List<CardTicket> claimed;
            lock (m_Tickets)
            {
                claimed = m_Tickets.Where(t => t.bet.userId == userId && !t.claimed && Won(t) > 0).ToList();
                claimed.ForEach(t => t.claimed = true);
            }
            return (Take(userId), claimed);
        }

        object Item(Result r) => new { drawno = r.drawno, booster = r.booster, randomvalue = (int)r.extra["randomvalue"], time = r.time.ToString("hh:mm tt", CultureInfo.InvariantCulture) };

        public static void Map(RouteGroupBuilder api, Store store)
        {
            var table = new Lucky16Table(store);
            string id = table.Game.gameId;
            void Get(string path, Func<HttpRequest, IResult> answer) => GameRoutes.Route(api, "GET", path, id, (q, _) => answer(q));
            void Post(string path, Func<JsonObject, IResult> answer) => GameRoutes.Route(api, "POST", path, id, (_, b) => answer(b));

            Get("/gettimer", q => Results.Json(new { success = true, time = table.Clock.TimeLeft, gameId = id, type = "timer" }));
            Get("/lastresults", q => Results.Json(new { success = true, data = table.History(10).Select(table.Item) }));
            Get("/winresult", q =>
            {
                long round = table.Known(table.Clock.Round) ? table.Clock.Round : table.Clock.Round - 1;
                return table.Known(table.Clock.Round) || table.Clock.SecondsLeft > table.Clock.Length - 3
                    ? Results.Json(new { success = true, data = new[] { table.Item(table.ResultOf(round)) } })
                    : Results.Json(new { success = false, message = "Result not ready", data = Array.Empty<object>() });
            });
            Get("/win", q => Results.Json(new { success = true, winamount = (int)table.Win(q.Query["id"]) }));
            Post("/take", b =>
            {
                string user = (string)b["id"];
                table.Claim(user);
                lock (store) return Results.Json(new { success = true, updatedBalance = store.UserById(user)?.balance ?? 0 });
            });
            Post("/createbet", b =>
            {
                string user = (string)b["userId"];
                double.TryParse((string)b["totalBet"], CultureInfo.InvariantCulture, out double total);
                var draws = (b["draws"] as JsonArray ?? new JsonArray()).OfType<JsonObject>().Select(d => (JsonObject)d.DeepClone());
                if (!table.PlaceBet(user, total, draws))
                    return Results.Json(new { success = false, message = "Bet not accepted" });
                lock (table.m_Tickets)
                {
                    var ticket = new CardTicket { id = $"L16{table.m_Tickets.Count + 1:000000}", bet = table.Bets(user, table.Clock.Round).Last(), played = total, time = DateTime.Now };
                    table.m_Tickets.Add(ticket);
                    return Results.Json(new { success = true, message = "Bet placed", ticketId = ticket.id });
                }
            });
            Get("/getBetData", q => Results.Json(new
            {
                success = true,
                data = table.Bets(q.Query["userId"], table.Clock.Round).SelectMany(t => t.draws).GroupBy(d => (string)d["drawno"])
                    .Select(g => new { _id = g.Key, sumDrawQty = g.Sum(d => (int?)d["drawqty"] ?? 0), resultDrawno = table.History(1)[0].drawno, resultBooster = table.History(1)[0].booster.ToString() })
            }));
            Get("/checkwheel", q => Results.Json(new { success = true, random = (int)table.History(1)[0].extra["randomvalue"] }));
            Get("/getlastwinnumber", q => Results.Json(new { success = true, random = (int)table.History(1)[0].extra["randomvalue"] }));
            Get("/getloaddata", q => Results.Json(new { success = true, winBalance = (int)table.Win(q.Query["id"]), winnerno = table.History(1)[0].extra["randomvalue"].ToString(), draws = Array.Empty<object>() }));
            GameRoutes.DayResults(api, table, r => "");

            Get("/gamehistory", q =>
            {
                int.TryParse(q.Query["limit"], out int limit);
                var data = table.TicketsOf(q.Query["id"], q.Query["startDate"], q.Query["endDate"]).Take(limit > 0 ? limit : 10).Select(t => new
                {
                    ticketId = t.id, gameId = "Lucky Card 16", played = (int)t.played, won = (int)table.Won(t), end = table.Known(t.bet.round) ? 1 : 0,
                    status = table.Status(t).code, statusName = table.Status(t).name, result = table.Known(t.bet.round) ? table.ResultOf(t.bet.round).drawno : "",
                    drawtime = table.Clock.EndOf(t.bet.round).ToLocalTime().ToString("HH:mm:ss"), tickettime = t.time.ToString("yyyy-MM-dd HH:mm:ss")
                });
                return Results.Json(new { success = true, message = "Game history", data });
            });
            Get("/accounts", q =>
            {
                var tickets = table.TicketsOf(q.Query["id"], q.Query["startDate"], q.Query["endDate"]).Where(t => !t.cancelled).ToList();
                int play = (int)tickets.Sum(t => t.played), win = (int)tickets.Sum(table.Won), claim = (int)tickets.Where(t => t.claimed).Sum(table.Won);
                string name;
                lock (store) name = store.UserById(q.Query["id"])?.username;
                return Results.Json(new
                {
                    success = true, message = "Report",
                    data = new { userId = (string)q.Query["id"], name, playpoints = play, winpoints = win, claim, unclaim = win - claim, net = play - win, commission = 0, ntp = play - win, totalTickets = tickets.Count }
                });
            });
            Get("/ticketdetails", q =>
            {
                CardTicket t;
                lock (table.m_Tickets) t = table.m_Tickets.FirstOrDefault(x => x.id == q.Query["ticketId"]);
                if (t == null) return Results.Json(new { success = false, message = "Ticket not found" });
                var result = table.Known(t.bet.round) ? table.ResultOf(t.bet.round) : null;
                return Results.Json(new { success = true, data = new { ticketId = t.id, playPoints = (int)t.played, winPoints = (int)table.Won(t), drawno = result?.drawno ?? "", booster = result?.booster ?? 1 } });
            });
            // The client's cancel form carries no game id: the ticket id tells the game.
            GameRoutes.Post(api, "/cancelticket", (q, b) =>
            {
                CardTicket t;
                lock (table.m_Tickets) t = table.m_Tickets.FirstOrDefault(x => x.id == (string)b["ticketid"] && x.bet.userId == (string)b["id"]);
                if (t == null) return null;
                if (t.cancelled || t.bet.round != table.Clock.Round || table.Known(t.bet.round))
                    return Results.Json(new { success = false, message = "Only a ticket of the running draw can be cancelled." });
                t.cancelled = true;
                t.bet.draws.Clear();
                lock (store) store.UserById(t.bet.userId).balance += t.played;
                return Results.Json(new { success = true, message = "Ticket cancelled" });
            });
            Post("/allclaimbet", b =>
            {
                var (total, claimed) = table.Claim((string)b["userId"]);
                return Results.Json(new
                {
                    success = claimed.Count > 0, message = claimed.Count > 0 ? "All wins claimed" : "Nothing to claim", totalWinAmount = (int)total,
                    claimDetails = claimed.Select(t => new { ticketid = t.id, luckynumber = table.ResultOf(t.bet.round).drawno, wonpoints = (int)table.Won(t), drawtime = table.Clock.EndOf(t.bet.round).ToLocalTime().ToString("HH:mm:ss") })
                });
            });
        }
    }
}
