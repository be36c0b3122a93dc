using System;
using System.Windows;
using System.Windows.Controls;
using PrineLia.GlobalData;
using BrameVan.Common.RefData;
using BrameVan.Portable.Utils;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using Telerik.Windows.Controls;

namespace BrameVan
{
    /// <summary>
    /// Represents the event data for an MRFQ button click.
    /// </summary>
    public class MRFQButtonClickEventArgs : EventArgs
    {
        /// <summary>
        /// Read-only after construction, so every handler sees the same request id.
        /// </summary>
        private string requestId = string.Empty;

        /// <summary>
        /// Stores Id unchanged; a null Id makes RequestId null, not empty.
        /// </summary>
        public MRFQButtonClickEventArgs(string Id)
        {
            requestId = Id;
        }

        /// <summary>
        /// Gets the request id.
        /// </summary>
        public string RequestId
        {
            get
            {
                return requestId;
            }
        }
    }
}

namespace PrineLia.UI
{
    using BrameVan;
    using Telerik.Windows.Controls;

    /// <summary>
    /// Interaction logic for MarketRateResponseControl.xaml
    /// </summary>
    public partial class FXIMarketRateResponseControl : UserControl
    {
        #region Eventss
        /// <summary>
        /// Represents an event for MRFQ button click.
        /// </summary>
        public event EventHandler<MRFQButtonClickEventArgs> ButtonClick;
        #endregion

        public FXIMarketRateResponseControl()
        {
            InitializeComponent();
        }

        // The handlers the XAML names. No host creates this control and no GridAPI call sends a
        // customer-side manual RFQ, so they do nothing.
        private void OnCMBCurrencyChanged(object sender, SelectionChangedEventArgs e) { }

        private void OnCMBCurrencyKeyDown(object sender, System.Windows.Input.KeyEventArgs e) { }

        private void OnButtonRequestClick(object sender, RoutedEventArgs e) { }

        private void OnButtonToggleClick(object sender, RoutedEventArgs e) { }

        private void OnButtonClearClick(object sender, RoutedEventArgs e) { }

        private void OnButtonMantectorCancelClick(object sender, RoutedEventArgs e) { }

        private void OnButtonBidClick(object sender, RoutedEventArgs e) { }

        private void OnButtonOfferClick(object sender, RoutedEventArgs e) { }

        private void OnRetryMRFQClick(object sender, RoutedEventArgs e) { }
    }
}
