/*
 * Toolbar for the FX board with an auto-arrange toggle and an add-currency-pair button, both
 * passing user actions to an attached FXBoardMediator. When the user toggles, the button's image
 * and tooltip are updated and the mediator's EnableAutoArrange or DisableAutoArrange is called.
 * SetAutoArrangeOn lets code change the state without those calls, and the mediator reads the
 * current mode back through IsAutoArrangeOn.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for FXBoardToolbar.xaml
    /// </summary>
    public partial class FXBoardToolbar : UserControl
    {
        #region Image resource variables

        const string IMAGE_URI_AUTO_ARRANGE_ON = @"/BrameVan.Common.Media;Component/TurnOnAutoArrange.png";
        const string IMAGE_URI_AUTO_ARRANGE_OFF = @"/BrameVan.Common.Media;Component/TurnOffAutoArrange.png";

        #endregion

        public FXBoardToolbar()
        {
            // InitializeComponent creates the named buttons from the XAML, so it has to run before
            // Initialize attaches handlers to them.
            InitializeComponent();

            Initialize();
        }

        private void Initialize()
        {
            btnToggleAutoArrange.Checked += OnToggleAutoArrangeChecked;
            btnToggleAutoArrange.Unchecked += OnToggleAutoArrangeUnChecked;

            btnAddCcyPair.Click += OnAddCcyPairClicked;
        }

        void OnToggleAutoArrangeUnChecked(object sender, RoutedEventArgs e)
        {
            btnToggleAutoArrange.Content = new BitmapImage(new Uri(IMAGE_URI_AUTO_ARRANGE_OFF, UriKind.RelativeOrAbsolute));


            btnToggleAutoArrange.ToolTip = BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("TOOLTIP_TURN_ON_AUTO_ARRANGE");
            // Without an attached mediator, only the button's look changes. With one, the toggle
            // is disabled while the mediator rearranges and resizes the board, and enabled again
            // when the call returns.
            if (FXBoardMediator != null)
            {
                btnToggleAutoArrange.IsEnabled = false;
                FXBoardMediator.DisableAutoArrange();
                btnToggleAutoArrange.IsEnabled = true;
            }
        }

        void OnToggleAutoArrangeChecked(object sender, RoutedEventArgs e)
        {
            btnToggleAutoArrange.Content = new BitmapImage(new Uri(IMAGE_URI_AUTO_ARRANGE_ON, UriKind.RelativeOrAbsolute));

            btnToggleAutoArrange.ToolTip = BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("TOOLTIP_TURN_OFF_AUTO_ARRANGE");
            if (FXBoardMediator != null)
            {
                btnToggleAutoArrange.IsEnabled = false;
                FXBoardMediator.EnableAutoArrange();
                btnToggleAutoArrange.IsEnabled = true;
            }
        }

        void OnRemoveCcyPairClicked(object sender, RoutedEventArgs e)
        {
        }

        void OnAddCcyPairClicked(object sender, RoutedEventArgs e)
        {
            if (FXBoardMediator != null)
            {
                FXBoardMediator.AddCcyPair();
            }
        }
        /// <summary>
        /// The 'as Style' cast gives null if the resource is absent or of another type, and that
        /// clears the button's style.
        /// </summary>
        public void ApplyTheme()
        {
            btnAddCcyPair.Style = Application.Current.Resources["FXIImageButton"] as Style;
            btnToggleAutoArrange.Style = Application.Current.Resources["FXIImageToggleButton"] as Style;
        }

        public void SetAutoArrangeOn(bool IsAutoArrangeOn)
        {
            // The handlers are detached first so that setting IsChecked does not call back into
            // the mediator. The FXBoardMediator constructor sets the mode through here while it is
            // still being built. Because the handlers are off, the image and tooltip are set
            // directly below.
            btnToggleAutoArrange.Checked -= OnToggleAutoArrangeChecked;
            btnToggleAutoArrange.Unchecked -= OnToggleAutoArrangeUnChecked;

            if (IsAutoArrangeOn)
            {
                btnToggleAutoArrange.IsChecked = true;
                btnToggleAutoArrange.ToolTip = BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("TOOLTIP_TURN_OFF_AUTO_ARRANGE");
                btnToggleAutoArrange.Content = new BitmapImage(new Uri(IMAGE_URI_AUTO_ARRANGE_ON, UriKind.RelativeOrAbsolute));
            }
            else
            {
                btnToggleAutoArrange.IsChecked = false;
                btnToggleAutoArrange.ToolTip = BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("TOOLTIP_TURN_ON_AUTO_ARRANGE");
                btnToggleAutoArrange.Content = new BitmapImage(new Uri(IMAGE_URI_AUTO_ARRANGE_OFF, UriKind.RelativeOrAbsolute));
            }

            btnToggleAutoArrange.Checked += OnToggleAutoArrangeChecked;
            btnToggleAutoArrange.Unchecked += OnToggleAutoArrangeUnChecked;
        }

        /// <summary>
        /// IsChecked is a nullable bool, and an indeterminate state counts as off.
        /// </summary>
        public bool IsAutoArrangeOn { get { return btnToggleAutoArrange.IsChecked ?? false; } }

        /// <summary>
        /// Stays null until the owner assigns it, because the mediator's constructor does not set
        /// it. Until then, the add button does nothing.
        /// </summary>
        public FXBoardMediator FXBoardMediator { get; set; }

    }
}
