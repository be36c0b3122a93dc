/*
 * Turns one JSON reply to a batch of benchmark price subscriptions into one response object per
 * entry, taking status and error code from MessageProcessor.
 */
using BrameVan.Portable.Utils;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
    class FXBenchmarkPriceSubscriptionResponseProcessor
    {
        public static List<FXBenchmarkPriceSubscriptionResponse> Parse(FXBenchmarkPriceSubscriptionRequestCollection SubscriptionRequests, string JsonResponseMessageText)
        {
            List<FXBenchmarkPriceSubscriptionResponse> responses = new List<FXBenchmarkPriceSubscriptionResponse>();
            try
            {
                BaseResponse responseData = MessageProcessor.Parse(JsonResponseMessageText);
                // A failed overall reply yields one response per original request, built from its
                // request id only, so callers still get an entry for each request.
                if (!responseData.IsSuccessful)
                {
                    foreach (FXBenchmarkPriceSubscriptionRequest subscriptionRequest in SubscriptionRequests)
                    {
                        FXBenchmarkPriceSubscriptionResponse response = new FXBenchmarkPriceSubscriptionResponse(subscriptionRequest.RequestId);
                        responses.Add(response);
                    }
                    return responses;
                }

                JArray subscriptionResponses = responseData.ResponseDictionary["responseList"] as JArray;

                // Entries follow the order of the server's responseList and are matched to
                // requests only through clientReferenceId, not by position.
                for (int index = 0; index < subscriptionResponses.Count; index++)
                {
                    JObject responseObject = subscriptionResponses[index] as JObject;

                    BaseResponse response = MessageProcessor.Parse(responseObject);

                    string referenceId = responseObject["clientReferenceId"].ToString();

                    FXBenchmarkPriceSubscriptionResponse subscriptionResponse = new FXBenchmarkPriceSubscriptionResponse(referenceId, response.StatusCode, response.ErrorCode, responseObject);
                    responses.Add(subscriptionResponse);
                }

            }
            catch (Exception ex)
            {
                // Any failure, including a missing responseList or clientReferenceId, is logged,
                // and the responses built so far are returned.
                MessageLogger.Instance.LogException(MessageLogTypes.APPLICATION, "FX Grid Client API: Exception at FXBenchmarkSubscriptionResponseProcessor.Parse. ", ex);
            }
            return responses;
        }
    }
}
