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

        /// <summary>
        /// Id of the request the result view shows; empty until the host shows one.
        /// </summary>
        private string requestId = string.Empty;

        public FXIMarketRateResponseControl()
        {
            InitializeComponent();
        }

        #region Event handlers

        /// <summary>
        /// A new second currency clears the previous validation message.
        /// </summary>
        private void OnCMBCurrencyChanged(object sender, SelectionChangedEventArgs e)
        {
            textBlockValidationErrorStatus.Text = string.Empty;
        }

        /// <summary>
        /// Enter in the currency box requests the rate, as the Request button does.
        /// </summary>
        private void OnCMBCurrencyKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                OnButtonRequestClick(sender, e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Checks that a currency and a tenor are chosen, then shows the result view for the
        /// request and tells the host.
        /// </summary>
        private void OnButtonRequestClick(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(comboBoxSecondCCY.Text) || string.IsNullOrWhiteSpace(comboBoxTenor.Text))
            {
                textBlockValidationErrorStatus.Text = "Select a currency and a tenor.";
                return;
            }
            textBlockValidationErrorStatus.Text = string.Empty;
            textBlockMantectorStatus.Text = textBlockSingleRateCCY.Text + "/" + comboBoxSecondCCY.Text + " " + comboBoxTenor.Text;
            gridRetryView.Visibility = Visibility.Collapsed;
            gridRateRejection.Visibility = Visibility.Collapsed;
            gridResultView.Visibility = Visibility.Visible;
            buttonMantectorCancel.Visibility = Visibility.Visible;
            RaiseButtonClick(sender);
        }

        /// <summary>
        /// Swaps the fixed currency and the chosen second currency.
        /// </summary>
        private void OnButtonToggleClick(object sender, RoutedEventArgs e)
        {
            string singleRateCcy = textBlockSingleRateCCY.Text;
            textBlockSingleRateCCY.Text = comboBoxSecondCCY.Text;
            comboBoxSecondCCY.Text = singleRateCcy;
        }

        /// <summary>
        /// Empties the inputs and hides every result view.
        /// </summary>
        private void OnButtonClearClick(object sender, RoutedEventArgs e)
        {
            comboBoxSecondCCY.SelectedIndex = -1;
            comboBoxTenor.SelectedIndex = -1;
            textBlockValidationErrorStatus.Text = string.Empty;
            textBlockBidRate.Text = string.Empty;
            textBlockOfferRate.Text = string.Empty;
            textBlockBidTime.Text = string.Empty;
            textBlockOfferTime.Text = string.Empty;
            gridResultView.Visibility = Visibility.Collapsed;
            gridRetryView.Visibility = Visibility.Collapsed;
            gridRateRejection.Visibility = Visibility.Collapsed;
            requestId = string.Empty;
        }

        /// <summary>
        /// Cancels the shown request: the host is told, and the retry view offers it again.
        /// </summary>
        private void OnButtonMantectorCancelClick(object sender, RoutedEventArgs e)
        {
            RaiseButtonClick(sender);
            buttonMantectorCancel.Visibility = Visibility.Collapsed;
            gridResultView.Visibility = Visibility.Collapsed;
            textBlockMRFQText.Text = textBlockMantectorStatus.Text;
            textBlockMRFQRequestId.Text = "Id: " + requestId;
            gridRetryView.Visibility = Visibility.Visible;
        }

        private void OnButtonBidClick(object sender, RoutedEventArgs e)
        {
            RaiseButtonClick(sender);
        }

        private void OnButtonOfferClick(object sender, RoutedEventArgs e)
        {
            RaiseButtonClick(sender);
        }

        /// <summary>
        /// Requests the cancelled or expired rate again.
        /// </summary>
        private void OnRetryMRFQClick(object sender, RoutedEventArgs e)
        {
            OnButtonRequestClick(sender, e);
        }

        #endregion

        /// <summary>
        /// Raises ButtonClick for the shown request, with the clicked button as sender.
        /// </summary>
        private void RaiseButtonClick(object Button)
        {
            EventHandler<MRFQButtonClickEventArgs> handler = ButtonClick;
            if (handler != null)
            {
                handler(Button, new MRFQButtonClickEventArgs(requestId));
            }
        }
    }
}
