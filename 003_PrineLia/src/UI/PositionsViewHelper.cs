/*
 * Connects the positions tree-list view to the shared monitoring child-view base by supplying its
 * grid, persisted layout, hidden columns, search properties and the rows used for printing and CSV
 * export. Printing and export both take their rows from GetGridViewDataToPrint. It uses the user's
 * selection, or, when nothing is selected, walks each level-1 row and its descendants depth-first.
 * Permission-based column hiding runs before the base layout restore. GetCSVFileName rebuilds
 * sortedColumns from the current column display order, and the row-to-CSV helpers read that list.
 */
using BrameVan.Common.Subscriptions;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using GridViewColumn = Telerik.Windows.Controls.GridViewColumn;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Documents.Spreadsheet.Model;


namespace PrineLia.UI
{
    class PositionsViewHelper : MonitoringChildViewHelperBase
    {
        private const string CSV_FILENAME = "Positions";
        /// <summary>
        /// The concrete view whose positionsTreeListView is the grid used for layout, printing and
        /// export.
        /// </summary>
        private PositionsView positionsView;

        /// <summary>
        /// Column Names ordered by DisplayIndex and rebuilt by UpdateColumnOrder;
        /// GetCSVContent(FXPosition) writes one field per entry in this order.
        /// </summary>
        private List<string> sortedColumns = new List<string>();

        public PositionsViewHelper(UserControl UserControlObj)
            : base(UserControlObj)
        {
            positionsView = UserControlObj as PositionsView;
        }

        public override void ApplySettings()
        {
            // Settings go to the shared position store instance, not to this view.
            PositionDataStore.GetInstance().ApplySettings();
        }

        public override object GetLayoutDetails()
        {
            PositionsViewLayout LayoutDetailsObj = new PositionsViewLayout();
            // Only the column set is saved in the layout object.
            LayoutDetailsObj.Columns = GetColumnsForPersistence();
            return LayoutDetailsObj;
        }

        public override void InitializePostLogin()
        {
            base.InitializePostLogin();
            // Column search setup runs only after the base post-login initialization has finished.
            InitializeColumnsSearch();
        }

        protected override string GetCSVFileName()
        {
            // Rebuilds sortedColumns as a side effect, so the column order matches what the user
            // sees at the moment of export.
            UpdateColumnOrder();
            return CSV_FILENAME;
        }

        protected override GridViewDataControl GetRadGridView()
        {
            return positionsView.positionsTreeListView;
        }

        protected override ObservableCollection<object> GetSelectedItemsForCSVExport()
        {
            ObservableCollection<object> RetObj = new ObservableCollection<object>();

            // Export takes the same rows as printing: the selection, or every level-1 tree.
            IList GridViewData = GetGridViewDataToPrint();

            foreach (object x in GridViewData) { RetObj.Add(x); }

            return RetObj;
        }

        public override BlotterPrintOptions GetBlotterPrintOptions()
        {
            BlotterPrintOptions RetObj = base.GetBlotterPrintOptions();

            RetObj.Title = "Position Summary for " + FormatterBase.Instance.GetFormattedDate(RetObj.DateTime);
            RetObj.Columns = BlotterPrintOptions.GetColumnsFormat(positionsView.positionsTreeListView, 
                                                                  typeof(FXPosition),
                                                                  "PrineLia.User_Interface.Blotters.Positions.PositionsReportDefinition.xml",
                                                                  null);
            RetObj.RowItems = GetGridViewDataToPrint();
            // Level-1 rows are bold. "Long" rows take the buy colour and "Short" rows the sell
            // colour; any other value keeps the default colour.
            RetObj.ApplyRowDataFormat = (DataContext, CellSelection) =>
            {
                if (DataContext is FXPosition)
                {
                    FXPosition ItemObj = DataContext as FXPosition;
                    if (ItemObj.GroupBySummaryLevel == 1) CellSelection.SetIsBold(true);
                    if (ItemObj.LongShort == "Long") CellSelection.SetForeColor(RetObj.BuyForeColor);
                    else if (ItemObj.LongShort == "Short") CellSelection.SetForeColor(RetObj.SellForeColor);
                }
            };

            // Keyed by the group-by column's header text; rows whose GroupBySummaryLevel is above
            // 1 are right-aligned in that column, setting them apart from the bold level-1 rows.
            RetObj.ApplyCellDataFormat = new Dictionary<string, Action<object, object, CellSelection>>()
                {
                    {
                        positionsView.positionsTreeListView.Columns["columnGroupBy"].Header.ToString(), 
                        (dataContext, value, cellStyle) => {
                            if (dataContext is FXPosition)
                            {
                                FXPosition ItemObj = dataContext as FXPosition;
                                if (ItemObj.GroupBySummaryLevel > 1) cellStyle.SetHorizontalAlignment(RadHorizontalAlignment.Right);
                            }
                        }
                    }
                };

            return RetObj;
        }

        /// <summary>
        /// Pre-order depth-first walk: the node is added before its children. For A with children B
        /// and C, where B has child D, the result is A, B, D, C. A null node adds nothing, and null
        /// ChildItems ends that branch.
        /// </summary>
        private void GetSelfAndChildItems(FXPosition FXPositionObj, List<FXPosition> NodeList)
        {
            if (FXPositionObj == null) return;

            NodeList.Add(FXPositionObj);

            if (FXPositionObj.ChildItems == null) return;

            foreach (FXPosition x in FXPositionObj.ChildItems)
            {
                GetSelfAndChildItems(x, NodeList);
            }
        }

        protected override IList GetGridViewDataToPrint()
        {
            List<object> data = new List<object>();

            // Any selection takes priority, and only the selected rows are used; their children
            // are not expanded.
            if (positionsView.positionsTreeListView.SelectedItems.Count > 0)
            {
                data.AddRange(positionsView.positionsTreeListView.SelectedItems);
            }
            else
            {
                foreach (object obj in positionsView.positionsTreeListView.Items)
                {
                    FXPosition node = obj as FXPosition;
                    // Only level-1 rows start a walk, so deeper rows are reached through
                    // ChildItems rather than through Items. The Contains check skips a root that
                    // is already in the list.
                    if (node.GroupBySummaryLevel == 1 && !data.Contains(node))
                    {
                        List<FXPosition> list = new List<FXPosition>();
                        GetSelfAndChildItems(node, list);
                        data.AddRange(list);
                    }
                }
            }
            return data;
        }

        protected override List<string> GetAdditionalSearchProperties()
        {
            // Adds CCYPair to the properties the base search matches against.
            return new List<string> { "CCYPair" };
        }

        protected override string GetOrgViewFilterColumn()
        {
            // An empty name means this view has no organisation filter column.
            return string.Empty;
        }

        protected override List<string> GetFilteredColumns()
        {
            List<string> RetObj = new List<string>();

            // Without the client-side position management permission, these three columns are
            // reported as filtered, and RestoreLayout hides them.
            if (!AppData.UserPermissionsObj.UseClientSidePositionManagement)
            {
                RetObj.Add("columnPoistionRate");
                RetObj.Add("columnCloseRate");
                RetObj.Add("columnSpotMTMPNL");
            }

            return RetObj;
        }

        public override void RestoreLayout(object LayoutDetails)
        {
            List<string> HiddenColumns = GetFilteredColumns();

            foreach (GridViewColumn x in positionsView.positionsTreeListView.Columns)
            {
                if (x == null) continue;

                string columnName = x.UniqueName;

                // Columns are matched by UniqueName; columns not in the list keep their current
                // visibility.
                if (HiddenColumns.Contains(columnName)) x.IsVisible = false;
            }

            // Runs after the hiding loop, so the base restore operates on the already-adjusted
            // column visibility.
            base.RestoreLayout(LayoutDetails);
        }

        private string GetCSVContent(FXPosition FXPositionObj)
        {
            StringBuilder RetObj = new StringBuilder();

            for (int i = 0; i < sortedColumns.Count; i++)
            {
                string Content = GetCSVContent(FXPositionObj, sortedColumns[i]);

                // Each value is wrapped in double quotes, with commas only between fields. For
                // example, two columns give "Long","1,000" with no trailing comma.
                RetObj.Append('"');
                RetObj.Append(Content);
                RetObj.Append('"');

                if (i != sortedColumns.Count - 1) RetObj.Append(",");
            }

            return RetObj.ToString();
        }

        private string GetCSVContent(FXPosition FXPositionObj, string PropertyName)
        {
            // A null position or an empty column name gives an empty string.
            if (FXPositionObj == null || string.IsNullOrEmpty(PropertyName)) return string.Empty;
            string RetObj = string.Empty;

            switch (PropertyName)
            {
                case "columnGroupBy": RetObj = FXPositionObj.GroupBy; break;
                case "columnLongShort": RetObj = FXPositionObj.LongShort; break;
                case "columnNetAmountText": RetObj = FXPositionObj.NetAmountText; break;
                case "columnAvgRateText": RetObj = FXPositionObj.AvgRateText; break;
                case "columnNetBuyAmountText": RetObj = FXPositionObj.NetBuyAmountText; break;
                case "columnAvgBuyRateText": RetObj = FXPositionObj.AvgBuyRateText; break;
                case "columnNetSellAmountText": RetObj = FXPositionObj.NetSellAmountText; break;
                case "columnAvgSellRateText": RetObj = FXPositionObj.AvgSellRateText; break;
                case "columnRealizedPNLText": RetObj = FXPositionObj.RealizedPNLText; break;
                case "columnUnRealizedPNLText": RetObj = FXPositionObj.UnRealizedPNLText; break;
                // Any column name not matched above produces an empty field.
                default: break;
            }

            return RetObj;
        }

        private void UpdateColumnOrder()
        {
            Dictionary<int, string> columnDisplayIndex = new Dictionary<int, string>();
            sortedColumns.Clear();

            // Update the columnDisplayIndex
            foreach (GridViewColumn column in positionsView.positionsTreeListView.Columns)
            {
                // Keyed by DisplayIndex, so if two columns share an index the later one replaces
                // the earlier. The key stores column Name, which the GetCSVContent switch compares
                // against.
                columnDisplayIndex[column.DisplayIndex] = column.Name;
            }

            // Sort the list using the keys
            List<int> keys = columnDisplayIndex.Keys.ToList();
            // Sorting the keys gives left-to-right display order. For example, {2:
            // columnLongShort, 0: columnGroupBy} yields columnGroupBy and then columnLongShort.
            keys.Sort();
            foreach (int key in keys)
            {
                sortedColumns.Add(columnDisplayIndex[key]);
            }
        }
    }
}
