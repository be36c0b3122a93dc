/*
 * A WPF user control for a spot outright trade ticket with customer buy and sell rows. It
 * highlights the row that matches a trade side, using brushes from the application resources.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using BrameVan.Portable.Finance;


namespace PrineLia
{
    /// <summary>
    /// Interaction logic for SpotOutrightTradeTicketDetails.xaml
    /// </summary>
    public partial class SpotOutrightTradeTicketDetails : UserControl
    {
        public SpotOutrightTradeTicketDetails()
        {
            InitializeComponent();
        }

        public void HighlightBuySellRow(TradeSide BuySell)
        {
            // Clear both rows first so that only one stays highlighted across repeated calls.
            borderCustomerSell.Background = null;
            borderCustomerBuy.Background = null;
            // Any side other than Buy takes the sell branch.
            if (BuySell == TradeSide.Buy)
            {
                borderCustomerBuy.Background = Application.Current.Resources["sdBuyButtonBackground"] as SolidColorBrush;
                // One shared foreground brush styles both the header and the account text.
                textBlockCustBuysHeader.Foreground = textBlockBuyCustomerAccount.Foreground = Application.Current.Resources["sdSpotOutrightForeground"] as SolidColorBrush;
            }
            else
            {
                borderCustomerSell.Background = Application.Current.Resources["sdSellButtonBackground"] as SolidColorBrush;
                textBlockCustSellsHeader.Foreground = textBlockSellCustomerAccount.Foreground = Application.Current.Resources["sdSpotOutrightForeground"] as SolidColorBrush;
            }
        }
    }
}
