/*
 * Turns compact order-management messages into OrderBase and Trade objects. Parse handles one
 * chief dealer JSON message whose data field holds a compact payload. ParseTradeHistory handles an
 * XML reply whose parameter elements each hold one payload. Both rewrap each payload as a JSON
 * object and pass it to ParseCompactMessage, which expands it through CompactMessageExpander and
 * chooses order or trade by its msgType field. Exceptions inside their try blocks are logged, and
 * the methods return whatever they had collected so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json.Linq;
using System.Xml.Linq;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Used to parse the messages received from order management system
    /// </summary>
    public class CompactMessageProcessor
    {
        // Start of Fields
        private static char[] TRIM_START_CHARS = new char[] { '{', '[' };
        /// <summary>
        /// TrimStart and TrimEnd remove every leading '{' or '[' and every trailing ']' or '}', not
        /// just one. That is why the payload is rewrapped with fixed braces afterwards.
        /// </summary>
        private static char[] TRIM_END_CHARS = new char[] { ']', '}' };
        // End of Fields

        // Start of Properties
        public static string MessageTemplate { get; set; }
        // End of Properties


        // Start of Public Methods
        public static ChiefDealerMessages Parse(string JMSMessagesText)
        {
            // Parse yields at most one order or one trade, since each message carries one payload.
            List<OrderBase> OrderCollection = new List<OrderBase>();
            List<Trade> TradeCollection = new List<Trade>();

            MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Chief dealer message received: " + JMSMessagesText);
            try
            {
                var msg = JObject.Parse(JMSMessagesText);
                string encodedMessageData = msg["data"].ToString();
                encodedMessageData = encodedMessageData.TrimStart(TRIM_START_CHARS);
                encodedMessageData = encodedMessageData.TrimEnd(TRIM_END_CHARS);
                // Example: data [{"a":{"b":1}}] trims to "a":{"b":1 and is rewrapped as
                // {"a":{"b":1}}. The rewrap restores one opening brace and two closing ones, so it
                // fits payloads whose JSON ends with exactly one nested object.
                encodedMessageData = "{" + encodedMessageData + "}}";

                var ordOrTrade = ParseCompactMessage(encodedMessageData);
                // Item1 is checked first, so an order would take precedence; ParseCompactMessage
                // sets at most one of the two items.
                if (ordOrTrade != null && ordOrTrade.Item1 != null)
                {
                    OrderCollection.Add(ordOrTrade.Item1);
                }
                else if (ordOrTrade != null && ordOrTrade.Item2 != null)
                {
                    TradeCollection.Add(ordOrTrade.Item2);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at CompactMessageProcessor.Parse. Message received: ", ex);
            }

            // The result is built even after a failure, so callers get empty collections rather
            // than null.
            ChiefDealerMessages chiefDealerMessages = new ChiefDealerMessages(OrderCollection, TradeCollection);

            return chiefDealerMessages;
        }

        /// <summary>
        /// Used to parse trade history reply from order engine
        /// </summary>
        /// <param name="TradeHistoryMessageText">trade history message response from order management system</param>
        /// <returns>TradeHistoryData containing trades and orders</returns>
        public static TradeHistoryData ParseTradeHistory(string TradeHistoryMessageText)
        {
            List<OrderBase> orderCollection = new List<OrderBase>();
            List<OrderBase> limitOrdersCollection = new List<OrderBase>();
            List<Trade> tradeCollection = new List<Trade>();

            // The three lists are handed to TradeHistoryData before they are filled; the method
            // returns this object and adds to the lists afterwards.
            TradeHistoryData tradeHistoryData = new TradeHistoryData(orderCollection, tradeCollection, limitOrdersCollection);

            // Null or empty input returns the empty result without logging.
            if (string.IsNullOrEmpty(TradeHistoryMessageText))
            { return tradeHistoryData; }
            int validTradeCount = 0;

            try
            {
                // All leading and trailing double quotes are removed so that a reply arriving as a
                // quoted string can be parsed as XML.
                TradeHistoryMessageText = TradeHistoryMessageText.TrimStart(new char[] { '"' });
                TradeHistoryMessageText = TradeHistoryMessageText.TrimEnd(new char[] { '"' });

                var XDocOrderBook = XDocument.Parse(TradeHistoryMessageText);
                IEnumerable<XElement> MsgCollection =
                    from el in XDocOrderBook.Root.Elements("parameter")
                    select el;

                foreach (var MsgElement in MsgCollection)
                {
                    #region decode the trade history message
                    string encodedMessageData = MsgElement.Value;
                    encodedMessageData = encodedMessageData.TrimStart(TRIM_START_CHARS);
                    encodedMessageData = encodedMessageData.TrimEnd(TRIM_END_CHARS);
                    encodedMessageData = "{" + encodedMessageData + "}}";
                    #endregion

                    var ordOrTrade = ParseCompactMessage(encodedMessageData);
                    if (ordOrTrade != null && ordOrTrade.Item1 != null)
                    {
                        OrderBase ord = ordOrTrade.Item1;
                        // Only Filled, Expired and Cancelled orders go to orderCollection, with
                        // NotifyChanges turned off. Every other state goes to
                        // limitOrdersCollection.
                        if (ord.OrderState == OrderStates.Filled || ord.OrderState == OrderStates.Expired || ord.OrderState == OrderStates.Cancelled)
                        {
                            ord.NotifyChanges = false;
                            orderCollection.Add(ord);
                        }
                        else
                        {
                            limitOrdersCollection.Add(ord);
                        }
                    }
                    else if (ordOrTrade != null && ordOrTrade.Item2 != null)
                    {
                        Trade trade = ordOrTrade.Item2;
                        tradeCollection.Add(trade);

                        // A verified FwdFwd or Swap trade adds two entries, the trade and its far
                        // leg, but counts once. For example, one swap message gives a
                        // tradeCollection count of 2 and a validTradeCount of 1.
                        if (trade.TradeType == TradeTypes.FwdFwd || trade.TradeType == TradeTypes.Swap)
                        {
                            if (trade.TradingEvent == TradingEvents.RFSTradeVerified || trade.TradingEvent == TradingEvents.TradeVerified)
                            {
                                tradeCollection.Add(trade.GetFarLegTrade());
                            }
                        }
                        validTradeCount++;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception in one element ends the loop, but entries parsed before it stay in
                // the returned result.
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at CompactMessageProcessor.ParseTradeHistory. Message received: ", ex);
            }

            // Counts are logged only when non-zero, and limit orders are not counted in either
            // log.
            if (validTradeCount > 0)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.INFORMATION, "Trades in Trade History: " + validTradeCount.ToString());
            }
            if (orderCollection.Count > 0)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.INFORMATION, "Orders in Trade History: " + orderCollection.Count.ToString());
            }
            return tradeHistoryData;
        }
        // End of Public Methods

        // Start of Private Methods
        private static Tuple<OrderBase, Trade> ParseCompactMessage(string Msg)
        {
            OrderBase ord = null;
            Trade trd = null;
            // Expand returns a dictionary even when parsing fails, possibly empty or partial. A
            // bad payload therefore ends at the missing-msgType log below.
            Dictionary<string, string> DecodedFields = CompactMessageExpander.Expand(Msg);

            // A message without msgType gets one from ordStatus: Filled becomes ORDER_FILLED and
            // Expired becomes ORDER_EXPIRED. Any other status leaves msgType absent, and the
            // message is dropped.
            if (DecodedFields != null && !DecodedFields.ContainsKey("msgType") && DecodedFields.ContainsKey("ordStatus"))
            {
                if (DecodedFields["ordStatus"] == "Filled") { DecodedFields["msgType"] = "ORDER_FILLED"; }
                else if (DecodedFields["ordStatus"] == "Expired") { DecodedFields["msgType"] = "ORDER_EXPIRED"; }
            }

            if (DecodedFields == null || !DecodedFields.ContainsKey("msgType"))
            { MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "msgType field is missing in Chief dealer message received, Ignoring the Message: " + Msg); }
            else
            {
                switch (DecodedFields["msgType"])
                {
                    case "ORDER_SUBMITTED":
                    case "ORDER_CANCELLED":
                    case "ORDER_AMENDED":
                    case "ORDER_SUSPENDED":
                    case "ORDER_RESUMED":
                    case "ORDER_FILLED":
                    case "ORDER_EXPIRED":
                        ord = new OrderBase(DecodedFields);
                        break;
                    case "TRADE_VERIFIED":
                    case "TRADE_CANCELLED":
                    case "TRADE_AMENDED":
                        // All three trade message types build the Trade with false as the second
                        // argument.
                        trd = new Trade(DecodedFields, false);
                        break;
                    // An unrecognised msgType returns a tuple of two nulls without logging.
                    default:
                        break;
                }
            }
            return new Tuple<OrderBase, Trade>(ord, trd);
        }
        // End of Private Methods
    }
}
