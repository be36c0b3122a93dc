using System.Linq;

namespace BrameVan.Common.RefData
{
    /// <summary>
    /// Stores ICC trade history query parameters recently searched and found
    /// in trade history search panel or deal details screen.
    /// </summary>
    public class TradeHistoryQueryOptions
    {
        private string lastQueriedFromTradeDate;
        private string lastQueriedToTradeDate;
        private string lastQueriedFromValueDate;
        private string lastQueriedToValueDate;
        /// <summary>
        /// Only this field starts as empty; the four date fields stay null until Reset or a setter
        /// runs.
        /// </summary>
        private string lastReceivedMessageTimestamp;        

        public TradeHistoryQueryOptions()
        {
            lastReceivedMessageTimestamp = string.Empty;
        }

        /// <summary>
        /// After Reset every field is empty rather than null, unlike a freshly constructed
        /// instance.
        /// </summary>
        public void Reset()
        {
            LastQueriedFromTradeDate = string.Empty;
            LastQueriedToTradeDate = string.Empty;
            LastQueriedFromValueDate = string.Empty;
            LastQueriedToValueDate = string.Empty;
            LastReceivedMessageTimestamp = string.Empty;
        }

        /// <summary>
        /// Holds last queryied from TradeDate
        /// </summary>
        public string LastQueriedFromTradeDate
        {
            get { return lastQueriedFromTradeDate; }
            set { lastQueriedFromTradeDate = value; }
        }

        /// <summary>
        /// Holds last queryied to TradeDate
        /// </summary>
        public string LastQueriedToTradeDate
        {
            get { return lastQueriedToTradeDate; }
            set { lastQueriedToTradeDate = value; }
        }

        /// <summary>
        /// Holds last queryied from value date
        /// </summary>
        public string LastQueriedFromValueDate
        {
            get { return lastQueriedFromValueDate; }
            set { lastQueriedFromValueDate = value; }
        }

        /// <summary>
        /// Holds last queryied to Value date
        /// </summary>
        public string LastQueriedToValueDate
        {
            get { return lastQueriedToValueDate; }
            set { lastQueriedToValueDate = value; }
        }

        /// <summary>
        /// Holds past QueryResultMessage timestamp
        /// </summary>
        public string LastReceivedMessageTimestamp
        {
            get { return lastReceivedMessageTimestamp; }
            set { lastReceivedMessageTimestamp = value; }
        }
    }
}
