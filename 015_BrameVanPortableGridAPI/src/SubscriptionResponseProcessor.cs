/*
 * Parses currency pair subscription replies into SubscriptionResponse, reading status and error
 * code straight from the JSON rather than through MessageProcessor.Parse. ParseCcyPairRefData,
 * which reference data replies also use, turns an array of pair entries into a dictionary keyed by
 * instrument.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    //This class parses subscription response message received for ccy pair subscription in JSON format.
    class SubscriptionResponseProcessor
    {
        const string INSTRUMENT_RESPONSE_DESCRIPTION_LIST_KEY = "instrumentResponseDescriptorList";
        const string REF_DATA_LIST_KEY = "ccyPairRefDataList";

        //Processes subscription response json message and returns an object of SubscriptionResponse class.
        public static SubscriptionResponse Parse(string JsonMessageText)
        {
            // Returned with empty status and error code when parsing throws, so callers never
            // receive null.
            SubscriptionResponse ResponseData = new SubscriptionResponse(string.Empty, string.Empty); 
            try
            {
                JObject JAObject = JObject.Parse(JsonMessageText);
                JArray CcyPairRefDataArr = JAObject[REF_DATA_LIST_KEY] as JArray;
                Dictionary<string, CcyPairRefData> CcyPairRefDataCollection = ParseCcyPairRefData(CcyPairRefDataArr);

                string status = (string)JAObject[MessageProcessor.STATUS_KEY];
                // The error code is read whatever the status is, and either value is null when its
                // key is absent.
                string errorCode = (string)JAObject[MessageProcessor.ERROR_CODE_KEY];

                ResponseData = new SubscriptionResponse(CcyPairRefDataCollection, status, errorCode);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "FX Grid Client API: Exception at SubscriptionResponse.Parse.", ex);
            }
            return ResponseData;
        }

        public static Dictionary<string, CcyPairRefData> ParseCcyPairRefData(JArray CcyPairRefDataArr)
        {
            // A missing list gives null rather than an empty dictionary, so callers must handle
            // both.
            if (CcyPairRefDataArr == null)
            {
                return null;
            }
            int NoOfCcyPairs = CcyPairRefDataArr.Count;
            Dictionary<string, CcyPairRefData> CcyPairReferenceData = new Dictionary<string, CcyPairRefData>();

            for (int i = 0; i < NoOfCcyPairs; i++)
            {
                // The cast sits outside the per-entry try, so an element that is not an object
                // aborts the whole call. A failing CcyPairRefData skips only that pair. A repeated
                // instrument keeps the last entry.
                JObject CcyPairRefDataJson = (JObject)CcyPairRefDataArr[i];

                try
                {
                    CcyPairRefData CcyPairRefDataObj = new CcyPairRefData(CcyPairRefDataJson);
                    CcyPairReferenceData[CcyPairRefDataObj.Instrument] = CcyPairRefDataObj;
                }
                catch (Exception ex)
                {
                    string CcyPair = string.Empty;
                    try
                    {
                        // The pair name is read in its own guarded block only to label the log
                        // message, and it falls back to an empty name.
                        CcyPair = (string)CcyPairRefDataJson["instrument"];
                    }
                    catch
                    { }
                    MessageLogger.Instance.LogException(MessageLogTypes.DEBUG, "FX Grid Client API: Exception while parsing ccy pair reference data for " + CcyPair, ex);
                }
            }

            return CcyPairReferenceData;
        }
    }
}
