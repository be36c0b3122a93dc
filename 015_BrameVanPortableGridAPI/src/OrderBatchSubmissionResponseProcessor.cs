/*
 * Builds a batch submission acknowledgement from a reply. The top-level status decides overall
 * success, and only on success is each orderResponses element turned into its own acknowledgement
 * with status, error code and order object.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
namespace BrameVan.Portable.GridAPI
{
    internal class OrderBatchSubmissionResponseProcessor
    {
        public static OrderBatchSubmissionAckEventArgs Parse(string JsonMessageText)
        {
            BaseResponse responseData = new BaseResponse();
            JObject jObject = null;
            try
            {

                // If parsing fails, the default BaseResponse stays in place, and its status
                // decides success below.
                jObject = JObject.Parse(JsonMessageText);
                responseData = MessageProcessor.Parse(jObject);
            }
            catch (Exception ex)
            {
                Utils.MessageLogger.Instance.LogException(Utils.MessageLogTypes.APPLICATION, "FX Grid Client API: Exception while order batch submission JSON message. Message received: " + JsonMessageText, ex);
            }

            OrderBatchSubmissionAckEventArgs orderBatchSubmissionAck = new OrderBatchSubmissionAckEventArgs();
            // Success means the status text is exactly "OK"; any other value, including a
            // different letter case, counts as failure.
            orderBatchSubmissionAck.Successful = responseData.StatusCode == "OK" ? true : false;
            orderBatchSubmissionAck.ErrorCode = responseData.ErrorCode;
            if (!orderBatchSubmissionAck.Successful)
            {
                // On failure the per-order list stays unset, so callers must check Successful
                // before reading it.
                return orderBatchSubmissionAck;
            }
            try
            {
                orderBatchSubmissionAck.OrderSubmissionAckEventArgsList = new List<OrderSubmissionAckEventArgs>();
                JArray orderResponsesArray = jObject["orderResponses"] as JArray;
                for (int resIndex = 0; resIndex < orderResponsesArray.Count; resIndex++)
                {
                    JObject orderResponse = orderResponsesArray[resIndex] as JObject;
                    BaseResponse orderResponseData = MessageProcessor.Parse(orderResponse);
                    OrderSubmissionAckEventArgs ack = new OrderSubmissionAckEventArgs();
                    ack.Successful = orderResponseData.StatusCode == "OK" ? true : false;
                    ack.ErrorCode = orderResponseData.ErrorCode;

                    // The "order" object of each element becomes that ack's OrderObj, whatever the
                    // element's own status.
                    ack.OrderObj = new OrderBase(orderResponse["order"] as JObject);
                    orderBatchSubmissionAck.OrderSubmissionAckEventArgsList.Add(ack);

                }
            }
            catch (Exception ex)
            {
                // A failing element stops the loop, and acks added before it stay in the list.
                Utils.MessageLogger.Instance.LogException(Utils.MessageLogTypes.APPLICATION, "FX Grid Client API: Exception while processing order batch submission response. Message received: " + JsonMessageText, ex);
            }
            return orderBatchSubmissionAck;
        }
    }
}
