/*
 * Shows the offer side of a quote split into big figure, pips and fractional pips, each property
 * reading and writing one text block. ApplyTheme colours those three parts from application
 * resources. It chooses the resource key prefix by the theme held in the base class's
 * priceControlTheme.
 */
namespace PrineLia.UI
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;


    public partial class FXOfferPriceControlBasic : FXPriceControlBasicBase
    {
        #region Constructors

        /// <summary>
        /// Class Constructor
        /// </summary>
        public FXOfferPriceControlBasic()
            : base()
        {
            // Initialize, from the base class, runs only after InitializeComponent has created the
            // named text blocks that the properties use.
            InitializeComponent();
            Initialize();

        }

        #endregion

        #region Public Methods

        public override void ApplyTheme()
        {
            // Every listed theme sets all three foregrounds, with keys prefixed pc for Default,
            // pclm for LiquidityManager and pcps for PriceSkewing; any other value leaves the
            // colours unchanged. For example, PriceSkewing gives the pips block the
            // pcpsOfferPipsForeground brush.
            switch (priceControlTheme)
            {
                case FXPriceControlBasicThemes.Default:
                    // The as cast yields null when a resource is not a SolidColorBrush, which
                    // leaves that text block with a null foreground.
                    bigFigureTextBlock.Foreground = (Brush)(Application.Current.Resources["pcOfferBigFigureForeground"] as SolidColorBrush);
                    pipsTextBlock.Foreground = (Brush)(Application.Current.Resources["pcOfferPipsForeground"] as SolidColorBrush);
                    fractionalPipsTextBlock.Foreground = (Brush)(Application.Current.Resources["pcOfferFractionalPipsForeground"] as SolidColorBrush);
                    break;
                case FXPriceControlBasicThemes.LiquidityManager:
                    bigFigureTextBlock.Foreground = (Brush)(Application.Current.Resources["pclmOfferBigFigureForeground"] as SolidColorBrush);
                    pipsTextBlock.Foreground = (Brush)(Application.Current.Resources["pclmOfferPipsForeground"] as SolidColorBrush);
                    fractionalPipsTextBlock.Foreground = (Brush)(Application.Current.Resources["pclmOfferFractionalPipsForeground"] as SolidColorBrush);
                    break;
                case FXPriceControlBasicThemes.PriceSkewing:
                    bigFigureTextBlock.Foreground = (Brush)(Application.Current.Resources["pcpsOfferBigFigureForeground"] as SolidColorBrush);
                    pipsTextBlock.Foreground = (Brush)(Application.Current.Resources["pcpsOfferPipsForeground"] as SolidColorBrush);
                    fractionalPipsTextBlock.Foreground = (Brush)(Application.Current.Resources["pcpsOfferFractionalPipsForeground"] as SolidColorBrush);
                    break;
            }
        }

        #endregion // Public Methods

        #region Public Properties

        /// <summary>
        /// Setting any of the three parts changes only its own text block; nothing here joins the
        /// parts into one price.
        /// </summary>
        public override String BigFigure
        {
            get
            {
                return bigFigureTextBlock.Text;
            }
            set
            {
                bigFigureTextBlock.Text = value;
            }
        }

        public override String Pips
        {
            get
            {
                return pipsTextBlock.Text;
            }
            set
            {
                pipsTextBlock.Text = value;
            }
        }

        public override String FractionalPips
        {
            get
            {
                return fractionalPipsTextBlock.Text;
            }
            set
            {
                fractionalPipsTextBlock.Text = value;
            }
        }

        #endregion // Public Properties
    }
}
