/*
 * Acknowledgement for a trade, recording the acknowledged trade id with the success, timeout and
 * error-code fields inherited from ResponseEventArgs.
 */
namespace BrameVan.Portable.GridAPI
{
    public class TradeAckResponseEventArgs : ResponseEventArgs
    {
        private string tradeId;

        public TradeAckResponseEventArgs(string TradeIdAcknowledged, bool IsSuccessful, bool TimedOut, string ErrorCodeText)
        {
            tradeId = TradeIdAcknowledged;

            Successful = IsSuccessful;

            RequestTimedOut = TimedOut;

            ErrorCode = ErrorCodeText;
        }

        public string TradeId
        {
            get { return tradeId; }
        }
    }
}
