/*
 * Reads a top-level JSON array of orders into OrderBase objects in array order. Any error is
 * logged and the orders built so far are returned, so an unparseable reply gives an empty list.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
    internal class OrderQueryResponseProcessor
    {
        public static List<OrderBase> Parse(string JsonMessageText)
        {
            List<OrderBase> orders = new List<OrderBase>();
            try
            {
                JArray jArray = JArray.Parse(JsonMessageText);
                for (int index = 0; index < jArray.Count; index++)
                {
                    var jOrderObject = jArray[index] as JObject;
                    var order = new OrderBase(jOrderObject);
                    orders.Add(order);
                }
            }
            catch (Exception ex)
            {
                Utils.MessageLogger.Instance.LogException(Utils.MessageLogTypes.APPLICATION, "FX Grid Client API: Exception at OrderQueryResponseProcessor.Parse. ", ex);
            }
            return orders;
        }
    }
}
