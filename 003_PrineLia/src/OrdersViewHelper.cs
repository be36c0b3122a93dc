/*
 * Manages the orders grid of an orders view. It hides columns that the user's permissions and
 * options rule out, restores and saves the column layout, builds the print settings, and applies
 * period, order-state and customer filters to the grid. The constructor stores the control cast to
 * OrdersView, and every other member reaches the grid through that cast. InitializePostLogin
 * subscribes to row-details events so that nested grids get time-zone headers when their details
 * load or are shown. ApplySettings reformats every stored order and then refreshes the headers and
 * the show-amount columns. ApplyFilter reads the base class's filterParam and keeps two descriptor
 * fields whose expressions it replaces in place, so the same instances can later be found in the
 * grid and removed.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;

using PrineLia.UI;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Telerik.Windows.Documents.Spreadsheet.PropertySystem;

using BrameVan.Common.GridAPI;

#endregion

namespace PrineLia
{
    #region Class OrdersViewHelper

    /// <summary>
    /// Helper class for Orders blotter host item
    /// </summary>
    internal class OrdersViewHelper : MonitoringChildViewHelperBase
    {
        #region Data Members

        /// <summary>
        /// The view taken from the constructor argument; every grid access in this helper goes
        /// through it, so it must be an OrdersView.
        /// </summary>
        private OrdersView ordersView;
        /// <summary>
        /// Returned by GetCSVFileName as the name used for the CSV export.
        /// </summary>
        private const string CSV_FILENAME = "Orders";

        /// <summary>
        /// FilterDescriptor for a radgrid
        /// </summary>
        private FilterDescriptor<Order> periodFilterDescriptor = new FilterDescriptor<Order>();
        /// <summary>
        /// Kept as fields so that ApplyFilter can swap their FilteringExpression and check the
        /// grid's FilterDescriptors for these exact instances, adding each one at most once.
        /// </summary>
        private FilterDescriptor<Order> customersFilterDescriptor = new FilterDescriptor<Order>();
        
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor OrdersViewHelper
        /// </summary>
        /// <param name="UserControlObj">Sets UserControlObj</param>
        public OrdersViewHelper(System.Windows.Controls.UserControl UserControlObj)
            : base(UserControlObj)
        {
            // The `as` cast gives null rather than throwing when a different control type is
            // passed, so a wrong control only fails later, at the first grid access.
            this.ordersView = UserControlObj as OrdersView;
        }

        #endregion

        #region Methods

        /// <summary>
        /// ApplySettings
        /// </summary>
        public override void ApplySettings()
        {
            // Walks the shared repository by index, so each stored order is reformatted in place.
            for (int i = 0; i < BlottersDataStrore.Instance.OrdersRepository.Count; i++)
            {
                Order OrderObj = BlottersDataStrore.Instance.OrdersRepository[i];

                // Null slots in the repository are skipped rather than treated as an error.
                if (OrderObj == null)
                {
                    continue;
                }

                // Begin edit to avoid property changed event.
                OrderObj.BeginEdit();

                // Apply formatting to order cells.
                OrderObj.ApplyFormatting();

                // Need to end edit to get events again.
                if (OrderObj.IsPropertiesUpdated)
                {
                    // Notifications go out only for orders whose formatting actually changed,
                    // naming just the changed properties. The list is then cleared so the next
                    // edit starts empty.
                    OrderObj.EndEdit(OrderObj.UpdatedProperties);
                    OrderObj.UpdatedProperties.Clear();
                }
            }

            // Once the order data is formatted, the time-related headers and the show-amount
            // columns are refreshed, because changed settings can affect both.
            this.UpdateColumnHeaders();
            this.ChangeShowAmountColumnVisibiliy();
        }

        public override void InitializePostLogin()
        {
            // The base initialisation runs first, before the row-details handlers are attached and
            // the headers are set.
            base.InitializePostLogin();

            // Row details host their own grid, which is built per row. These handlers let its
            // execution-time header get the same text as the main grid.
            this.ordersView.ordersGridView.RowDetailsVisibilityChanged += OnRowDetailsVisibilityChanged;
            this.ordersView.ordersGridView.LoadingRowDetails += OnLoadingRowDetails;

            this.UpdateColumnHeaders();
            this.ChangeShowAmountColumnVisibiliy();
        }

        /// <summary>
        /// Handles OnLoadingRowDetails event of row grid view.
        /// </summary>
        /// <param name="sender">Sender instance</param>
        /// <param name="e">Event args instance</param>
        private void OnLoadingRowDetails(object sender, GridViewRowDetailsEventArgs e)
        {
            // Delegates to the overload that updates only the nested grid inside the details
            // element.
            this.UpdateColumnHeaders(e);
        }

        /// <summary>
        /// Handles the RowDetailsVisibilityChanged event of the row grid view instance.
        /// </summary>
        /// <param name="sender">Event sender instance</param>
        /// <param name="e">Event args instance</param>
        private void OnRowDetailsVisibilityChanged(object sender, GridViewRowDetailsEventArgs e)
        {
            // Headers are refreshed only when details become visible; collapsing a row does
            // nothing.
            if (e.Visibility != null && e.Visibility == System.Windows.Visibility.Visible)
            {
                this.UpdateColumnHeaders(e);
            }
        }

        /// <summary>
        /// Builds the list of column unique names that RestoreLayout forces hidden. For example, a
        /// user without IfDone and TPSL permissions but with ShowLoopOrders keeps columnOUOGroupId
        /// but loses columnContingency, columnOTOGroupId and both IfDone price columns.
        /// </summary>
        protected override List<string> GetFilteredColumns()
        {
            List<string> FilteredColumns = new List<string>();

            if (!BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowIfDoneOrders && !BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowTPSLOrders && !BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.ShowLoopOrders)
            {
                FilteredColumns.Add("columnOUOGroupId");
            }

            if (!BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowIfDoneOrders && !BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowTPSLOrders)
            {
                FilteredColumns.Add("columnContingency");
                FilteredColumns.Add("columnOTOGroupId");
            }

            // Apply permissons for IfDoneOrders
            if (!BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowIfDoneOrders)
            {
                FilteredColumns.Add("columnIfDoneTPLimitPrice");
                FilteredColumns.Add("columnIfDoneSLTriggerPrice");
            }

            // Apply permissions of legal entity trading.
            if (!BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowLegalEntityTrading)
            {
                FilteredColumns.Add("columnAccount");
            }

            // Apply permissions of amend order trading.
            if (!BrameVan.Portable.GlobalData.AppData.UserPermissionsObj.AllowActiveOrderAmendment)
            {
                FilteredColumns.Add("columnAmend");
            }

            // The organization column stays only for broker chief dealers or sales dealer chief
            // dealers.
            if (!this.IsBrokerChiefDealer && !this.IsSalesDealerChiefDealer)
            {
                FilteredColumns.Add("columnOrganization");
            }

            // The userOptions null check means that, before options exist, the show-amount columns
            // are not added to the hidden list.
            if (this.userOptions != null && this.userOptions.ICCOptionsObj.OrderEntryOptionsObj.HideShowAmount)
            {
                FilteredColumns.Add("columnShowAmount");
                FilteredColumns.Add("columnHiddenDisplay");
            }

            return FilteredColumns;
        }

        /// <summary>
        /// Restores layout of the orders grid.
        /// </summary>
        /// <param name="LayoutDetails">Sets layout details</param>
        public override void RestoreLayout(Object LayoutDetails)
        {
            // If any columns, need to be hidden their are applied here
            List<string> FilteredColumns = this.GetFilteredColumns();
            // Columns in the list only have IsVisible set to false; no column is made visible
            // here, so other columns keep their current state.
            foreach (GridViewColumn ColumnObj in this.ordersView.ordersGridView.Columns)
            {
                if (ColumnObj != null)
                {
                    string uniqueName = ColumnObj.UniqueName;
                    if (FilteredColumns.Contains(uniqueName))
                    {
                        ColumnObj.IsVisible = false;
                    }
                }
            }

            // The base layout restore runs after the permission hiding, and the column search is
            // initialised last, over the restored columns.
            base.RestoreLayout(LayoutDetails);
            this.InitializeColumnsSearch();
        }

        /// <summary>
        /// Returns current layout configuration
        /// </summary>
        /// <returns></returns>
        public override object GetLayoutDetails()
        {
            // Only the column data is persisted in the layout object.
            OrdersViewLayout LayoutDetails = new OrdersViewLayout();
            LayoutDetails.Columns = this.GetColumnsForPersistence();
            return LayoutDetails;
        }

        protected override string GetCSVFileName()
        {
            return CSV_FILENAME;
        }

        protected override GridViewDataControl GetRadGridView()
        {
            return this.ordersView.ordersGridView;
        }

        public override BlotterPrintOptions GetBlotterPrintOptions()
        {
            BlotterPrintOptions PrintOptions = base.GetBlotterPrintOptions();
            // The title combines a fixed label with the print options' date, formatted by the
            // shared formatter.
            PrintOptions.Title = "Orders for " + FormatterBase.Instance.GetFormattedDate(PrintOptions.DateTime);

            // These action columns are left out of the printout; they are the same four that
            // GetNonSearchableColumnNames excludes from search.
            List<string> ColumnsToSkip = new List<string>() { "columnCancel", "columnFillAtMarket", "columnSuspendResume", "columnAmend" };

            // The column formats come from the live grid and the named report definition resource,
            // minus the skipped columns.
            PrintOptions.Columns = BlotterPrintOptions.GetColumnsFormat(this.ordersView.ordersGridView, typeof(Order), "PrineLia.User_Interface.Blotters.Orders.OrdersReportDefinition.xml", ColumnsToSkip);
            
            PrintOptions.RowItems = this.GetGridViewDataToPrint();

            // Keyed by the buy/sell column's header text. The cell's fore colour is set only for
            // values whose text is exactly "BUY" or "SELL"; any other value, or null, keeps the
            // default colour.
            PrintOptions.ApplyCellDataFormat = new Dictionary<string, Action<object, object, CellSelection>>
            {
               {
                  this.ordersView.ordersGridView.Columns["columnBuySell"].Header.ToString(),
                  (DataContext, Value, CellSelection) =>
                  {
                     if (Value != null)
                     {
                        if (Value.ToString().Equals("BUY"))
                        {
                           CellSelection.SetForeColor(PrintOptions.BuyForeColor);
                        }
                        else if (Value.ToString().Equals("SELL"))
                        {
                           CellSelection.SetForeColor(PrintOptions.SellForeColor);
                        }
                     }
                  }
               }
            };

            // Keyed by the counterparty column's header text. The converted value replaces the
            // cell only when it is non-blank; otherwise the cell keeps its original value.
            PrintOptions.ApplyConverter = new Dictionary<string, Action<object, object, CellSelection>>
                                                {
                                                    {
                                                        this.ordersView.ordersGridView.Columns["columnCpty"].Header.ToString(),
                                                        (Value, Parameter, Cell) =>
                                                            {
                                                                // The first lambda argument is passed to the
                                                                // converter as the value to convert.
                                                                var cptyConvertedVal = OrderCptyValueConverter.GetConvrtedValue(Value);
                                                                if (!string.IsNullOrWhiteSpace(cptyConvertedVal))
                                                                {
                                                                    Cell.SetValue(cptyConvertedVal);
                                                                }
                                                            }
                                                    }
                                                };

            return PrintOptions;
        }

        /// <summary>
        /// Synchronized locks on this instance, so concurrent calls to ApplyFilter on the same
        /// helper run one after another.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        protected override void ApplyFilter()
        {
            // Disable filtering also on status column if there is a filter on the period column.
            GridViewColumn StatusColumnFilterBehavior = this.ordersView.ordersGridView.Columns["columnStatus"];
            // The status column's descriptor is shared by the period branch, which clears it, and
            // the order-state branch, which fills it.
            IColumnFilterDescriptor StatusColumnFilterDescriptor = StatusColumnFilterBehavior.ColumnFilterDescriptor;

            // When a period is set, any status filter is cleared and status filtering is turned
            // off before the period expression is chosen. The IsFilterable check limits this to
            // the first time.
            if (!string.IsNullOrEmpty(this.filterParam.Period))
            {
                // Disable the status column filtering when period column filter is enabled.
                if (StatusColumnFilterBehavior.IsFilterable)
                {
                    StatusColumnFilterDescriptor.Clear();
                    StatusColumnFilterBehavior.IsFilterable = false;
                }

                if (this.filterParam.Period == "ONE_WEEK")
                {
                    // The start date is computed once and captured by the lambda, so a later
                    // change to AppData.TradeDate does not move this bound until ApplyFilter runs
                    // again.
                    DateTime filterStartDate = BrameVan.Portable.GlobalData.AppData.TradeDate.Subtract(this.timeSpanOneWeek);

                    this.periodFilterDescriptor.FilteringExpression = order => order.TradeDate >= filterStartDate;

                    MessageLogger.Instance.LogMessage("Computed Orders blotter filter: Trade Date >= " + filterStartDate.ToString("yyyy-MM-dd"));
                }
                else if (this.filterParam.Period == "TWO_DAYS")
                {
                    // Subtracts timeSpanOneDay from the trade date, so with a one-day span the
                    // filter keeps the current trade date and the one before it.
                    DateTime filterStartDate = BrameVan.Portable.GlobalData.AppData.TradeDate.Subtract(this.timeSpanOneDay);

                    this.periodFilterDescriptor.FilteringExpression = order => order.TradeDate >= filterStartDate;

                    MessageLogger.Instance.LogMessage("Computed Orders blotter filter: Trade Date >= " + filterStartDate.ToString("yyyy-MM-dd"));
                }
                else if (this.filterParam.Period == "TODAY")
                {
                    // Unlike the week and two-day cases, this lambda reads AppData.TradeDate each
                    // time it is evaluated, so the bound follows the current trade date.
                    this.periodFilterDescriptor.FilteringExpression = order => order.TradeDate >= BrameVan.Portable.GlobalData.AppData.TradeDate;
                    MessageLogger.Instance.LogMessage("Computed Orders blotter filter: Trade Date >= " + BrameVan.Portable.GlobalData.AppData.TradeDate.ToString("yyyy-MM-dd"));
                }
                else if (this.filterParam.Period == "SESSION")
                {
                    // Compares submission time against login time, also read live when the filter
                    // is evaluated.
                    this.periodFilterDescriptor.FilteringExpression = order => order.TimeSubmitted >= BrameVan.Portable.GlobalData.AppData.LoggedInTime;
                    // The escaped M in the format string prints the literal text GMT after the
                    // time.
                    MessageLogger.Instance.LogMessage("Computed Orders blotter filter: Trade Execution Time >= " + BrameVan.Portable.GlobalData.AppData.LoggedInTime.ToString("yyyy-MM-dd HH:mm:ss:fff G\\MT"));
                }

                // Add if does not exist
                if (!this.ordersView.ordersGridView.FilterDescriptors.Contains(this.periodFilterDescriptor))
                {
                    // For a period value matching none of the cases above, the descriptor keeps
                    // its previous expression, or the default one, and is still added.
                    this.ordersView.ordersGridView.FilterDescriptors.Add(this.periodFilterDescriptor);

                    MessageLogger.Instance.LogMessage("Adding Filter to Orders blotter.");
                }
            }

            // Filter on Order State
            if (!string.IsNullOrEmpty(this.filterParam.OrderState))
            {
                // Clear the period filter descriptor in grid.
                if (this.ordersView.ordersGridView.FilterDescriptors.Contains(this.periodFilterDescriptor))
                {
                    // An order-state filter takes precedence: if both Period and OrderState are
                    // set, the period descriptor added above is removed here in the same call.
                    this.ordersView.ordersGridView.FilterDescriptors.Remove(this.periodFilterDescriptor);
                }

                if (this.filterParam.OrderState == "ACTIVE")
                {
                    // Notifications are suspended so the grid refilters once after all values are
                    // added, instead of once for each value.
                    StatusColumnFilterDescriptor.SuspendNotifications();
                    StatusColumnFilterDescriptor.Clear();

                    try
                    {
                        // The display names of the active states are added as distinct values. If
                        // any lookup or add throws, it is logged and the remaining values are
                        // skipped.
                        StatusColumnFilterDescriptor.DistinctFilter.AddDistinctValue(OrderStatesDisplayNameMap.GetDisplayValue(OrderStates.WORKING, false));
                        StatusColumnFilterDescriptor.DistinctFilter.AddDistinctValue(OrderStatesDisplayNameMap.GetDisplayValue(OrderStates.PARTIALLYFILLED, false));
                        StatusColumnFilterDescriptor.DistinctFilter.AddDistinctValue(OrderStatesDisplayNameMap.GetDisplayValue(OrderStates.PENDINGUPDATECANCEL, false));

                        StatusColumnFilterDescriptor.DistinctFilter.AddDistinctValue(OrderStatesDisplayNameMap.GetDisplayValue(OrderStates.PARENTSTP, false));
                        StatusColumnFilterDescriptor.DistinctFilter.AddDistinctValue(OrderStatesDisplayNameMap.GetDisplayValue(OrderStates.GROUPACTIVE, false));
                        StatusColumnFilterDescriptor.DistinctFilter.AddDistinctValue(OrderStatesDisplayNameMap.GetDisplayValue(OrderStates.CHILDPENDINGEXEC, false));
                        StatusColumnFilterDescriptor.DistinctFilter.AddDistinctValue(OrderStatesDisplayNameMap.GetDisplayValue(OrderStates.PARENTPOUO, false));
                    }
                    catch (Exception Ex) 
                    {
                        MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at OrdersViewHelper.ApplyFilter ", Ex); 
                    }
                    finally
                    {
                        // Resuming in finally keeps the descriptor from staying suspended when one
                        // of the adds throws.
                        StatusColumnFilterDescriptor.ResumeNotifications();
                    }
                    
                    // disable the filtering for READ ONLY client
                    StatusColumnFilterBehavior.IsFilterable = false;
                }
            }

            // All orders = customer & chequer orders.
            if (this.filterParam.BlotterViewType == BlotterViewTypes.Customers)
            {
                // In the Customers view, only orders with IsMaker set pass the filter.
                this.customersFilterDescriptor.FilteringExpression = order => ((Order)order).IsMaker == true;
            }
            else
            {
               // The always-true expression lets the descriptor stay in the grid without hiding
               // any rows.
               this.customersFilterDescriptor.FilteringExpression = order => true;
            }         
            
            // Add if does not exist
            if (!this.ordersView.ordersGridView.FilterDescriptors.Contains(this.customersFilterDescriptor) && 
                BrameVan.Portable.GlobalData.AppData.IsChiefDealerUser && BrameVan.Portable.GlobalData.AppData.IsBrokerOrganization)
            {
                // The descriptor is attached only for chief-dealer users of broker organizations.
                // For other users its expression is still updated but never applied.
                this.ordersView.ordersGridView.FilterDescriptors.Add(this.customersFilterDescriptor);
            }

            // Apply the organization view filter
            this.ApplyOrgViewFilter();
        }

        /// <summary>
        /// Updates column honders for the time zones.
        /// </summary>
        private void UpdateColumnHeaders()
        {
            // Returns without changes if the grid or its column collection is not available.
            if (this.ordersView.ordersGridView == null || this.ordersView.ordersGridView.Columns == null)
            {
                return;
            }

            foreach (var column in this.ordersView.ordersGridView.Columns)
            {
                if (column != null 
                    && !string.IsNullOrEmpty(column.UniqueName))
                {
                    // These four time columns take their header text from GetHeaderText, which is
                    // shown only through its calls here.
                    if (column.UniqueName == "columnSubmissionTime" 
                        || column.UniqueName == "columnLastModified" 
                        || column.UniqueName == "columnExpiry" 
                        || column.UniqueName == "columnStartTime")
                    {
                        column.Header = this.GetHeaderText(column as GridViewDataColumn);
                    }
                }
            }

            // The execution-time header is reached through the header cells found in the view's
            // visual tree. This also covers nested detail grids that are currently realised under
            // the view.
            foreach (var headerCell in this.ordersView.ChildrenOfType<GridViewHeaderCell>())
            {
                if (headerCell.Column != null 
                    && headerCell.Column.UniqueName == "columnExecutionTime")
                {
                    headerCell.Column.Header = this.GetHeaderText(headerCell.Column as GridViewDataColumn); 
                }
            }
        }

        /// <summary>
        /// Updates the column headers with regards to the cell details.
        /// </summary>
        /// <param name="EventArgsObj">Event args instance</param>
        private void UpdateColumnHeaders(GridViewRowDetailsEventArgs EventArgsObj)
        {
            // Does nothing when no event args or details element are supplied.
            if (EventArgsObj == null || EventArgsObj.DetailsElement == null)
            {
                return;
            }

            // Only details elements that are RadGridView instances are handled; any other content
            // is skipped.
            RadGridView innerGrid = EventArgsObj.DetailsElement as RadGridView;

            if (innerGrid == null)
            {
                return;
            }

            foreach (var column in innerGrid.Columns)
            {
                if (column != null 
                    && !string.IsNullOrEmpty(column.UniqueName) 
                    && column.UniqueName == "columnExecutionTime")
                {
                    // Only the execution-time column of the nested grid is relabelled here.
                    column.Header = this.GetHeaderText(column as GridViewDataColumn);                        
                }
            }
        }

        /// <summary>
        /// Handles changing visibilty of column
        /// </summary>
        private void ChangeShowAmountColumnVisibiliy()
        {
            // Unlike RestoreLayout, which only hides columns, this sets both columns visible or
            // hidden from the same HideShowAmount option.
            bool IsVisible = !this.userOptions.ICCOptionsObj.OrderEntryOptionsObj.HideShowAmount;

            // Looks both columns up by unique name in the main grid's column collection.
            this.ordersView.ordersGridView.Columns["columnShowAmount"].IsVisible = IsVisible;
            this.ordersView.ordersGridView.Columns["columnHiddenDisplay"].IsVisible = IsVisible;
        }

        protected override List<string> GetNonSearchableColumnNames()
        {
            // The action-button columns are excluded from column search.
            return new List<string>() { "columnCancel", "columnFillAtMarket", "columnSuspendResume", "columnAmend" };
        }

        protected override string GetOrgViewFilterColumn()
        {
            // The organization view filter, applied at the end of ApplyFilter, works on the trader
            // column.
            return "columnTrader";
        }

        #endregion
    }

    #endregion
}
