/*
 * Converts a trade tick payload for one currency pair into TradeTickMessage objects. Parse reads
 * the payload as a JSON array and passes it to ParseCcyPairTickData, which expects [server
 * timestamp, message id, currency pair, list of ticks] and adds one message per tick of the form
 * [price, buy flag, timestamp]. Parse returns null only when the payload cannot be parsed as a
 * JSON array. Failures inside ParseCcyPairTickData are logged there, so ticks read before a
 * failure are still returned.
 */
using System;
using System.Collections.Generic;
using BrameVan.Portable.Utils;

using Newtonsoft.Json.Linq;

namespace BrameVan.Portable.GridAPI
{
    internal class TradeTickResponseProcessor
    {
        #region Methods
        public static TradeTickMessage[] Parse(string TradeTickMessageText)
        {
            TradeTickMessage[] tradeTickMessageCollection = null;
            List<TradeTickMessage> tradeTickList = new List<TradeTickMessage>();
            try
            {
                JArray messages = JArray.Parse(TradeTickMessageText);

                ParseCcyPairTickData(messages, tradeTickList);

                tradeTickMessageCollection = tradeTickList.ToArray();

            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.INBOUND_MESSAGE, "Exception at TradeTickResponseProcessor.Parse.", ex);
            }

            return tradeTickMessageCollection;
        }

        private static void ParseCcyPairTickData(JArray CcyPairTickData, List<TradeTickMessage> TradeTickList)
        {
            if (CcyPairTickData == null)
                return;

            // With fewer than four elements there is no tick list, and Parse returns an empty
            // array rather than null.
            if (CcyPairTickData.Count < 4)
                return;

            try
            {
                string serverTimeStamp = (string)CcyPairTickData[0];
                string messageId = (string)CcyPairTickData[1];

                string ccyPair = (string)CcyPairTickData[2];
                JArray tradeTickData = CcyPairTickData[3] as JArray;
                for (int colIndex = 0; colIndex < tradeTickData.Count; colIndex++)
                {
                    JArray tradeTick = tradeTickData[colIndex] as JArray;
                    // Ticks with fewer than three elements are skipped without logging.
                    if (tradeTick.Count >= 3)
                    {
                        TradeTickMessage tickMessage = new TradeTickMessage();
                        tickMessage.CcyPair = ccyPair;
                        // Price and timestamp are rendered with the default culture before
                        // conversion, and the buy flag must read as "True" or "False". For
                        // example, [1.1234, true, 123456] becomes a buy at 1.1234 with timestamp
                        // 123456.
                        tickMessage.Price = Converter.ConvertToDecimal(((JValue)tradeTick[0]).ToString(Converter.GetDefaultCultureInfo()));
                        tickMessage.BuyTrade = bool.Parse(tradeTick[1].ToString());
                        tickMessage.TimeStamp = long.Parse(((JValue)tradeTick[2]).ToString(Converter.GetDefaultCultureInfo()));

                        TradeTickList.Add(tickMessage);

                        string tickQuality = tickMessage.BuyTrade ? "Buy" : "Sell";
                        MessageLogger.Instance.LogMessage(MessageLogTypes.INBOUND_MESSAGE, LogLevels.INTERCEPTED_MESSAGE, "Trade tick received: " + tickMessage.CcyPair + "|" + tickMessage.Price + "|" + tickQuality + "|" + tickMessage.TimeTraded + "|");
                    }
                }

            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.INBOUND_MESSAGE, "Exception at TradeTickResponseProcessor.ParseCcyPairTickData.", ex);
            }
        }
        #endregion

    }

}
