/*
 * Acknowledgement for a suspend or resume request, carrying the order id and the success flag plus
 * settable view and action values.
 */
using BrameVan.Portable.GlobalData;


namespace BrameVan.Portable.GridAPI
{
    public class SuspendResumeOrderAckEventArgs : ResponseEventArgs
    {
        private string orderId;

        /// <summary>
        /// Timeout and error code are not set here.
        /// </summary>
        public SuspendResumeOrderAckEventArgs(string OrderId, bool IsSuccessful)
        {
            orderId = OrderId;

            Successful = IsSuccessful;
        }

        public string OrderId
        {
            get { return orderId; }
        }

        public FXIViews FXIView { get; set; }

        public SuspendResumeActions SuspendResumeAction { get; set; }
    }
}
