/*
 * Loads default execution ranges for each currency pair from an embedded text resource into a
 * static dictionary and hands out cloned lists of them. Load fills the dictionary, and later calls
 * return at once while it holds entries. GetExecutionRangeOptionsList reads the dictionary and is
 * used when a pair has no stored options, so it returns empty lists until Load has run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;

namespace BrameVan.Common.RefData
{
    public class DefaultFXIExecutionRangeHelper
    {
        /// <summary>
        /// Keyed by the pair name as written in the resource; each value keeps its rows in file
        /// order.
        /// </summary>
        private static Dictionary<string, List<FXIExecutionRangeOptions>> executionRangeDictionary
                                        = new Dictionary<string, List<FXIExecutionRangeOptions>>();
        public static void Load()
        {
            // A non-empty dictionary means loading already happened; if the resource gave no valid
            // rows, each call reads it again.
            if (executionRangeDictionary != null && executionRangeDictionary.Count > 0)
                return;

            var executingType = typeof(DefaultFXIExecutionRangeHelper);
            var assembly = executingType.Assembly;
            var defaultExecutionOptionsStream = assembly.GetManifestResourceStream("BrameVan.Common.RefData.DefaultFXIExecutionRangeConfig.txt");
            
            executionRangeDictionary.Clear();

            var sourceAmount = string.Empty;
            var ccyPair = string.Empty;
            var marketRange = string.Empty;
            var fillAtMarketRange = string.Empty;
            var expiry = string.Empty;

            var outAmount = string.Empty;
            decimal outMarketRange = 0;
            decimal outFillAtMarketRange = 0;
            int outExpiry = 0;
            
            using (StreamReader reader = new StreamReader(defaultExecutionOptionsStream))
            {
                while (!reader.EndOfStream)
                {
                    string optionsLine = reader.ReadLine();
                    // Lines starting with # are comments, and blank lines are skipped.
                    if (optionsLine.StartsWith("#") || string.IsNullOrEmpty(optionsLine))
                        continue;

                    //populate options from (csv) string
                    string[] options = optionsLine.Split('|');

                    // Each row needs at least five pipe-separated fields, in this order: pair,
                    // dealt amount, market range, fill-at-market range and expiry; extra fields
                    // are ignored, and short or partly empty rows are dropped.
                    int count = options.Length;
                    if (count < 5)
                        continue;

                    ccyPair = options[0];
                    sourceAmount = options[1];
                    marketRange = options[2];
                    fillAtMarketRange = options[3];
                    expiry = options[4];

                    if (string.IsNullOrEmpty(ccyPair) || string.IsNullOrEmpty(sourceAmount) || string.IsNullOrEmpty(marketRange)
                        || string.IsNullOrEmpty(fillAtMarketRange) || string.IsNullOrEmpty(expiry))
                        continue;

                    // Example: EURUSD|1000000|0.0005|0.0002|10 gives a EURUSD range with market
                    // range 0.0005, fill-at-market range 0.0002 and expiry 10, plus a dealt size
                    // if Amount accepts 1000000; a field that fails to parse leaves its property
                    // at the default rather than dropping the row.
                    FXIExecutionRangeOptions executionRangeOption = new FXIExecutionRangeOptions();
                    executionRangeOption.UseMarketRange = true;

                    if (Amount.IsValid(options[1], out outAmount))
                        executionRangeOption.DealtSize = new Amount(options[1]);

                    // Decimals are parsed with NumberStyles.Any in the converter's default culture
                    // and then cast to double.
                    if (decimal.TryParse(marketRange, NumberStyles.Any, Converter.GetDefaultCultureInfo(), out outMarketRange))
                        executionRangeOption.MarketRange = (double) outMarketRange;

                    if (decimal.TryParse(fillAtMarketRange, NumberStyles.Any, Converter.GetDefaultCultureInfo(), out outFillAtMarketRange))
                        executionRangeOption.FillAtMarketRange = (double) outFillAtMarketRange;

                    if (int.TryParse(expiry, out outExpiry))
                        executionRangeOption.Expiry = outExpiry;


                    List<FXIExecutionRangeOptions> fxiRangeOptionsList = null;
                    // Rows for the same pair accumulate into one list.
                    if (executionRangeDictionary.ContainsKey(ccyPair))
                    {
                        fxiRangeOptionsList = executionRangeDictionary[ccyPair];
                    }
                    else
                    {
                        fxiRangeOptionsList = new List<FXIExecutionRangeOptions>();
                        executionRangeDictionary[ccyPair] = fxiRangeOptionsList;
                    }
                    fxiRangeOptionsList.Add(executionRangeOption);
                }
            }
        }

        //making a deep copy, as these values will change individually later on per currency pair to create execution range value options
        public static List<FXIExecutionRangeOptions> GetExecutionRangeOptionsList(string Ccypair)
        {
            // Unknown pairs, and any pair asked for before Load has filled the dictionary, yield
            // an empty list, never null.
            var executionRangeOptionsList = new List<FXIExecutionRangeOptions>();
            if (!executionRangeDictionary.ContainsKey(Ccypair))
                return executionRangeOptionsList;

            foreach (var executionRangeOption in executionRangeDictionary[Ccypair])
            {
                executionRangeOptionsList.Add(executionRangeOption.Clone());
            }
            return executionRangeOptionsList;
        }
    }
}
