/*
 * Turns a historical chart query reply into a HistoricalDataCollection tied to the originating
 * request. MessageProcessor checks the reply's status. On success, each string in the records
 * array is split into comma-separated values, built into a HistoricalData item, and logged at
 * debug level.
 */
using Newtonsoft.Json.Linq;
using System;

namespace BrameVan.Portable.GridAPI
{
    internal class HistoricalDataResponseProcessor
    {
        const string DATA_RECORDS_KEY = "records";

        public static HistoricalDataCollection Parse(HistoricalDataRequest RequestData, string JsonMessageText)
        {
            HistoricalDataCollection historicalDataCollection = new HistoricalDataCollection(RequestData);

            try
            {
                JObject jObject = JObject.Parse(JsonMessageText);
                BaseResponse responseData = MessageProcessor.Parse(jObject);

                Utils.MessageLogger.Instance.LogMessage(Utils.MessageLogTypes.APPLICATION, Utils.LogLevels.DEBUG, "Historical chart data:");

                // A failed reply returns the empty collection, which still carries the request.
                if (responseData.IsSuccessful)
                {
                    JArray dataRecords = jObject[DATA_RECORDS_KEY] as JArray;

                    for (int index = 0; index < dataRecords.Count; index++)
                    {
                        string rowData = (string)dataRecords[index];

                        HistoricalData historicalData = ConstructHistoricalDataObject(rowData);
                        historicalDataCollection.Add(historicalData);
                        Utils.MessageLogger.Instance.LogMessage(Utils.MessageLogTypes.APPLICATION, Utils.LogLevels.DEBUG, "Open: " + historicalData.Open + "|" + "High: " + historicalData.High + "|" + "Low: " + historicalData.Low + "|" + "Close: " + historicalData.Close + "|" + "Time: " + historicalData.Time + "|");
                    }
                }
            }
            catch (Exception ex)
            {
                // An error on any row stops the loop; rows added before it are kept and returned.
                Utils.MessageLogger.Instance.LogException(Utils.MessageLogTypes.APPLICATION, "Exception at HistoricalDataResponseProcessor.Parse.", ex);
            }
            return historicalDataCollection;
        }

        /// <summary>
        /// Needs at least six values. For example, "a,b,c,d,e,f,g" uses the first six and ignores
        /// the seventh, while five values throw and end Parse's loop.
        /// </summary>
        private static HistoricalData ConstructHistoricalDataObject(string DataText)
        {
            String[] chartDataRecordValues = DataText.Split(',');

            if (chartDataRecordValues.Length < 6)
            {
                throw new Exception("Insufficient values received in historical data query response");
            }
            HistoricalData historicalData = new HistoricalData(chartDataRecordValues[0], chartDataRecordValues[1], chartDataRecordValues[2], chartDataRecordValues[3], chartDataRecordValues[4], chartDataRecordValues[5]);
            return historicalData;
        }
    }
}
