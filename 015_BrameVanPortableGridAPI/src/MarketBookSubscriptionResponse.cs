/*
 * Holds the outcome of a market book subscription: request id, success flag and error code. The
 * text constructor fills these from MessageProcessor.Parse, and the setters let callers build or
 * adjust a response directly.
 */
using System;

using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    public class MarketBookSubscriptionResponse
    {
        private const string REQ_ID_KEY = "id";

        private string requestId;

        private bool isSucessful;

        private string errorCode;

        public MarketBookSubscriptionResponse()
        {
        }

        public MarketBookSubscriptionResponse(string SubscriptionResponseText)
        {
            try
            {
                // The fields are assigned in order. If reading the id entry fails, the success
                // flag and error code are already set while RequestId stays null.
                BaseResponse response = MessageProcessor.Parse(SubscriptionResponseText);

                isSucessful = response.IsSuccessful;

                errorCode = response.ErrorCode;

                requestId = ((Object)(response.ResponseDictionary[REQ_ID_KEY])).ToString();
            }
            catch (Exception ex)
            {
                // Any failure, including one during parsing, is logged and swallowed, and the
                // object is still created with whatever was assigned.
                MessageLogger.Instance.LogMessage("Exception at MarketBookSubscriptionResponse.MarketBookSubscriptionResponse." + ex.Message + "\t" + ex.StackTrace);
            }
        }

        public string RequestId
        {
            get
            {
                return requestId;
            }

            set
            {
                requestId = value;
            }
        }

        public bool IsSucessful
        {
            get
            {
                return isSucessful;
            }
            set
            {
                isSucessful = value;
            }
        }

        public string ErrorCode
        {
            get
            {
                return errorCode;
            }
            set
            {
                errorCode = value;
            }
        }
    }
}
