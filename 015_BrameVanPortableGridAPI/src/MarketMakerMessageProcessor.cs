/*
 * Wraps MessageProcessor.Parse for two market maker reply types: the currency pair update and the
 * subscription reply. Both methods behave alike: a parse error is logged together with the raw
 * message text and null is returned. Callers must check for null before reading the status or
 * error code.
 */
using Newtonsoft.Json.Linq;
using System;
namespace BrameVan.Portable.GridAPI
{
    class MarketMakerMessageProcessor
    {
        public static BaseResponse ParseCcyPairUpdateResponse(string JsonMessageText)
        {
            BaseResponse response = null;
            try
            {
                response = MessageProcessor.Parse(JsonMessageText);
            }
            catch (Exception ex)
            {
                Utils.MessageLogger.Instance.LogException(Utils.MessageLogTypes.APPLICATION, "FX Grid Client API: Exception while parsing market maker ccy pair update response. JSON message. Message received: " + JsonMessageText, ex);
            }
            return response;
        }

        public static BaseResponse ParseSubscriptionResponse(string JsonMessageText)
        {
            BaseResponse response = null;
            try
            {
                response = MessageProcessor.Parse(JsonMessageText);
            }
            catch (Exception ex)
            {
                Utils.MessageLogger.Instance.LogException(Utils.MessageLogTypes.APPLICATION, "FX Grid Client API: Exception while parsing market maker subscription response. JSON message. Message received: " + JsonMessageText, ex);
            }
            return response;
        }
    }
}
