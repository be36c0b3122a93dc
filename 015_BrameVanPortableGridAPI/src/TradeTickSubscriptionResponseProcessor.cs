/*
 * Wraps the reply read by MessageProcessor in a TradeTickSubscriptionResponse built from its
 * response dictionary. MessageProcessor.Parse logs malformed JSON and returns a default
 * BaseResponse, so null comes back only if the TradeTickSubscriptionResponse constructor throws.
 */
using System;

using Newtonsoft.Json.Linq;

using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    // This class processes the response message received from the server while subscribing to trade ticks
    class TradeTickSubscriptionResponseProcessor
    {
        public static TradeTickSubscriptionResponse Parse(string JsonMessageText)
        {
            TradeTickSubscriptionResponse ResponseData = null;
           
            try
            {
                BaseResponse BaseResponseData = MessageProcessor.Parse(JsonMessageText);
                ResponseData = new TradeTickSubscriptionResponse(BaseResponseData.ResponseDictionary);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "FX Grid Client API: Exception while parsing trade tick subscription JSON message. Message received: " + JsonMessageText, ex);
            }

            return ResponseData;
        }
    }
}
