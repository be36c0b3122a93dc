/*
 * Carries the result of a trade tick subscription request: the request itself, a success flag, an
 * error code, and whether an HTTP error occurred.
 */
namespace BrameVan.Portable.GridAPI
{
    public class TradeTickSubscriptionResponseEventArgs
    {
        private TradeTickSubscriptionRequest requestData;
        private bool isSuccessful;
        private bool isHttpError;
        private string errorCode = string.Empty;

        public TradeTickSubscriptionResponseEventArgs(TradeTickSubscriptionRequest RequestDataObj, bool IsSuccessful, string ErrorCodeText, bool HttpError = false)
        {
            this.requestData = RequestDataObj;

            // Also writes the success flag onto the passed request object, so the caller's request
            // shows the outcome; a null request throws here.
            this.requestData.IsSucessful = this.isSuccessful = IsSuccessful;

            this.errorCode = ErrorCodeText;

            isHttpError = HttpError;
        }

        public TradeTickSubscriptionRequest RequestData
        {
            get { return requestData; }
        }
        public bool RequestSuccessful
        {
            get { return isSuccessful; }
        }
        public string ErrorCode
        {
            get { return this.errorCode; }
        }
        public bool IsHttpError
        {
            get { return isHttpError; }
        }
    }
}
