/*
 * Turns a password-change reply into a PasswordChangeResponse that holds the success flag and
 * error code from MessageProcessor. The error code is filled only when status is not "OK".
 * Malformed text is logged and returns null.
 */
using System;
using Newtonsoft.Json.Linq;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    class PasswordMaintenanceResponseProcessor
    {
        public static PasswordChangeResponse Parse(string JsonMessageText)
        {
            PasswordChangeResponse ResponseData = null;
           
            try
            {
                JObject JAObject = JObject.Parse(JsonMessageText);
                BaseResponse BaseResponseData = MessageProcessor.Parse(JAObject);

                ResponseData = new PasswordChangeResponse(BaseResponseData.IsSuccessful, BaseResponseData.ErrorCode);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "FX Grid Client API: Exception while processing password maintenance response. Message received: " + JsonMessageText, ex);
            }
            return ResponseData;
        }
    }
}
