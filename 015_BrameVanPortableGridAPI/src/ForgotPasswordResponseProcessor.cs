/*
 * Turns the server's forgot-password reply into a ForgotPasswordResponse that holds only the
 * success flag and error code from MessageProcessor. The error code is filled only when status is
 * not "OK". Malformed JSON is logged and yields null, so callers must check for null.
 */
using System;
using Newtonsoft.Json.Linq;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    //This class processes forgot password response from the server and instantiates an object of 
    //ForgotPasswordResponse class.
    internal class ForgotPasswordResponseProcessor
    {
        public static ForgotPasswordResponse Parse(string JsonMessageText)
        {
            ForgotPasswordResponse ResponseData = null;
            
            try
            {
                JObject JAObject = JObject.Parse(JsonMessageText);
                BaseResponse BaseResponseData = MessageProcessor.Parse(JAObject);

                ResponseData = new ForgotPasswordResponse(BaseResponseData.IsSuccessful, BaseResponseData.ErrorCode);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "FX Grid Client API: Exception while processing forgot password response. Message received: " + JsonMessageText, ex);
            }
            return ResponseData;
        }
    }
}
