/*
 * Keeps a static, process-wide registry of which currency pairs are metal or index pairs and what
 * order-size defaults go with them. Update clears everything, then puts each well-formed "AAA/BBB"
 * pair from the supported list into a gold, silver, platinum, palladium or index bucket, records
 * the Indices codes and rebuilds the defaults table. IsMetalPair, IsIndexPair,
 * GetDefaultDealtAmount and GetDefaults answer from those buckets. They therefore reflect only the
 * most recent Update, and before one has filled the registry they return false, an empty string or
 * a blank defaults struct.
 */
using BrameVan.Portable.Utils;
using System.Collections.Generic;

namespace BrameVan.Portable.GlobalData
{
    public class MetalsRepository
    {
        /// <summary>
        /// Per-metal constants: the three-letter code, then the default trade sizes, dealt amount,
        /// show size and maximum order size.
        /// </summary>
        private const string GOLD_CCYPAIRS_IDENTIFIER = "XAU";
        private const string GOLD_CCYPAIRS_DEFAULT_TRADE_SIZES = "500;1K;2K;3K";
        private const string GOLD_CCYPAIRS_DEFAULT_DEALT_AMOUNT = "500";
        private const string GOLD_CCYPAIRS_DEFAULT_SHOW_SIZE = "200";
        private const string GOLD_CCYPAIRS_DEFAULT_MAX_ORDER_SIZE = "3K";
        private const string SILVER_CCYPAIRS_IDENTIFIER = "XAG";
        private const string SILVER_CCYPAIRS_DEFAULT_TRADE_SIZES = "5K;10K;15K;25K;30K";
        private const string SILVER_CCYPAIRS_DEFAULT_DEALT_AMOUNT = "5K";
        private const string SILVER_CCYPAIRS_DEFAULT_SHOW_SIZE = "2K";
        private const string SILVER_CCYPAIRS_DEFAULT_MAX_ORDER_SIZE = "100K";
        private const string PLATINUM_CCYPAIRS_IDENTIFIER = "XPT";
        private const string PLATINUM_CCYPAIRS_DEFAULT_TRADE_SIZES = "1K;2K";
        private const string PLATINUM_CCYPAIRS_DEFAULT_DEALT_AMOUNT = "1K";
        private const string PLATINUM_CCYPAIRS_DEFAULT_SHOW_SIZE = "500";
        private const string PLATINUM_CCYPAIRS_DEFAULT_MAX_ORDER_SIZE = "2K";
        private const string PALLADIUM_CCYPAIRS_IDENTIFIER = "XPD";
        private const string PALLADIUM_CCYPAIRS_DEFAULT_TRADE_SIZES = "1K;2K;5K";
        private const string PALLADIUM_CCYPAIRS_DEFAULT_DEALT_AMOUNT = "1K";
        private const string PALLADIUM_CCYPAIRS_DEFAULT_SHOW_SIZE = "500";
        private const string PALLADIUM_CCYPAIRS_DEFAULT_MAX_ORDER_SIZE = "5K";

        /// <summary>
        /// Used as a set of registered pair keys. The stored value is always 0, and
        /// MetalCurrencyPairs hands out this same instance.
        /// </summary>
        private static Dictionary<string, object> metalPairs = new Dictionary<string, object>();
        private static List<string> goldCurrencyPairs = new List<string>();
        private static List<string> silverCurrencyPairs = new List<string>();
        private static List<string> platinumCurrencyPairs = new List<string>();
        private static List<string> palladiumCurrencyPairs = new List<string>();
        /// <summary>
        /// Holds pairs that qualified through Metals or Indices but contain none of the four metal
        /// codes.
        /// </summary>
        private static List<string> indexCurrencyPairs = new List<string>();
        private static Dictionary<string, MetalPairDefaults> metalDefaults = new Dictionary<string, MetalPairDefaults>();
        /// <summary>
        /// Filled from the Indices argument of the last Update and read by IsMetalCurrency.
        /// </summary>
        private static List<string> indexCurrencies = new List<string>();

        /// <summary>
        /// indexCurrencies is cleared here too, so each Update call keeps only its own Indices.
        /// </summary>
        private static void Clear()
        {
            metalPairs.Clear();
            goldCurrencyPairs.Clear();
            silverCurrencyPairs.Clear();
            platinumCurrencyPairs.Clear();
            palladiumCurrencyPairs.Clear();
            indexCurrencyPairs.Clear();
            metalDefaults.Clear();
            indexCurrencies.Clear();
        }

        /// <summary>
        /// Contains is called on Metals and Indices inside the loop without null checks, so both
        /// must be non-null whenever the list holds a well-formed pair.
        /// </summary>
        public static void Update(List<string> SupportedCcyPairs, HashSet<string> Metals, HashSet<string> Indices)
        {
            if (metalPairs is null)
            {
                metalPairs = new Dictionary<string, object>();
            }

            // Clearing runs before the empty check, so a null or empty list leaves the registry
            // empty rather than unchanged.
            Clear();

            if (SupportedCcyPairs is null || SupportedCcyPairs.Count == 0)
            {
                return;
            }

            foreach (var ccyPair in SupportedCcyPairs)
            {
                if (ccyPair is null || ccyPair == string.Empty)
                {
                    continue;
                }

                // Every query passes its argument through the same ConvertToUpper call, so stored
                // keys and lookups agree however the caller wrote the pair.
                var upperCaseCcyPair = Converter.ConvertToUpper(ccyPair);

                // A repeated pair is skipped, so it never lands in a bucket list twice.
                if (metalPairs.ContainsKey(upperCaseCcyPair))
                {
                    continue;
                }

                // Only strings that split into exactly two non-empty parts go on: "XAU/USD" does,
                // while "XAUUSD", "XAU/" and "A/B/C" are skipped.
                var splittedCcyPairArr = upperCaseCcyPair.Split('/');

                if (splittedCcyPairArr is not null && splittedCcyPairArr.Length == 2 &&
                    splittedCcyPairArr[0] != null && splittedCcyPairArr[0].Length != 0 &&
                    splittedCcyPairArr[1] != null && splittedCcyPairArr[1].Length != 0)
                {
                    var ccyOne = splittedCcyPairArr[0];
                    var ccyTwo = splittedCcyPairArr[1];

                    // IsMetalCurrency checks indexCurrencies, which is empty at this point, since
                    // this call's Indices are appended only after the loop.
                    if (Metals.Contains(ccyOne) || Metals.Contains(ccyTwo) ||
                        IsMetalCurrency(ccyOne) || IsMetalCurrency(ccyTwo) ||
                        Indices.Contains(ccyOne) || Indices.Contains(ccyTwo))
                    {
                        metalPairs[upperCaseCcyPair] = 0;

                        // Checks run in the order gold, silver, platinum, palladium, so "XAU/XAG"
                        // goes to gold only. Anything else that qualified falls to the index
                        // bucket, for example "SPX/USD" with SPX in Indices, or a pair whose code
                        // is in Metals but is not one of the four.
                        if (Converter.ConvertToUpper(ccyOne) == GOLD_CCYPAIRS_IDENTIFIER || Converter.ConvertToUpper(ccyTwo) == GOLD_CCYPAIRS_IDENTIFIER)
                        {
                            goldCurrencyPairs.Add(upperCaseCcyPair);
                        }
                        else if (Converter.ConvertToUpper(ccyOne) == SILVER_CCYPAIRS_IDENTIFIER || Converter.ConvertToUpper(ccyTwo) == SILVER_CCYPAIRS_IDENTIFIER)
                        {
                            silverCurrencyPairs.Add(upperCaseCcyPair);
                        }
                        else if (Converter.ConvertToUpper(ccyOne) == PLATINUM_CCYPAIRS_IDENTIFIER || Converter.ConvertToUpper(ccyTwo) == PLATINUM_CCYPAIRS_IDENTIFIER)
                        {
                            platinumCurrencyPairs.Add(upperCaseCcyPair);
                        }
                        else if (Converter.ConvertToUpper(ccyOne) == PALLADIUM_CCYPAIRS_IDENTIFIER || Converter.ConvertToUpper(ccyTwo) == PALLADIUM_CCYPAIRS_IDENTIFIER)
                        {
                            palladiumCurrencyPairs.Add(upperCaseCcyPair);
                        }
                        else
                        {
                            indexCurrencyPairs.Add(upperCaseCcyPair);
                        }
                    }
                }
            }

            // Unlike the loop, this step tolerates a null Indices.
            if (Indices is not null and { Count: > 0 })
            {
                indexCurrencies.AddRange(Indices);
            }

            // Constructor order is dealt amount, show size, maximum order size, trade sizes, so
            // gold gets "500", "200", "3K" and "500;1K;2K;3K". The table is rebuilt with the same
            // values on each Update that gets past the empty-list check.
            metalDefaults[GOLD_CCYPAIRS_IDENTIFIER] = new MetalPairDefaults("500", GOLD_CCYPAIRS_DEFAULT_SHOW_SIZE, GOLD_CCYPAIRS_DEFAULT_MAX_ORDER_SIZE, GOLD_CCYPAIRS_DEFAULT_TRADE_SIZES);
            metalDefaults[SILVER_CCYPAIRS_IDENTIFIER] = new MetalPairDefaults("5K", "2K", SILVER_CCYPAIRS_DEFAULT_MAX_ORDER_SIZE, SILVER_CCYPAIRS_DEFAULT_TRADE_SIZES);
            metalDefaults[PLATINUM_CCYPAIRS_IDENTIFIER] = new MetalPairDefaults("1K", "500", "2K", PLATINUM_CCYPAIRS_DEFAULT_TRADE_SIZES);
            metalDefaults[PALLADIUM_CCYPAIRS_IDENTIFIER] = new MetalPairDefaults("1K", "500", "5K", PALLADIUM_CCYPAIRS_DEFAULT_TRADE_SIZES);
        }

        /// <summary>
        /// True for every pair kept by the last Update, index pairs included.
        /// </summary>
        public static bool IsMetalPair(string CcyPair)
        {
            if (CcyPair == null || CcyPair == string.Empty)
            {
                return false;
            }

            return metalPairs.ContainsKey(Converter.ConvertToUpper(CcyPair));
        }

        /// <summary>
        /// True only for pairs in the index bucket, so this is a narrower test than IsMetalPair.
        /// </summary>
        public static bool IsIndexPair(string CcyPair)
        {
            if (CcyPair == null || CcyPair == string.Empty)
            {
                return false;
            }

            if (indexCurrencyPairs is null || indexCurrencyPairs.Count == 0)
            {
                return false;
            }

            string currencyPair = Converter.ConvertToUpper(CcyPair);
            return indexCurrencyPairs.Contains(currencyPair);
        }

        /// <summary>
        /// Returns the same dealt amounts as the defaults table, with index pairs taking gold's
        /// "500". Unregistered pairs and empty input give an empty string; after an Update that
        /// included "XAG/USD", passing "XAG/USD" gives "5K".
        /// </summary>
        public static string GetDefaultDealtAmount(string CcyPair)
        {
            if (CcyPair == null || CcyPair == string.Empty)
            {
                return string.Empty;
            }

            string currencyPair = Converter.ConvertToUpper(CcyPair);

            if (!IsMetalPair(currencyPair))
            {
                return string.Empty;
            }

            if (goldCurrencyPairs.Contains(currencyPair))
            {
                return "500";
            }
            else if (silverCurrencyPairs.Contains(currencyPair))
            {
                return "5K";
            }
            else if (platinumCurrencyPairs.Contains(currencyPair))
            {
                return "1K";
            }
            else if (palladiumCurrencyPairs.Contains(currencyPair))
            {
                return "1K";
            }
            else if (indexCurrencyPairs.Contains(currencyPair))
            {
                return "500";
            }

            return string.Empty;
        }

        /// <summary>
        /// The struct comes back by value, so callers get a copy and cannot change the stored
        /// table. Unregistered or empty input yields a struct whose four fields are null.
        /// </summary>
        public static MetalPairDefaults GetDefaults(string CcyPair)
        {
            if (CcyPair == null || CcyPair == string.Empty)
            {
                return new MetalPairDefaults();
            }

            string currencyPair = Converter.ConvertToUpper(CcyPair);

            if (!IsMetalPair(currencyPair))
            {
                return new MetalPairDefaults();
            }

            if (goldCurrencyPairs.Contains(currencyPair))
            {
                return metalDefaults[GOLD_CCYPAIRS_IDENTIFIER];
            }
            else if (silverCurrencyPairs.Contains(currencyPair))
            {
                return metalDefaults[SILVER_CCYPAIRS_IDENTIFIER];
            }
            else if (platinumCurrencyPairs.Contains(currencyPair))
            {
                return metalDefaults[PLATINUM_CCYPAIRS_IDENTIFIER];
            }
            else if (palladiumCurrencyPairs.Contains(currencyPair))
            {
                return metalDefaults[PALLADIUM_CCYPAIRS_IDENTIFIER];
            }
            else if (indexCurrencyPairs.Contains(currencyPair))
            {
                // using defaults for gold for index
                return metalDefaults[GOLD_CCYPAIRS_IDENTIFIER];
            }

            return new MetalPairDefaults();
        }

        /// <summary>
        /// Every check runs with no early return, so the result is true if any one matches. A match
        /// is one of the four metal codes after ConvertToUpper, or an indexCurrencies entry in
        /// either the converted or the original spelling.
        /// </summary>
        public static bool IsMetalCurrency(string CurrencyName)
        {
            bool isMetalCurrency = false;
            string currencyName = Converter.ConvertToUpper(CurrencyName);

            if (currencyName == GOLD_CCYPAIRS_IDENTIFIER)
            {
                isMetalCurrency = true;
            }

            if (currencyName == SILVER_CCYPAIRS_IDENTIFIER)
            {
                isMetalCurrency = true;
            }

            if (currencyName == PLATINUM_CCYPAIRS_IDENTIFIER)
            {
                isMetalCurrency = true;
            }

            if (currencyName == PALLADIUM_CCYPAIRS_IDENTIFIER)
            {
                isMetalCurrency = true;
            }

            if (indexCurrencies.Contains(currencyName) || indexCurrencies.Contains(CurrencyName))
            {
                isMetalCurrency = true;
            }

            return isMetalCurrency;
        }

        /// <summary>
        /// Returns the live dictionary rather than a copy. A later Update therefore empties and
        /// refills what callers hold, and any changes callers make land in the registry.
        /// </summary>
        public static Dictionary<string, object> MetalCurrencyPairs => metalPairs;
    }

    /// <summary>
    /// Four default strings for a metal pair. Both default(MetalPairDefaults) and new
    /// MetalPairDefaults() have all fields null.
    /// </summary>
    public struct MetalPairDefaults
    {
        public string DealtAmount;
        public string ShowSize;
        public string MaxOrderSize;
        public string TradeSizes;

        public MetalPairDefaults(string DealtAmnt, string DisplayOrderShowSize, string MaximumOrderSize, string TrdSizes)
        {
            DealtAmount = DealtAmnt;
            ShowSize = DisplayOrderShowSize;
            MaxOrderSize = MaximumOrderSize;
            TradeSizes = TrdSizes;
        }
    }
}
