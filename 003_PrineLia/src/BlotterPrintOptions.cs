using System.IO;
using System.Xml.Serialization;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents.Model;
using Telerik.Windows.Documents.Spreadsheet.Model;
using BrameVan.Portable.Utils;
using System.Windows.Media;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Collections;
using Telerik.Windows.Controls.GridView;

namespace PrineLia
{
    /// <summary>
    /// Holds the report header text, column formats, row items and formatting callbacks that
    /// SpreadSheetUtility reads when it writes a blotter export.
    /// </summary>
    public class BlotterPrintOptions
    {
        #region Constants

        /// <summary>
        /// Organization constant
        /// </summary>
        private const string ORGANIZATION = "Organization:";

        /// <summary>
        /// User constant
        /// </summary>
        private const string USER = "User:";

        /// <summary>
        /// OCX Version constant
        /// </summary>
        private const string OCXVERSION = "OCX Version:";

        /// <summary>
        /// Report generated constant
        /// </summary>
        private const string REPORTGENERATED = "Report Generated:";

        /// <summary>
        /// Time Zone constant
        /// </summary>
        private const string TIMEZONE = "Time Zone:";

        /// <summary>
        /// Padding length
        /// </summary>
        public const int PADDING_LENGTH = 4;

        /// <summary>
        /// Font size for the excel file generator
        /// </summary>
        public const double FONT_SIZE = 12;

        #endregion

        #region Fields

        /// <summary>
        /// Fore color for buy cells
        /// </summary>
        public ThemableColor BuyForeColor;

        /// <summary>
        /// Fore color for sell cells
        /// </summary>
        public ThemableColor SellForeColor;

        #endregion

        #region Properties

        /// <summary>
        /// Title for the report
        /// </summary>
        public string Title { get; set; }
        
        /// <summary>
        /// The path of the application logo image
        /// </summary>
        public string AppLogoImageFilePath { get; set; }

        /// <summary>
        /// Organization name
        /// </summary>
        public string Organization { private get; set; }

        /// <summary>
        /// Display organization
        /// </summary>
        public string DisplayOrganization
        {
            get
            {
                // The label is padded with PADDING_LENGTH spaces before the value, e.g.
                // "Organization:" (13 chars) becomes 17 chars, then the name; a null name leaves
                // just the padded label.
                return ORGANIZATION.PadRight(ORGANIZATION.Length + PADDING_LENGTH) + Organization;
            }
        }


        /// <summary>
        /// User name
        /// </summary>
        public string User { private get; set; }

        /// <summary>
        /// Display User
        /// </summary>
        public string DisplayUser
        {
            get
            {
                // Same padding rule: "User:" (5 chars) becomes 9 chars before the user name.
                return USER.PadRight(USER.Length + PADDING_LENGTH) + User;
            }
        }

        /// <summary>
        /// OCX Version
        /// </summary>
        public string OCXVersion { private get; set; }

        /// <summary>
        /// Display OCX Version
        /// </summary>
        public string DisplayOCXVersion
        {
            get
            {
                // "OCX Version:" (12 chars) is padded to 16 before the version text.
                return OCXVERSION.PadRight(OCXVERSION.Length + PADDING_LENGTH) + OCXVersion;
            }
        }

        /// <summary>
        /// Time zone
        /// </summary>
        public string TimeZone { private get; set; }

        /// <summary>
        /// Display Time Zone
        /// </summary>
        public string DisplayTimeZone
        {
            get
            {
                // "Time Zone:" (10 chars) is padded to 14 before the zone text.
                return TIMEZONE.PadRight(TIMEZONE.Length + PADDING_LENGTH) + TimeZone;
            }
        }

        /// <summary>
        /// DateTime object
        /// </summary>
        public DateTime DateTime { get; set; }

        /// <summary>
        /// Report generated date and time
        /// </summary>
        public string ReportGeneratedDateTimeText
        {
            get
            {
                // "Report Generated:" (17 chars) is padded to 21; the date text comes from the
                // shared formatter, not from a format string set here.
                return REPORTGENERATED.PadRight(REPORTGENERATED.Length + PADDING_LENGTH) + FormatterBase.Instance.GetFormattedDateTime(DateTime);
            }
        }

        /// <summary>
        /// Copyright information
        /// </summary>
        public string CopyRightInformation { get; set; }

        /// <summary>
        /// Common header style
        /// </summary>
        public CellSelectionStyle CommonHeaderStyle { get; set; }

        /// <summary>
        /// Common cell style
        /// </summary>
        public CellSelectionStyle CommonCellStyle { get; set; }

        /// <summary>
        /// Telerik Grid Columns
        /// </summary>
        public IList<ColumnFormat> Columns { get; set; }

        /// <summary>
        /// Data Items
        /// </summary>
        public IList RowItems { get; set; }

        /// <summary>
        /// Apply Cell data fromat
        /// </summary>
        /// <remarks>
        /// This action lets derived class to customize the containted cell data
        /// Key: Column header
        /// Value: The action to be called.
        /// </remarks>
        public Dictionary<string,Action<object, object, CellSelection>> ApplyCellDataFormat { get; set; }

        /// <summary>
        /// Apply value converter 
        /// </summary>
        /// <remarks>
        /// This action lets derived class to apply the value converter on cell data content
        /// Key: Column header.
        /// Value: The action to be called.
        /// </remarks>
        public Dictionary<string, Action<object, object, CellSelection>> ApplyConverter { get; set; }

        /// <summary>
        /// Apply row data format
        /// </summary>
        /// <remarks>
        /// This action lets derived class to apply the data format on row level.
        /// Params Object: Data context
        /// Params Action: Cell selection
        /// </remarks>
        public Action<object, CellSelection> ApplyRowDataFormat { get; set; }
        #endregion

        #region Constructor

        /// <summary>
        /// Print options constructor
        /// </summary>
        public BlotterPrintOptions()
        {
            // Throws NullReferenceException if the application resources lack a SolidColorBrush
            // under "buyForeColor", so the options need a running Application with that key.
            this.BuyForeColor = new ThemableColor((System.Windows.Application.Current.Resources["buyForeColor"] as SolidColorBrush).Color);

            // Same requirement for "sellForeColor".
            this.SellForeColor = new ThemableColor((System.Windows.Application.Current.Resources["sellForeColor"] as SolidColorBrush).Color);
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Get GridView columns format
        /// </summary>
        /// <param name="Grid">The gridview control</param>
        /// <param name="DataContext">DataContext type</param>
        /// <param name="ReportDefFilePath">The file path of the resource</param>
        /// <param name="ExcludedColumns">Columns to exclued (Their unique display name)</param>
        /// <returns>Columns format</returns>
        /// <remarks>
        /// The customized column definitions are read from the resource XML file. ReportDefFilePath refers to the location of the XML file. Since this library is
        /// used by all applications using Telerik library, resources for printing are created & injected by each application
        /// </remarks>
        public static IList<ColumnFormat> GetColumnsFormat(GridViewDataControl Grid, Type DataContext, string ReportDefFilePath, IEnumerable<string> ExcludedColumns = null)
        {
            // Public instance properties of the row type; a column whose binding path matches none
            // of them gets a null DataMemberPropertyInfo.
            PropertyInfo[] dataContextProperties = DataContext.GetProperties();

            // The resource XML must deserialize as a list of ColumnFormat; an invalid document
            // makes Deserialize throw.
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(List<BlotterPrintOptions.ColumnFormat>));

            // Get embedded assembly resource
            Stream stream = typeof(BlotterPrintOptions).Assembly.GetManifestResourceStream(ReportDefFilePath);

            // GetManifestResourceStream returns null when the name does not match a resource in
            // this assembly, and deserializing it then fails. The stream is never disposed.
            List<ColumnFormat> customColumnsDef = serializer.Deserialize(stream) as List<ColumnFormat>;

            // Only visible bound columns are exported, in on-screen DisplayIndex order, so the
            // sheet columns follow the user's current layout.
            var cols = Grid.Columns.OfType<GridViewBoundColumnBase>()
                                         .Where(i => { 
                                             bool ret = i.IsVisible;
                                             if (null != ExcludedColumns)
                                             {
                                                 // Excluded names are compared with UniqueName, not
                                                 // the header text.
                                                 ret = ret && (!ExcludedColumns.Contains(i.UniqueName));
                                             }
                                             return ret;
                                         })
                                         .OrderBy(i => i.DisplayIndex)
                                         .Select(col =>
                                         {
                                             // Header and alignments start from the grid column;
                                             // width and wrap stay null unless the resource gives
                                             // them.
                                             ColumnFormat colFormat = new ColumnFormat()
                                             {
                                                 Header = col.Header.ToString(),
                                                 DataMemberPropertyInfo = dataContextProperties.Where(j => j.Name.Equals(col.DataMemberBinding.Path.Path)).FirstOrDefault(),
                                                 HeaderAlignment = SpreadSheetUtility.GetRadHorizontalAlignment(col.HeaderTextAlignment),
                                                 TextAlignment = SpreadSheetUtility.GetRadHorizontalAlignment(col.TextAlignment)
                                             };

                                             if (null != customColumnsDef)
                                             {
                                                 // Overrides match the resource Name against the grid
                                                 // UniqueName. Any entry with a null Name makes
                                                 // Equals throw.
                                                 ColumnFormat specialColDef = customColumnsDef.Where(i => i.Name.Equals(col.UniqueName)).FirstOrDefault();
                                                 if (specialColDef != null)
                                                 {
                                                     ///////////////////////////////////////////////////////////
                                                     // Only the values set in the customized def are taken
                                                     // so the serialized xml can stay lean.
                                                     //////////////////////////////////////////////////////////
                                                     colFormat.Width = specialColDef.Width == null ? colFormat.Width : specialColDef.Width;
                                                     // Each override is applied only when set, so an
                                                     // entry that gives just a Width leaves everything
                                                     // else from the grid.
                                                     colFormat.MinimumWidth = (specialColDef.MinimumWidth == null) ? colFormat.MinimumWidth : specialColDef.MinimumWidth;
                                                     colFormat.IsWrapped = (specialColDef.IsWrapped == null) ? colFormat.IsWrapped : specialColDef.IsWrapped;
                                                     colFormat.IsHeaderWrapped = (specialColDef.IsHeaderWrapped == null) ? colFormat.IsHeaderWrapped : specialColDef.IsHeaderWrapped;
                                                     colFormat.HeaderAlignment = (specialColDef.HeaderAlignment == null) ? colFormat.HeaderAlignment : specialColDef.HeaderAlignment;
                                                     colFormat.TextAlignment = (specialColDef.TextAlignment == null) ? colFormat.TextAlignment : specialColDef.TextAlignment;
                                                     colFormat.HeaderVerticalAlignment = (specialColDef.HeaderVerticalAlignment == null) ? colFormat.HeaderVerticalAlignment : specialColDef.HeaderVerticalAlignment;
                                                 }
                                             }

                                             return colFormat;
                                         });

            // ToList runs the deferred query here, while the grid and resource are available.
            return cols.ToList();
        }

        /// <summary>
        /// Column format
        /// </summary>
        public class ColumnFormat
        {
            /// <summary>
            /// The unique name of the grid Column
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// Header for Excel document
            /// </summary>
            public string Header { get; set;}

            /// <summary>
            /// Data member property info of the row item.
            /// </summary>
            public PropertyInfo DataMemberPropertyInfo { get; set; }

            /// <summary>
            /// Width of the cell
            /// </summary>
            public double? Width { get; set; }

            /// <summary>
            /// Minimum width of the cell
            /// </summary>
            public double? MinimumWidth { get; set; }

            /// <summary>
            /// Header wrap the text
            /// </summary>
            public bool? IsHeaderWrapped { get; set; }

            /// <summary>
            /// All the content has to be wrapped
            /// </summary>
            public bool? IsWrapped { get; set; }

            /// <summary>
            /// Header horizontal alignment
            /// </summary>
            public RadHorizontalAlignment? HeaderAlignment { get; set; }

            /// <summary>
            /// Horizontal text alignment
            /// </summary>
            public RadHorizontalAlignment? TextAlignment { get; set; }

            /// <summary>
            /// Header vertical alignment
            /// </summary>
            public RadVerticalAlignment? HeaderVerticalAlignment { get; set; }
        }

        #endregion
    }
}
