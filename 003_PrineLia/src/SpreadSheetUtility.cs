using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Telerik.Windows.Documents.Spreadsheet.Model.Printing;
using BrameVan.Portable.Utils;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System;
using System.Collections;
using System.Collections.Generic;

namespace PrineLia
{
    /// <summary>
    /// It provides a set of helpers for telerik spreadsheet document
    /// </summary>
    public static class SpreadSheetUtility
    {
        /// <summary>
        /// Given index, returns the a set of cell selections of a given width(vertical)
        /// </summary>
        /// <param name="worksheet">The spreadsheet document worksheet</param>
        /// <param name="rowIndex">The index of the row to get data for</param>
        /// <param name="toColumnIndex">Index of the column to be used as a reference</param>
        /// <param name="requiredCellWidth">Required cell width</param>
        /// <param name="isRightIndent">After getting the cell, indicates if the width should be calculated left or right of the index</param>
        /// <returns>A list of cells</returns>
        public static CellSelection GetCellSelection(Worksheet WorkSheet, int RowIndex, int ToColumnIndex, double RequiredCellWidth, bool IsRightIndent)
        {
            // Walks columns from ToColumnIndex until the visible widths add up to
            // RequiredCellWidth, then returns the single-row range covered. At least one column is
            // always taken.
            int visitingIndex = ToColumnIndex;
            double usedWidth = 0;
            
            // Use to store the columns and the space used
            ColumnSelection column;

            do
            {
                column = WorkSheet.Columns[visitingIndex];

                // If the column is not hidden, calculate the column width and increment the index
                if (!column.GetHidden().Value)
                {
                    // GetWidth().Value.Value throws if the width is not set. Hidden columns are
                    // passed over but still end up inside the range.
                    usedWidth += WorkSheet.Columns[visitingIndex].GetWidth().Value.Value;
                }

                if (IsRightIndent)
                {
                    // Walking left: at column 0 the loop stops with the range starting at 0, even
                    // if the width is not yet reached.
                    visitingIndex--;

                    // We havent hit a situation where we will need to have the - ve indices
                    if (visitingIndex == -1) { break; }
                }
                else
                {
                    // Walking right has no upper bound; the loop ends only once enough width is
                    // found.
                    visitingIndex++;
                }
            }
            while (usedWidth < RequiredCellWidth);

            CellSelection cellSelection = null;

            // Return the selection
            if (IsRightIndent)
            {
                // We need to swap the indices
                cellSelection = WorkSheet.Cells[RowIndex, visitingIndex + 1, RowIndex, ToColumnIndex];
            }
            else
            {
                // visitingIndex is one past the last column counted, so the range ends one column
                // before it. E.g. start 2, widths 50 and 60, required 100: columns 2 and 3 give
                // 110 and the range is columns 2 to 3.
                cellSelection = WorkSheet.Cells[RowIndex, ToColumnIndex, RowIndex, visitingIndex - 1];
            }
            return cellSelection;
        }

        /// <summary>
        /// Sets the cell selection style
        /// </summary>
        /// <param name="CellSelection">The cell selection object</param>
        /// <param name="Style">The style information</param>
        public static void SetCellSelectionStyle(CellSelection CellSelection, CellSelectionStyle Style)
        {
            // Set the cell style
            if (Style.CellBorders != null)
            {
                // Borders, bold, font size and wrap are applied only when set, so a null leaves
                // the cell's current value. Vertical alignment is always applied.
                CellSelection.SetBorders(Style.CellBorders);
            }
            CellSelection.SetVerticalAlignment(Style.VerticalAlignment);
            if (Style.IsBold != null)
            {
                CellSelection.SetIsBold(Style.IsBold.Value);
            }
            if (Style.FontSize != null)
            {
                CellSelection.SetFontSize(Style.FontSize.Value);
            }
            if (Style.IsWrapped != null)
            {
                CellSelection.SetIsWrapped(Style.IsWrapped.Value);
            }
        }

        /// <summary>
        /// Add header rows for the spreadsheet.
        /// </summary>
        /// <param name="Worksheet">The spreadsheet document worksheet</param>
        /// <param name="HeaderRowStartIndex">The index at which the header has to start writing</param>
        /// <param name="HeaderColumnStartIndex">Column index at which the header has to start wrting cell values</param>
        /// <param name="PrintOptions">Print options that contain the relevant column information</param>
        public static void AddHeaderRow(Worksheet Worksheet, int HeaderRowStartIndex, int HeaderColumnStartIndex, BlotterPrintOptions PrintOptions)
        {
            // The loop index is the Columns index; headers are written starting at
            // HeaderColumnStartIndex.
            for (int headeIndex = 0; headeIndex < PrintOptions.Columns.Count; headeIndex++)
            {
                BlotterPrintOptions.ColumnFormat colFormat = PrintOptions.Columns[headeIndex];

                // Set header values
                CellSelection cellSel = Worksheet.Cells[HeaderRowStartIndex, HeaderColumnStartIndex + headeIndex];
                cellSel.SetValue(colFormat.Header);

                // Set the style
                SetCellSelectionStyle(cellSel, PrintOptions.CommonHeaderStyle);

                // Set the header alignment
                if (colFormat.HeaderVerticalAlignment != null)
                {
                    // A per-column vertical alignment replaces the common header style's one,
                    // which is why it is applied after that style.
                    cellSel.SetVerticalAlignment(PrintOptions.Columns[headeIndex].HeaderVerticalAlignment.Value);
                }
            }
        }

        /// <summary>
        /// Adds the data rows
        /// </summary>
        /// <param name="Worksheet">WorkSheet</param>
        /// <param name="StartRowIndex">Start index</param>
        /// <param name="StartColumnIndex">Start column index</param>
        /// <param name="PrintOptions">Print options holding the columns, row items and formatters</param>
        public static void AddDataRows(Worksheet Worksheet, int StartRowIndex, int StartColumnIndex, BlotterPrintOptions PrintOptions)
        {
            IList rowItems = PrintOptions.RowItems;

            IList<BlotterPrintOptions.ColumnFormat> Columns = PrintOptions.Columns;

            for (int rowIndex = 0; rowIndex < rowItems.Count; rowIndex++)
            {
                // Data rows start at StartRowIndex and follow RowItems one to one.
                int dataRowIndex = StartRowIndex + rowIndex;
                object rowDataItem = rowItems[rowIndex];
                for (int colIndex = 0; colIndex < Columns.Count; colIndex++)
                {
                    var cellFormat = Columns[colIndex];
                    int columnBasedStartIndex = StartColumnIndex + colIndex;

                    CellSelection cellSelection = Worksheet.Cells[dataRowIndex, columnBasedStartIndex];

                    // Set the style of the cell
                    SpreadSheetUtility.SetCellSelectionStyle(cellSelection, PrintOptions.CommonCellStyle);

                    //  Get the actual row data value
                    object ColumnValue = cellFormat.DataMemberPropertyInfo.GetValue(rowDataItem, null);

                    // Null values leave the cell empty apart from the common style, and no
                    // converter or cell formatter runs for them.
                    if (ColumnValue != null)
                    {
                        // Set the cell value
                        cellSelection.SetFormat(new CellValueFormat("@"));

                        // Check if there are any converters for this column. Apply that first.
                        if (    PrintOptions.ApplyConverter != null &&
                                (PrintOptions.ApplyConverter.Keys.Contains(cellFormat.Header)))
                        {
                            // The converter sets the cell value itself and receives (value, row);
                            // the cell formatter below receives (row, value), the opposite order.
                            PrintOptions.ApplyConverter[cellFormat.Header](ColumnValue, rowDataItem, cellSelection);
                        }
                        else
                        {
                            // The "@" text format set above stops the spreadsheet reparsing this
                            // string as a number or date.
                            cellSelection.SetValue(ColumnValue.ToString());
                        }                        

                        // Apply cell data format
                        if (PrintOptions.ApplyCellDataFormat != null &&
                                (PrintOptions.ApplyCellDataFormat.Keys.Contains(cellFormat.Header)))
                        {
                            // Runs after the value is set, so it can change colours or formats on
                            // top of converter output. Both dictionaries are keyed by the header
                            // text.
                            PrintOptions.ApplyCellDataFormat[cellFormat.Header](rowDataItem, ColumnValue, cellSelection);
                        }
                    }                    
                }

                // Apply row data format
                if (PrintOptions.ApplyRowDataFormat != null)
                {
                    // The row range starts at StartColumnIndex; if Columns is empty the end
                    // index is one before the start.
                    CellSelection cellSelection = Worksheet.Cells[dataRowIndex, StartColumnIndex, dataRowIndex, StartColumnIndex + Columns.Count - 1];
                    PrintOptions.ApplyRowDataFormat(rowDataItem, cellSelection);
                }
            }
        }

        /// <summary>
        /// Converts the windows text alignment to Telerik radhorizontal alignment
        /// </summary>
        /// <param name="WindowsTextAlignment">Windows API horizontal alignment</param>
        /// <returns>The telerik text alignment</returns>
        public static RadHorizontalAlignment GetRadHorizontalAlignment(System.Windows.TextAlignment WindowsTextAlignment)
        {
            // Unmatched alignments fall back to Left; Justify becomes Fill.
            RadHorizontalAlignment horizontalAlignment = RadHorizontalAlignment.Left;
            if (WindowsTextAlignment == TextAlignment.Left)
            {
                horizontalAlignment = RadHorizontalAlignment.Left;
            }
            else if (TextAlignment.Right == WindowsTextAlignment)
            {
                horizontalAlignment = RadHorizontalAlignment.Right;
            }
            else if (TextAlignment.Center == WindowsTextAlignment)
            {
                horizontalAlignment = RadHorizontalAlignment.Center;
            }
            else if (TextAlignment.Justify == WindowsTextAlignment)
            {
                horizontalAlignment = RadHorizontalAlignment.Fill;
            }
            return horizontalAlignment;
        }


        /// <summary>
        /// Gets the used cell range
        /// </summary>
        /// <param name="WorkSheet">The worksheet object</param>
        /// <returns>The used cell range row and count</returns>
        public static double GetUsedCellRangeWidth(Worksheet WorkSheet)
        {
            double width = 0;
            int usedCellRange = WorkSheet.UsedCellRange.ColumnCount;
            for (int index = 0; index < usedCellRange; index++)
            {
                ColumnSelection col = WorkSheet.Columns[index];
                // Counts hidden columns too, unlike GetScaleFactor.
                width += col.GetWidth().Value.Value;
            }
            return width;
        }

        /// <summary>
        /// Calculate the scale factor for the page
        /// </summary>
        /// <param name="WorkSheet">The worksheet object</param>
        /// <returns></returns>
        public static Size GetScaleFactor(Worksheet WorkSheet)
        {
            // Calculate the used height and the width
            double usedHeight = 0, usedWidth = 0;

            // Every row from 0 to the used row count is summed, so rows above the used range count
            // toward the height.
            for (int rowIndex = 0; rowIndex < WorkSheet.UsedCellRange.RowCount; rowIndex++)
            {
                usedHeight += WorkSheet.Rows[rowIndex].GetHeight().Value.Value;
            }

            for (int colIndex = 0; colIndex < WorkSheet.UsedCellRange.ColumnCount; colIndex++)
            {
                ColumnSelection colSel = WorkSheet.Columns.GetColumnSelection(new CellIndex(0, colIndex));
                if (!colSel.GetHidden().Value)
                {
                    usedWidth += colSel.GetWidth().Value.Value;
                }
            }

            // Calculate the used size
            Size usedSize = new Size(usedWidth, usedHeight);
            MessageLogger.Instance.LogMessage(MessageLogTypes.MESSAGE, LogLevels.INFO, "Used Height:" + usedHeight + " Used Width:" + usedWidth);
            PageMargins margins = WorkSheet.WorksheetPageSetup.Margins;

            // Get hte page size from the worksheet
            Size pageSize = WorkSheet.WorksheetPageSetup.PageOrientation == PageOrientation.Portrait ? WorkSheet.WorksheetPageSetup.PageSize : new Size(WorkSheet.WorksheetPageSetup.PageSize.Height, WorkSheet.WorksheetPageSetup.PageSize.Width);

            // Get the page size minus the margins
            pageSize = new Size(pageSize.Width - margins.Left - margins.Right, pageSize.Height - margins.Top - margins.Bottom);

            // Calculate the scale factor for the width
            double scaleFactor = 1;

            // Scales both up and down so the visible width fits the printable width exactly. E.g.
            // printable 700 and used 1400 give 0.5. A used width of 0 gives infinity.
            if (usedSize.Width > pageSize.Width || usedSize.Width < pageSize.Width)
            {
                scaleFactor = pageSize.Width / usedSize.Width;
            }

            // The height is only logged; the same width factor is returned for both axes so the
            // aspect ratio is kept.
            MessageLogger.Instance.LogMessage(MessageLogTypes.MESSAGE, LogLevels.INFO, "Scaled Height:" + scaleFactor + " Scaled Width:" + scaleFactor);
            // Return
            return new Size(scaleFactor, scaleFactor);
        }

        /// <summary>
        /// Given a range checks if there is anything that is in it.
        /// </summary>
        /// <param name="worksheet">The worksheet object</param>
        /// <param name="dataRowStartIndex">Start row index</param>
        /// <param name="columnIndex">Column index</param>
        /// <returns>true is the entire range is empty</returns>
        public static bool IsEmptyColumn(Worksheet WorkSheet, int DataRowStartIndex, int ColumnIndex)
        {
            bool isEmpty = true;
            // The loop bound is the used row count, not the last used row index, so a used range
            // that does not start at row 0 leaves its last rows unchecked.
            for (int i = DataRowStartIndex; i < WorkSheet.UsedCellRange.RowCount; i++)
            {
                CellSelection range = WorkSheet.Cells[i, ColumnIndex];
                string value = range.GetValue().Value.RawValue;
                if (!string.IsNullOrWhiteSpace(value))
                {
                    isEmpty = false;
                    break;
                }
            }
            return isEmpty;
        }

        /// <summary>
        /// Apply cell data format
        /// </summary>
        /// <param name="DataContext">Row data object</param>
        /// <param name="Value">The cell value</param>
        /// <param name="CellSelection">Cell range</param>
        public static void ApplyCellFormatData(object DataContext, object Value, CellSelection CellSelection)
        {
            if (Value != null)
            {
                // Only the exact, case-sensitive "BUY" and "SELL" are coloured; any other value
                // keeps its current colour.
                if (Value.ToString().Equals("BUY"))
                {
                    // Reads the same resource keys as BlotterPrintOptions and throws the same way
                    // when a key or brush is missing.
                    CellSelection.SetForeColor(new ThemableColor((System.Windows.Application.Current.Resources["buyForeColor"] as SolidColorBrush).Color));
                }
                else if (Value.ToString().Equals("SELL"))
                {
                    CellSelection.SetForeColor(new ThemableColor((System.Windows.Application.Current.Resources["sellForeColor"] as SolidColorBrush).Color));
                }
            }
        }
    }
}
