/*
 * Displays one swap-points quote as a tenor with bid and offer points, and the properties read and
 * write the text blocks directly. Hovering swaps the border brush between a focus colour and the
 * background colour, both taken from application resources, so the border only stands out while
 * hovered. A left click raises Clicked with empty arguments. ApplyTheme reads the resources when
 * it is called, so it shows whatever theme is loaded at that moment. Clear blanks the prices but
 * keeps the tenor.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;


namespace PrineLia.UI
{
    public partial class SwapPointsControl : UserControl
    {
        #region Constructors

        public SwapPointsControl()
        {
            InitializeComponent();
            Initialize();
        }

        #endregion

        #region Private Methods

        private void Initialize()
        {
            this.MouseEnter += new System.Windows.Input.MouseEventHandler(OnMouseEnter);
            this.MouseLeave += new System.Windows.Input.MouseEventHandler(OnMouseLeave);
            this.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(OnMouseLeftButtonDown);
        }

        #endregion

        #region Properties

        public string Tenor
        {
            get { return tenorTextBlock.Text; }
            set { tenorTextBlock.Text = value; }
        }

        public string BidPoints
        {
            get { return bidPointsTextBlock.Text; }
            set { bidPointsTextBlock.Text = value; }
        }

        public string OfferPoints
        {
            get { return offerPointsTextBlock.Text; }
            set { offerPointsTextBlock.Text = value; }
        }

        #endregion

        #region Event Handlers

        private void OnMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // The as cast yields null if the resource is not a SolidColorBrush, which leaves the
            // border with no brush.
            var brushBorder = Application.Current.Resources["FXIControlFocusBorderColor"] as SolidColorBrush;
            controlBorder.BorderBrush = brushBorder;
        }

        private void OnMouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var spcBrush = Application.Current.Resources["spcSwapPointsBackground"] as SolidColorBrush;
            // Resetting to the background brush, as ApplyTheme does, makes the border blend into
            // the fill again.
            controlBorder.BorderBrush = spcBrush; 
        }

        private void OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Clicked is null when nobody has subscribed, and the check avoids invoking a null
            // delegate.
            if (Clicked != null)
            {
                Clicked(this, new System.EventArgs());
            }
        }

        #endregion

        #region Public Methods

        public void ApplyTheme()
        {
            controlBorder.Background = Application.Current.Resources["spcSwapPointsBackground"] as SolidColorBrush;
            controlBorder.BorderBrush = Application.Current.Resources["spcSwapPointsBackground"] as SolidColorBrush;
            tenorTextBlock.Foreground = Application.Current.Resources["spcSwapTenorsForeground"] as SolidColorBrush;
            // The chained assignment gives bid and offer one shared brush.
            bidPointsTextBlock.Foreground = offerPointsTextBlock.Foreground = Application.Current.Resources["spcSwapPointsForeground"] as SolidColorBrush;
        }

        public void Clear()
        {
            // Tenor is left unchanged, so the row still shows which tenor has no quote.
            BidPoints = OfferPoints = "--";
        }

        #endregion

        #region Public Events

        public event EventHandler Clicked;

        #endregion
    }
}
