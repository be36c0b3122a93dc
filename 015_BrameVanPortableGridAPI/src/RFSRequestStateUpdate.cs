/*
 * Parses one JSON state notification for an RFS request into a request id, a mapped state, an
 * error code and an optional event time. Every parse failure is swallowed. Fields read before the
 * failure keep their values, and the rest stay at their defaults.
 */
namespace BrameVan.Portable.GridAPI
{
    using System;
    using BrameVan.Portable.GlobalData;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using BrameVan.Portable.Utils;

    public class RFSRequestStateUpdate
    {
        private string requestId;
        private RFSRequestStates requestState;
        private string errorCode;
        private DateTime eventTime;
        public RFSRequestStateUpdate(string RequestStateUpdateText)
        {
            try
            {
                //    {
                //        "requestId": "001_094130PU_MED_1423995648308",
                //        "rfsEvent": "REQUEST_EXPIRED",
                //        "errorCode": 20090 - Request expired by provider - Does not provide client reference id.
                //    }
                JObject dictionary = JObject.Parse(RequestStateUpdateText);

                this.requestId = (string)dictionary["requestId"];

                string requestState = (string)dictionary["rfsEvent"];
                // Only these five rfsEvent names map to a state; any other or missing name leaves
                // the state at the enum's zero value. TRADE_PENDING maps to
                // TradeConfirmationDelayed, not to TradePending.
                switch (requestState)
                {
                    case "PRICE_WITHDRAWN":
                        this.requestState = RFSRequestStates.Withdrawn;
                        break;

                    case "REQUEST_DECLINED":
                        this.requestState = RFSRequestStates.Declined;
                        break;

                    case "REQUEST_REJECTED":
                        this.requestState = RFSRequestStates.Rejected;
                        break;

                    case "REQUEST_EXPIRED":
                        this.requestState = RFSRequestStates.Expired;
                        break;

                    case "TRADE_PENDING":
                        this.requestState = RFSRequestStates.TradeConfirmationDelayed;
                        break;
                }

                // A missing errorCode gives null, and a numeric one comes back as its text form.
                this.errorCode = (string)dictionary["errorCode"];

                // The event time is read from the nested rfsMessage object, not from the top
                // level. If rfsMessage is present but is not an object, the cast throws and
                // eventTime stays unset.
                JObject rfsMessage = (JObject)dictionary["rfsMessage"];
                if (rfsMessage != null)
                {
                    string eventTimeText = (string)rfsMessage["eventTime"];
                    if (!string.IsNullOrEmpty(eventTimeText))
                    {
                        // Unlike RFSResponse, this time is not re-marked as UTC; its Kind is
                        // whatever the converter returns.
                        this.eventTime = Converter.ConvertToDateTime(eventTimeText, "yyyy/MM/dd HH:mm:ss");
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public string RequestId
        {
            get { return requestId; }
        }

        public RFSRequestStates State
        {
            get { return requestState; }
        }

        public string ErrorCode
        {
            get { return errorCode; }
        }

        public DateTime EventTime
        {
            get { return eventTime; }
        }
    }
}
