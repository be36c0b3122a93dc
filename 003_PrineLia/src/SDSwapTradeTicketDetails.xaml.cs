/*
 * Highlights which side the customer takes on each leg of a swap ticket. Every call first resets
 * all four leg borders and labels to neutral, then shows and recolours the one pair matching the
 * side, pairing a near-leg buy with a far-leg sell or the reverse.
 */
using BrameVan.Portable.Finance;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace PrineLia
{
    public partial class SDSwapTradeTicketDetails : UserControl
    {
        public SDSwapTradeTicketDetails()
        {
            InitializeComponent();
        }

        public void HighlightBuySellRow(TradeSide BuySell)
        {
            // Collapsing every border first means only the two borders shown below stay visible,
            // whatever the previous call chose.
            this.borderFarLegCustomerBuy.Visibility = Visibility.Collapsed;
            this.borderFarLegCustomerSell.Visibility = Visibility.Collapsed;
            this.borderNearLegCustomerBuy.Visibility = Visibility.Collapsed;
            this.borderNearLegCustomerSell.Visibility = Visibility.Collapsed;

            // These two lines return all four labels to the plain label brush before one pair is
            // recoloured.
            tblockNearLegCustBuys.Foreground = tblockFarLegCustSells.Foreground = Application.Current.Resources["sdTradeTicketLabelForeground"] as SolidColorBrush;
            tblockNearLegCustSells.Foreground = tblockFarLegCustBuys.Foreground = Application.Current.Resources["sdTradeTicketLabelForeground"] as SolidColorBrush;

            switch (BuySell)
            {
                case TradeSide.Buy:
                    this.borderNearLegCustomerBuy.Visibility = Visibility.Visible;
                    this.borderFarLegCustomerSell.Visibility = Visibility.Visible;

                    tblockNearLegCustBuys.Foreground = tblockFarLegCustSells.Foreground = Application.Current.Resources["sdSpotOutrightForeground"] as SolidColorBrush;

                    break;
                // Any value other than Buy, including Sell, highlights the near-leg sell and
                // far-leg buy.
                default:
                    this.borderNearLegCustomerSell.Visibility = Visibility.Visible;
                    this.borderFarLegCustomerBuy.Visibility = Visibility.Visible;

                    tblockNearLegCustSells.Foreground = tblockFarLegCustBuys.Foreground = Application.Current.Resources["sdSpotOutrightForeground"] as SolidColorBrush;

                    break;
            }
        }
    }
}
