#region Using Directives

using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

#endregion


namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for SkewIndicatorControl.xaml
    /// </summary>
    public partial class SkewIndicatorControl : UserControl
    {

        #region Member variables

        /// <summary>
        /// Always non-negative, because the Spread setter stores the absolute value.
        /// </summary>
        private decimal spread;
        private decimal skew;

        /// <summary>
        /// This will be considered as mid spread when there is no spread
        /// but only the skew. This value cannot be zero.
        /// </summary>
        public decimal MIN_SPREAD = 0.2M;
        
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes the control
        /// </summary>
        public SkewIndicatorControl()
        {
            InitializeComponent();

            Initialize();
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Chooses the bar brushes by IsEnabled. The disabled state has its own resource keys,
        /// including a separate one for the skew marker. A missing key or a non-SolidColorBrush
        /// resource gives a null fill.
        /// </summary>
        public void ApplyTheme()
        {
            if (this.IsEnabled)
            {
                mainGrid.Background = Application.Current.Resources["skiBackground"] as SolidColorBrush;
                spreadBar.Fill = Application.Current.Resources["skiSpreadBarBackground"] as SolidColorBrush;
                spreadMarker.Fill = Application.Current.Resources["skiSpreadBarBackground"] as SolidColorBrush;
                skewBar.Fill = Application.Current.Resources["skiSkewBarBackground"] as SolidColorBrush;
                skewMarker.Fill = Application.Current.Resources["skiSkewBarBackground"] as SolidColorBrush;
            }
            else
            {
                mainGrid.Background = Application.Current.Resources["skiDisabledBackground"] as SolidColorBrush;
                spreadBar.Fill = Application.Current.Resources["skiSpreadBarDisabledBackground"] as SolidColorBrush;
                spreadMarker.Fill = Application.Current.Resources["skiSpreadBarDisabledBackground"] as SolidColorBrush;
                skewBar.Fill = Application.Current.Resources["skiSkewBarDisabledBackground"] as SolidColorBrush;
                skewMarker.Fill = Application.Current.Resources["skiSkewMarkerDisabledBackground"] as SolidColorBrush;
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets the spread. The spread measures the wide of
        /// the spread. It is the total differene between the bid
        /// and offer price.
        /// </summary>
        public decimal Spread
        {
            get
            {
                return spread;
            }
            set
            {
                // Only the magnitude is kept. A negative input draws the same width as its
                // positive value, and direction comes from Skew alone.
                spread = Math.Abs(value);
                Update();
            }
        }

        /// <summary>
        /// Gets or sets the skew. The skew measures how much the
        /// mid spread is shifted from the centre of the spread.
        /// </summary>
        public decimal Skew
        {
            get
            {
                return skew;
            }
            set
            {
                skew = value;
                Update();
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Initializes the member variables of this class
        /// </summary>
        private void Initialize()
        {
            spread = 0M;
            skew = 0M;
                        
            // This first call runs before layout, while ActualWidth is still 0. The SizeChanged
            // handler hooked next recomputes the shift once the spread bar is measured.
            Update();
            spreadBar.SizeChanged += new SizeChangedEventHandler(OnSpreadBarSizeChanged);
            this.IsEnabledChanged += OnIsEnabledChanged;            
        }

        /// <summary>
        /// Event handler for spread bar size changed event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnSpreadBarSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The shift scales with the spread bar's rendered width, so it must be recomputed
            // whenever that width changes.
            UpdateSkewBar();
        }

        /// <summary>
        /// Event handler for the is enabled property changed event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Update and UpdateSkewBar do nothing while disabled, so this resets both bars to the
            // surrogate's full width and restores the XAML margins before re-theming.
            spreadBar.Width = spreadBarSurrogate.ActualWidth;
            skewBar.Width = spreadBarSurrogate.ActualWidth;
            skewBar.Margin = new Thickness(0, 3, 0, 3);
            skewMarker.Margin = new Thickness(0, 2, 0, 2);

            ApplyTheme();
        }

        /// <summary>
        /// Updates the control based on the current spread and skew
        /// values.
        /// </summary>
        private void Update()
        {
            // While disabled, new Spread and Skew values are stored but not drawn.
            if (!IsEnabled)
            {
                return;
            }

            if (spread == 0M)
            {
                spreadBar.Width = 0;
            }
            else
            {
                // NaN is WPF's Auto width, so it clears the explicit 0 and leaves the width to
                // layout.
                spreadBar.Width = double.NaN;
            }

            if (skew == 0M)
            {
                skewBar.Width = 0;
            }

            UpdateSkewBar();            
        }

        /// <summary>
        /// Updates the skew bar.
        /// </summary>
        private void UpdateSkewBar()
        {
            if (!IsEnabled)
            {
                return;
            }

            try
            {
                // The skew bar copies the spread bar's rendered width and is then moved only
                // through its margins.
                skewBar.Width = spreadBar.ActualWidth;

                if (spread != 0M)
                {
                    // For example, a 100 px bar, spread 2 and skew 0.5 give 100 / 2 * 0.5 * 2 = 50
                    // px. The zero-spread check above prevents a division by zero.
                    decimal shift = (decimal)spreadBar.ActualWidth / spread * skew * 2;

                    if (shift >= 0)
                    {
                        // A positive shift goes into the left margin and a negative one into the
                        // right, so Thickness only ever receives the magnitude.
                        skewBar.Margin = new Thickness((double)shift, 3, 0, 3);
                        skewMarker.Margin = new Thickness((double)shift, 2, 0, 2);
                    }
                    else
                    {
                        shift = Math.Abs(shift);
                        skewBar.Margin = new Thickness(0, 3, (double)shift, 3);
                        skewMarker.Margin = new Thickness(0, 2, (double)shift, 2);
                    }
                }
                else
                {
                    decimal shift = (decimal)spreadBarSurrogate.ActualWidth / this.MIN_SPREAD * skew * 2;

                    // With no spread, the bar and marker return to the centred XAML margins.
                    skewBar.Margin = new Thickness(0, 3, 0, 3);
                    skewMarker.Margin = new Thickness(0, 2, 0, 2);
                }
            }
            catch
            {
            }
        }

        #endregion
    }
}
