/*
 * Parses the comma-separated metadata string carried on an order and writes what it finds back
 * onto that same order. Process is the entry point. When the text holds a strategy block, it
 * builds a TradingAlgo from it. Otherwise it looks for if-done take-profit and stop-loss prices
 * and for a loop-order link. Strategy errors are caught and logged, while the if-done and loop
 * paths run outside any try block. GetMetaDataValue is a shared helper that returns the text after
 * a key. Every method is static and keeps no state between calls.
 */
namespace BrameVan.Portable.GridAPI
{
    using System;
    using System.Collections.Generic;

    using BrameVan.Portable.GlobalData;
    using BrameVan.Portable.Utils;

    public class OrderMetadataProcessor
    {

        public const string FULLFILL_ENBALED = "FF/true";
        /// <summary>
        /// Templates for start and end time items. The parser below matches the OST/ and OET/
        /// prefixes and splits on '/', expecting exactly the four parts these templates show.
        /// </summary>
        public const string START_TIME_CONFIGURATION = "OST/$TYPE$/$TIME$/$DAYS$";
        public const string END_TIME_CONFIGURATION = "OET/$TYPE$/$TIME$/$DAYS$";

        public const string LOOP_ORDER_CONFIGURATION = "NLO/$LINK_ID$/$BUY_SELL$/$PRICE$/$AMOUNT$";

        /// <summary>
        /// Strategy data takes precedence: when the STGY/StgyName~ marker appears anywhere, the
        /// if-done and loop markers are not examined at all. A null order or empty metadata is
        /// ignored silently.
        /// </summary>
        public static void Process(OrderBase OrderObj)
        {
            if (OrderObj == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(OrderObj.MetaData))
            {
                return;
            }
            int idxStgyData = OrderObj.MetaData.IndexOf("STGY/StgyName~");

            if (idxStgyData != -1)
            {

                // Any failure inside strategy parsing, such as a missing key, an unknown type name
                // or bad time text, is logged at information level. It is not rethrown.
                try
                {
                    ProcessOrderStrategyData(OrderObj);
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.INFORMATION, "Exception while parsing Strategy Metadata", ex);
                }
            }
            else
            {
                // The if-done and loop checks are independent, so one metadata string can set both
                // the if-done prices and the loop link id.
                if (OrderObj.MetaData.IndexOf("IfDoneTP/") != -1 || OrderObj.MetaData.IndexOf("IfDoneSL/") != -1)
                {
                    //This is for IF DONE Orders
                    ProcessIfDoneOrderMetaData(OrderObj);
                }
                if (OrderObj.MetaData.IndexOf("NLO/") != -1)
                {
                    //This is for LOOP ORDERS
                    ProcessLoopOrderMetaData(OrderObj);
                }
            }
        }

        /// <summary>
        /// Returns the comma item that contains Key with its first Key.Length characters removed,
        /// which is the value when the item starts with the key. Empty is returned when either
        /// input is empty or the key is absent. A trailing '/' is added to the key first. Example:
        /// key "NLO" becomes "NLO/", and metadata "NLO/135/false/0/0.5,," yields "135/false/0/0.5".
        /// </summary>
        public static string GetMetaDataValue(string Key, string MetaData)
        {
            string returnValue = string.Empty;
            if (string.IsNullOrEmpty(MetaData) || string.IsNullOrEmpty(Key))
                return returnValue;

            if (!Key.EndsWith("/"))
                Key = Key + "/";

            // A quick exit on the whole string; the per-item search below does the actual
            // matching.
            int keyIndex = MetaData.IndexOf(Key);

            if (keyIndex == -1)
                return returnValue;

            // Empty items from doubled or trailing commas are skipped. When several items contain
            // the key, the last one overwrites earlier matches.
            foreach (string value in MetaData.Split(','))
            {
                if (value != null && value != string.Empty && value.IndexOf(Key) != -1)
                {
                    returnValue = value.Substring(Key.Length);
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Each comma item containing IfDoneTP/ or IfDoneSL/ is split on '/', and only the second
        /// part is converted. Example: "IfDoneTP/1.86063" sets IfDoneTPLimitPrice from "1.86063".
        /// Anything after a further slash is ignored. A price whose key is absent is left
        /// unchanged.
        /// </summary>
        private static void ProcessIfDoneOrderMetaData(OrderBase OrderObj)
        {
            //IfDoneTP/1.86063,IfDoneSL/1.87138
            string metaData = OrderObj.MetaData;

            foreach (string metaDataElem in metaData.Split(','))
            {
                if (metaDataElem != null && metaDataElem != string.Empty)
                {
                    if (metaDataElem.IndexOf("IfDoneTP/") != -1)
                    {
                        string[] elems = metaDataElem.Split('/');
                        if (elems.Length > 1)
                        {
                            OrderObj.IfDoneTPLimitPrice = Converter.ConvertToDecimal(elems[1]);
                        }
                    }

                    if (metaDataElem.IndexOf("IfDoneSL/") != -1)
                    {
                        string[] elems = metaDataElem.Split('/');
                        if (elems.Length > 1)
                        {
                            OrderObj.IfDoneSLTriggerPrice = Converter.ConvertToDecimal(elems[1]);
                        }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Splits the metadata at the strategy marker. The text before the marker holds
        /// comma-separated order items (OST/, OET/), and the text after it holds space-separated
        /// Name~Value pairs. It reads StgyType and StgyName, builds the TradingAlgo, then fills the
        /// slicing, range, peg, expiry and start/end settings. Any throw propagates to the catch in
        /// Process.
        /// </summary>
        private static void ProcessOrderStrategyData(OrderBase OrderObj)
        {
            if (string.IsNullOrEmpty(OrderObj.MetaData))
                return;

            //STGY/StgyName~/UI_11399/10000 ClientSettings/{21794b4c-c056-496e-9883-f3e8edd9c4a0}.CAdvancedOptions.StgyType~/TWAP/StgyId~/1337757016656 SSR~/N/SIR~/N/SS~/10000.00/SI~/00:20:00/AE~/1/

            int stgyStartIdx = OrderObj.MetaData.IndexOf("STGY/StgyName~");
            // The order items are scanned for start and end times after the strategy pairs are
            // handled. Only this prefix is scanned for them.
            string orderMetadata = OrderObj.MetaData.Substring(0, stgyStartIdx);
            string stgyMetaData = OrderObj.MetaData.Substring(stgyStartIdx + "STGY/".Length);

            Dictionary<string, string> stgyParamDict = new Dictionary<string, string>();

            // Tokens are split on spaces and then on '~'. A token without '~' is dropped, a later
            // duplicate name overwrites an earlier one, and any text after a second '~' is
            // ignored. Example: "StgyType~TWAP SSR~N SS~10000.00" gives StgyType=TWAP, SSR=N,
            // SS=10000.00.
            foreach (string nameValuePair in stgyMetaData.Split(' '))
            {
                string[] pair = nameValuePair.Split('~');
                if (pair.Length >= 2)
                {
                    stgyParamDict[pair[0]] = pair[1];
                }
            }

            // Indexing a missing key throws KeyNotFoundException, so StgyType and StgyName are
            // both required.
            string stgyTypeString = ((string)stgyParamDict["StgyType"]).ToString();
            string stgyName = ((string)stgyParamDict["StgyName"]).ToString();

            // The enum parse is case-insensitive, so "twap" also gives TWAP; an unknown name
            // throws ArgumentException.
            OrderTypes stgyType = (OrderTypes)System.Enum.Parse(typeof(OrderTypes), stgyTypeString, true);

            // The algo is attached to the order before its settings are filled. An exception
            // further down therefore leaves a partly configured algo on the order.
            TradingAlgo stgyObj = new TradingAlgo(stgyType, stgyName);
            OrderObj.TradingAlgoObj = stgyObj;

            #region Switch

            switch (stgyType)
            {
                // The three slicing strategies share one setup. SSR, SS, SIR and SI are required.
                // MSS and SMI are needed only when the matching flag is anything other than "N".
                case OrderTypes.TWAP:
                case OrderTypes.LitSwitch:
                case OrderTypes.DarkSwitch:
                    {
                        // Any SSR value other than exactly "N" selects random sizes, with SS as
                        // the maximum and MSS as the minimum.
                        if (((string)stgyParamDict["SSR"]).ToString() == "N")
                        {
                            stgyObj.UseRandomizeSize = false;
                            stgyObj.FixedSliceSize = Converter.ConvertToDecimal(((string)stgyParamDict["SS"]).ToString());
                        }
                        else
                        {
                            stgyObj.UseRandomizeSize = true;
                            stgyObj.MinimumSliceSize = Converter.ConvertToDecimal(((string)stgyParamDict["MSS"]).ToString());
                            stgyObj.MaximumSliceSize = Converter.ConvertToDecimal(((string)stgyParamDict["SS"]).ToString());
                        }

                        if (((string)stgyParamDict["SIR"]).ToString() == "N")
                        {
                            stgyObj.UseRandomizeInterval = false;
                            // The fixed interval is kept as a TimeSpan, while the random bounds
                            // below are stored as tick counts. Example: "00:20:00" is 1200
                            // seconds, or 12,000,000,000 ticks.
                            stgyObj.FixedSliceInterval = TimeSpan.Parse(((string)stgyParamDict["SI"]).ToString());
                        }
                        else
                        {
                            stgyObj.UseRandomizeInterval = true;
                            stgyObj.MinimumSliceInterval = TimeSpan.Parse(((string)stgyParamDict["SMI"]).ToString()).Ticks;
                            stgyObj.MaximumSliceInterval = TimeSpan.Parse(((string)stgyParamDict["SI"]).ToString()).Ticks;
                        }

                        // TOBR is optional. When it is absent or empty, the range check is
                        // switched off and the range is reset to zero.
                        if (stgyParamDict.ContainsKey("TOBR") && !string.IsNullOrEmpty(((string)stgyParamDict["TOBR"]).ToString()))
                        {
                            stgyObj.ExecutionRange = Converter.ConvertToDecimal(((string)stgyParamDict["TOBR"]).ToString());
                            stgyObj.IsRangeChecked = true;
                        }
                        else
                        {
                            stgyObj.IsRangeChecked = false;
                            stgyObj.ExecutionRange = (decimal)0.0;
                        }
                        stgyObj.CcyPair = OrderObj.CcyPair;

                        // Only a limit order's price becomes the no-worse-than price; for other
                        // order types, these two fields are not touched here.
                        if (OrderObj.OrderType == OrderTypes.Limit)
                        {
                            stgyObj.IsNoWorseThanChecked = true;
                            stgyObj.NoWorseThanPrice = OrderObj.Price;
                        }
                        break;
                    }
                // PEG requires POT and PO. The peg type lookup also receives whether the order is
                // a buy. Strategy types not listed in this switch get no type-specific settings.
                case OrderTypes.PEG:
                    {
                        string pegType = ((string)stgyParamDict["POT"]).ToString();
                        string pegOffset = ((string)stgyParamDict["PO"]).ToString();
                        stgyObj.PegType = PegTypeDisplayNameMap.GetTypeFromRemoteName(pegType, OrderObj.BuySell == OrderSides.Buy ? true : false);
                        stgyObj.PegOffset = Converter.ConvertToDecimal(pegOffset);
                        break;
                    }
            }

            #endregion


            // AE "1" fills the balance at market, and any other value cancels it. Without AE, the
            // expiry action is not set here.
            if (stgyParamDict.ContainsKey("AE"))
            {
                string actionAtowExpiry = ((string)stgyParamDict["AE"]).ToString();
                if (actionAtowExpiry == "1")
                {
                    stgyObj.OrderExpiryAction = ActionsAtOrderExpiry.FillBalanceAtMarket;
                }
                else
                {
                    stgyObj.OrderExpiryAction = ActionsAtOrderExpiry.CancelBalance;
                }
            }



            string[] metadataItems = orderMetadata.Split(',');
            if (metadataItems == null || metadataItems.Length == 0)
                return;


            for (int mdCount = 0; mdCount < metadataItems.Length; mdCount++)
            {
                string mdItem = metadataItems[mdCount];
                if (mdItem == null || mdItem == string.Empty)
                {
                    continue;
                }

                // An OST item must have exactly four '/' parts or it is skipped. Example:
                // "OST/1/00:05:00/" splits into four parts (the last one empty) and sets StartIn
                // with a span of 00:05:00. Type 2 joins DAYS and TIME, for instance "MM-dd-yyyy
                // HH:mm:ss" text. Unknown type codes are ignored.
                if (mdItem.IndexOf("OST/") != -1)
                {
                    //Format is OST/$TYPE$/$TIME$/$DAYS$  where Type can be below values
                    // 0 - StartNow
                    // 1 - Start After
                    // 2 - Start At
                    string[] startTime = mdItem.Split('/');
                    if (startTime == null || startTime.Length != 4)
                    {
                        continue;
                    }

                    string startTimeTypeDisplayValue = startTime[1];
                    string startTimeSpan = startTime[2];
                    string startTimeDaysSpan = startTime[3];

                    if (startTimeTypeDisplayValue == "0")
                    {
                        stgyObj.StartTimeType = OrderStartTypes.StartNow;
                    }
                    else if (startTimeTypeDisplayValue == "1")
                    {
                        // TimeSpan.Parse throws on bad text, which aborts the rest of strategy
                        // parsing, including any OET item not yet reached.
                        stgyObj.StartTimeType = OrderStartTypes.StartIn;
                        stgyObj.StartTimeSpan = TimeSpan.Parse(startTimeSpan);
                    }
                    else if (startTimeTypeDisplayValue == "2")
                    {
                        stgyObj.StartTimeType = OrderStartTypes.StartAt;
                        // A bad start date is swallowed here, leaving StartAtTime unset while
                        // StartTimeType is already StartAt.
                        try
                        {
                            stgyObj.StartAtTime = Converter.ConvertToDateTime(startTimeDaysSpan + " " + startTimeSpan, "MM-dd-yyyy HH:mm:ss");
                        }
                        catch (Exception)
                        {
                        }

                    }
                }

                // An OET item with "3" sets GTD, using TIME as a span. An item with "1001" sets
                // END AT, joining DAYS and TIME into one moment. Items of any other length or code
                // are ignored. As with the start time, a bad GTD span throws, while a bad END AT
                // date is swallowed and leaves EndAtTime unset.
                if (mdItem.IndexOf("OET/") != -1)
                {
                    //Format is OET/$TYPE$/$TIME$/$DAYS$   where Type can be GTD or ENDAT
                    string[] expiryTime = mdItem.Split('/');
                    if (expiryTime != null && expiryTime.Length == 4)
                    {
                        string expiryTimeTypeDisplayValue = expiryTime[1]; // gtd / endat
                        string expiryTimeSpan = expiryTime[2]; // 00:20:00
                        string expiryTimeDaysSpan = expiryTime[3]; // 08-24-2013

                        if (expiryTimeTypeDisplayValue == "3")
                        {
                            stgyObj.EndTimeType = OrderExpiryTypes.GTD;
                            stgyObj.EndTimeSpan = TimeSpan.Parse(expiryTimeSpan);
                        }
                        else if (expiryTimeTypeDisplayValue == "1001") // END AT
                        {
                            stgyObj.EndTimeType = OrderExpiryTypes.ENDAt;
                            try
                            {
                                stgyObj.EndAtTime = Converter.ConvertToDateTime(expiryTimeDaysSpan + " " + expiryTimeSpan, "MM-dd-yyyy HH:mm:ss");
                            }
                            catch (Exception)
                            {

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes the text after NLO/, for example "1358013828803/false/0/0.5" from the sample
        /// above. It passes that text to LoopOrderDetails and copies only its LinkId onto the
        /// order.
        /// </summary>
        private static void ProcessLoopOrderMetaData(OrderBase OrderObj)
        {
            //NLO/1358013828803/false/0/0.5,,

            //NLO/Link_id/BuySell/Price/Amount

            string loopOrderValue = GetMetaDataValue("NLO/", OrderObj.MetaData);
            LoopOrderDetails loopDetails = new LoopOrderDetails(loopOrderValue);

            OrderObj.LoopOrderLinkId = loopDetails.LinkId;

        }

    }
}
