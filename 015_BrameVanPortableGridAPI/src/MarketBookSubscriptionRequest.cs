using System;
using System.Collections.Generic;

using BrameVan.Portable.Finance;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// One market book subscription and its request state: the action in flight, any queued
    /// follow-up, and the last outcome.
    /// </summary>
    public class MarketBookSubscriptionRequest
    {
        private string requestId;

        private SubscriptionActions action;

        private SubscriptionActions pendingAction;

        private bool processing;        

        // Contains all the subscription parameters
        private string ccyPair;

        private decimal size;

        private List<string> providerList;

        private string dealtCcy;

        private string tenorName;

        private MarketDataViewTypes viewType;

        private decimal minFillSize;
        
        private bool isSucessful;

        private string errorCode;

        private int retryCount;

        private DateTime timeResponseReceived;

        public MarketBookSubscriptionRequest()
        {
            this.action = SubscriptionActions.Subscribe;

            this.pendingAction = SubscriptionActions.None;
        }

        /// <summary>
        /// Copies only the subscription parameters, not the request id, action state, result or
        /// retry count. ProviderList is shared, not copied.
        /// </summary>
        public MarketBookSubscriptionRequest Copy()
        {
            return new MarketBookSubscriptionRequest()
            {
                CcyPair = this.ccyPair,
                Size = this.size,
                ProviderList = this.providerList,
                DealtCcy = this.dealtCcy,
                TenorName = this.tenorName,
                ViewType = this.viewType,
                MinFillSize = this.minFillSize,
                IsZeroSizedPriceEnabled = this.IsZeroSizedPriceEnabled
            };
        }

        /// <summary>
        /// A different currency pair wins first; then the provider sets must match whatever their
        /// order; only then are the other parameters compared.
        /// </summary>
        public MarketBookSubscriptionComparisonResult Compare(MarketBookSubscriptionRequest RequestToCompare)
        {
            MarketBookSubscriptionComparisonResult comparisonResult = null;

            if (this.CcyPair != RequestToCompare.CcyPair)
            {
                comparisonResult = new MarketBookSubscriptionComparisonResult(false, true);

                return comparisonResult;
            }

            bool isDifferent = false;

            // Checks this list against the other one way only, so the count check below is needed
            // to catch extra providers on the other side.
            for (int indexCount = 0; indexCount < this.ProviderList.Count; indexCount++)
            {
                if (!RequestToCompare.ProviderList.Contains(this.ProviderList[indexCount]))
                {
                    isDifferent = true;

                    break;
                }
            }

            // Different providers give Equal=false with CcyPairDifferent=false, telling the caller
            // to resubscribe on the same pair.
            if (isDifferent || this.ProviderList.Count != RequestToCompare.ProviderList.Count)
            {
                comparisonResult = new MarketBookSubscriptionComparisonResult(false, false);

                return comparisonResult;
            }

            // RequestedView, RequestedViewId and IsZeroSizedPriceEnabled are not compared, so
            // changing only those counts as equal.
            bool equal = this.Size == RequestToCompare.Size && this.DealtCcy == RequestToCompare.DealtCcy
                            && this.TenorName == RequestToCompare.TenorName && this.ViewType == RequestToCompare.ViewType
                                && this.minFillSize == RequestToCompare.MinFillSize;

            comparisonResult = new MarketBookSubscriptionComparisonResult(equal, false);

            return comparisonResult;
        }

        public string RequestId
        {
            get
            {
                return requestId;
            }
            set
            {
                requestId = value;
            }
        }

        /// <summary>
        /// Specifies whether this is a subscribe/unsubscribe operation
        /// </summary>
        public SubscriptionActions Action
        {
            get
            {
                return action;
            }
            set
            {
                // While a request is in flight, a new action is queued in PendingAction instead of
                // replacing the one being processed.
                if (processing)
                {   
                    //Assign to the pending action only if the values differ otherwise you will get the new values as old values in the unsubscribe and a new oonsubscribe will go unnoticed                     
                    if (this.action != value)
                    {
                        this.pendingAction = value;
                    }
                    else
                    {
                        this.pendingAction = SubscriptionActions.None;
                    }
                }
                else
                {
                    this.action = value;                    
                }
            }
        }

        /// <summary>
        /// Specifies whether this is a subscribe/unsubscribe operation
        /// </summary>
        public SubscriptionActions PendingAction
        {
            get
            {
                return pendingAction;
            }
            set
            {
                pendingAction = value;
            }
        }

        /// <summary>
        /// Specifies if a subscription request is in processing-Used to deal with redundant concurrent subscriber requests of the same nature
        /// </summary>
        public bool Processing
        {
            get
            {
                return processing;
            }
            set
            {
                processing = value;
            }
        }

        /// <summary>
        /// Specifies the CcyPair for which this Request is made
        /// </summary>
        public string CcyPair
        {
            get
            {
                return ccyPair;
            }

            set
            {
                ccyPair = value;
            }
        }

        /// <summary>
        /// Amount desired
        /// </summary>
        public decimal Size
        {
            get
            {
                return size;
            }

            set
            {
                size = value;
            }
        }

        /// <summary>
        /// Specifies a list of the Providers selected in the subscreen for the CcyPair
        /// </summary>
        public List<string> ProviderList
        {
            get
            {
                return providerList;
            }

            set { providerList = value; }
        }

        /// <summary>
        /// Specifies a the Dealt currency to request for the side specified 
        /// </summary>
        public string DealtCcy
        {
            get
            {
                return dealtCcy;
            }

            set
            {
                dealtCcy = value;
            }
        }

        /// <summary>
        /// Specifies a the tenor to request for the side specified 
        /// </summary>
        public string TenorName
        {
            get
            {
                return tenorName;
            }

            set
            {
                tenorName = value;
            }
        }

        /// <summary>
        /// Specifies the market data view type to request
        /// </summary>
        public MarketDataViewTypes ViewType
        {
            get
            {
                return viewType;
            }

            set
            {
                viewType = value;
            }
        }

        /// <summary>
        /// Specifies the minimum fill size required for a provider to stream
        /// </summary>
        public decimal MinFillSize
        {
            get
            {
                return minFillSize;
            }

            set
            {
                minFillSize = value;
            }
        }

        /// <summary>
        /// If all went well
        /// </summary>
        public bool IsSucessful
        {
            get
            {
                return isSucessful;
            }

            set
            {
                isSucessful = value;

                // Each assignment also stamps the local receive time, even when the value does not
                // change.
                timeResponseReceived = DateTime.Now;
            }
        }

        /// <summary>
        /// If there was an error, what was it?
        /// </summary>
        public string ErrorCode
        {
            get
            {
                return errorCode;
            }

            set
            {
                errorCode = value;
            }
        }

        /// <summary>
        /// Used to track whether the request should be retried or not
        /// </summary>
        public int RetryCount
        {
            get
            {
                return retryCount;
            }

            set
            {
                retryCount = value;
            }
        }

        /// <summary>
        /// Read-only; it changes only through the IsSucessful setter.
        /// </summary>
        public System.DateTime TimeResponseReceived
        {
            get
            {
                return timeResponseReceived;
            }            
        }

        public string RequestedView
        {
            get;
            set;
        }

        public string RequestedViewId
        {
            get;
            set;
        }

        public bool IsZeroSizedPriceEnabled
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Result of Compare: CcyPairDifferent true means a different pair; otherwise Equal says
    /// whether all compared parameters match.
    /// </summary>
    public class MarketBookSubscriptionComparisonResult
    {
        private bool equal;

        private bool ccyPairDifferent;

        public MarketBookSubscriptionComparisonResult(bool EqualValues, bool DifferentCcyPair)
        {
            this.equal = EqualValues;

            this.ccyPairDifferent = DifferentCcyPair;
        }

        public bool Equal
        {
            get { return equal; }
        }

        public bool CcyPairDifferent
        {
            get { return ccyPairDifferent; }
        }
    }
}
