/*
 * Holds the outcome of one server reply: a status string, an error code, a success flag and the
 * parsed JSON body. Success is derived from the status alone. The string constructor hands the raw
 * JSON to MessageProcessor.Parse and copies the four values from the object it returns. Subclasses
 * such as RFSResponse can also set the protected flag directly, without any status.
 */
namespace BrameVan.Portable.GridAPI
{
    using BrameVan.Portable.GlobalData;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class BaseResponse
    {
        private string statusCode;
        private string errorCode;
        protected bool isSuccessful;
        private JObject responseDictionary;

        public BaseResponse()
        {
        }

        public BaseResponse(string JsonMessageText)
        {
            // Parsing is delegated entirely; if Parse returns null, the property reads below throw
            // NullReferenceException.
            BaseResponse response = MessageProcessor.Parse(JsonMessageText);

            this.statusCode = response.StatusCode;
            this.errorCode = response.ErrorCode;
            this.isSuccessful = response.IsSuccessful;
            this.responseDictionary = response.ResponseDictionary;
        }

        public BaseResponse(string Status, string ErrorCode, JObject JSONResponse)
        {
            statusCode = Status;
            this.errorCode = ErrorCode;
            this.isSuccessful = false;
            // The comparison is ordinal and case-sensitive, so "ok", "Ok" or a null status all
            // leave the response unsuccessful.
            if (this.statusCode == "OK")
            {
                this.isSuccessful = true;
            }
            this.responseDictionary = JSONResponse;
        }
        public string StatusCode
        {
            get
            {
                return this.statusCode;
            }
        }

        public string ErrorCode
        {
            get
            {
                return this.errorCode;
            }
        }

        public bool IsSuccessful
        {
            get
            {
                return this.isSuccessful;
            }
        }

        public JObject ResponseDictionary
        {
            get { return responseDictionary; }
        }
    }
}
