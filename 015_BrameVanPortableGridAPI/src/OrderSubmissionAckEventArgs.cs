/*
 * An order submission acknowledgement that also supplies an automation log line and an event name
 * through IAutomationData. The batch class only holds a list of single acknowledgements.
 */
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    public class OrderSubmissionAckEventArgs : ResponseEventArgs, IAutomationData
    {
        public OrderRequest RequestObj { get; set; }

        public OrderBase OrderObj { get; set; }

        public string GetAutomationLog()
        {
            string AutomationLogText = string.Empty;
            // Success lines lead with the server order id and failure lines with the request's
            // client order id. Both read OrderObj.OrderId for the display text, giving for example
            // 123|SUCCESS| followed by the message.
            if (Successful)
            {
                AutomationLogText = OrderObj.OrderId + "|SUCCESS|" + MessageDisplayUtils.Instance.GetDisplayText("ID_STATUS_ESP_ORDER_SUBMIT_SUCCESS", new object[] { OrderObj.OrderId });
            }
            else
            {
                AutomationLogText = RequestObj.ClientOrderId + "|FAILED|" + MessageDisplayUtils.Instance.GetDisplayText("ID_STATUS_ESP_ORDER_SUBMIT_FAILED", new object[] { OrderObj.OrderId });
            }

            return AutomationLogText;
        }
        public string GetAutomationEvent()
        {
            return "ORDER_ACK";
        }
    }

    public class OrderBatchSubmissionAckEventArgs : ResponseEventArgs
    {

        public System.Collections.Generic.List<OrderSubmissionAckEventArgs> OrderSubmissionAckEventArgsList { get; set; }
    }
}
