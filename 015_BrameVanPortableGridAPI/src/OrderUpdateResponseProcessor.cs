/*
 * Builds an OrderBase from one order update payload after logging the raw text. The parsed JSON
 * object is handed whole to the OrderBase constructor; any exception from parsing or construction
 * is logged and null is returned, which Process treats as a message to drop.
 */
using System;
using BrameVan.Portable.Utils;
using BrameVan.Portable.Finance;

using Newtonsoft.Json.Linq;

namespace BrameVan.Portable.GridAPI
{
    internal class OrderUpdateResponseProcessor
    {
        #region Methods

        public static OrderBase Parse(string OrderUpdateMessageText)
        {
            OrderBase orderBase = null;

            MessageLogger.Instance.LogMessage(MessageLogTypes.INBOUND_MESSAGE, "Order update message received." + Environment.NewLine + OrderUpdateMessageText);
            try
            {
                orderBase = new OrderBase(JObject.Parse(OrderUpdateMessageText));
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.INBOUND_MESSAGE, "Exception at OrderUpdateResponseProcessor.Parse.", ex);
            }

            return orderBase;
        }
        #endregion
    }
}
