/*
 * Converts manual RFQ messages and command replies into ManualRFQRequest objects. Push messages go
 * through Parse into a list the caller owns. Command replies go through the text-only Parse
 * overload and ParseActiveRFQsQueryResponse, which read status and error code through
 * MessageProcessor and then unpack the request JSON carried as a string in "data". ParseMessage
 * does the unwrapping for both the push path and the single-request reply.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    class ManualRFQUpdatesProcessor
    {
        public static void Parse(string Message, List<ManualRFQRequest> ManualRFQRequests)
        {
            // A message that fails to parse leaves this null, so the caller's list gets no null
            // entry.
            ManualRFQRequest CustomerRequest = null;
            try
            {
                CustomerRequest = ParseMessage(Message);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "Exception at ManualRFQUpdatesProcessor.Parse... Message: " + Message, ex);
            }

            if (CustomerRequest != null)
            {
                ManualRFQRequests.Add(CustomerRequest);
            }
        }

        private static ManualRFQRequest ParseMessage(string JsonMessageText)
        {
            ManualRFQRequest CustomerRequest = null;
            try
            {
                // The request can arrive as a JSON string wrapping JSON: "{\"id\":\"X\"}" becomes
                // {"id":"X"} once the quotes are trimmed and the escaped quotes restored. Trim
                // removes every leading and trailing quote, not just one.
                if (JsonMessageText.StartsWith(@""""))
                {
                    JsonMessageText = JsonMessageText.Trim('"');
                }

                JsonMessageText = JsonMessageText.Replace(@"\""", @"""");

                JObject JAObject = JObject.Parse(JsonMessageText);
                CustomerRequest = new ManualRFQRequest(JAObject);
                return CustomerRequest;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "Exception at ManualRFQUpdatesProcessor.ParseMessage... Message: " + JsonMessageText, ex);
            }
            // Reached only after a failure, so the result is null whenever parsing or construction
            // threw.
            return CustomerRequest;
        }

        public static MRFQResonse Parse(string ResponseText)
        {
            MRFQResonse Response = new MRFQResonse();

            BaseResponse ResponseData = MessageProcessor.Parse(ResponseText);

            Response.ErrorCode = ResponseData.ErrorCode;
            Response.RequestTimedOut = false;
            Response.Successful = ResponseData.IsSuccessful;

            // Exceptions here are not caught, so malformed text reaches the caller. An empty or
            // missing "data" returns the status-only response with RequestObj unset.
            JObject JAData = JObject.Parse(ResponseText);
            string RequestString = (string)JAData["data"];

            if (string.IsNullOrEmpty(RequestString))
            {
                return Response;
            }

            Response.RequestObj = ParseMessage(RequestString);
            return Response;
        }

        public static MRFQActiveRequestsEventArgs ParseActiveRFQsQueryResponse(string ResponseText)
        {
            MRFQActiveRequestsEventArgs Response = new MRFQActiveRequestsEventArgs();

            Response.ActiveRequests = new List<ManualRFQRequest>();
            try
            {
                BaseResponse ResponseData = MessageProcessor.Parse(ResponseText);

                Response.Successful = ResponseData.IsSuccessful;
                Response.ErrorCode = ResponseData.ErrorCode;
                Response.RequestTimedOut = false;

                JObject JAData = JObject.Parse(ResponseText);
                string RequestString = (string)JAData["data"];

                if (string.IsNullOrEmpty(RequestString))
                {
                    return Response;
                }

                // Requests are added in array order. Any exception stops the loop and keeps the
                // requests parsed so far and the status already set.
                JArray JAActiveRequests = JArray.Parse(RequestString);
                for (int i = 0; i < JAActiveRequests.Count; i++)
                {
                    ManualRFQRequest ManualRFQRequestObj = new ManualRFQRequest(JAActiveRequests[i] as JObject);
                    Response.ActiveRequests.Add(ManualRFQRequestObj);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "FX Grid Client API: Exception at ManualRFQUpdatesProcessor.Parse... Message " + ResponseText, ex);
            }
            return Response;
        }
    }
}
