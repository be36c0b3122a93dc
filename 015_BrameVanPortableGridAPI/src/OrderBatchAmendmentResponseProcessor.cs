/*
 * Splits an order batch amendment reply into one BaseResponse per element of its orderResponses
 * array, keeping the array order. The top-level status is not checked here, so callers read each
 * element's own status. A missing array or any parse error is logged, and the list built so far is
 * returned, which may be empty.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
namespace BrameVan.Portable.GridAPI
{
    internal class OrderBatchAmendmentResponseProcessor
    {
        public static List<BaseResponse> Parse(string JsonMessageText)
        {
            List<BaseResponse> base_responses = new List<BaseResponse>();
            try
            {
                JObject jObject = JObject.Parse(JsonMessageText);

                JArray orderResponsesArray = jObject["orderResponses"] as JArray;
                for (int resIndex = 0; resIndex < orderResponsesArray.Count; resIndex++)
                {
                    JObject orderResponse = orderResponsesArray[resIndex] as JObject;
                    BaseResponse orderResponseData = MessageProcessor.Parse(orderResponse);
                    base_responses.Add(orderResponseData);
                }

            }
            catch (Exception ex)
            {
                Utils.MessageLogger.Instance.LogException(Utils.MessageLogTypes.APPLICATION, "FX Grid Client API: Exception while processing order batch amendment JSON message. ", ex);
            }
            return base_responses;
        }
    }
}
