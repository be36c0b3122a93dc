using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace PrineLia.UI
{
    /// <summary>
    /// A control to diaply a spread value.
    /// Xaml Usage:
    /// &lt;uilib:SpreadControl/&gt;
    /// Code Usage:
    /// Call SetSpread with the spread display text and whether the spread is negative.
    /// </summary>
    public partial class SpreadControl : UserControl
    {
        private LinearGradientBrush positiveSpreadBackColor ;
        private LinearGradientBrush negativeSpreadBackColor ;
        /// <summary>
        /// Starts at 10 and only a positive value can replace it, because the MaxSpread setter
        /// ignores zero and negatives.
        /// </summary>
        private double maxSpread = 10;
        private bool isNegativeSpread ;
        /// <summary>
        /// These brushes hold the defaults; ApplyTheme may swap positiveSpreadColor for a themed
        /// brush, while negativeSpreadColor always stays this red.
        /// </summary>
        private SolidColorBrush positiveSpreadColor = new SolidColorBrush(Color.FromArgb(255, 221, 221, 221));
        private SolidColorBrush negativeSpreadColor = new SolidColorBrush(Color.FromArgb(255, 255, 0, 0));

        /// <summary>
        /// Initializes a new instance of the <see cref="SpreadControl"/> class.
        /// </summary>
        public SpreadControl()
        {
            InitializeComponent();
            // Initialize runs after InitializeComponent because ApplyTheme, called at its end,
            // sets textBlockSpread, which exists only once the XAML is loaded.
            Initialize();
        }

        /// <summary>
        /// Inits the in code .
        /// </summary>
        private void Initialize()
        {
            this.positiveSpreadBackColor = new System.Windows.Media.LinearGradientBrush();
            this.positiveSpreadBackColor.StartPoint = new System.Windows.Point(0.5, 0);
            this.positiveSpreadBackColor.EndPoint = new System.Windows.Point(0.5, 1);

            GradientStop gs1 = new GradientStop();
            // Both stops share one colour, so the gradient draws as a flat fill; change both to
            // get a real gradient.
            gs1.Color = Color.FromArgb(255, 43, 126, 31);
            gs1.Offset = 0;

            GradientStop gs2 = new GradientStop();
            gs2.Color = Color.FromArgb(255, 43, 126, 31);
            gs2.Offset = 1;

            this.positiveSpreadBackColor.GradientStops.Add(gs1);
            this.positiveSpreadBackColor.GradientStops.Add(gs2);

            // Create the linear gradient brush.
            this.negativeSpreadBackColor = new System.Windows.Media.LinearGradientBrush();
            this.negativeSpreadBackColor.StartPoint = new System.Windows.Point(0.5, 0);
            this.negativeSpreadBackColor.EndPoint = new System.Windows.Point(0.5, 1);

            GradientStop gsA = new GradientStop();
            gsA.Color = Color.FromArgb(255, 176, 16, 24);
            gsA.Offset = 0;

            GradientStop gsB = new GradientStop();
            gsB.Color = Color.FromArgb(255, 176, 16, 24);
            gsB.Offset = 1;

            this.negativeSpreadBackColor.GradientStops.Add(gsA);
            this.negativeSpreadBackColor.GradientStops.Add(gsB);

            // Built-in brushes are made first so any theme resource missing from the application
            // resources leaves a usable fallback.
            this.ApplyTheme();
        }

        /// <summary>
        /// Sets the background.
        /// </summary>
        /// <param name="BackgroundBrush">The background brush.</param>
        public void SetBackground(Brush BackgroundBrush)
        {
            this.spreadContainer.Background = BackgroundBrush;
        }

        /// <summary>
        /// Gets or sets the maximum spread.
        /// </summary>
        /// <value>
        /// The maximum spread.
        /// </value>
        public double MaxSpread
        {
            get
            {
                return this.maxSpread;
            }
            set
            {
                // Zero or negative values are dropped silently and the previous maximum kept, so
                // callers get no error.
                if (value <= 0) return;
                this.maxSpread = value;
            }
        }

        /// <summary>
        /// Sets the spread.
        /// </summary>
        /// <param name="SpreadDisplayText">The spread display text.</param>
        /// <param name="IsNegativeSpread">if set to <c>true</c> [is negative spread].</param>
        public void SetSpread(string SpreadDisplayText, bool IsNegativeSpread)
        {
            this.textBlockSpread.Text = SpreadDisplayText;            
            // The flag is stored so ApplyTheme can recolour the text later without the caller
            // passing it again.
            this.isNegativeSpread = IsNegativeSpread;
            this.UpdateSpreadForeColor();
        }

        /// <summary>
        /// Updates the color of the spread fore.
        /// </summary>
        private void UpdateSpreadForeColor()
        {
            if (this.isNegativeSpread)
            {
                this.textBlockSpread.Foreground = this.negativeSpreadColor;
            }
            else
            {
                this.textBlockSpread.Foreground = this.positiveSpreadColor;
            }
        }

        /// <summary>
        /// Applies the theme.
        /// </summary>
        public void ApplyTheme()
        {
            // Each lookup falls back to the current brush when the key is absent or holds a
            // different brush type, because "as" yields null.
            LinearGradientBrush posBack = Application.Current.Resources["pscPositiveSpreadBackground"] as LinearGradientBrush;
            if (posBack != null)
            {
                this.positiveSpreadBackColor = posBack;
            }
            LinearGradientBrush negBack = Application.Current.Resources["pscNegativeSpreadBackground"] as LinearGradientBrush;
            if (negBack != null)
            {
                this.negativeSpreadBackColor = negBack;
            }

            // Only the positive foreground is themeable; there is no resource lookup for the
            // negative colour.
            SolidColorBrush posColor = Application.Current.Resources["pscForeground"] as SolidColorBrush;
            if (posColor != null)
            {
                this.positiveSpreadColor = posColor;
            }

            // Re-applies the foreground so a theme change recolours text already shown, using the
            // last value given to SetSpread.
            this.UpdateSpreadForeColor();

        }
    }
}
