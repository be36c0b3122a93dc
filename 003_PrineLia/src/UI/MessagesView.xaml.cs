/*
 * Code-behind for the messages blotter. It creates its helper and, after login, binds the grid to
 * the audit message repository with a session period filter. It also applies theme resources and
 * adjusts time-stamp cells during export. The helper is exposed through the Helper property as the
 * base helper type.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using Telerik.Windows.Controls.GridView;
using BrameVan.Portable.GridAPI;

namespace PrineLia.UI
{
    /// <summary>
    /// MessagesView
    /// </summary>
    public partial class MessagesView : UserControl
    {
        #region private members

        private MessagesViewHelper helper;

        #endregion

        #region constructor
        /// <summary>
        /// constructor for the usercontrol
        /// </summary>
        public MessagesView()
        {
            // InitializeComponent must run first so that messagesGridView exists before the export
            // handler is attached.
            InitializeComponent();

            helper = new MessagesViewHelper(this);

            this.messagesGridView.ElementExporting += OnElementExporting;
        }

        #endregion

        #region public methods

        /// <summary>
        /// post login operation
        /// </summary>
        public void InitializePostLogin()
        {
            // The items source is bound only at login, not in the constructor. Filters are set on
            // the helper before its own post-login work.
            this.messagesGridView.ItemsSource = BlottersDataStrore.Instance.AuditMessagesRepository;

            // Only Period is set; the other FilterParam members keep their defaults.
            FilterParam filterParam = new FilterParam() { Period = "SESSION" };
            helper.UpdateDataFilters(filterParam);

            helper.InitializePostLogin();
        }

        /// <summary>
        /// applies themes
        /// </summary>
        public void ApplyThemes()
        {
            // The `as` casts give null if a resource is missing or of another type.
            this.gridMessagesBlotter.Background = (Application.Current.Resources["FXIBlotterGridBackColor"] as SolidColorBrush);
            this.messagesGridView.HorizontalGridLinesBrush = Application.Current.Resources["FXIGridLinesColor"] as SolidColorBrush;
            this.messagesGridView.FontFamily = Application.Current.Resources["FXIFontName"] as FontFamily;
        }

        private void OnElementExporting(object sender, GridViewElementExportingEventArgs e)
        {
            try
            {
                if (e.Element == ExportElement.Cell)
                {
                    GridViewDataColumn gridViewDataColumn = e.Context as GridViewDataColumn;
                    if (gridViewDataColumn != null && gridViewDataColumn.UniqueName == "columnTimeStamp")
                    {
                        string val = e.Value as string;
                        // Puts a space in front of the time-stamp cell's exported text. A null or
                        // non-string value becomes a single space.
                        e.Value = " " + val;
                    }
                }
            }
            catch (Exception error)
            {
                // Exceptions are logged and swallowed so they do not propagate out of the export
                // event.
                BrameVan.Portable.Utils.MessageLogger.Instance.LogException(BrameVan.Portable.Utils.MessageLogTypes.Error, "Exception at MessagesView.OnElementExporting:", error);
            }
        }
        #endregion

        #region public properties

        /// <summary>
        /// Exposes the helper typed as the base class.
        /// </summary>
        public MonitoringChildViewHelperBase Helper
        {
            get
            {
                return helper;
            }
        }

        #endregion
    }
}
