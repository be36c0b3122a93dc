/*
 * Turns an RFS price request acknowledgement into an RFSResponse, with parsing and construction
 * guarded separately. A JSON error leaves a default status and error code and a null JSON object
 * for the constructor. A constructor error swaps in the parameterless RFSResponse. Both errors are
 * logged rather than thrown, so callers get a response object and must read its status.
 */
using Newtonsoft.Json.Linq;
using System;
namespace BrameVan.Portable.GridAPI
{
    class RFSResponseMessageProcessor
    {
        public static Portable.GridAPI.RFSResponse Parse(string JsonMessageText)
        {
            Portable.GridAPI.BaseResponse responseData = new Portable.GridAPI.BaseResponse();
            JObject jObject = null;
            try
            {
                jObject = JObject.Parse(JsonMessageText);
                responseData = Portable.GridAPI.MessageProcessor.Parse(jObject);
            }
            catch (Exception ex)
            {
                Portable.Utils.MessageLogger.Instance.LogException(Portable.Utils.MessageLogTypes.APPLICATION, "FX Grid Client API: Exception while processing RFS price request ack JSON message.", ex);
            }
            Portable.GridAPI.RFSResponse ack = null;
            try
            {
                ack = new Portable.GridAPI.RFSResponse(responseData.StatusCode, responseData.ErrorCode, jObject);
            }
            catch (Exception ex)
            {
                ack = new Portable.GridAPI.RFSResponse();
                Portable.Utils.MessageLogger.Instance.LogException(Portable.Utils.MessageLogTypes.APPLICATION, "FX Grid Client API: Exception while parsing RFS price request ack response.", ex);
            }
            return ack;
        }
    }
}
