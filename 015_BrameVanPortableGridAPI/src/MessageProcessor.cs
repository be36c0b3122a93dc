using System;
using Newtonsoft.Json.Linq;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    //This class processes all the incoming and out-going messages for the RFS Client.
    //A message is a JSON formatted string and each procssor class parses a message into objects.
    internal class MessageProcessor
    {
        /// <summary>
        /// Any status other than exactly "OK", including a missing one, is treated as failure and
        /// the error code is read.
        /// </summary>
        public const string STATUS_OK = "OK";
        public const string STATUS_KEY = "status";
        public const string ERROR_CODE_KEY = "errorCode";
       
        //This function processes a json response message and instantiates an object of BaseResponse class.
        public static BaseResponse Parse(string JsonMessageText)
        {
            // Invalid JSON yields a default BaseResponse rather than an exception.
            BaseResponse ResponseData = new BaseResponse();

            try
            {
                JObject JAObject = JObject.Parse(JsonMessageText);
                ResponseData = Parse(JAObject);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "FX Grid Client API: Exception while processing JSON message. Message received: " + JsonMessageText, ex);
            }

            return ResponseData;
        }

        public static BaseResponse Parse(JObject JSONResponse)
        {
            if (JSONResponse == null)
            {
                return new BaseResponse();
            }
            string Status = string.Empty;
            string ErrorCode = string.Empty;
            try
            {
                // If reading fails partway, the response is still built from whatever status and
                // code were read.
                Status = (string)JSONResponse[STATUS_KEY];
                ErrorCode = string.Empty;
                if (Status != STATUS_OK)
                {
                    ErrorCode = (string)JSONResponse[ERROR_CODE_KEY];
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "FX Grid Client API: Exception at MessageProcessor.Parse(JObject).", ex);
            }

            BaseResponse ResponseObj = new BaseResponse(Status, ErrorCode, JSONResponse);
            return ResponseObj;
        }
    }
}
