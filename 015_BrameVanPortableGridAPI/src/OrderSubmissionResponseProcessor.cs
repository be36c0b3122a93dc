/*
 * Builds a single order submission acknowledgement. Status and error code come from
 * MessageProcessor, and only a status of exactly "OK" leads to reading the "order" object into
 * OrderObj. A failed JSON parse leaves the default BaseResponse to decide success. If reading the
 * order fails, the error is logged and the ack comes back marked successful but without OrderObj
 * assigned.
 */
using Newtonsoft.Json.Linq;
using System;
namespace BrameVan.Portable.GridAPI
{
    internal class OrderSubmissionResponseProcessor
    {
        public static OrderSubmissionAckEventArgs Parse(string JsonMessageText)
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
                Utils.MessageLogger.Instance.LogException(Utils.MessageLogTypes.APPLICATION, "FX Grid Client API: Exception while order submission JSON message. Message received: " + JsonMessageText, ex);
            }

            OrderSubmissionAckEventArgs ack = new OrderSubmissionAckEventArgs();
            ack.Successful = responseData.StatusCode == "OK" ? true : false;
            ack.ErrorCode = responseData.ErrorCode;
            if (!ack.Successful)
            {
                return ack;
            }
            try
            {
                OrderBase orderResponseData = new OrderBase(jObject["order"] as JObject);
                ack.OrderObj = orderResponseData;
            }
            catch (Exception ex)
            {
                Utils.MessageLogger.Instance.LogException(Utils.MessageLogTypes.APPLICATION, "FX Grid Client API: Exception while parsing order submission response. Message received: " + JsonMessageText, ex);

            }
            return ack;
        }
    }
}
