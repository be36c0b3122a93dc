/*
 * Two event payloads: one wraps a received trade list by reference, and the other carries a trade
 * history download result with a success flag and error code. Both are fixed at construction.
 */
using System.Collections.Generic;

using Newtonsoft.Json.Linq;


namespace BrameVan.Portable.GridAPI
{
    public class TradeUpdateEventArgs
    {
        private List<Trade> tradeCollection;

        public TradeUpdateEventArgs(List<Trade> TradesReceived)
        {
            this.tradeCollection = TradesReceived;
        }

        public List<Trade> TradeCollection
        {
            get { return tradeCollection; }
        }
    }

    public class TradeHistoryDownloadEventArgs
    {
        /// <summary>
        /// Public text constant exposed alongside the history result; nothing in this class
        /// compares against it.
        /// </summary>
        public const string QUERY_IN_PROGRESS = "Query in progress";

        private TradeHistoryData tradeHistoryData;

        private bool isSuccessful;

        private string errorCode;

        /// <summary>
        /// No argument is checked, so a null history or error code is stored and returned as is.
        /// </summary>
        public TradeHistoryDownloadEventArgs(TradeHistoryData TradeHistoryDataObj, bool Successful, string ErrorCodeText)
        {
            tradeHistoryData = TradeHistoryDataObj;

            isSuccessful = Successful;

            errorCode = ErrorCodeText;
        }

        public TradeHistoryData TradeHistory
        {
            get
            {
                return tradeHistoryData;
            }
        }

        public bool IsSuccessful
        {
            get
            {
                return isSuccessful;
            }
        }

        public string ErrorCode
        {
            get
            {
                return errorCode;
            }
        }
    }
}
