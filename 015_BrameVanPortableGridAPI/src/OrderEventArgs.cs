/*
 * Acknowledgement event data for order cancellation. The single-order form records the order plus
 * success, timeout and error code, while the batch form adds nothing to ResponseEventArgs.
 */
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    public class OrderCancellationAckEventArgs : ResponseEventArgs
    {
        public OrderCancellationAckEventArgs(OrderBase OrderRef, bool IsSuccessful, bool TimedOut, string ErrorCodeText)
        {
            OrderObj = OrderRef;
            Successful = IsSuccessful;
            RequestTimedOut = TimedOut;
            ErrorCode = ErrorCodeText;
        }

        public OrderBase OrderObj { get; set; }
    }

    public class OrderBatchCancellationAckEventArgs : ResponseEventArgs
    {

    }

    
}
