/*
 * Turns an RFS trade notification into Trade objects marked as RFSTradeVerified. The message's
 * optional "regulatory" block is applied to each trade that has none of its own. Swap and
 * forward-forward trades add their far leg as a separate entry right after the near leg.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    //This class processes the trade notification text from the server into a list of trades.
    class RFSTradeNotificationProcessor
    {
        public static List<Trade> Parse(string TradeNotificationMessageText)
        {
            List<Trade> TradeList = new List<Trade>();
            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG, LogLevels.NORMAL, "FX Grid Client API: RFS Trade notification message received:" + Environment.NewLine + TradeNotificationMessageText);

            try
            {
                JObject JAResponse = JObject.Parse(TradeNotificationMessageText);

                MifidRegulationInfo MifidInfo = null;
                JToken RegulatorTok = JAResponse.GetValue("regulatory");
                // A "regulatory" value that is present but JSON null is treated the same as an
                // absent one.
                if (RegulatorTok != null && RegulatorTok.Type != JTokenType.Null)
                {
                    MifidInfo = new MifidRegulationInfo(JAResponse["regulatory"] as JObject);
                }

                JArray TradeDetailsArray = (JArray)JAResponse["trades"];
                for (int i = 0; i < TradeDetailsArray.Count; i++)
                {
                    Trade TradeObj = new Trade(TradeDetailsArray[i] as JObject);
                    if (MifidInfo != null && TradeObj.MifidRegulationInfoObj == null)
                    {
                        TradeObj.MifidRegulationInfoObj = MifidInfo;
                    }
                    TradeObj.TradingEvent = TradingEvents.RFSTradeVerified;
                    TradeList.Add(TradeObj);
                    // Trades [spot, swap] yield three entries: spot, the swap's near leg, then the
                    // swap's far leg.
                    if (TradeObj.TradeType == TradeTypes.Swap || TradeObj.TradeType == TradeTypes.FwdFwd)
                    {
                        Trade TradeObjFarLeg = TradeObj.GetFarLegTrade();
                        TradeList.Add(TradeObjFarLeg);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "Exception at RFSTradeNotificationProcessor.Parse.", ex);
            }

            // An exception midway returns the trades collected so far rather than an empty list.
            return TradeList;
        }
    }
}
