/*
 * Shows a trade id with a button that copies it to the clipboard and logs the outcome; the button
 * can be hidden or restyled for the current theme.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using BrameVan.Portable.Utils;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for TradeIdControl.xaml
    /// </summary>
    public partial class TradeIdControl : UserControl
    {
        public TradeIdControl()
        {
            InitializeComponent();
            buttonCopyToClipboard.Click += OnCopyToClipboardClick;
        }

        public string TradeId { get { return textBlockTradeId.Text; } set { textBlockTradeId.Text = value; } }

        public void HideCopyToClipboard()
        {
            // Collapsed removes the button from layout, so it takes no space.
            buttonCopyToClipboard.Visibility = Visibility.Collapsed;
        }

        public void ApplyTheme()
        {
            buttonCopyToClipboard.Style = Application.Current.Resources["FXIImageButton"] as Style;
        }

        private void OnCopyToClipboardClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clipboard.SetText throws on null text or when the clipboard cannot be opened.
                // Both cases are caught and logged at high level instead of reaching the UI.
                Clipboard.SetText(TradeId);
                MessageLogger.Instance.LogMessage(MessageLogTypes.TRADING, LogLevels.None, string.Format(CultureInfo.InvariantCulture, "Trade Id:{0} is copied to Clipboard", TradeId));
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.TRADING, LogLevels.High, ex.ToString());
            }
        }
    }
}
