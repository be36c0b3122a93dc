/*
 * Reads trade query replies into Trade objects, and parses the notice that an asynchronous trade
 * history download is ready.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
    internal class TradeQueryResponseProcessor
    {
        public static List<Trade> Parse(string JsonMessageText)
        {
            List<Trade> trades = new List<Trade>();
            try
            {
                JArray jArray = JArray.Parse(JsonMessageText);
                for (int index = 0; index < jArray.Count; index++)
                {
                    var jTradeObject = jArray[index] as JObject;
                    var trade = new Trade(jTradeObject);
                    trades.Add(trade);

                    // Swap and FwdFwd trades add their far leg right after the trade itself, so
                    // the list can be longer than the array. For example, two entries with one
                    // swap give three trades.
                    if (trade.TradeType == TradeTypes.Swap || trade.TradeType == TradeTypes.FwdFwd)
                    {
                        var farLeg = trade.GetFarLegTrade();
                        trades.Add(farLeg);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and the trades built so far are returned.
                Utils.MessageLogger.Instance.LogException(Utils.MessageLogTypes.APPLICATION, "FX Grid Client API: Exception at TradeQueryResponseProcessor.Parse. ", ex);
            }
            return trades;
        }

        /// <summary>
        /// Returns null when the FileName field is missing or empty, or when the text is not a JSON
        /// object.
        /// </summary>
        public static TradeHistoryDownloadAsyncResponse ParseAsyncNotification(string JsonMessageText)
        {
            TradeHistoryDownloadAsyncResponse response = null;
            string filename = string.Empty;
            try
            {
                JObject notification = JObject.Parse(JsonMessageText);
                filename = (string)notification["FileName"];
                if (!String.IsNullOrEmpty(filename))
                {
                    response = new TradeHistoryDownloadAsyncResponse(filename);
                }
            }
            catch (Exception ex)
            {
                Utils.MessageLogger.Instance.LogException(Utils.MessageLogTypes.APPLICATION, "FX Grid Client API: Exception at TradeQueryResponseProcessor.ParseNotification. ", ex);
            }
            return response;
        }
    }
}
