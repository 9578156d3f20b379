// Stand-in for the game servers' round clocks: one clock a game, its length the round the client
// assumes. STANDIN_ROUND_SHIFT (seconds) shifts the phase of every clock, never its length.
namespace GameServer
{
    public class RoundClock
    {
        public readonly int Length;

        public RoundClock(int length)
        {
            Length = length;
        }

        static long Now
        {
            get
            {
                long.TryParse(Environment.GetEnvironmentVariable("STANDIN_ROUND_SHIFT"), out long shift);
                return DateTimeOffset.UtcNow.ToUnixTimeSeconds() + shift;
            }
        }

        /// <summary>The number of the round now running; it grows by one each round.</summary>
        public long Round => Now / Length;

        public int SecondsLeft => (int)(Length - Now % Length);

        /// <summary>The time left in this round, as "mm:ss".</summary>
        public string TimeLeft => $"{SecondsLeft / 60:00}:{SecondsLeft % 60:00}";

        /// <summary>When round N ends.</summary>
        public DateTime EndOf(long round) => DateTimeOffset.FromUnixTimeSeconds((round + 1) * Length - (Now - DateTimeOffset.UtcNow.ToUnixTimeSeconds())).UtcDateTime;
    }

    public static class Rounds
    {
        static readonly Dictionary<string, RoundClock> s_Clocks = new Dictionary<string, RoundClock>();

        public static RoundClock Add(string gameId, int length) => s_Clocks[gameId] = new RoundClock(length);
        public static RoundClock Clock(string gameId) => gameId != null && s_Clocks.TryGetValue(gameId, out var c) ? c : null;
    }
}
