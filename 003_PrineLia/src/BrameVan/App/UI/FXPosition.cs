/*
 * Represents one row of a foreign exchange position grid that can also act as a tree node, through
 * ChildItems and RootNode. Most numeric values sit next to a separate display-text property. Only
 * the text setters with an equality check, plus GroupBy, LongShort and PNLCcy, report changes.
 * They raise PropertyChanged at once, but between BeginEdit and EndEdit they queue each changed
 * name once and raise the whole batch at EndEdit. The other properties never raise
 * PropertyChanged, so bindings to them do not refresh on their own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using BrameVan.Portable.Utils;
using Telerik.Windows.Data;

namespace PrineLia.UI
{
    public class FXPosition : INotifyPropertyChanged
    {
        #region Private Members

        /// <summary>
        /// Starts at DateTime.MinValue until a caller assigns a date; the ValueDate setter does not
        /// notify the UI.
        /// </summary>
        private DateTime valueDate = DateTime.MinValue;
        /// <summary>
        /// Every string field starts empty, so getters return empty rather than null until a setter
        /// runs; the notifying setters do store null if given it.
        /// </summary>
        private string groupBy = String.Empty;
        private string valueDateText = String.Empty;
        private string counterparty = String.Empty;
        private string trader = String.Empty;
        private string account = String.Empty;
        private string organization = String.Empty;
        private string longShort = String.Empty;
        private string netAmountText = String.Empty;
        private string positionRateText = String.Empty;
        private string netBuyAmountText = String.Empty;
        private string avgBuyRateText = String.Empty;
        private string netSellAmountText = String.Empty;
        private string avgSellRateText = String.Empty;
        private string avgRateText = String.Empty;
        private string realizedPNLText = String.Empty;
        private string unRealizedPNLText = String.Empty;
        private string pnlCcy = String.Empty;
        /// <summary>
        /// Starts at 1; its setter stores any value and notifies nothing.
        /// </summary>
        private int groupBySummaryLevel = 1;
        private string closeRateText = String.Empty;
        private string spotMTMPNLText = String.Empty;

        /// <summary>
        /// Backing delegate for the PropertyChanged event, which lets the class invoke subscribers
        /// directly; it is null while nobody is subscribed, hence the null checks before each call.
        /// </summary>
        private PropertyChangedEventHandler PropertyChangedEvent;

        /// <summary>
        /// Set to true by BeginEdit and reset by EndEdit; while true, changes are queued instead of
        /// being raised.
        /// </summary>
        private bool notificationSuspended = false;
        /// <summary>
        /// Names waiting for EndEdit, in the order each was first changed; it is public, so outside
        /// code can read or alter the queue.
        /// </summary>
        public List<string> updatedProperties = new List<string>();

        #endregion

        #region Constructor

        public FXPosition()
        {
            // Creates an empty child collection so ChildItems is never null on a new instance;
            // RootNode is left null.
            ChildItems = new RadObservableCollection<FXPosition>();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Holds all the updated properties which should be sent to the UI.
        /// This is needed so that if multiple properties are updated, we should
        /// batch them together, so that binding updates happen together.
        /// This in turn helps the Grouping to work properly.
        /// </summary>
        private void AddToUpdatedPropertiesList(string PropertyName)
        {
            // A null or empty name is neither raised nor queued.
            if (string.IsNullOrEmpty(PropertyName))
            {
                return;
            }

            if (notificationSuspended)
            {
                // A linear Contains scan drops repeats. For example, setting NetAmountText to "10"
                // and then "12" during an edit queues it once, and at EndEdit bindings read "12".
                if (updatedProperties.Contains(PropertyName))
                {
                    return;
                }

                updatedProperties.Add(PropertyName);
            }
            else
            {
                // Outside an edit, each change is raised straight away, one event per property.
                if (PropertyChangedEvent != null)
                {
                    PropertyChangedEvent(this, new PropertyChangedEventArgs(PropertyName));
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Does not nest or count: a second BeginEdit changes nothing, and the first EndEdit ends
        /// the suspension. It also leaves any existing queue in place.
        /// </summary>
        public void BeginEdit()
        {
            notificationSuspended = true;
        }

        public void EndEdit()
        {
            try
            {
                // Returning here still runs the finally block, so the suspension is lifted even
                // when nothing was queued.
                if (updatedProperties == null || updatedProperties.Count == 0)
                {
                    return;
                }

                // Raises the queued names in order. If a handler throws, the exception is logged,
                // and the remaining names are lost because finally clears the list. For example,
                // with [LongShort, NetAmountText] queued and a throw on LongShort, NetAmountText
                // is never raised.
                for (int i = 0; i < updatedProperties.Count; i++)
                {
                    string PropertyName = updatedProperties[i];
                    //Invoke the event only after modifying all properties.
                    if (PropertyChangedEvent != null)
                    {
                        PropertyChangedEvent(this, new PropertyChangedEventArgs(PropertyName));
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at FXPosition.EndEdit.", ex);
            }
            finally
            {
                // Runs on every exit path, so after EndEdit the queue is empty and setters raise
                // events immediately again.
                updatedProperties.Clear();
                notificationSuspended = false;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Has a public setter, so callers may replace the collection or set it to null after
        /// construction.
        /// </summary>
        public RadObservableCollection<FXPosition> ChildItems { get; set; }

        public string RequestId { get; set; }

        public string GroupBy
        {
            get
            {
                return groupBy;
            }
            set
            {
                // Uses ordinal string equality, so assigning the same text raises nothing, while a
                // change of case counts as a change.
                if (groupBy == value)
                {
                    return;
                }

                groupBy = value;
                AddToUpdatedPropertiesList("GroupBy");
            }
        }

        public string CCYPair { get; set; }

        /// <summary>
        /// Stores any date without an equality check or notification; the displayed date comes from
        /// ValueDateText instead.
        /// </summary>
        public DateTime ValueDate
        {
            get
            {
                return valueDate;
            }
            set
            {
                valueDate = value;
            }
        }

        public string ValueDateText
        {
            get
            {
                return valueDateText;
            }
            set
            {
                // Null becomes an empty string; this setter never notifies, so bound views are not
                // told of the change.
                if (value == null)
                {
                    valueDateText = string.Empty;
                    return;
                }

                valueDateText = value;
            }
        }

        public string TradeDate { get; set; }

        public string Counterparty
        {
            get
            {
                return counterparty;
            }
            set
            {
                // Like ValueDateText, Counterparty, Trader, Account and Organization turn null
                // into empty and raise no change event.
                if (value == null)
                {
                    counterparty = string.Empty;
                    return;
                }

                counterparty = value;
            }
        }

        public string Trader
        {
            get
            {
                return trader;
            }
            set
            {
                if (value == null)
                {
                    trader = string.Empty;
                    return;
                }

                trader = value;
            }
        }

        public string Account
        {
            get
            {
                return account;
            }
            set
            {
                if (value == null)
                {
                    account = string.Empty;
                    return;
                }

                account = value;
            }
        }

        public string Organization
        {
            get
            {
                return organization;
            }
            set
            {
                if (value == null)
                {
                    organization = string.Empty;
                    return;
                }

                organization = value;
            }
        }

        public string LongShort
        {
            get
            {
                return longShort;
            }
            set
            {
                // A null value stores null and queues or raises "LongShort" if the old value was
                // non-null.
                if (longShort == value)
                {
                    return;
                }

                longShort = value;
                AddToUpdatedPropertiesList("LongShort");
            }
        }

        /// <summary>
        /// The decimal and its Text counterpart are independent. Setting NetAmount does not update
        /// NetAmountText, so a caller that changes a value must also set its text for the grid to
        /// show it.
        /// </summary>
        public decimal NetAmount { get; set; }

        public string NetAmountText
        {
            get
            {
                return netAmountText;
            }
            set
            {
                if (netAmountText == value)
                {
                    return;
                }

                netAmountText = value;
                AddToUpdatedPropertiesList("NetAmountText");
            }
        }

        /// <summary>
        /// The same split applies to every amount, rate and PNL pair below: the decimal is silent
        /// and only the Text property notifies.
        /// </summary>
        public decimal PositionRate { get; set; }

        public string PositionRateText
        {
            get
            {
                return positionRateText;
            }
            set
            {
                if (positionRateText == value)
                {
                    return;
                }

                positionRateText = value;
                AddToUpdatedPropertiesList("PositionRateText");
            }
        }

        public decimal NetBuyAmount { get; set; }

        public string NetBuyAmountText
        {
            get
            {
                return netBuyAmountText;
            }
            set
            {
                if (netBuyAmountText == value)
                {
                    return;
                }

                netBuyAmountText = value;
                AddToUpdatedPropertiesList("NetBuyAmountText");
            }
        }

        public decimal AvgBuyRate { get; set; }

        public string AvgBuyRateText
        {
            get
            {
                return avgBuyRateText;
            }
            set
            {
                if (avgBuyRateText == value)
                {
                    return;
                }

                avgBuyRateText = value;
                AddToUpdatedPropertiesList("AvgBuyRateText");
            }
        }

        public decimal NetSellAmount { get; set; }

        public string NetSellAmountText
        {
            get
            {
                return netSellAmountText;
            }
            set
            {
                if (netSellAmountText == value)
                {
                    return;
                }

                netSellAmountText = value;
                AddToUpdatedPropertiesList("NetSellAmountText");
            }
        }

        public decimal AvgSellRate { get; set; }

        public string AvgSellRateText
        {
            get
            {
                return avgSellRateText;
            }
            set
            {
                if (avgSellRateText == value)
                {
                    return;
                }

                avgSellRateText = value;
                AddToUpdatedPropertiesList("AvgSellRateText");
            }
        }

        public decimal AvgRate { get; set; }

        public string AvgRateText
        {
            get
            {
                return avgRateText;
            }
            set
            {
                if (avgRateText == value)
                {
                    return;
                }

                avgRateText = value;
                AddToUpdatedPropertiesList("AvgRateText");
            }
        }

        public decimal RealizedPNL { get; set; }

        public string RealizedPNLText
        {
            get
            {
                return realizedPNLText;
            }
            set
            {
                if (realizedPNLText == value)
                {
                    return;
                }

                realizedPNLText = value;
                AddToUpdatedPropertiesList("RealizedPNLText");
            }
        }

        /// <summary>
        /// Nullable, so a row can have no unrealized PNL. Its text is still set separately and can
        /// stay empty.
        /// </summary>
        public decimal? UnRealizedPNL { get; set; }

        public string UnRealizedPNLText
        {
            get
            {
                return unRealizedPNLText;
            }
            set
            {
                if (unRealizedPNLText == value)
                {
                    return;
                }

                unRealizedPNLText = value;
                AddToUpdatedPropertiesList("UnRealizedPNLText");
            }
        }

        public string PNLCcy
        {
            get
            {
                return pnlCcy;
            }
            set
            {
                // PNLCcy is one of the few non-Text properties that notifies, in the same
                // immediate-or-queued way.
                if (pnlCcy == value)
                {
                    return;
                }

                pnlCcy = value;
                AddToUpdatedPropertiesList("PNLCcy");
            }
        }

        /// <summary>
        /// Stored without comparison or notification, so changing the level after binding does not
        /// refresh the grid.
        /// </summary>
        public int GroupBySummaryLevel
        {
            get
            {
                return groupBySummaryLevel;
            }
            set
            {
                groupBySummaryLevel = value;
            }
        }

        /// <summary>
        /// Nullable, like UnRealizedPNL and SpotMTMPNL, which allows a missing closing rate.
        /// </summary>
        public decimal? CloseRate { get; set; }

        public string CloseRateText
        {
            get
            {
                return closeRateText;
            }
            set
            {
                if (closeRateText == value)
                {
                    return;
                }

                closeRateText = value;
                AddToUpdatedPropertiesList("CloseRateText");
            }
        }

        public decimal? SpotMTMPNL { get; set; }

        public string SpotMTMPNLText
        {
            get
            {
                return spotMTMPNLText;
            }
            set
            {
                if (spotMTMPNLText == value)
                {
                    return;
                }

                spotMTMPNLText = value;
                AddToUpdatedPropertiesList("SpotMTMPNLText");
            }
        }

        /// <summary>
        /// Never set by this class; whoever builds the tree must assign it for each child.
        /// </summary>
        public FXPosition RootNode { get; set; }

        #endregion

        /// <summary>
        /// Custom accessors forward subscriptions to the private delegate field, which
        /// AddToUpdatedPropertiesList and EndEdit invoke directly.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { PropertyChangedEvent += value; }
            remove { PropertyChangedEvent -= value; }
        }
    }
}
