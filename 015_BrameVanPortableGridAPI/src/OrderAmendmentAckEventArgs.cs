/*
 * Acknowledgement event data for a working-order amendment. It pairs the original request with the
 * success, timeout and error-code results set on ResponseEventArgs.
 */
namespace BrameVan.Portable.GridAPI
{
    public class OrderAmendmentAckEventArgs : ResponseEventArgs
    {
        private WorkingOrderAmendmentRequest requestData;

        public OrderAmendmentAckEventArgs(WorkingOrderAmendmentRequest RequestData, bool IsSuccessful, bool TimedOut, string ErrCode)
        {
            requestData = RequestData;

            Successful = IsSuccessful;

            RequestTimedOut = TimedOut;

            ErrorCode = ErrCode;
        }

        public WorkingOrderAmendmentRequest RequestData
        {
            get
            {
                return requestData;
            }
        }        
    }
}
