namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Result of QueryPendingOrderSubmission: the state and, when the server knows the order, the
    /// order itself.
    /// </summary>
    public class OrderSubmissionPendingResponse
    {
        public OrderSubmissionPendingResponse(PendingOrderSubmissionStates SubmissionState, OrderBase OrderData)
        {
            this.SubmissionState = SubmissionState;
            this.OrderData = OrderData;
        }

        public PendingOrderSubmissionStates SubmissionState { get; private set; }
        public OrderBase OrderData { get; private set; }
    }
}
