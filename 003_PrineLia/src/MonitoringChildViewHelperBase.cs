/*
 * Provides the shared behaviour behind a monitoring blotter view built on a Telerik grid, which
 * each subclass supplies through GetRadGridView along with its CSV file name, org filter column
 * and layout object. It exports grid rows to a CSV file picked in a save dialog and then offers to
 * open that file in Excel. It saves and restores column order, width and visibility, adds a
 * free-text search filter and an organization-view column filter, and sorts the values in the
 * grid's distinct-value filter lists. It also turns BlotterPrintOptions into a spreadsheet
 * workbook for printing. InitializePostLogin, InitializeColumnsSearch and UpdateDataFilters set
 * the state (options, search descriptor, filterParam) that the later calls rely on.
 */
namespace PrineLia
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Controls;
    using System.Windows.Media;
    using PrineLia.UI;
    using PrineLia.Utils;
    using BrameVan.Common.RefData;
    using BrameVan.Portable.GlobalData;
    using BrameVan.Portable.Utils;
    using Microsoft.Win32;
    using Telerik.Windows.Controls;
    using GridViewColumn = Telerik.Windows.Controls.GridViewColumn;
    using WindowClosedEventArgs = Telerik.Windows.Controls.WindowClosedEventArgs;
    using Telerik.Windows.Controls.GridView;
    using Telerik.Windows.Controls.GridView.Export;
    using Telerik.Windows.Data;
    using Telerik.Windows.Documents.Spreadsheet.Model;

    public abstract class MonitoringChildViewHelperBase
    {
        private object updateLock = new object();
        protected object messagesQueueLock = new object();
        /// <summary>
        /// The view passed to the constructor; nothing in this class reads it, so it is kept for
        /// derived classes.
        /// </summary>
        protected UserControl childView;
        /// <summary>
        /// Set by UpdateDataFilters; ApplyOrgViewFilter reads its BlotterViewType, so
        /// UpdateDataFilters must run before that method.
        /// </summary>
        protected FilterParam filterParam;
        /// <summary>
        /// Created once by InitializeColumnsSearch and added to the grid's filter descriptors;
        /// while it is null, ApplyFilter(string) does nothing.
        /// </summary>
        private CustomFilterDescriptor customFilterDescriptor;

        /// <summary>
        /// Caches each column's first-seen header text by UniqueName, so GetHeaderText always adds
        /// the time-zone suffix to the plain header and never to a header that already has one.
        /// </summary>
        private Dictionary<string, string> colummsWithTimeZoneDisplayDictionary = new Dictionary<string, string>();

        protected TimeSpan timeSpanOneWeek = new TimeSpan(6, 0, 0, 0);
        protected TimeSpan timeSpanOneDay = new TimeSpan(1, 0, 0, 0);

        /// <summary>
        /// Lower bound for the total printed column width; ProcessPrintBlotter spreads any
        /// shortfall evenly across the columns.
        /// </summary>
        private double MIN_WIDTH = 550;

        public MonitoringChildViewHelperBase(UserControl View)
        {
            this.childView = View;
        }

        /// <summary>
        /// Exports to CSV.
        /// </summary>
        public void ExportToCSV()
        {
            // Every step is inside this try block, so a failure in the dialog, the CSV write or
            // the alert is only logged and never reaches the caller.
            try
            {
                SaveFileDialog fileDlg = new SaveFileDialog();
                fileDlg.FilterIndex = 1;
                fileDlg.DefaultExt = ".csv";
                fileDlg.Filter = "csv files (*.csv)|*.csv|All files (*.*)|*.*";
                fileDlg.AddExtension = true;
                // The dialog starts in the user's documents folder; RestoreDirectory puts the
                // process's current directory back after the dialog closes.
                fileDlg.InitialDirectory = Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                fileDlg.ValidateNames = true;
                fileDlg.RestoreDirectory = true;
                fileDlg.Title = "Save File";
                String dateTime;
                string reportName = GetCSVFileName();
                // The current UTC time is formatted with a pattern and then re-read by
                // Formatter.FormatDateTime using the same pattern, which produces the "dd-MMM-yy"
                // date part of the file name.
                dateTime = Formatter.FormatDateTime(CommonUtils.GetCurrentDateTimeInUtc().ToString("yyyy-MM-dd HH:mm:ss:fff G\\MT"), "yyyy-MM-dd HH:mm:ss:fff G\\MT", "dd-MMM-yy");
                // Appends the time of day with its colons removed, so 14:05:09 gives "_140509" and
                // the default name reads "<report>-<date>_140509".
                dateTime = dateTime + "_" + Formatter.FormatDateTime(CommonUtils.GetCurrentDateTimeInUtc().ToString("yyyy-MM-dd HH:mm:ss:fff G\\MT"), "yyyy-MM-dd HH:mm:ss:fff G\\MT", "HH:mm:ss").Replace(":",string.Empty);
                reportName += "-" + dateTime;
                fileDlg.FileName = reportName;

                // ShowDialog returns a nullable bool, and the file is written only when it is
                // true, meaning the user confirmed a file name.
                Nullable<bool> result = fileDlg.ShowDialog();

                // Process save file dialog box results
                if (result == true && result != null)
                {
                    // OpenFile creates or overwrites the chosen file, and the using block closes
                    // it before the open-in-Excel prompt, so the data is fully written before
                    // Excel can open it.
                    using (Stream s = fileDlg.OpenFile())
                    {
                        WriteCSVData(s);
                    }

                    //Validation message display logic to display excel open options.
                    string message = MessageDisplayUtils.Instance.GetDisplayText("ID_OPEN_DOWNLOADEDFILE");
                    string headerText = MessageDisplayUtils.Instance.GetDisplayText("ID_PRODUCT_TITLE");
                    // The Closed handler opens the saved file in Excel only when the alert closes
                    // with a true DialogResult, which is the Yes button; No or dismissing it
                    // leaves the file unopened.
                    FXIAlertWindow validationErrorWindow = new FXIAlertWindow(headerText, message, AlertImages.Question);
                    validationErrorWindow.Height = 120;
                    validationErrorWindow.Owner = Application.Current.MainWindow;
                    validationErrorWindow.IsTopmost = true;
                    validationErrorWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                    validationErrorWindow.Closed += (object sender, WindowClosedEventArgs e) =>
                                {
                                    if (e.DialogResult != null && e.DialogResult == true)
                                    {
                                        ProcessLauncher.OpenExcel(fileDlg.FileName);
                                    }
                                };
                    validationErrorWindow.ShowValidationError(null, ValidationErrorWindowButtons.No, ValidationErrorWindowButtons.Yes);
                }
            }
            catch (Exception excepObj)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at MonitoringChildViewHelperBase.ExportToCSV ", excepObj);
            }
        }

        public virtual BlotterPrintOptions GetBlotterPrintOptions()
        {
            ThemableColor CellBorderThemableColor = new ThemableColor(Colors.Black); 

            CellBorders cellBorders = new CellBorders()
            {
                Bottom = new CellBorder(CellBorderStyle.Thin, CellBorderThemableColor),
                Top = new CellBorder(CellBorderStyle.Thin, CellBorderThemableColor),
                Left = new CellBorder(CellBorderStyle.Thin, CellBorderThemableColor),
                Right = new CellBorder(CellBorderStyle.Thin, CellBorderThemableColor)
            };

            BlotterPrintOptions BlotterPrintOptionsObj = new BlotterPrintOptions()
            {
                Organization = UserInfo.OrganizationDisplayName,
                User = UserInfo.UserName,
                OCXVersion = ApplicationInfo.ApplicatiionVersion,
                AppLogoImageFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory + "Resources/AppLogo.png"),
                CopyRightInformation = ApplicationInfo.CopyrightText,
                CommonHeaderStyle = new CellSelectionStyle()
                {
                    CellBorders = cellBorders,
                    VerticalAlignment = RadVerticalAlignment.Center,
                    IsBold = true,
                    FontSize = 12
                },
                CommonCellStyle = new CellSelectionStyle()
                {
                    CellBorders = cellBorders,
                    VerticalAlignment = RadVerticalAlignment.Center,
                    FontSize = 12
                }
            };

            // If AppData.OptionsObj is not an Options instance, options is null and the next line
            // throws; the method does not catch this.
            Options options = AppData.OptionsObj as Options;
            if (options.FXIOptionsObj.ApplicationTimeZone == ApplicationTimeZones.UTC)
            {
                BlotterPrintOptionsObj.DateTime = CommonUtils.GetCurrentDateTimeInUtc();
                TimeZone localZone = TimeZone.CurrentTimeZone;
                // The label describes the local machine's offset, while DateTime holds UTC. An
                // offset of 5:30 gives "UTC + 05:30:00". An offset of -5:00 gives "UTC-05:00:00",
                // because TimeSpan prints its own minus sign. A zero offset gives "UTC00:00:00".
                TimeSpan UtcOffset = localZone.GetUtcOffset(BlotterPrintOptionsObj.DateTime.ToLocalTime());
                string UtcOffsetString = "UTC";
                if (UtcOffset.Hours > 0)
                {
                    UtcOffsetString += " + ";
                }
                BlotterPrintOptionsObj.TimeZone = UtcOffsetString + UtcOffset + "";
            }
            else if (options.FXIOptionsObj.ApplicationTimeZone == ApplicationTimeZones.Local)
            {
                BlotterPrintOptionsObj.DateTime = CommonUtils.GetCurrentDateTime();
                BlotterPrintOptionsObj.TimeZone = "Local System Time";
            }
            return BlotterPrintOptionsObj;
        }

        public Options userOptions { get; set; }

        public abstract void ApplySettings();

        /// <summary>
        /// Stores the new filter parameters and then calls the virtual ApplyFilter(), which is
        /// empty here, so the filtering itself comes from the subclass.
        /// </summary>
        public virtual void UpdateDataFilters(FilterParam FilterParamObj)
        {
            this.filterParam = FilterParamObj;
            this.ApplyFilter();
        }

        public virtual void ReloadView()
        {

        }

        /// <summary>
        /// Returns the selected rows for printing when at least one row is selected, and otherwise
        /// every item in the grid.
        /// </summary>
        protected virtual IList GetGridViewDataToPrint()
        {
            IList BlotterDataToPrint = null;
            GridViewDataControl gridData = this.GetRadGridView();
            if (gridData.SelectedItems.Count > 0)
                BlotterDataToPrint = gridData.SelectedItems as ObservableCollection<object>;
            else
                BlotterDataToPrint = gridData.Items as IList;
            return BlotterDataToPrint;
        }


        internal delegate void BatchDataUpdateDelegate(List<Object> MessagesList);

        #region Layout persistence related functions

        /// <summary>
        /// Gets the column details for persistence.
        /// </summary>
        /// <returns>List of column details</returns>
        protected List<ColumnDetails> GetColumnsForPersistence()
        {
            // Records each column's UniqueName, display index, width (cut to an int) and
            // visibility. Columns without a UniqueName are skipped. If an exception occurs, the
            // columns collected before it are still returned.
            List<ColumnDetails> columnList = new List<ColumnDetails>();
            try
            {
                GridViewDataControl grid = this.GetRadGridView();

                if (grid != null)
                {
                    foreach (GridViewColumn gridColumn in grid.Columns)
                    {
                        if (gridColumn != null && !string.IsNullOrEmpty(gridColumn.UniqueName))
                        {
                            ColumnDetails colDetails = new ColumnDetails();
                            colDetails.Name = gridColumn.UniqueName;
                            colDetails.DisplayIndex = gridColumn.DisplayIndex;
                            colDetails.Width = (int)gridColumn.Width.Value;
                            colDetails.IsVisible = gridColumn.IsVisible;
                            if (AppData.IsAutomationEnabled)
                            {
                                // In automation mode the saved width is 0, which RestoreLayout
                                // treats as "keep the current width".
                                colDetails.Width = 0;
                            }
                            columnList.Add(colDetails);
                        }
                    }
                }
            }
            catch (Exception excepObj)
            {
                BrameVan.Portable.Utils.MessageLogger.Instance.LogException(BrameVan.Portable.Utils.MessageLogTypes.ERROR, "Exception at MonitoringChildViewHelperBase.GetLayoutDetails ", excepObj);
            }
            return columnList;
        }

        /// <summary>
        /// RestoreLayout only accepts the BlotterDetails type, so this method's result must be a
        /// BlotterDetails for a layout to round-trip.
        /// </summary>
        public abstract object GetLayoutDetails();

        public virtual void RestoreLayout(object LayoutDetails)
        {
            // Does nothing unless it receives a BlotterDetails with at least one column, and does
            // nothing if the grid is null.
            BlotterDetails persistedData = LayoutDetails as BlotterDetails;
            if (persistedData == null || persistedData.Columns == null || persistedData.Columns.Count == 0)
                return;

            GridViewDataControl grid = this.GetRadGridView();

            if (grid == null)
                return;
            try
            {
                // Keys the entries by DisplayIndex. Entries with a negative index are dropped, and
                // if two entries share an index the later one wins, so only one of them is
                // restored.
                Dictionary<int, ColumnDetails> displayOrderDictionary = new Dictionary<int, ColumnDetails>();
                foreach (ColumnDetails colDetails in persistedData.Columns)
                {
                    if (colDetails.DisplayIndex >= 0)
                        displayOrderDictionary[colDetails.DisplayIndex] = colDetails;
                }

                // Grid columns are looked up by their Name property; a persisted entry whose Name
                // matches no grid column Name is skipped.
                Dictionary<string, GridViewColumn> gridColDictionary = new Dictionary<string, GridViewColumn>();
                foreach (GridViewColumn gridColumn in grid.Columns)
                {
                    if (gridColumn != null && !string.IsNullOrEmpty(gridColumn.Name))
                    {

                        gridColDictionary[gridColumn.Name] = gridColumn;
                    }
                }
                foreach (KeyValuePair<int, ColumnDetails> kvPair in displayOrderDictionary)
                {
                    if (gridColDictionary.ContainsKey(kvPair.Value.Name))
                    {
                        GridViewColumn gridCol = gridColDictionary[kvPair.Value.Name];
                        gridCol.DisplayIndex = kvPair.Value.DisplayIndex;
                        var width = (double)kvPair.Value.Width;
                        // A stored width of 0 keeps the column's current width instead of
                        // shrinking it to nothing.
                        if (width != 0)
                        {
                            gridCol.Width = new GridViewLength(kvPair.Value.Width);
                        }
                        // Visibility is applied only to columns that are currently visible, so
                        // restoring can hide a column but can never show a hidden one.
                        if (kvPair.Value.IsVisible != null && gridCol.IsVisible == true)
                        {
                            gridCol.IsVisible = kvPair.Value.IsVisible.Value;
                        }
                    }
                }

                // Renumbers the display indices as 0..n-1 in their current order, closing gaps and
                // resolving duplicates, so restored indices 0, 2, 5 become 0, 1, 2. OrderBy sorts
                // every column before yielding the first one, so changing DisplayIndex inside the
                // loop does not change the order being walked.
                var gridViewColumns = grid.Columns.OfType<GridViewColumn>().OrderBy(col => col.DisplayIndex);
                if (gridViewColumns != null)
                {
                    int displayIndex = 0;
                    foreach (var col in gridViewColumns)
                    {
                        if (col != null)
                        {
                            col.DisplayIndex = displayIndex++;

                            if (AppData.IsAutomationEnabled)
                            {
                                // In automation mode every column is set to a width of 15 after
                                // renumbering.
                                col.Width = new GridViewLength(15);
                            }
                        }
                    }
                }
            }
            catch (Exception excepObj)
            {
                BrameVan.Portable.Utils.MessageLogger.Instance.LogException(BrameVan.Portable.Utils.MessageLogTypes.ERROR, "Exception at MonitoringChildViewHelperBase.RestoreLayout ", excepObj);
            }
        }

        #endregion

        #region view state related

        /// <summary>
        /// Caches the user options and then hooks the distinct-values handler. Removing the handler
        /// before adding it means repeated calls leave exactly one subscription. The grid must not
        /// be null here.
        /// </summary>
        public virtual void InitializePostLogin()
        {
            this.userOptions = AppData.OptionsObj as Options;
            GridViewDataControl grid = this.GetRadGridView();
            grid.DistinctValuesLoading -= this.OnDistinctValuesLoading;
            grid.DistinctValuesLoading += this.OnDistinctValuesLoading;
        }

        #endregion

        #region search Columns

        /// <summary>
        /// The search descriptor is created and added only once; its property list is computed at
        /// that moment from the columns visible then.
        /// </summary>
        protected void InitializeColumnsSearch()
        {
            if (this.customFilterDescriptor == null)
            {
                GridViewDataControl dataControl = this.GetRadGridView();
                this.customFilterDescriptor = new CustomFilterDescriptor(this.GetSearchProperties());
                dataControl.FilterDescriptors.Add(this.customFilterDescriptor);
            }
        }

        /// <summary>
        /// Sets the search text on the descriptor; before InitializeColumnsSearch has run, this
        /// call has no effect.
        /// </summary>
        public void ApplyFilter(string SearchText)
        {
            if (this.customFilterDescriptor == null)
                return;
            this.customFilterDescriptor.FilterValue = SearchText;
        }

        /// <summary>
        /// Collects the binding path of each visible data column that is not excluded by UniqueName
        /// and that has a DataMemberBinding. The subclass's extra properties are added at the end,
        /// and duplicates are not removed.
        /// </summary>
        private List<string> GetSearchProperties()
        {
            GridViewDataControl dataControl = this.GetRadGridView();
            IEnumerable<GridViewColumn> itemsReference = dataControl.Columns.OfType<GridViewColumn>();

            List<string> nonSearchableColumnsList =  this.GetNonSearchableColumnNames();
            List<string> properties = new List<string>();

            foreach (var col in itemsReference)
            {
                if (!col.IsVisible)
                    continue;

                if (nonSearchableColumnsList != null)
                {
                    if (nonSearchableColumnsList.Contains(col.UniqueName))
                        continue;
                }
                GridViewDataColumn dataCol = col as GridViewDataColumn;
                if (dataCol != null && !string.IsNullOrEmpty(dataCol.UniqueName) && dataCol.DataMemberBinding != null)
                {
                    properties.Add(dataCol.DataMemberBinding.Path.Path);
                }
            }
            List<string> additionalSearchProperties = this.GetAdditionalSearchProperties();
            if (additionalSearchProperties != null && additionalSearchProperties.Count > 0)
            {
                properties.AddRange(additionalSearchProperties);
            }
            return properties;
        }

        /// <summary>
        /// A null return means no column is excluded from the search.
        /// </summary>
        protected virtual List<string> GetNonSearchableColumnNames()
        {
            return null;
        }

        /// <summary>
        /// A null or empty return adds no extra search properties.
        /// </summary>
        protected virtual List<string> GetAdditionalSearchProperties()
        {
            return null;
        }

        #endregion
        #region Org chief dealer methods

        /// <summary>
        /// Applies the organization view filter.
        /// </summary>
        protected void ApplyOrgViewFilter()
        {
            // A null or empty column name skips the org filter. A name with no matching column is
            // logged and the method returns without changing any filter.
            string columnName = GetOrgViewFilterColumn();
            if (!string.IsNullOrEmpty(columnName))
            {
                // apply view filters
                GridViewDataControl dataControl = this.GetRadGridView();
                GridViewColumn filterColumn = null;
                foreach(GridViewColumn col in dataControl.Columns)
                {
                    if (col.UniqueName == columnName)
                    {
                        filterColumn = col;
                        break;
                    }
                }
                if (filterColumn == null)
                {
                    MessageLogger.Instance.LogMessage("Blotter View Filter Failed. Reason: Column not found with name: " + columnName);
                    return;
                }


                ((ISuspendNotifications)filterColumn.ColumnFilterDescriptor).SuspendNotifications();
                // The distinct filter is cleared and rebuilt while notifications are suspended,
                // and ResumeNotifications below applies the result as one change.
                filterColumn.ColumnFilterDescriptor.DistinctFilter.Clear();
                // The Trader view limits the column to the current user's name. Every other view
                // type leaves the filter empty, so all rows show.
                if (filterParam.BlotterViewType == BlotterViewTypes.Trader)
                {
                    filterColumn.ColumnFilterDescriptor.DistinctFilter.AddDistinctValue(UserInfo.UserName);
                }
                // reset the Is filterable property with user permissions
                filterColumn.IsFilterable = filterParam.BlotterViewType == BlotterViewTypes.Trader ? false : true;
                // commit the filters created.
                ((ISuspendNotifications)filterColumn.ColumnFilterDescriptor).ResumeNotifications();
            }
        }
        /// <summary>
        /// The UniqueName of the column filtered by the organization view; returning null or empty
        /// turns that filter off.
        /// </summary>
        protected abstract string GetOrgViewFilterColumn();

        #endregion


        /// <summary>
        /// Opens a modal column-configuration window for the grid, passing the column names from
        /// GetFilteredColumns, which is an empty list unless a subclass overrides it.
        /// </summary>
        public virtual void ConfigureGridColumns()
        {
            ConfigureConlumnsWindow configureColumnsWindowObj = new ConfigureConlumnsWindow(GetRadGridView(), GetFilteredColumns());
            configureColumnsWindowObj.ShowDialog();
        }


        /// <summary>
        /// For "columnBaseAmount", the distinct values are sorted as decimals, so 9 comes before
        /// 10, which a text sort would reverse. The list is reversed when the column is sorted
        /// descending and shown with 2 decimals. If any value is not a decimal, the cast throws and
        /// is logged, and the unsorted values from the first assignment stay in place. For other
        /// columns, only string values are kept, sorted ascending or descending to match the
        /// column's sort.
        /// </summary>
        private void OnDistinctValuesLoading(object sender, Telerik.Windows.Controls.GridView.GridViewDistinctValuesLoadingEventArgs e)
        {
            GridViewDataControl dataControl = sender as GridViewDataControl;
            if (e.Column.UniqueName == "columnBaseAmount")
            {
                e.ItemsSource = dataControl.GetDistinctValues(e.Column, true);
                try
                {
                    List<decimal> sortedList = new List<decimal>();
                    foreach (decimal item in e.ItemsSource)
                    {
                        sortedList.Add(item);
                    }
                    sortedList.Sort();
                    if (e.Column.SortingState == SortingState.Descending)
                        sortedList.Reverse();
                    List<String> formattedList = new List<String>();
                    foreach (var item in sortedList)
                    {
                        formattedList.Add(FormatterBase.Instance.GetFormattedValue(item, 2));
                    }
                    e.ItemsSource = formattedList;
                }
                catch (Exception e1)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at MonitoringChildViewHelper.OnDistinctValuesLoading", e1);
                }
            }
            else
            {
                if (e.Column.SortingState == SortingState.Descending)
                {
                    e.ItemsSource = from x in dataControl.GetDistinctValues(e.Column, true).OfType<String>()
                                    orderby x descending
                                    select x;
                    return;
                }
                e.ItemsSource = from x in dataControl.GetDistinctValues(e.Column, true).OfType<String>()
                                orderby x
                                select x;
            }
        }

        /// <summary>
        /// Exports CSV with column headers and no footers. Only the selected items are written when
        /// the selection is non-empty; otherwise exportOptions.Items is left unset for the whole
        /// grid export.
        /// </summary>
        protected virtual void WriteCSVData(Stream StreamToWrite)
        {
            GridViewDataControl dataControl = this.GetRadGridView();
            GridViewExportOptions exportOptions = new GridViewExportOptions();
            exportOptions.ShowColumnFooters = false;
            exportOptions.ShowGroupFooters = false;
            exportOptions.ShowColumnHeaders = true;
            exportOptions.Format = ExportFormat.Csv;
            ObservableCollection<Object> options = GetSelectedItemsForCSVExport();
            if (options != null && options.Count > 0)
            {
                exportOptions.Items = options;
            }
            dataControl.Export(StreamToWrite, exportOptions);

        }
        protected virtual ObservableCollection<Object> GetSelectedItemsForCSVExport()
        {
            GridViewDataControl dataControl = this.GetRadGridView();
            return dataControl.SelectedItems;
        }

        /// <summary>
        /// Returns an empty string for a null column and the raw header when no options are loaded.
        /// Otherwise it adds " (UTC)" or " (Local)" to the cached original header, so "Trade Time"
        /// gives "Trade Time (UTC)" on every call, even if the column header has since changed. Any
        /// setting other than UTC gets " (Local)".
        /// </summary>
        public string GetHeaderText(GridViewDataColumn GridViewDataColumnObj)
        {
            string headerText = string.Empty;
            if (GridViewDataColumnObj == null)
                return headerText;
            Options options = AppData.OptionsObj as Options;
            if (options == null)
                return GridViewDataColumnObj.Header as string;
            string columnName = string.Empty;
            columnName = GridViewDataColumnObj.UniqueName;
            if (!colummsWithTimeZoneDisplayDictionary.ContainsKey(columnName))
            {
                // Only the first header seen for a UniqueName is kept. A header that is not a
                // string is cached as null, and the result is then just the suffix.
                colummsWithTimeZoneDisplayDictionary[columnName] = GridViewDataColumnObj.Header as string;
            }
            headerText = colummsWithTimeZoneDisplayDictionary[columnName];
            if (options.FXIOptionsObj.ApplicationTimeZone == ApplicationTimeZones.UTC)
                headerText += " (UTC)";
            else
                headerText += " (Local)";
            return headerText;
        }

        #region AWC Filters

        /// <summary>
        /// Called by UpdateDataFilters after filterParam is stored; the base version does nothing.
        /// </summary>
        protected virtual void ApplyFilter()
        {
        }

        protected virtual List<string> GetFilteredColumns()
        {
            return new List<string>();
        }

        #endregion


        #region Permissions

        /// <summary>
        /// True only when the user may view trades for the whole organization and that organization
        /// is a broker.
        /// </summary>
        protected bool IsBrokerChiefDealer
        {
            get { return AppData.UserPermissionsObj.ViewTradesForOrganization && AppData.IsBrokerOrganization; }
        }

        /// <summary>
        /// True only when the user may view organization-wide trades and is also allowed
        /// sales-dealer trading.
        /// </summary>
        protected bool IsSalesDealerChiefDealer
        {
            get { return AppData.UserPermissionsObj.ViewTradesForOrganization && AppData.UserPermissionsObj.AllowSalesDealerTrading; }
        }

        #endregion

        #region automation

        protected abstract string GetCSVFileName();
        /// <summary>
        /// Most methods here call this without a null check; only GetColumnsForPersistence and
        /// RestoreLayout handle a null grid.
        /// </summary>
        protected abstract GridViewDataControl GetRadGridView();

        #endregion

        #region Print Spreadsheet configuration

        public Workbook ProcessPrintBlotter(BlotterPrintOptions BlotterPrintOptions)
        {
            BlotterPrintOptions PrintBlotterOptionsObj = BlotterPrintOptions as BlotterPrintOptions;
            Workbook workbook = new Workbook();
            Worksheet worksheet = workbook.Worksheets.Add();
            // Undo history is turned off so the many cell edits below are not recorded.
            workbook.History.IsEnabled = false;
            int HeaderRowIndex = 7;
            int DataRowIndex = HeaderRowIndex + 1;
            // Columns must not be null, because it is counted here before the null checks below.
            int colCount = PrintBlotterOptionsObj.Columns.Count;
            int maxColumnIndex = colCount - 1;
            #region Set Cell Styles
            if (PrintBlotterOptionsObj.Columns != null && PrintBlotterOptionsObj.Columns.Count > 0)
            {
                for (int colIndex = 0; colIndex < colCount; colIndex++)
                {
                    BlotterPrintOptions.ColumnFormat column = PrintBlotterOptionsObj.Columns[colIndex];
                    CellSelection headerCellSelection = workbook.ActiveWorksheet.Cells[HeaderRowIndex, colIndex];
                    if (column.IsHeaderWrapped != null)
                    {
                        headerCellSelection.SetIsWrapped((bool)column.IsHeaderWrapped);
                    }
                    if (column.HeaderAlignment != null)
                    {
                        headerCellSelection.SetHorizontalAlignment((RadHorizontalAlignment)column.HeaderAlignment);
                    }
                    // The data range runs from row 8 over one row per item, so 3 items cover rows
                    // 8 to 10 of this column.
                    int lastRowIndex = DataRowIndex + PrintBlotterOptionsObj.RowItems.Count - 1;
                    CellSelection dataCellSelection = workbook.ActiveWorksheet.Cells[DataRowIndex, colIndex, lastRowIndex, colIndex];
                    if (column.IsWrapped != null)
                    {
                        dataCellSelection.SetIsWrapped((bool)column.IsWrapped);
                    }
                    if (column.TextAlignment != null)
                    {
                        dataCellSelection.SetHorizontalAlignment((RadHorizontalAlignment)column.TextAlignment);
                    }
                }
            }

            #endregion
            //Add Header Row
            SpreadSheetUtility.AddHeaderRow(worksheet, HeaderRowIndex, 0, PrintBlotterOptionsObj);
            //Add Data Rows
            SpreadSheetUtility.AddDataRows(worksheet, DataRowIndex, 0, PrintBlotterOptionsObj);
            #region Set Cell Widths
            // A fixed Width always wins. Otherwise, a MinimumWidth is applied when the current
            // width is below it or the column has no data, and auto-fit is used if not. Columns
            // with neither setting are auto-fitted.
            if (PrintBlotterOptionsObj.Columns != null && PrintBlotterOptionsObj.Columns.Count > 0)
            {
                double totalCoulumnWidth = 0;
                for (int colIndex = 0; colIndex < colCount; colIndex++)
                {
                    BlotterPrintOptions.ColumnFormat column = PrintBlotterOptionsObj.Columns[colIndex];
                    ColumnSelection columnSelection = workbook.ActiveWorksheet.Columns[colIndex];
                    double columnWidth = columnSelection.GetWidth().Value.Value;
                    if (column.Width != null)
                    {
                        workbook.ActiveWorksheet.Columns[colIndex].SetWidth(new ColumnWidth((double)column.Width, true));
                    }
                    else if (column.MinimumWidth != null)
                    {
                        if ((columnWidth < (double)column.MinimumWidth) || SpreadSheetUtility.IsEmptyColumn(workbook.ActiveWorksheet, DataRowIndex, colIndex))
                        {
                            workbook.ActiveWorksheet.Columns[colIndex].SetWidth(new ColumnWidth((double)column.MinimumWidth, true));
                        }
                        else
                        {
                            workbook.ActiveWorksheet.Columns[colIndex].AutoFitWidth();
                        }
                    }
                    else
                    {
                        workbook.ActiveWorksheet.Columns[colIndex].AutoFitWidth();
                    }
                    // Sums the final widths so any shortfall against MIN_WIDTH can be spread
                    // across the columns.
                    totalCoulumnWidth += workbook.ActiveWorksheet.Columns[colIndex].GetWidth().Value.Value;
                }

                // Shares the missing width equally among the columns: with 4 columns totalling
                // 350, each column gains (550 - 350) / 4 = 50.
                if (totalCoulumnWidth < MIN_WIDTH)
                {
                    double widthReduce = MIN_WIDTH - totalCoulumnWidth;
                    widthReduce = widthReduce / PrintBlotterOptionsObj.Columns.Count;
                    for (int colIndex = 0; colIndex < colCount; colIndex++)
                    {
                        ColumnSelection columnSelection = workbook.ActiveWorksheet.Columns[colIndex];
                        double columnWidth = columnSelection.GetWidth().Value.Value;
                        columnSelection.SetWidth(new ColumnWidth((double)columnWidth + widthReduce, true));
                    }
                }
            }
            #endregion

            //Add logo image
            Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage logoImage = new Telerik.Windows.Documents.Spreadsheet.Model.Shapes.FloatingImage(workbook.ActiveWorksheet, new CellIndex(0, 0), 0, 0);
            // The logo is anchored at cell A1. Any file error here propagates to the caller,
            // because this method has no try block.
            using (Stream stream = File.Open(PrintBlotterOptionsObj.AppLogoImageFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                logoImage.ImageSource = new Telerik.Windows.Documents.Media.ImageSource(stream, "png");
            }
            workbook.ActiveWorksheet.Shapes.Add(logoImage);
            //Add Blotter Name
            int rowIndex = 0;
            // The title spans from column 0 (rowIndex is also 0 here) to the last column, and is
            // merged only when that range covers more than one cell, so a single-column print
            // leaves it unmerged.
            CellSelection blotterNameCell = workbook.ActiveWorksheet.Cells[rowIndex, rowIndex, rowIndex, maxColumnIndex];
            blotterNameCell.SetValue(PrintBlotterOptionsObj.Title);
            blotterNameCell.SetHorizontalAlignment(RadHorizontalAlignment.Center);
            if (blotterNameCell.CellRanges.Count() == 1 && !blotterNameCell.CellRanges.ToArray()[0].IsSingleCell)
                blotterNameCell.Merge();
            blotterNameCell.SetIsBold(true);

            //Add Date time text
            rowIndex = 1;
            double colWidth = 300;
            // The helper picks the cell range from the last column index and the given width; as
            // with the title, the result is merged only when it spans several cells.
            blotterNameCell = SpreadSheetUtility.GetCellSelection(workbook.ActiveWorksheet, rowIndex, maxColumnIndex, colWidth, true);
            blotterNameCell.SetValue(PrintBlotterOptionsObj.ReportGeneratedDateTimeText);
            blotterNameCell.SetHorizontalAlignment(RadHorizontalAlignment.Center);
            if (blotterNameCell.CellRanges.Count() == 1 && !blotterNameCell.CellRanges.ToArray()[0].IsSingleCell)
                blotterNameCell.Merge();
            blotterNameCell.SetIsBold(true);

            //Add Timezone
            rowIndex = 2;
            colWidth = 200;
            blotterNameCell = SpreadSheetUtility.GetCellSelection(workbook.ActiveWorksheet, rowIndex, maxColumnIndex, colWidth, true);
            blotterNameCell.SetValue(PrintBlotterOptionsObj.DisplayTimeZone);
            blotterNameCell.SetHorizontalAlignment(RadHorizontalAlignment.Center);
            if (blotterNameCell.CellRanges.Count() == 1 && !blotterNameCell.CellRanges.ToArray()[0].IsSingleCell)
                blotterNameCell.Merge();
            blotterNameCell.SetIsBold(true);

            //Add Credential information
            rowIndex = 3;
            colWidth = 100;
            blotterNameCell = SpreadSheetUtility.GetCellSelection(workbook.ActiveWorksheet, rowIndex, maxColumnIndex, colWidth, true);
            blotterNameCell.SetHorizontalAlignment(RadHorizontalAlignment.Center);
            if (blotterNameCell.CellRanges.Count() == 1 && !blotterNameCell.CellRanges.ToArray()[0].IsSingleCell)
                blotterNameCell.Merge();
            blotterNameCell.SetIsBold(true);
            // The version text is set after the merge, unlike the rows above.
            blotterNameCell.SetValue(PrintBlotterOptionsObj.DisplayOCXVersion);

            // Add ****Org and User****
            colWidth = 300;
            rowIndex = 3;
            int startColIndex = 0;
            blotterNameCell = SpreadSheetUtility.GetCellSelection(workbook.ActiveWorksheet, rowIndex, startColIndex, colWidth, false);
            // Adds four trailing spaces to the organization and four leading spaces to the user,
            // so "Org1" and "user1" become "Org1" followed by eight spaces and "user1".
            string textToPrint = PrintBlotterOptionsObj.DisplayOrganization.PadRight(PrintBlotterOptionsObj.DisplayOrganization.Length + 4) + PrintBlotterOptionsObj.DisplayUser.PadLeft(PrintBlotterOptionsObj.DisplayUser.Length + 4);
            blotterNameCell.SetValue(textToPrint);
            blotterNameCell.SetHorizontalAlignment(RadHorizontalAlignment.Left);
            if (blotterNameCell.CellRanges.Count() == 1 && !blotterNameCell.CellRanges.ToArray()[0].IsSingleCell)
                blotterNameCell.Merge();
            blotterNameCell.SetIsBold(true);

            //Add Filters
            rowIndex = 5;
            startColIndex = 0;
            blotterNameCell = workbook.ActiveWorksheet.Cells[rowIndex, startColIndex, rowIndex, colCount - 1];
            // Row 5 repeats the title, left-aligned, across every column.
            blotterNameCell.SetValue(PrintBlotterOptionsObj.Title);
            blotterNameCell.SetHorizontalAlignment(RadHorizontalAlignment.Left);
            if (blotterNameCell.CellRanges.Count() == 1 && !blotterNameCell.CellRanges.ToArray()[0].IsSingleCell)
                blotterNameCell.Merge();
            blotterNameCell.SetIsBold(true);

            //Add copyright
            int lastUsedRowIndex = workbook.ActiveWorksheet.UsedCellRange.GetLastRow().ToIndex.RowIndex;
            rowIndex = lastUsedRowIndex + 3;
            blotterNameCell = workbook.ActiveWorksheet.Cells[rowIndex, startColIndex, rowIndex, maxColumnIndex];
            blotterNameCell.SetValue(PrintBlotterOptionsObj.CopyRightInformation);
            blotterNameCell.SetHorizontalAlignment(RadHorizontalAlignment.Left);
            blotterNameCell.Merge();
            blotterNameCell.SetIsBold(true);

            return workbook;
        }

        #endregion
        
    }

}  
