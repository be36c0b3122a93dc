/*
 * Converts a position subscription reply into a PositionSubscriptionResponse in two guarded steps.
 * After a JSON failure, the constructor still receives a default BaseResponse and a null JSON
 * object. If the constructor throws, the parameterless response is returned instead, so both kinds
 * of error are logged rather than thrown.
 */
using BrameVan.Portable.Utils;
using Newtonsoft.Json.Linq;
using System;

namespace BrameVan.Portable.GridAPI
{
    internal class PositionSubscriptionResponseProcessor
    {
        public static PositionSubscriptionResponse Parse(string JsonMessageText)
        {
            BaseResponse responseData = new BaseResponse();
            JObject jObject = null;
            try
            {
                jObject = JObject.Parse(JsonMessageText);
                responseData = MessageProcessor.Parse(jObject);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.APPLICATION, "FX Grid Client API: Exception while position subscription JSON message.", ex);
            }
            PositionSubscriptionResponse ack = null;
            try
            {
                ack = new PositionSubscriptionResponse(responseData.StatusCode, responseData.ErrorCode, jObject);
            }
            catch (Exception ex)
            {
                ack = new PositionSubscriptionResponse();
                MessageLogger.Instance.LogException(MessageLogTypes.APPLICATION, "FX Grid Client API: Exception while parsing position subscription response.", ex);

            }
            return ack;
        }
    }
}
