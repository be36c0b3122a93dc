/*
 * Shows the mid price of a quote as pips and fractional pips, with a label whose colour the theme
 * sets. BigFigure is kept only in a private field and is never written to a text block, unlike
 * Pips and FractionalPips. ApplyTheme picks brushes from application resources according to the
 * theme held by the base class.
 */
namespace PrineLia.UI
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;


    public partial class FXMidPriceControlBasic : FXPriceControlBasicBase
    {
        #region Private Fields

        /// <summary>
        /// Backs BigFigure; nothing in this class displays it.
        /// </summary>
        private String bigFigure;

        #endregion

        #region Constructors

        /// <summary>
        /// Class Constructor
        /// </summary>
        public FXMidPriceControlBasic()
            : base()
        {
            // Initialize, from the base class, runs only after InitializeComponent has created the
            // named text blocks.
            InitializeComponent();
            Initialize();

        }

        #endregion

        #region Public Methods

        public override void ApplyTheme()
        {
            // The LiquidityManager theme, and any value not listed, leave every colour unchanged.
            switch (priceControlTheme)
            {
                case FXPriceControlBasicThemes.Default:
                    // The label takes the resource keyed for the mid big figure.
                    midLabelTextBlock.Foreground = (Brush)(Application.Current.Resources["pcMidBigFigureForeground"] as SolidColorBrush);
                    pipsTextBlock.Foreground = (Brush)(Application.Current.Resources["pcMidPipsForeground"] as SolidColorBrush);
                    fractionalPipsTextBlock.Foreground = (Brush)(Application.Current.Resources["pcMidFractionalPipsForeground"] as SolidColorBrush);
                break;

                case FXPriceControlBasicThemes.LiquidityManager:
                break;

                // Price skewing recolours pips and fractional pips but leaves the label's colour
                // as it was.
                case FXPriceControlBasicThemes.PriceSkewing:
                    pipsTextBlock.Foreground = (Brush)(Application.Current.Resources["pcpsMidPipsForeground"] as SolidColorBrush);
                    fractionalPipsTextBlock.Foreground = (Brush)(Application.Current.Resources["pcpsMidFractionalPipsForeground"] as SolidColorBrush);
                break;
            }
        }


        #endregion // Public Methods

        #region Public Properties

        public override String BigFigure
        {
            get
            {
                return bigFigure;
            }
            set
            {
                bigFigure = value;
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
