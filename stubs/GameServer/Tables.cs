// Stand-in for the game servers' betting tables: one a game, with its round clock, the results drawn
// with System.Random, the bets of each round (staked off the balance at once), the settlement at
// round end and the wins held until /take. Each game's file says how it draws and pays.
using System.Globalization;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class Result
    {
        public long round;
        public string drawno;
        public int booster = 1;
        public DateTime time;
        /// <summary>Game-specific values of the draw (colour, cards, random value ...).</summary>
        public Dictionary<string, object> extra = new Dictionary<string, object>();
    }

    public class Ticket
    {
        public string userId;
        public long round;
        public double total;
        public List<JsonObject> draws = new List<JsonObject>();
    }

    public abstract class GameTable
    {
        public readonly Game Game;
        public readonly RoundClock Clock;
        protected readonly Store Store;
        protected readonly Random Random = new Random();
        readonly Dictionary<long, Result> m_Results = new Dictionary<long, Result>();
        readonly List<Ticket> m_Tickets = new List<Ticket>();
        readonly Dictionary<string, double> m_Unclaimed = new Dictionary<string, double>();
        long m_Settled;
        readonly int m_Reveal;

        /// <summary>The tables by gameId.</summary>
        public static readonly Dictionary<string, GameTable> All = new Dictionary<string, GameTable>();

        protected GameTable(Store store, string gameName, int roundLength, int reveal = 2)
        {
            Store = store;
            m_Reveal = reveal;
            Game = store.games.First(g => g.gameName == gameName);
            Clock = Rounds.Add(Game.gameId, roundLength);
            m_Settled = Clock.Round - 1;
            All[Game.gameId] = this;
        }

        /// <summary>Draws the result of a round, with its booster.</summary>
        protected abstract Result Draw();

        /// <summary>What one draw of a bet wins on this result, before the booster.</summary>
        protected abstract double Payout(JsonObject draw, Result result);

        /// <summary>The result is known from REVEAL (2) s before the round ends.</summary>
        public bool Known(long round) => round < Clock.Round || (round == Clock.Round && Clock.SecondsLeft <= m_Reveal);

        public Result ResultOf(long round)
        {
            lock (this)
            {
                if (!m_Results.TryGetValue(round, out var r))
                {
                    r = Draw();
                    r.round = round;
                    r.time = Clock.EndOf(round).ToLocalTime();
                    m_Results[round] = r;
                }
                return r;
            }
        }

        /// <summary>The last COUNT known results, oldest first.</summary>
        public List<Result> History(int count)
        {
            long last = Known(Clock.Round) ? Clock.Round : Clock.Round - 1;
            return Enumerable.Range(0, count).Select(i => ResultOf(last - count + 1 + i)).ToList();
        }

        /// <summary>Every finished round of a day (server local time), oldest first.</summary>
        public List<Result> Day(DateTime day)
        {
            var start = new DateTimeOffset(day.Date).ToUnixTimeSeconds() / Clock.Length;
            var end = new DateTimeOffset(day.Date.AddDays(1)).ToUnixTimeSeconds() / Clock.Length;
            var list = new List<Result>();
            for (long round = start; round < end && round < Clock.Round; round++) list.Add(ResultOf(round));
            return list;
        }

        /// <summary>Takes the stake off the balance and records the bet for this round; false if it is short.</summary>
        public bool PlaceBet(string userId, double total, IEnumerable<JsonObject> draws)
        {
            lock (Store)
            {
                var user = Store.UserById(userId);
                if (user == null || total <= 0 || user.balance < total) return false;
                user.balance -= total;
                lock (this) m_Tickets.Add(new Ticket { userId = userId, round = Clock.Round, total = total, draws = draws.ToList() });
                return true;
            }
        }

        /// <summary>The bets a user placed in a round.</summary>
        public List<Ticket> Bets(string userId, long round)
        {
            lock (this) return m_Tickets.Where(t => t.userId == userId && t.round == round).ToList();
        }

        void Settle()
        {
            long upTo = Known(Clock.Round) ? Clock.Round : Clock.Round - 1;
            for (long round = m_Settled + 1; round <= upTo; round++)
            {
                var result = ResultOf(round);
                foreach (var ticket in m_Tickets.Where(t => t.round == round))
                {
                    double win = ticket.draws.Sum(d => Payout(d, result)) * result.booster;
                    m_Unclaimed[ticket.userId] = m_Unclaimed.GetValueOrDefault(ticket.userId) + win;
                }
            }
            m_Settled = Math.Max(m_Settled, upTo);
        }

        /// <summary>The user's win not yet taken, with the round that ends in 2 s.</summary>
        public double Win(string userId)
        {
            lock (this)
            {
                Settle();
                return m_Unclaimed.GetValueOrDefault(userId);
            }
        }

        /// <summary>Adds the unclaimed win to the balance; the amount taken.</summary>
        public double Take(string userId)
        {
            double win;
            lock (this)
            {
                Settle();
                win = m_Unclaimed.GetValueOrDefault(userId);
                m_Unclaimed.Remove(userId);
            }
            lock (Store)
            {
                var user = Store.UserById(userId);
                if (user != null) user.balance += win;
            }
            return win;
        }

        /// <summary>A booster: mostly 1x, sometimes 2x to MAX.</summary>
        protected int Booster(int max) => Random.Next(10) < 8 ? 1 : Random.Next(2, max + 1);
    }
    /// <summary>
    /// Routes that several games share (/gettimer, /win, /take, /createbet ...): each path is mapped
    /// once per server, and every game's handler answers null for a request that is not its own.
    /// A POST's JSON body or form fields come as BODY; a GET's BODY is empty.
    /// </summary>
    public static class GameRoutes
    {
        static readonly Dictionary<(RouteGroupBuilder, string), List<Func<HttpRequest, JsonObject, IResult>>> s_Handlers =
            new Dictionary<(RouteGroupBuilder, string), List<Func<HttpRequest, JsonObject, IResult>>>();

        /// <summary>A handler that answers only the requests of GAMEID (from the query or the JSON body).</summary>
        public static void Route(RouteGroupBuilder api, string method, string path, string gameId, Func<HttpRequest, JsonObject, IResult> answer) =>
            Map(api, method, path, (request, body) => ((string)body["gameId"] ?? request.Query["gameId"]) == gameId ? answer(request, body) : null);

        /// <summary>A GET of one game: ANSWER reads the query and gives a result or an object sent as JSON.</summary>
        public static void Get(RouteGroupBuilder api, string path, string gameId, Func<IQueryCollection, object> answer) =>
            Route(api, "GET", path, gameId, (request, _) => { var a = answer(request.Query); return a as IResult ?? Results.Json(a); });

        /// <summary>A POST of one game: ANSWER reads the body.</summary>
        public static void Post(RouteGroupBuilder api, string path, string gameId, Func<JsonObject, object> answer) =>
            Route(api, "POST", path, gameId, (_, body) => { var a = answer(body); return a as IResult ?? Results.Json(a); });

        /// <summary>GET /dayresults of TABLE: the results of the query's date, each with its COLOR, its DRAWNO as
        /// the game shows it (the stored one by default) and its time in TIME's format.</summary>
        public static void DayResults(RouteGroupBuilder api, GameTable table, Func<Result, string> color, Func<Result, string> drawno = null, string time = "HH:mm:ss") =>
            Get(api, "/dayresults", table.Game.gameId, q =>
            {
                var inv = CultureInfo.InvariantCulture;
                var day = DateTime.TryParse(q["date"], inv, DateTimeStyles.None, out var d) ? d : DateTime.Today;
                var data = table.Day(day).Select(r => new
                {
                    gameid = table.Game.gameId, drawno = drawno?.Invoke(r) ?? r.drawno, color = color(r), r.booster,
                    timeopen = r.time.AddSeconds(-table.Clock.Length).ToString("hh:mm:ss tt", inv), timeclose = r.time.ToString("hh:mm:ss tt", inv),
                    date = r.time.ToString("yyyy-MM-dd", inv), time = r.time.ToString(time, inv),
                }).ToList();
                return new { success = true, date = day.ToString("yyyy-MM-dd", inv), count = data.Count, data };
            });

        public static void Get(RouteGroupBuilder api, string path, Func<HttpRequest, JsonObject, IResult> handler) => Map(api, "GET", path, handler);
        public static void Post(RouteGroupBuilder api, string path, Func<HttpRequest, JsonObject, IResult> handler) => Map(api, "POST", path, handler);

        static void Map(RouteGroupBuilder api, string method, string path, Func<HttpRequest, JsonObject, IResult> handler)
        {
            lock (s_Handlers)
            {
                if (!s_Handlers.TryGetValue((api, method + path), out var list))
                {
                    s_Handlers[(api, method + path)] = list = new List<Func<HttpRequest, JsonObject, IResult>>();
                    api.MapMethods(path, new[] { method }, async (HttpRequest request) =>
                    {
                        var body = new JsonObject();
                        if (request.HasFormContentType)
                            foreach (var field in await request.ReadFormAsync()) body[field.Key] = field.Value.ToString();
                        else if (await new StreamReader(request.Body).ReadToEndAsync() is string text && text.Trim() != "")
                            body = JsonNode.Parse(text) as JsonObject ?? body;
                        foreach (var h in list.ToList())
                            if (h(request, body) is IResult result) return result;
                        return Results.Json(new { success = false, message = "Unknown game" });
                    });
                }
                list.Add(handler);
            }
        }
    }
}
