/*
 * Fills the panel-link combo with the PanelLinks values and raises PanelLinkChanged when the user
 * picks one. SetPanelLinkColor selects a link from code without raising the event, so showing a
 * link set elsewhere does not send it back as a user change.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;

namespace PrineLia.UI
{
    /// <summary>
    /// Title-bar toolbar of the order entry panel: picks the panel link whose currency pair the
    /// order entry follows.
    /// </summary>
    public partial class OrderEntryViewToolbar : UserControl
    {
        public delegate void PanelLinkChangedEventHandler(object sender, PanelLinks PanelLinkColor);

        public event PanelLinkChangedEventHandler PanelLinkChanged;

        /// <summary>
        /// True only while SetPanelLinkColor sets the selection; the finally block resets it even
        /// if selecting throws.
        /// </summary>
        private bool settingPanelLink;

        public OrderEntryViewToolbar()
        {
            InitializeComponent();

            // Distinct keeps each enum value once, even when two PanelLinks names share one value.
            comboPanelLink.ItemsSource = Enum.GetValues(typeof(PanelLinks)).Cast<PanelLinks>().Distinct().ToList();
            comboPanelLink.SelectionChanged += OnPanelLinkSelectionChanged;
        }

        public void SetPanelLinkColor(PanelLinks PanelLink)
        {
            settingPanelLink = true;
            try
            {
                comboPanelLink.SelectedItem = PanelLink;
            }
            finally
            {
                settingPanelLink = false;
            }
        }

        public void ApplyTheme()
        {
            try
            {
                comboPanelLink.Style = Application.Current.Resources["FXIComboBoxStyle"] as Style;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at OrderEntryViewToolbar.ApplyTheme", ex);
            }
        }

        private void OnPanelLinkSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes made from code and a cleared selection raise nothing.
            if (settingPanelLink || comboPanelLink.SelectedItem == null)
            {
                return;
            }

            if (PanelLinkChanged != null)
            {
                PanelLinkChanged(this, (PanelLinks)comboPanelLink.SelectedItem);
            }
        }
    }
}
