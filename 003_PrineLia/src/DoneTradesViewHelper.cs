/*
 * Drives the done-trades blotter grid: it formats stored trades, hides columns the user's
 * permissions and organization type rule out, builds period and maker/taker filters, and prepares
 * print options. The helper wraps the DoneTradesView passed to its constructor and gives its grid
 * to the base class through the overridden hooks. ApplyFilter reuses two filter descriptor fields,
 * swapping their expressions on each call and adding each to the grid at most once. Ticket
 * printing asks for confirmation first. Ticket data is gathered and the printer dialog opened only
 * after the user accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using Telerik.Windows.Documents.Spreadsheet.Model;
using System.Collections;

using PrineLia.UI;
using BrameVan.Common.Utils;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;

namespace PrineLia
{
    /// <summary>
    /// Class for DoneTradesView
    /// </summary>
    class DoneTradesViewHelper : MonitoringChildViewHelperBase
    {
        #region private members
        /// <summary>
        /// Name handed back by GetCSVFileName.
        /// </summary>
        const string CSV_FILENAME = "Trades";
        /// <summary>
        /// Holds the constructor's control cast to DoneTradesView. If that cast fails it is null,
        /// and every grid access in this helper would then throw.
        /// </summary>
        DoneTradesView doneTradesView;
        /// <summary>
        /// Kept as fields so ApplyFilter can replace the expression in place and check the grid's
        /// FilterDescriptors for this same instance, rather than adding a new descriptor on every
        /// call.
        /// </summary>
        private FilterDescriptor<Trade> periodFilterDescriptor = new FilterDescriptor<Trade>();
        private FilterDescriptor<Trade> customersFilterDescriptor = new FilterDescriptor<Trade>();
        #endregion

        #region constructor

        /// <summary>
        /// constructor for the helper
        /// </summary>
        /// <param name="UserControlObj">user control for the blotter</param>
        public DoneTradesViewHelper(UserControl UserControlObj) : base(UserControlObj)
        {
            // The `as` cast gives null instead of throwing when another control type is passed.
            doneTradesView = (UserControlObj as DoneTradesView);
        }

        #endregion


        #region public methods

        /// <summary>
        /// Applies formatting to the trade rows and updates the column headers
        /// </summary>
        public override void ApplySettings()
        {
            // Walks the shared trade repository by index and skips null entries, so every stored
            // trade is reformatted, not just the rows the grid shows.
            for (int i = 0; i < BlottersDataStrore.Instance.TradesRepository.Count; i++)
            {
                Trade row = BlottersDataStrore.Instance.TradesRepository[i];
                if (row != null)
                {
                    row.ApplyFormatting();
                }
            }

            // The ExecutionTime header is recomputed after formatting so it picks up the current
            // settings.
            UpdateColumnHeaders();
        }

        /// <summary>
        /// post login operation
        /// </summary>
        public override void InitializePostLogin()
        {
            // Headers are set before the base post-login work runs.
            UpdateColumnHeaders();
            base.InitializePostLogin();
        }

        /// <summary>
        /// Reloads the view
        /// </summary>
        public override void ReloadView()
        {
            // Rebind makes the grid read its items again from the current source.
            doneTradesView.doneTradesGridView.Rebind();
        }

        /// <summary>
        /// Gets the layout details of this view
        /// </summary>
        public override object GetLayoutDetails()
        {
            // Only the column set is saved for this view.
            return new DoneTradesViewLayout()
            {
                Columns = GetColumnsForPersistence()
            };
        }

        /// <summary>
        /// gets blotter print options
        /// </summary>
        public override BlotterPrintOptions GetBlotterPrintOptions()
        {
            BlotterPrintOptions printOptions = base.GetBlotterPrintOptions();

            ThemableColor blackForeColor = new ThemableColor(Colors.Black);

            // The title date comes from the base print options and is formatted with the shared
            // formatter.
            printOptions.Title = "Done Trades for " + FormatterBase.Instance.GetFormattedDate(printOptions.DateTime);
            // Column formats are built from the live grid together with the embedded report
            // definition resource named here.
            printOptions.Columns = BlotterPrintOptions.GetColumnsFormat(doneTradesView.doneTradesGridView, typeof(Trade), "PrineLia.User_Interface.Blotters.DoneTrades.DoneTradesReportDefinition.xml", null);
            printOptions.RowItems = GetGridViewDataToPrint();

            // The formatter is keyed by the visible header text of the column whose UniqueName is
            // "columnBuySell". The lambda gives an exact, case-sensitive "BUY" the buy colour and
            // "SELL" the sell colour. Null or any other value keeps the default colour.
            printOptions.ApplyCellDataFormat = new Dictionary<string, Action<object, object, CellSelection>>{
                                                        { doneTradesView.doneTradesGridView.Columns["columnBuySell"].Header.ToString(),
                                                            new Action<object, object ,CellSelection>((DataContext,Value, CellSelection) => {
                                                                if (Value != null)
                                                                {
                                                                    if (Value.ToString().Equals("BUY"))
                                                                    {
                                                                        CellSelection.SetForeColor(printOptions.BuyForeColor);
                                                                    }
                                                                    else if (Value.ToString().Equals("SELL"))
                                                                    {
                                                                        CellSelection.SetForeColor(printOptions.SellForeColor);
                                                                    }
                                                                }
                                                            })
                                                        }
                                                    };
            return printOptions;
        }

        /// <summary>
        /// Get filtered columns.
        /// </summary>
        protected override List<string> GetFilteredColumns()
        {
            // Each permission check adds its columns independently, so a user lacking several
            // permissions gets all of them hidden. An empty list leaves every column untouched.
            List<string> columnsToRemove = new List<string>();

            if (!AppData.UserPermissionsObj.EnableRFS)
            {
                columnsToRemove.Add("columnSpotRate");
                columnsToRemove.Add("columnForwardPoints");
                columnsToRemove.Add("columnSwapPoints");
                columnsToRemove.Add("columnUSI");
            }
            if (!AppData.UserPermissionsObj.AllowLegalEntityTrading)
            {
                columnsToRemove.Add("columnAccount");
            }
            if (!AppData.UserPermissionsObj.ViewTradesForOrganization)
            {
                columnsToRemove.Add("columnTrader");
            }
            if (!AppData.IsBrokerOrganization)
            {
                columnsToRemove.Add("columnMarketSpotRate");
                columnsToRemove.Add("columnMarketRate");
                columnsToRemove.Add("columnMarketForwardPoints");
            }
            // The organization column is kept only for broker chief dealers or sales dealer chief
            // dealers.
            if (!IsBrokerChiefDealer && !IsSalesDealerChiefDealer)
            {
                columnsToRemove.Add("columnOrganization");
            }

            return columnsToRemove;
        }

        /// <summary>
        /// Restores the layout for this view
        /// </summary>
        public override void RestoreLayout(object LayoutDetails)
        {
            // Columns are only ever hidden here, never made visible again. The hiding happens
            // before the base restores the saved layout.
            List<string> columnsToRemove = GetFilteredColumns();
            foreach (var column in doneTradesView.doneTradesGridView.Columns)
            {
                if (column != null)
                {
                    string colName = column.UniqueName;

                    if (columnsToRemove.Contains(colName))
                    {
                        column.IsVisible = false;
                    }
                }

            }
            base.RestoreLayout(LayoutDetails);

            // Column search is set up last, after visibility and layout are settled.
            InitializeColumnsSearch();
        }

        #endregion

        #region override Methods

        /// <summary>
        ///  Load CSV filename
        /// </summary>
        protected override string GetCSVFileName()
        {
            return CSV_FILENAME;
        }

        /// <summary>
        /// Return radgrid view.
        /// </summary>
        protected override GridViewDataControl GetRadGridView()
        {
            return doneTradesView.doneTradesGridView;
        }

        /// <summary>
        /// apply blotter related filter.
        /// </summary>
        protected override void ApplyFilter()
        {
            #region period filters

            // Period strings are compared exactly. For an unknown value the expression is left as
            // it was, but the descriptor is still added below.
            if (filterParam.Period == "ONE_WEEK")
            {
                // The start date is worked out once into a local, so the expression compares
                // against a fixed date.
                DateTime filterStartDate = (AppData.TradeDate.Subtract(timeSpanOneWeek));
                periodFilterDescriptor.FilteringExpression = trade => trade.TradeDate >= filterStartDate;
                BrameVan.Portable.Utils.MessageLogger.Instance.LogMessage("Computed DoneTrades blotter filter: Trade Date >= " + filterStartDate.ToString("yyyy-MM-dd"));
            }
            else if (filterParam.Period == "TWO_DAYS")
            {
                // Subtracting one day covers today and yesterday. For example, a trade date of the
                // 10th gives a start of the 9th, so trades dated the 9th and 10th pass.
                DateTime filterStartDate = (AppData.TradeDate.Subtract(timeSpanOneDay));
                periodFilterDescriptor.FilteringExpression = trade => trade.TradeDate >= filterStartDate;
                BrameVan.Portable.Utils.MessageLogger.Instance.LogMessage("Computed DoneTrades blotter filter: Trade Date >= " + filterStartDate.ToString("yyyy-MM-dd"));
            }
            else if (filterParam.Period == "TODAY")
            {
                // TODAY and SESSION read AppData inside the lambda, so each evaluation uses the
                // current trade date or login time.
                periodFilterDescriptor.FilteringExpression = trade => trade.TradeDate >= AppData.TradeDate;
                BrameVan.Portable.Utils.MessageLogger.Instance.LogMessage("Computed DoneTrades blotter filter: Trade Date >= " + (AppData.TradeDate).ToString("yyyy-MM-dd"));
            }
            else if (filterParam.Period == "SESSION")
            {
                periodFilterDescriptor.FilteringExpression = trade => trade.ExecutionTime >= AppData.LoggedInTime;
                BrameVan.Portable.Utils.MessageLogger.Instance.LogMessage("Computed DoneTrades blotter filter: Trade Execution Time >= " + (AppData.LoggedInTime).ToString("yyyy-MM-dd HH:mm:ss:fff G\\MT"));
            }

            // The descriptor is added only once; later calls just replace its expression.
            if (!doneTradesView.doneTradesGridView.FilterDescriptors.Contains(periodFilterDescriptor))
            {
                doneTradesView.doneTradesGridView.FilterDescriptors.Add(periodFilterDescriptor);
                BrameVan.Portable.Utils.MessageLogger.Instance.LogMessage("Adding Filter to Done Trades blotter.");
            }
            
            #endregion

            // The Customers view keeps trades where this side was the maker. Every other view
            // keeps trades with a non-empty DisplayMakerTaker.
            if(filterParam.BlotterViewType == BlotterViewTypes.Customers)
            {
                customersFilterDescriptor.FilteringExpression = trade => trade.Maker == true; 
            }
            else
            {
                customersFilterDescriptor.FilteringExpression = trade => string.IsNullOrEmpty(trade.DisplayMakerTaker) == false;
            }

            // Only chief dealer users of broker organizations get this descriptor added. For
            // everyone else its expression is set but it never reaches the grid. Nothing here
            // removes it once added.
            if (!doneTradesView.doneTradesGridView.FilterDescriptors.Contains(customersFilterDescriptor) && AppData.IsChiefDealerUser && AppData.IsBrokerOrganization)
            {
                doneTradesView.doneTradesGridView.FilterDescriptors.Add(customersFilterDescriptor);
            }
            
            // The organization view filter runs last, using the column from
            // GetOrgViewFilterColumn.
            ApplyOrgViewFilter();
        }

        #endregion

        #region private method
        /// <summary>
        /// UpdateColumnHeaders() - Updates the header label of Trades blotter's ExecutionTime column.
        /// </summary>
        private void UpdateColumnHeaders()
        {
            // Returns quietly when the grid or its columns are not yet built.
            if (doneTradesView.doneTradesGridView == null || doneTradesView.doneTradesGridView.Columns == null)
            {
                return;
            }
            foreach (var column in doneTradesView.doneTradesGridView.Columns)
            {
                if (column != null && !string.IsNullOrEmpty(column.UniqueName))
                {
                    string colName = column.UniqueName;

                    if (colName == "columnExecutionTime")
                    {
                        // Only the ExecutionTime column is relabelled. The `as` cast passes null
                        // to GetHeaderText if that column is not a data column.
                        column.Header = GetHeaderText(column as GridViewDataColumn);
                    }
                }
            }
        }

        /// <summary>
        /// Gets organization filter column
        /// </summary>
        protected override string GetOrgViewFilterColumn()
        {
            // Organization view filtering works on the trader column.
            return "columnTrader";
        }

        /// <summary>
        /// Print TradeTickets
        /// </summary>
        public void PrintDoneTradeTickets()
        {
            GridViewDataControl radGridView = GetRadGridView();
            List<Trade> tradeObjects = new List<Trade>();
            IEnumerable<Trade> tradeTickets = null;
            string message = string.Empty;

            // Selected rows take priority; with no selection, all grid items are used. An empty
            // grid returns without showing any dialog.
            if (radGridView.SelectedItems != null && radGridView.SelectedItems.Count > 0)
            {
                message = MessageDisplayUtils.Instance.GetDisplayText("TRADE_TICKET_PRINT_CONFM_SELECTED");
                // ToList takes a snapshot now, so changes to the selection while the dialog is
                // open do not change what gets printed.
                tradeTickets = radGridView.SelectedItems.OfType<Trade>().ToList<Trade>();
            }
            else if (radGridView.Items != null && radGridView.Items.Count > 0)
            {
                message = MessageDisplayUtils.Instance.GetDisplayText("TRADE_TICKET_PRINT_CONFM_ALL");
                tradeTickets = radGridView.Items.OfType<Trade>().ToList<Trade>();
            }
            else return;

            // Confirmation dialog.
            FXIAlertWindow window = new FXIAlertWindow(MessageDisplayUtils.Instance.GetDisplayText("TRADE_TICKET_PRINT"), message, AlertImages.Information);
            window.Height = 120;
            window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            window.Closed += (sender, e) => {
                // Anything other than an explicit true result, such as No or closing the window,
                // cancels printing.
                if (e.DialogResult != true)
                {
                    return;
                }
                foreach(var trade in tradeTickets)
                {
                    // Ticket objects are built only after the user confirms, through the view's
                    // GetTradeObjectForTradeTicket.
                    Trade tradeObject = doneTradesView.GetTradeObjectForTradeTicket(trade);
                    tradeObjects.Add(tradeObject);
                }

                System.Windows.Controls.PrintDialog PrintDialog = new System.Windows.Controls.PrintDialog();			
                // The printer dialog is used only to pick a queue; printing itself goes through
                // HtmlTradeTicketPrinter.
                if (PrintDialog.ShowDialog() == true)
                {
                    string printerName = PrintDialog.PrintQueue.Name;
                    // The server is found by removing "\name" from the queue's full name. For
                    // example, "\\srv\Printer1" with the name "Printer1" gives "\\srv". If the
                    // full name equals the name, nothing is removed and the server string equals
                    // the printer name.
                    string printerServer = PrintDialog.PrintQueue.FullName.Replace("\\" + PrintDialog.PrintQueue.Name, string.Empty);

                    PrintJobs document = new PrintJobs();
                    document.PrintServer = printerServer;
                    document.Printer = printerName;
                    document.TradeTickets = tradeObjects;

                    HtmlTradeTicketPrinter.Instance().PrintWPFDoneTradeTickets(document);
                }
            };

            // The Closed handler above is attached before the window is shown with Yes and No
            // buttons.
            window.ShowValidationError(null, ValidationErrorWindowButtons.Yes, ValidationErrorWindowButtons.No);
        }
        #endregion
    }
}
