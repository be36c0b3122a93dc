using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Reply to trade/ticker/subscribe or unsubscribe:
    /// {"status","errorCode","responseList":[{"clientReferenceId","currencyPair","status","errorCode","subscriptionRequestId"}]}.
    /// One request is sent at a time, so the first entry decides the outcome when present.
    /// </summary>
    public class TradeTickSubscriptionResponse : BaseResponse
    {
        public TradeTickSubscriptionResponse(JObject JSONResponse)
            : base((string)JSONResponse["status"], (string)JSONResponse["errorCode"], JSONResponse)
        {
            JArray responseList = JSONResponse["responseList"] as JArray;
            JObject entry = (responseList != null && responseList.Count > 0) ? responseList[0] as JObject : null;
            if (entry != null)
            {
                if (entry["status"] != null && entry["status"].Type != JTokenType.Null)
                {
                    this.isSuccessful = this.isSuccessful && (string)entry["status"] == "OK";
                    if (!this.isSuccessful && entry["errorCode"] != null && entry["errorCode"].Type != JTokenType.Null)
                        this.entryErrorCode = (string)entry["errorCode"];
                }
                JToken id = entry["subscriptionRequestId"];
                // Kept as JSON text (quoted when a string): the HTTP cancellation splices it into
                // a JSON array as it is.
                if (id != null && id.Type != JTokenType.Null)
                    this.SubscriptionId = id.ToString(Formatting.None);
            }
        }

        private string entryErrorCode;

        public new string ErrorCode
        {
            get { return entryErrorCode ?? base.ErrorCode; }
        }

        public string SubscriptionId { get; private set; }
    }
}
