// Stand-in trading server (not part of the product): the market of the stand-in. Each currency
// pair has a mid rate that moves by a seeded random walk; every provider quotes a few tiers around
// it, and books, fills and RFS quotes are all computed from these moving quotes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TradingServer
{
    public class Level
    {
        public string Provider;
        public int Tier;
        public decimal Size;
        public decimal Rate;
    }

    public class Pair
    {
        public string Name, Base, Term;
        public int Precision;          // decimals of a rate
        public decimal PipsFactor;     // 10000 for EUR/USD, 100 for USD/JPY
        public decimal Mid;
        public decimal SpreadPips;     // best provider's bid/offer spread
        public decimal CarryPipsPerDay; // forward points per day after spot
        public string[] Providers;
        public long Version;           // counts the moves of Mid

        public decimal Pip { get { return 1m / PipsFactor; } }

        // Decimals of the points in which the client shows a spread: pips with one decimal
        // (3 for EUR/USD and USD/JPY), so that 10^(Precision - PointsPrecision + 2) scales a rate
        // difference to pips.
        public int PointsPrecision { get { return Precision - (int)Math.Round(Math.Log10((double)PipsFactor)) + 2; } }

        // Tiers of 1, 2 and 3 million per provider; provider i quotes 0.2 pip wider than i-1 and
        // each tier 0.3 pip wider than the one before.
        public const int Tiers = 3;

        public List<Level> Side(bool bid, IList<string> onlyProviders)
        {
            var levels = new List<Level>();
            for (int p = 0; p < Providers.Length; p++)
            {
                if (onlyProviders != null && onlyProviders.Count > 0 && !onlyProviders.Contains(Providers[p]))
                    continue;
                for (int t = 0; t < Tiers; t++)
                {
                    decimal half = (SpreadPips / 2m + 0.2m * p + 0.3m * t) * Pip;
                    decimal rate = bid ? Floor(Mid - half) : Ceil(Mid + half);
                    levels.Add(new Level { Provider = Providers[p], Tier = t + 1, Size = 1000000m * (t + 1), Rate = rate });
                }
            }
            return bid ? levels.OrderByDescending(l => l.Rate).ThenBy(l => l.Tier).ToList()
                       : levels.OrderBy(l => l.Rate).ThenBy(l => l.Tier).ToList();
        }

        // The rate a taker gets for the amount: the best level that alone can take the whole
        // amount, or the largest level when none can. Buying takes the offer, selling the bid.
        public Level DealingLevel(bool customerBuys, decimal amount, IList<string> onlyProviders)
        {
            var side = Side(!customerBuys, onlyProviders);
            if (side.Count == 0) return null;
            return side.FirstOrDefault(l => l.Size >= amount) ?? side.OrderByDescending(l => l.Size).First();
        }

        public decimal Round(decimal rate) { return Math.Round(rate, Precision, MidpointRounding.AwayFromZero); }
        decimal Floor(decimal r) { decimal f = (decimal)Math.Pow(10, Precision); return Math.Floor(r * f) / f; }
        decimal Ceil(decimal r) { decimal f = (decimal)Math.Pow(10, Precision); return Math.Ceiling(r * f) / f; }
    }

    public class Market
    {
        readonly Random random;
        public readonly Dictionary<string, Pair> Pairs = new Dictionary<string, Pair>();
        public readonly object Sync = new object();

        public Market(int seed)
        {
            random = new Random(seed);
            string[] lps = { "LP1", "LP2", "LP3" };
            Add("EUR/USD", 5, 10000m, 1.08500m, 0.6m, 0.35m, lps);
            Add("GBP/USD", 5, 10000m, 1.26500m, 0.9m, 0.25m, lps);
            Add("USD/JPY", 3, 100m, 151.500m, 0.8m, -0.9m, lps);
            Add("EUR/GBP", 5, 10000m, 0.85800m, 0.9m, 0.10m, lps);
            Add("AUD/USD", 5, 10000m, 0.65800m, 0.8m, 0.05m, lps);
            Add("USD/CHF", 5, 10000m, 0.88200m, 1.0m, -0.60m, new[] { "LP1", "LP2" });
        }

        void Add(string name, int precision, decimal pipsFactor, decimal mid, decimal spread, decimal carry, string[] lps)
        {
            Pairs[name] = new Pair
            {
                Name = name, Base = name.Substring(0, 3), Term = name.Substring(4, 3), Precision = precision,
                PipsFactor = pipsFactor, Mid = mid, SpreadPips = spread, CarryPipsPerDay = carry, Providers = lps
            };
        }

        public Pair Find(string name)
        {
            Pair p;
            return name != null && Pairs.TryGetValue(name, out p) ? p : null;
        }

        // One step of the walk: each pair moves by -1, -0.5, 0, +0.5 or +1 pip.
        public void Step()
        {
            lock (Sync)
            {
                foreach (var p in Pairs.Values)
                {
                    int move = random.Next(-2, 3);
                    if (move == 0) continue;
                    p.Mid = p.Round(p.Mid + move * p.Pip / 2m);
                    p.Version++;
                }
            }
        }

        // Value dates: spot is two business days after today (Saturday and Sunday are not
        // business days); tenors count from spot.
        public static DateTime AddBusinessDays(DateTime d, int days)
        {
            while (days > 0)
            {
                d = d.AddDays(1);
                if (d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday) days--;
            }
            return d;
        }

        public static DateTime SpotDate() { return AddBusinessDays(DateTime.UtcNow.Date, 2); }

        // A pair's spot value date as the reference data carries it.
        public static string SpotDateText() { return SpotDate().ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture); }

        // "SPOT", "TOD", "TOM", "1W", "2M", "1Y" or a date MM/dd/yyyy; null when not understood.
        public static DateTime? ValueDate(string text)
        {
            if (string.IsNullOrEmpty(text)) return SpotDate();
            string t = text.Trim().ToUpperInvariant();
            DateTime d;
            if (DateTime.TryParseExact(t, "MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out d))
                return d;
            if (t == "SPOT" || t == "SP") return SpotDate();
            if (t == "TOD" || t == "TODAY") return DateTime.UtcNow.Date;
            if (t == "TOM") return AddBusinessDays(DateTime.UtcNow.Date, 1);
            int n;
            if (t.Length >= 2 && int.TryParse(t.Substring(0, t.Length - 1), out n) && n > 0)
            {
                DateTime spot = SpotDate();
                switch (t[t.Length - 1])
                {
                    case 'D': d = spot.AddDays(n); break;
                    case 'W': d = spot.AddDays(7 * n); break;
                    case 'M': d = spot.AddMonths(n); break;
                    case 'Y': d = spot.AddYears(n); break;
                    default: return null;
                }
                while (d.DayOfWeek == DayOfWeek.Saturday || d.DayOfWeek == DayOfWeek.Sunday) d = d.AddDays(1);
                return d;
            }
            return null;
        }
    }
}
