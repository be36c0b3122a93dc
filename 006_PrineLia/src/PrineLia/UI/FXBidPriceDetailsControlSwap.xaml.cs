/*
 * Shows the detail figures of a bid-side swap quote: spot rate, near and far points, and near and
 * far buy and sell amounts. Each of these properties reads and writes one text block. The control
 * has no event handlers of its own, and the provider name is kept in an auto property rather than
 * displayed. UpdateTheme paints every label with one bid label brush and every value with one bid
 * value brush, then colours the separator between near and far data.
 */
namespace PrineLia.UI
{
    using System;
    using System.Windows;
    using System.Windows.Media;

    using BrameVan.Portable.Finance;
    using BrameVan.Portable.GlobalData;

    public partial class FXBidPriceDetailsControlSwap : FXRFSPriceControlBase
    {
        #region Constructors

        /// <summary>
        /// The arguments go unchanged to the base class; InitializeComponent must run before any
        /// property touches the named text blocks.
        /// </summary>
        public FXBidPriceDetailsControlSwap(String UniqueId, Boolean BidControl, Int32 IndexAtBook) : base(UniqueId, BidControl, IndexAtBook)
        {
            this.InitializeComponent();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Only stored; unlike the other string properties here, it is not shown in any text block.
        /// </summary>
        public override String Provider
        {
            get;
            set;
        }

        /// <summary>
        /// The setter discards the value; this control shows no movement indicator.
        /// </summary>
        public override PriceMovementIndicators PriceMovementIndicator
        {
            set { }
        }


        public override String SpotRate
        {
            get
            {
                return spotRateTextBlock.Text;
            }
            set
            {
                spotRateTextBlock.Text = value;
            }
        }


        /// <summary>
        /// Near and far points each have their own text block, separate from the spot rate.
        /// </summary>
        public override String NearPoints
        {
            get
            {
                return nearPointsTextBlock.Text;
            }
            set
            {
                nearPointsTextBlock.Text = value;
            }
        }


        public override String FarPoints
        {
            get
            {
                return farPointsTextBlock.Text;
            }
            set
            {
                farPointsTextBlock.Text = value;
            }
        }


        /// <summary>
        /// BuyAmount and SellAmount map to the near-leg text blocks, while FarBuyAmount and
        /// FarSellAmount map to the far-leg ones.
        /// </summary>
        public override String BuyAmount
        {
            get
            {
                return nearBuyAmountTextBlock.Text;
            }
            set
            {
                nearBuyAmountTextBlock.Text = value;
            }
        }


        public override String SellAmount
        {
            get
            {
                return nearSellAmountTextBlock.Text;
            }
            set
            {
                nearSellAmountTextBlock.Text = value;
            }
        }


        public override String FarBuyAmount
        {
            get
            {
                return farBuyAmountTextBlock.Text;
            }
            set
            {
                farBuyAmountTextBlock.Text = value;
            }
        }


        public override String FarSellAmount
        {
            get
            {
                return farSellAmountTextBlock.Text;
            }
            set
            {
                farSellAmountTextBlock.Text = value;
            }
        }
        #endregion // Public Properties

        #region Protected Methods

        /// <summary>
        /// Only foregrounds and the separator fill are set here, and no background. Every label
        /// uses the same label resource and every value the same value resource, so changing either
        /// resource recolours all rows at once.
        /// </summary>
        protected override void UpdateTheme()
        {
            spotRateLabelTextBlock.Foreground = (Brush)(Application.Current.Resources["pcRFSBidAdditionalDataLabelForeground"] as SolidColorBrush);
            nearPointsLabelTextBlock.Foreground = (Brush)(Application.Current.Resources["pcRFSBidAdditionalDataLabelForeground"] as SolidColorBrush);
            farPointsLabelTextBlock.Foreground = (Brush)(Application.Current.Resources["pcRFSBidAdditionalDataLabelForeground"] as SolidColorBrush);

            spotRateTextBlock.Foreground = (Brush)(Application.Current.Resources["pcRFSBidAdditionalDataValueForeground"] as SolidColorBrush);
            nearPointsTextBlock.Foreground = (Brush)(Application.Current.Resources["pcRFSBidAdditionalDataValueForeground"] as SolidColorBrush);
            farPointsTextBlock.Foreground = (Brush)(Application.Current.Resources["pcRFSBidAdditionalDataValueForeground"] as SolidColorBrush);

            nearBuyAmountLabelTextBlock.Foreground = (Brush)(Application.Current.Resources["pcRFSBidAdditionalDataLabelForeground"] as SolidColorBrush);
            nearBuyAmountTextBlock.Foreground = (Brush)(Application.Current.Resources["pcRFSBidAdditionalDataValueForeground"] as SolidColorBrush);

            nearSellAmountLabelTextBlock.Foreground = (Brush)(Application.Current.Resources["pcRFSBidAdditionalDataLabelForeground"] as SolidColorBrush);
            nearSellAmountTextBlock.Foreground = (Brush)(Application.Current.Resources["pcRFSBidAdditionalDataValueForeground"] as SolidColorBrush);

            farSellAmountLabelTextBlock.Foreground = (Brush)(Application.Current.Resources["pcRFSBidAdditionalDataLabelForeground"] as SolidColorBrush);
            farSellAmountTextBlock.Foreground = (Brush)(Application.Current.Resources["pcRFSBidAdditionalDataValueForeground"] as SolidColorBrush);

            farBuyAmountLabelTextBlock.Foreground = (Brush)(Application.Current.Resources["pcRFSBidAdditionalDataLabelForeground"] as SolidColorBrush);
            farBuyAmountTextBlock.Foreground = (Brush)(Application.Current.Resources["pcRFSBidAdditionalDataValueForeground"] as SolidColorBrush);

            // The separator between the near and far figures uses its own resource rather than a
            // bid-specific one.
            rfsNearFarDataSeparator.Fill = (Brush)(Application.Current.Resources["rfsNearFarDataSeparatorColor"] as SolidColorBrush);
        }
        #endregion // Protected Methods
    }
}
