/*
 * Shows audit messages in a monitoring grid. When settings change, it rebuilds each stored
 * message's text from the trade, order or RFS request behind it and refreshes the timestamp column
 * header. It keeps filter descriptors on the grid for the session period, for the maker in the
 * customers view and for the organization view. It also supplies the base class with the CSV name,
 * the print layout and the columns to persist. CustomFilterDescriptor matches an item when any of
 * several properties contains one search value, and passes everything while that value is empty.
 */
using PrineLia.UI;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using System.Windows.Controls;
using Telerik.Windows.Documents.Spreadsheet.Model;
namespace PrineLia
{
    /// <summary>
    /// Helper bound to a MessagesView; the base class drives it by calling these overrides for
    /// settings, login, layout, filtering and printing.
    /// </summary>
    class MessagesViewHelper : MonitoringChildViewHelperBase
    {
        private const string CSV_FILENAME = "Messages";
        private MessagesView messagesView;
        /// <summary>
        /// Filled by InitializePostLogin; ApplyFilter's customers filter compares each message's
        /// Maker against this text, so login initialization has to come before that filter is
        /// meaningful.
        /// </summary>
        private string makerText = string.Empty;
        /// <summary>
        /// Both descriptors are single reused instances: ApplyFilter only swaps their expressions
        /// and adds each one to the grid at most once, so repeated filtering does not stack
        /// duplicate descriptors.
        /// </summary>
        private FilterDescriptor<AuditMessage> periodFilterDescriptor = new FilterDescriptor<AuditMessage>();
        private FilterDescriptor<AuditMessage> customersFilterDescriptor = new FilterDescriptor<AuditMessage>();
        public MessagesViewHelper(UserControl UserControlObj)
            : base(UserControlObj)
        {
            messagesView = UserControlObj as MessagesView;
        }

        public override void ApplySettings()
        {
            // Walks the shared repository by index and rewrites each message in place, so new
            // formatting settings show up without replacing grid items; headers are refreshed
            // afterwards.
            for (int i = 0; i < BlottersDataStrore.Instance.AuditMessagesRepository.Count; i++)
            {
                AuditMessage AuditMessageObj = BlottersDataStrore.Instance.AuditMessagesRepository[i];
                ReGenerateAuditMessage(AuditMessageObj);
            }

            this.UpdateColumnHeaders();
        }
        public override void InitializePostLogin()
        {
            this.makerText = MessageDisplayUtils.Instance.GetDisplayText("MAKER_TEXT_PROPER_CASE");
            UpdateColumnHeaders();
            this.InitializeColumnsSearch();
        }
        public override Object GetLayoutDetails()
        {
            MessagesViewLayout messageViewLayout = new MessagesViewLayout();
            messageViewLayout.Columns = GetColumnsForPersistence();
            return messageViewLayout;
        }
        #region [ Properties and Method ]
        #region Protected Methods
        protected override string GetCSVFileName()
        {
            return MessagesViewHelper.CSV_FILENAME;
        }
        protected override Telerik.Windows.Controls.GridView.GridViewDataControl GetRadGridView()
        {
            return this.messagesView.messagesGridView;
        }
        protected override void ApplyFilter()
        {
            // For any period other than SESSION the expression passes every message.
            if (this.filterParam.Period == "SESSION")
            {
                // The session filter keeps only messages stamped at or after the login time, for
                // example hiding everything logged before a 09:00 login.
                periodFilterDescriptor.FilteringExpression = tradeObj => tradeObj.TimeStamp >= AppData.LoggedInTime;
                MessageLogger.Instance.LogMessage("Computed Message blotter filter: TimeStamp >= " + AppData.LoggedInTime.ToString("yyyy-MM-dd HH:mm:ss:fff G\\MT"));
            }
            else
            {
                periodFilterDescriptor.FilteringExpression = tradeObj => true;
            }

            // Contains guards against adding the period descriptor again on later calls; changing
            // its expression above is enough to change what it filters.
            if (!this.messagesView.messagesGridView.FilterDescriptors.Contains(periodFilterDescriptor))
            {
                this.messagesView.messagesGridView.FilterDescriptors.Add(periodFilterDescriptor);
                MessageLogger.Instance.LogMessage("Adding Filter to Messages blotter.");
            }

            // In the customers view only messages whose Maker equals the maker text pass; every
            // other view lets all messages through.
            if (filterParam.BlotterViewType == BlotterViewTypes.Customers)
            {
                this.customersFilterDescriptor.FilteringExpression = (auditMessage => auditMessage.Maker == this.makerText);
            }
            else
            {
                this.customersFilterDescriptor.FilteringExpression = (auditMessage => true);
            }

            // The customers descriptor reaches the grid only for chief dealer users in broker
            // organizations; for anyone else its expression is set but never applied.
            if (!this.messagesView.messagesGridView.FilterDescriptors.Contains(customersFilterDescriptor) &&
                AppData.IsChiefDealerUser && AppData.IsBrokerOrganization)
            {
                this.messagesView.messagesGridView.FilterDescriptors.Add(customersFilterDescriptor);
            }

            // Adds the base organization filter on the column named by GetOrgViewFilterColumn.
            this.ApplyOrgViewFilter();
        }

        public override BlotterPrintOptions GetBlotterPrintOptions()
        {
            var blotterPrintOptions = base.GetBlotterPrintOptions();

            blotterPrintOptions.Title = "Messages for " + FormatterBase.Instance.GetFormattedDate(blotterPrintOptions.DateTime);
            blotterPrintOptions.Columns = BlotterPrintOptions.GetColumnsFormat(this.messagesView.messagesGridView, typeof(AuditMessage),
                            "BrameVan.App.User_Interface.Blotters.Messages.MessagesReportDefinition.xml", null);
            blotterPrintOptions.RowItems = this.GetGridViewDataToPrint();
            // Per-row print callback: messages for booked or internalized trades are printed in
            // the buy colour, and every other row keeps its default colour.
            blotterPrintOptions.ApplyRowDataFormat = ((DataContext, CellSelection) =>
            {
                if (DataContext is AuditMessage)
                {
                    AuditMessage auditMessage = DataContext as AuditMessage;
                    if (auditMessage.TradingEvent == TradingEvents.TradeBooked || auditMessage.TradingEvent == TradingEvents.TradeInternalized)
                    {
                        CellSelection.SetForeColor(blotterPrintOptions.BuyForeColor);
                    }
                }
            });
            return blotterPrintOptions;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Column name that the base organization-view filter matches on.
        /// </summary>
        protected override string GetOrgViewFilterColumn()
        {
            return "columnTrader";
        }

        /// <summary>
        /// Formats the message itself, then rebuilds its text from the source object if that source
        /// is a trade, an order or an RFS request. Only LogMessage and DisplayTimeStamp are copied
        /// back, so the existing grid item is updated rather than replaced. Messages with no source
        /// or another source type keep their current text, and so do messages whose rebuilt text
        /// comes back empty.
        /// </summary>
        private void ReGenerateAuditMessage(AuditMessage AuditMessageObj)
        {
            AuditMessageObj.ApplyFormatting();

            if (AuditMessageObj.Source == null)
            {
                return;
            }

            AuditMessage regeneratedAuditMessage = null;

            if (AuditMessageObj.Source is Trade)
            {
                Trade trade = AuditMessageObj.Source as Trade;
                trade.ApplyFormatting();
                regeneratedAuditMessage = AuditMessageBuilder.GetAuditMessage(trade, true);
            }
            else if (AuditMessageObj.Source is BrameVan.Common.GridAPI.Order)
            {
                BrameVan.Common.GridAPI.Order order = AuditMessageObj.Source as BrameVan.Common.GridAPI.Order;
                // The order enters edit mode and has its UpdatedProperties list cleared after
                // formatting, so the builder receives it with no recorded property changes.
                order.BeginEdit();
                order.ApplyFormatting();
                order.UpdatedProperties.Clear();
                regeneratedAuditMessage = AuditMessageBuilder.GetAuditMessage(order, true);
            }
            else if (AuditMessageObj.Source is RFSRequest)
            {
                RFSRequest rfsRequest = AuditMessageObj.Source as RFSRequest;
                rfsRequest.ApplyFormatting();
                regeneratedAuditMessage = AuditMessageBuilder.GetAuditMessage(rfsRequest, true);
            }

            if ((regeneratedAuditMessage != null) && !String.IsNullOrEmpty(regeneratedAuditMessage.LogMessage))
            {
                AuditMessageObj.LogMessage = regeneratedAuditMessage.LogMessage;
                AuditMessageObj.DisplayTimeStamp = regeneratedAuditMessage.DisplayTimeStamp;
            }
        }
        private void UpdateColumnHeaders()
        {
            if (this.messagesView.messagesGridView == null || this.messagesView.messagesGridView.Columns == null)
            {
                return;
            }

            foreach (Telerik.Windows.Controls.GridViewColumn col in this.messagesView.messagesGridView.Columns)
            {
                // Only the timestamp column gets a recomputed header; all other headers are left
                // untouched.
                if (col != null && !String.IsNullOrEmpty(col.UniqueName) && col.UniqueName == "columnTimeStamp")
                {
                    col.Header = GetHeaderText(col as Telerik.Windows.Controls.GridViewDataColumn);
                }
            }
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// Filter descriptor that ORs one Contains test per search property, all sharing the single
    /// value held in FilterValue.
    /// </summary>
    public class CustomFilterDescriptor : FilterDescriptorBase
    {
        private static readonly ConstantExpression TrueExpression = Expression.Constant(true);

        private readonly CompositeFilterDescriptor compositeFilterDescriptor;
        private string filterValue;

        public CustomFilterDescriptor(List<string> SearchProperties)
        {
            this.compositeFilterDescriptor = new CompositeFilterDescriptor();
            this.compositeFilterDescriptor.LogicalOperator = FilterCompositionLogicalOperator.Or;
            foreach (string prop in SearchProperties)
            {
                if (!String.IsNullOrEmpty(prop))
                {
                    // Null or empty property names are skipped; each remaining property starts
                    // with an unset value that FilterValue fills in later.
                    this.compositeFilterDescriptor.FilterDescriptors.Add(new FilterDescriptor(prop, FilterOperator.Contains, OperatorValueFilterDescriptorBase.UnsetValue));
                }
            }
        }

        protected override Expression CreateFilterExpression(ParameterExpression parameterExpression)
        {
            // A null or empty search value yields a constant true, so every row passes.
            if (string.IsNullOrEmpty(this.FilterValue))
            {
                return TrueExpression;
            }
            // Any exception while building the composite expression falls back to matching
            // everything instead of propagating.
            try
            {
                return ((FilterDescriptorBase)this.compositeFilterDescriptor).CreateFilterExpression((Expression)parameterExpression);
            }
            catch { }
            return TrueExpression;
        }


        public string FilterValue
        {
            get
            {
                return this.filterValue;
            }

            set
            {
                // Child values are updated and the change is announced only when the value
                // actually differs, so setting the same text twice does nothing.
                if (this.filterValue != value)
                {
                    this.filterValue = value;
                    this.UpdateCompositeFilterValues();
                    this.OnPropertyChanged("FilterValue");
                }
            }
        }

        private void UpdateCompositeFilterValues()
        {
            // Copies the same search value into every child Contains descriptor, so an item passes
            // when any one property contains it.
            foreach (FilterDescriptor filterDescriptor in this.compositeFilterDescriptor.FilterDescriptors)
            {
                filterDescriptor.Value = this.filterValue;
            }
        }
    }
}
