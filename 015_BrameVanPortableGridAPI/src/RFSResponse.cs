/*
 * Extends the base response with fields read from an RFS price reply: request id, expiry in
 * seconds, transaction id, event time and optional customer spread settings. Each group is read in
 * its own try block, so a missing or malformed field does not stop the others. Only a spread
 * failure is logged, and that failure also clears the spread config.
 */
namespace BrameVan.Portable.GridAPI
{
    using System;
    using BrameVan.Portable.GlobalData;
    using Newtonsoft.Json.Linq;
    using BrameVan.Portable.Utils;

    public class RFSResponse : BaseResponse
    {
        private string requestId;
        private string transactionId;
        private int expiry;
        private DateTime eventTime;
        private CustomerSpreadConfig customerSpreadConfig;

        public RFSResponse()
        {
        }

        /// <summary>
        /// Builds a result with only the success flag set, leaving the status, error code and body
        /// null.
        /// </summary>
        public RFSResponse(bool RequestSuccessful)
        {
            this.isSuccessful = RequestSuccessful;
        }

        /// <summary>
        /// With a null body, every block below throws and is caught, so only the base fields are
        /// set and the spread failure is logged.
        /// </summary>
        public RFSResponse(string Status, string ErrorCode, JObject JSONResponse)
            : base(Status, ErrorCode, JSONResponse)
        {
            // requestId and expiry share one try. A missing expiryTimeInSeconds makes the int cast
            // throw, which leaves expiry at 0 while keeping requestId, since it was read first.
            try
            {
                this.requestId = (string)JSONResponse["requestId"];
                this.expiry = (int)JSONResponse["expiryTimeInSeconds"];
            }
            catch
            {
            }

            try
            {
                JObject rfsMessage = (JObject)JSONResponse["rfsMessage"];
                if (rfsMessage!= null)
                {
                    string eventTimeText = (string)rfsMessage["eventTime"];
                    if (!string.IsNullOrEmpty(eventTimeText))
                    {
                        // Rebuilds the parsed time from the same ticks with Kind set to Utc, so
                        // the clock value is relabelled, not shifted.
                        this.eventTime = new DateTime(Converter.ConvertToDateTime(eventTimeText, "yyyy/MM/dd HH:mm:ss").Ticks, DateTimeKind.Utc);
                    }
                }
            }
            catch (Exception)
            {
            }
            try
            {
                // The "as" cast yields null for a missing key or a non-object value, so only a
                // real JSON object builds a config.
                JObject customerSpreads = JSONResponse["customerSpreads"] as JObject;
                if (customerSpreads != null)
                {
                    this.customerSpreadConfig = new CustomerSpreadConfig(customerSpreads);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception occured while parsing customerSpreads in RFS Price Response", ex);
                this.customerSpreadConfig = null;
            }
            try
            {
                this.transactionId = (string)JSONResponse["transactionId"];
            }
            catch
            {

            }
        }

        public string ClientReferenceId { get; set; }

        public string RequestId
        {
            get { return requestId; }
            set { requestId = value; }
        }

        public string TransactionId
        {
            get { return transactionId; }
            set { transactionId = value; }
        }

        /// <summary>
        /// Read-only; it is set only from expiryTimeInSeconds in the JSON constructor.
        /// </summary>
        public int Expiry
        {
            get { return this.expiry; }
        }

        public DateTime EventTime
        {
            get { return eventTime; }
            set { eventTime = value; }
        }

        public CustomerSpreadConfig CustomerSpreadConfigObj
        {
            get { return customerSpreadConfig; }
        }
    }
}
