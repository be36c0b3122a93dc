/*
 * Flattens a JSON position tree into an array of PositionMessage objects in depth-first order,
 * with each node added before the children found under its "children" key. Parse starts the
 * recursion with an empty list. ParseMessage fills one PositionMessage, appends it, then passes
 * the children array to ParseMessageList, which re-serializes each child and calls ParseMessage
 * again; all calls share the same list. Required string fields are read without guards, while each
 * numeric field sits in its own try block, so one bad number does not lose the record.
 */
using System;
using System.Collections.Generic;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Helper to parse the JSON position message response
    /// </summary>
    internal class PositionsMessageProcessor
    {
        #region constants

        private const string CCY_PAIR_KEY = "instrument";

        private const string TRADE_DATE_KEY = "tradeDate";
        
        private const string REQUEST_ID = "clientReferenceId";

        private const string GROUP_BY_LEVEL_KEY = "aggregateLevel";

        private const string VALUE_DATE_KEY = "valueDate";

        private const string COUNTERPARTY_KEY = "counterPartyOrg";

        private const string USER_LE_KEY = "customerAccount";

        private const string USER_NAME_KEY = "customerId";
     
        private const string ORG_NAME_KEY = "customerOrg";

        private const string LONG_SHORT_KEY = "positionSide";

        private const string NET_AMOUNT_KEY = "netOpenBase";

        private const string NET_BUY_AMT_KEY = "baseBuyAmt";

        private const string AVG_BUY_RATE_KEY = "avgBuyRate";

        private const string NET_SELL_AMT_KEY = "baseSellAmt";

        private const string AVG_SELL_RATE_KEY = "avgSellRate";

        private const string AVG_RATE_KEY = "avgRate";

        private const string REALIZED_PNL_KEY = "profitLoss";
        
        private const string UN_REALIZED_PNL_KEY = "unrealizedPnL";
        
        private const string PNL_CCY_KEY = "pnlCurrency";

        private const string CHILD_NODES_KEY = "children";

        private const string ACCOUNT_OWNER_NAME_KEY = "accountOwnerName";

        #endregion constants

        /// <summary>
        /// There is no exception handling here. A malformed or incomplete top-level node throws out
        /// of Parse, whereas failures in child nodes are caught and logged inside ParseMessage.
        /// </summary>
        public static PositionMessage[] Parse(string PositionUpdateMessageText)
        {
            List<PositionMessage> PositionMessageList = new List<PositionMessage>();
            ParseMessage(PositionUpdateMessageText, PositionMessageList);

            return PositionMessageList.ToArray();
        }

        private static void ParseMessageList(JArray ResponseArr, List<PositionMessage> PositionMessageList)
        {
            if (ResponseArr == null) { return; }

            for (int i = 0; i < ResponseArr.Count; i++)
            {
                // Each child is turned back into JSON text and reparsed by ParseMessage, which
                // appends it and recurses into its own children.
                ParseMessage(ResponseArr[i].ToString(), PositionMessageList);
            }
        }
        
        private static void ParseMessage(string PositionUpdateMessageText, List<PositionMessage> PositionMessageList)
        {
            // Empty text or a null list adds nothing and returns quietly.
            if (string.IsNullOrEmpty(PositionUpdateMessageText) || PositionMessageList == null) { return; }

            PositionMessage PosMessage = new PositionMessage();

            JObject m_positionJtoken = JObject.Parse(PositionUpdateMessageText);
            // These keys are required through the LongShort line. A missing key makes the indexer
            // return null, and ToString then throws NullReferenceException, which this method does
            // not catch.
            PosMessage.CCYPair = m_positionJtoken[CCY_PAIR_KEY].ToString();
            PosMessage.TradeDate = m_positionJtoken[TRADE_DATE_KEY].ToString();

            string val = m_positionJtoken[VALUE_DATE_KEY].ToString();
            
            // An empty value date leaves ValueDate at its default. Otherwise the text is converted
            // with the MM/dd/yyyy pattern, and a converter failure is not caught here.
            if (!string.IsNullOrEmpty(val))
            {
                PosMessage.ValueDate = Converter.ConvertToDateTime(val, "MM/dd/yyyy");
            }

            
            PosMessage.Counterparty = m_positionJtoken[COUNTERPARTY_KEY].ToString();
            PosMessage.Account = m_positionJtoken[USER_LE_KEY].ToString();
            PosMessage.Trader = m_positionJtoken[USER_NAME_KEY].ToString();
            PosMessage.Organization = m_positionJtoken[ORG_NAME_KEY].ToString();
            PosMessage.LongShort = m_positionJtoken[LONG_SHORT_KEY].ToString();

            // The request id is optional; when present, any token type is taken as its text. The
            // try swallows errors so the record is still built.
            object reqId;

            try
            {
                reqId = m_positionJtoken[REQUEST_ID];

                if (reqId != null)
                    PosMessage.RequestId = reqId.ToString();
            }
            catch
            {
            }

            try
            {

                // The level is formatted with the default culture before integer conversion. A
                // missing key or non-scalar token throws and is swallowed, leaving
                // GroupBySummaryLevel unchanged.
                PosMessage.GroupBySummaryLevel = Converter.ConvertToInt32(((JValue)m_positionJtoken[GROUP_BY_LEVEL_KEY]).ToString(Converter.GetDefaultCultureInfo()));
            }
            catch
            {
            }

            object token;
            try
            {
                // Every numeric field follows the same two steps: store the culture-formatted
                // text, then convert it to decimal only if it is non-empty. Because the text is
                // assigned first, a failed conversion still leaves the raw text on the message and
                // in the log line. A non-scalar token fails the JValue cast and is logged with the
                // text still null.
                token = m_positionJtoken[NET_AMOUNT_KEY];
                if (token != null)
                    PosMessage.NetAmountText = ((JValue)token).ToString(Converter.GetDefaultCultureInfo());

                if (PosMessage.NetAmountText != null && PosMessage.NetAmountText != string.Empty)
                    PosMessage.NetAmount = Converter.ConvertToDecimal(PosMessage.NetAmountText);
            }
            catch
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, LogLevels.NORMAL, "Exception while parsing net amount in position message. Value received: " + PosMessage.NetAmountText);
            }

            try
            {
                token = m_positionJtoken[NET_BUY_AMT_KEY];
                if (token != null)
                    PosMessage.NetBuyAmountText = ((JValue)token).ToString(Converter.GetDefaultCultureInfo());

                if (PosMessage.NetBuyAmountText != null && PosMessage.NetBuyAmountText != string.Empty)
                    PosMessage.NetBuyAmount = Converter.ConvertToDecimal(PosMessage.NetBuyAmountText);
            }
            catch
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, LogLevels.NORMAL, "Exception while parsing net buy amount in position message. Value received: " + PosMessage.NetBuyAmountText);
            }

            try
            {
                token = m_positionJtoken[AVG_BUY_RATE_KEY];
                if (token != null)
                    PosMessage.AvgBuyRateText = ((JValue)token).ToString(Converter.GetDefaultCultureInfo());

                if (PosMessage.AvgBuyRateText != null && PosMessage.AvgBuyRateText != string.Empty)
                    PosMessage.AvgBuyRate = Converter.ConvertToDecimal(PosMessage.AvgBuyRateText);
            }
            catch
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, LogLevels.NORMAL, "Exception while parsing average buy rate in position message. Value received: " + PosMessage.AvgBuyRateText);
            }

            try
            {
                token = m_positionJtoken[NET_SELL_AMT_KEY];
                if (token != null)
                    PosMessage.NetSellAmountText = ((JValue)token).ToString(Converter.GetDefaultCultureInfo());

                if (PosMessage.NetSellAmountText != null && PosMessage.NetSellAmountText != string.Empty)
                    PosMessage.NetSellAmount = Converter.ConvertToDecimal(PosMessage.NetSellAmountText);
            }
            catch
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, LogLevels.NORMAL, "Exception while parsing net sell amount in position message. Value received: " + PosMessage.NetSellAmountText);
            }

            try
            {
                token = m_positionJtoken[AVG_SELL_RATE_KEY];
                if (token != null)
                    PosMessage.AvgSellRateText = ((JValue)token).ToString(Converter.GetDefaultCultureInfo());

                if (PosMessage.AvgSellRateText != null && PosMessage.AvgSellRateText != string.Empty)
                    PosMessage.AvgSellRate = Converter.ConvertToDecimal(PosMessage.AvgSellRateText);
            }
            catch
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, LogLevels.NORMAL, "Exception while parsing average sell rate in position message. Value received: " + PosMessage.AvgSellRateText);
            }
            
            try
            {
                token = m_positionJtoken[AVG_RATE_KEY];
                if (token != null)
                    PosMessage.AvgRateText = ((JValue)token).ToString(Converter.GetDefaultCultureInfo());

                if (PosMessage.AvgRateText != null && PosMessage.AvgRateText != string.Empty)
                    PosMessage.AvgRate = Converter.ConvertToDecimal(PosMessage.AvgRateText);
            }
            catch
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, LogLevels.NORMAL, "Exception while parsing average rate in position message. Value received: " + PosMessage.AvgRateText);
            }

            try
            {
                token = m_positionJtoken[REALIZED_PNL_KEY];
                if (token != null)
                    PosMessage.RealizedPNLText = ((JValue)token).ToString(Converter.GetDefaultCultureInfo());

                if (PosMessage.RealizedPNLText != null && PosMessage.RealizedPNLText != string.Empty)
                    PosMessage.RealizedPNL = Converter.ConvertToDecimal(PosMessage.RealizedPNLText);
            }
            catch
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, LogLevels.NORMAL, "Exception while parsing realized PNL in position message. Value received: " + PosMessage.RealizedPNLText);
            }

            try
            {
                token = m_positionJtoken[UN_REALIZED_PNL_KEY];
                if (token != null)
                    PosMessage.UnRealizedPNLText = ((JValue)token).ToString(Converter.GetDefaultCultureInfo());

                if (!string.IsNullOrEmpty(PosMessage.UnRealizedPNLText)) 
                    PosMessage.UnRealizedPNL = Converter.ConvertToDecimal(PosMessage.UnRealizedPNLText);

            }
            catch
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, LogLevels.NORMAL, "Exception while parsing unrealized PNL in position message. Value received: " + PosMessage.UnRealizedPNLText);
            }

            // PnL currency and account owner name are optional and are copied as text only when
            // present, outside any try block.
            token = m_positionJtoken[PNL_CCY_KEY];
            if (token != null)
                PosMessage.PNLCcy = token.ToString();

            var nameJtoken = m_positionJtoken[ACCOUNT_OWNER_NAME_KEY];
            if (nameJtoken != null)
                PosMessage.AccountOwnerName = nameJtoken.ToString();  

            // The node is added before its children are parsed, which gives the parent-first
            // order. If a required field above fails, neither this node nor its subtree is added.
            if (PosMessage != null)
                PositionMessageList.Add(PosMessage);

            try
            {
                var childrenKeyJtoken = m_positionJtoken[CHILD_NODES_KEY];
                if (childrenKeyJtoken != null)
                {
                    // A children value that is not an array is ignored rather than treated as an
                    // error.
                    JArray childrenArray = childrenKeyJtoken as JArray;
                    if (childrenArray != null)
                    {
                        ParseMessageList(childrenArray, PositionMessageList);
                    }
                }
            }
            catch (Exception ex)
            {
                // A failing child stops the walk at that point. This parent, earlier siblings and
                // their subtrees stay in the list, while the failing child's later siblings are
                // skipped. The exception lands in this catch of the child's parent.
                MessageLogger.Instance.LogException(MessageLogTypes.INFO, "Exception while parsing child nodes in position message.", ex);
            }
        }
    }
}
