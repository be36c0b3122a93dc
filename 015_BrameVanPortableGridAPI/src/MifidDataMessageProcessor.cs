/*
 * Reads a reply that is a top-level JSON array and wraps each element in a MifidEntity. An element
 * that is not an object reaches the constructor as null. On any error the raw message is logged
 * and the entities built so far are returned.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace BrameVan.Portable.GridAPI
{
    class MifidDataMessageProcessor
    {
        public static List<MifidEntity> ParseMifidUsersResponse(string JsonMessageText)
        {
            List<MifidEntity> responses = new List<MifidEntity>();
            try
            {
                JArray jArray = JArray.Parse(JsonMessageText);
                for (int index = 0; index < jArray.Count; index++)
                {
                    var jResponseObject = jArray[index] as JObject;
                    var response = new MifidEntity(jResponseObject);
                    responses.Add(response);
                }
            }
            catch (Exception ex)
            {
                Utils.MessageLogger.Instance.LogException(Utils.MessageLogTypes.APPLICATION, "FX Grid Client API: Exception while parsing Query Mifid Users Response. JSON message. Message received: " + JsonMessageText, ex);
            }
            return responses;
        }
    }
}
