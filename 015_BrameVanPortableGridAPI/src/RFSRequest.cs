/*
 * Tracks one RFS request on the client side. It records the price request it came from, its state,
 * the server reference and transaction ids, a timestamp, the trades, and the trade request sent
 * against it. The main constructor copies the reference id, view id and turbo flag from the price
 * request and starts in Pending. For FwdFwd and Swap requests, it also ranks the providers by list
 * position. Setting TimeStamp refreshes a formatted display string through the shared formatter.
 * LockObj is exposed for callers to synchronise on; no member here locks it.
 */
namespace BrameVan.Portable.GridAPI
{
    using System;
    using System.Collections.Generic;
    using BrameVan.Portable.GlobalData;
    using BrameVan.Portable.Utils;

    public class RFSRequest
    {
        /// <summary>
        /// MemberwiseClone copies this reference, so a clone and its source synchronise on the same
        /// object.
        /// </summary>
        private object lockObj = new object();
        private RFSRequestStates requestState;
        private RFSPriceRequest rfsPriceRequest;
        private string clientReferenceId;
        private string referenceId;
        private string transactionId;
        private TradingEvents tradingEvent;
        private DateTime timeStamp;
        private string displayTimeStamp;

        private RFSTradeRequest tradeRequest;
        private List<Trade> trades = new List<Trade>();
        private bool turboMode;
        /// <summary>
        /// Maps a provider name to its 1-based rank. It is filled only by the main constructor and
        /// only for FwdFwd and Swap requests.
        /// </summary>
        private Dictionary<string, int> providerSortDictionary = new Dictionary<string, int>();
        private CustomerSpreadConfig customerSpreadConfig;

        /// <summary>
        /// A null RFSPriceRequestObj throws NullReferenceException on the first property read.
        /// </summary>
        public RFSRequest(RFSPriceRequest RFSPriceRequestObj)
        {
            this.trades = new List<Trade>();
            this.rfsPriceRequest = RFSPriceRequestObj;
            this.ClientReferenceId = RFSPriceRequestObj.ClientReferenceId;
            this.ViewId = RFSPriceRequestObj.ViewId;
            this.requestState = RFSRequestStates.Pending;
            this.TurboMode = RFSPriceRequestObj.TurboMode;
            // Ranks follow the provider list order. Example: providers ["A","B","A"] give B=2 and
            // A=3, because a repeated name keeps its last position.
            if (RFSPriceRequestObj.PriceType == TradeTypes.FwdFwd ||
                RFSPriceRequestObj.PriceType == TradeTypes.Swap)
            {
                int count = 1;
                foreach (string Provider in RFSPriceRequestObj.Providers)
                {
                    providerSortDictionary[Provider] = count++;
                }
            }
        }

        /// <summary>
        /// Leaves the state at the enum's zero value, the ids null and the provider ranks empty.
        /// </summary>
        public RFSRequest()
        {
            this.rfsPriceRequest = new RFSPriceRequest();
            this.trades = new List<Trade>();
        }

        /// <summary>
        /// Does nothing when no formatter instance exists, which leaves DisplayTimeStamp at its
        /// previous value, null at first.
        /// </summary>
        public void ApplyFormatting()
        {
            FormatterBase formatter = FormatterBase.Instance;
            if (formatter == null)
            {
                return;
            }

            this.displayTimeStamp = formatter.GetFormattedDateTimeFromUTC(this.timeStamp);
        }
        /// <summary>
        /// Makes a shallow copy. The clone shares the price request, trade list, trade request,
        /// provider ranks, spread config and lock object with the original, so adding a trade
        /// through one shows in both.
        /// </summary>
        public RFSRequest Clone()
        {
            RFSRequest RFSRequestObj = this.MemberwiseClone() as RFSRequest;
            return RFSRequestObj;
        }

        public RFSPriceRequest RFSPriceRequestObj
        {
            get { return rfsPriceRequest; }
            set { rfsPriceRequest = value; }
        }
        public RFSRequestStates RequestState
        {
            get { return requestState; }
            set
            {
                requestState = value;
            }
        }
        public string ViewId { get; set; }

        public string ClientReferenceId
        {
            get { return clientReferenceId; }
            set
            {
                clientReferenceId = value;
            }
        }

        public string ReferenceId
        {
            get { return referenceId; }
            set
            {
                referenceId = value;
            }
        }

        /// <summary>
        /// Active, Pending, Cancelling and TradePending return true; every other state returns
        /// false.
        /// </summary>
        public bool IsActive
        {
            get
            {
                if (requestState == RFSRequestStates.Active ||
                    requestState == RFSRequestStates.Pending ||
                    requestState == RFSRequestStates.Cancelling ||
                    requestState == RFSRequestStates.TradePending)
                {
                    return true;
                }
                return false;
            }
        }

        public List<Trade> Trades
        {
            get { return trades; }
            set { trades = value; }
        }

        public TradingEvents TradingEvent
        {
            get { return tradingEvent; }
            set { tradingEvent = value; }
        }

        /// <summary>
        /// Only a changed value reformats. Assigning default(DateTime) as the first value never
        /// builds a display string.
        /// </summary>
        public DateTime TimeStamp
        {
            get { return timeStamp; }
            set
            {
                if (value != timeStamp)
                {
                    timeStamp = value;
                    ApplyFormatting();
                }
            }
        }

        public string CustomerId { get; set; }

        public string CustomerAccount { get; set; }

        public string DisplayTimeStamp
        {
            get
            {
                return displayTimeStamp;
            }
        }

        public string ErrorCode { get; set; }

        public RFSTradeRequest TradeRequest
        {
            get { return tradeRequest; }
            set { tradeRequest = value; }
        }

        public object LockObj
        {
            get { return lockObj; }
        }

        public bool TurboMode
        {
            get { return turboMode; }
            set { turboMode = value; }
        }

        /// <summary>
        /// Falls back to ReferenceId while no transaction id has been set, or when it was set to
        /// empty.
        /// </summary>
        public string TransactionId
        {
            get
            {
                if (string.IsNullOrEmpty(transactionId))
                {
                    return this.referenceId;
                }
                else { return this.transactionId; }
            }
            set { transactionId = value; }
        }

        public Dictionary<string, int> ProviderSortDictionary
        {
            get { return providerSortDictionary; }
        }

        /// <summary>
        /// True only for a Swap or FwdFwd request with SortType CUSTOMBOOK, which is when
        /// ProviderSortDictionary holds ranks. A null RFSPriceRequestObj makes this throw.
        /// </summary>
        public bool SortBookByProviderPriority
        {
            get
            {
                if (this.RFSPriceRequestObj.PriceType == TradeTypes.Swap ||
                    this.RFSPriceRequestObj.PriceType == TradeTypes.FwdFwd)
                {
                    if (this.RFSPriceRequestObj.SortType == RFSPriceSortType.CUSTOMBOOK)
                        return true;
                }
                return false;
            }
        }

        public CustomerSpreadConfig CustomerSpreadConfigObj
        {
            get { return customerSpreadConfig; }
            set { customerSpreadConfig = value; }
        }
    }
}
