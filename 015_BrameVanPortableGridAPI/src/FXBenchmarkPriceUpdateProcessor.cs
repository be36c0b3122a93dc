/*
 * Turns a JSON benchmark-rate message into FXBenchmarkPrice objects keyed by currency pair.
 * Element 0 of the top-level array is a timestamp shared by every price. Element 1 is an array of
 * per-pair arrays, each passed to the FXBenchmarkPrice constructor.
 */
using System;
using System.Collections.Generic;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    using Newtonsoft.Json.Linq;

    internal class FXBenchmarkPriceUpdateProcessor
    {
        public static Dictionary<string, FXBenchmarkPrice> Parse(string BenchmarkRateMessageText)
        {
            Dictionary<string, FXBenchmarkPrice> fxSwapPriceList = new Dictionary<string, FXBenchmarkPrice>();

            try
            {
                string x = BenchmarkRateMessageText;
                JArray fxBenchmarkData = JArray.Parse(x);

                string timestampText = fxBenchmarkData[0].ToString();
                JArray fxBenchmarkPriceList = fxBenchmarkData[1] as JArray;

                for (int i = 0; i < fxBenchmarkPriceList.Count; i++ )
                {
                    JArray currentBenchmarkPriceArray = fxBenchmarkPriceList[i] as JArray;
                    FXBenchmarkPrice fxBenchmarkPrice = new FXBenchmarkPrice(timestampText, currentBenchmarkPriceArray);
                    // Indexer assignment rather than Add means a repeated pair overwrites the
                    // earlier price instead of throwing, so the last entry wins.
                    fxSwapPriceList[fxBenchmarkPrice.CcyPair] = fxBenchmarkPrice;
                }
            }
            catch (Exception e)
            {
                // Errors are only logged, and prices parsed before the failing entry stay in the
                // returned dictionary.
                MessageLogger.Instance.LogException(MessageLogTypes.INFO, "Exception at FXBenchmarkPriceUpdateProcessor.Parse. ", e);
            }

            return fxSwapPriceList;
        }

    }
}
