/*
 * Logs the raw order book text, parses it as a JSON object and hands that object to the
 * OrderBookUpdateData constructor, which extracts the fields.
 */
using System;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Parser for incoming order book messages
    /// </summary>
    internal class OrderBookUpdateProcessor
    {
        public static OrderBookUpdateData Parse(string OrderBookUpdateResponseText)
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.INFO, "Order book updates received|" + OrderBookUpdateResponseText);

            OrderBookUpdateData orderBookUpdateData = null;

            try
            {
                JObject jsonObject = JObject.Parse(OrderBookUpdateResponseText);
                orderBookUpdateData = new OrderBookUpdateData(jsonObject);
            }
            catch (Exception e)
            {
                // Malformed JSON or a constructor failure is logged and null is returned, so
                // callers must check for null.
                MessageLogger.Instance.LogException(MessageLogTypes.INFO, "Exception at OrderBookUpdateProcessor.Parse.", e);
            }
            return orderBookUpdateData;
        }
    }
}
