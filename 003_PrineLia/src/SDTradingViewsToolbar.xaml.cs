/*
 * Provides a toolbar user control with two image buttons that switch between a spot/outright view
 * and a swap view. A click updates both button images so only the chosen one shows its selected
 * picture, then raises SDViewToggled carrying that view. Images, button style and the separator
 * brush all come from application-wide resources looked up by key. The constructor builds the XAML
 * content first and only then subscribes the click handlers.
 */
using System;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

using Telerik.Windows.Controls.Theming;

using BrameVan.Portable.GlobalData;
using BrameVan.Common.RefData;

namespace PrineLia
{
    /// <summary>
    /// Interaction logic for SDTradingViewsToolbar.xaml
    /// </summary>
    public partial class SDTradingViewsToolbar : UserControl
    {
        public SDTradingViewsToolbar()
        {
            // InitializeComponent has to run before Initialize, because the button fields that
            // Initialize subscribes to are only created from the XAML here; in the other order the
            // subscriptions would throw NullReferenceException.
            InitializeComponent();
            Initialize();
        }
        #region Virtuals

        #endregion
        #region Interface Implementations

        /// <summary>
        /// Selects a particular tab
        /// </summary>
        public void SelectView(FXIViews SelectedView)
        {
            // Each case sets both buttons, so exactly one shows its selected image. Any other
            // FXIViews value leaves both images as they were. A missing key, or a resource that is
            // not a BitmapImage, yields null content.
            switch (SelectedView)
            {
                case FXIViews.RFSSpotOutright:
                    buttonSpotOutright.Content = Application.Current.Resources["imageRFSSpotOutrightSelected"] as BitmapImage;
                    buttonSwap.Content = Application.Current.Resources["imageRFSSwapNotSelected"] as BitmapImage;
                    break;
                case FXIViews.RFSSwap:
                    buttonSwap.Content = Application.Current.Resources["imageRFSSwapSelected"] as BitmapImage;
                    buttonSpotOutright.Content = Application.Current.Resources["imageRFSSpotOutrightNotSelected"] as BitmapImage;
                    break;
            }
        }

        public void ApplyTheme()
        {
            try
            {
                // Both buttons share one style resource. The separator brush is applied only if
                // the resource really is a SolidColorBrush; otherwise null is assigned.
                buttonSpotOutright.Style = Application.Current.Resources["FXIImageButton"] as Style;
                buttonSwap.Style = Application.Current.Resources["FXIImageButton"] as Style;

                borderSeparator.Background = Application.Current.Resources["mpVerticalSeparatorBackground"] as SolidColorBrush;
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a failed theme change leaves the earlier
                // styling in place instead of propagating.
                BrameVan.Portable.Utils.MessageLogger.Instance.LogException(BrameVan.Portable.Utils.MessageLogTypes.ERROR, "Exception at SDTradingViewsToolbar.ApplyTheme", ex);
            }

        }
        public void InitializePostLogin()
        {
            
        }


        /// <summary>
        /// Raised only by the two click handlers, never by calling SelectView directly.
        /// </summary>
        public event EventHandler<SDViewToggledEventArgs> SDViewToggled;

        private void OnSwapClicked(object sender, RoutedEventArgs e)
        {
            // The images are updated before subscribers are notified, so handlers already see the
            // new selection on screen.
            SelectView(FXIViews.RFSSwap);
            if (SDViewToggled != null)
            {
                SDViewToggled(this, new SDViewToggledEventArgs(FXIViews.RFSSwap));
            }
        }

        private void OnSpotOutrightClicked(object sender, RoutedEventArgs e)
        {
            SelectView(FXIViews.RFSSpotOutright);
            if (SDViewToggled != null)
            {
                SDViewToggled(this, new SDViewToggledEventArgs(FXIViews.RFSSpotOutright));
            }
        }
        #endregion
        #region UI Helpers
        #endregion
        #region Utility
        #endregion
        #region MSGW Message Handling

        /// <summary>
        /// Runs once, from the constructor; a second call would subscribe the handlers twice and
        /// raise the event twice per click.
        /// </summary>
        private void Initialize()
        {
            buttonSpotOutright.Click += OnSpotOutrightClicked;
            buttonSwap.Click += OnSwapClicked;
        }
        #endregion
        #region Events
        private Options userOptions;
        #endregion
    }
    /// <summary>
    /// Carries the view the user has just switched to.
    /// </summary>
    public class SDViewToggledEventArgs : EventArgs
    {
        public SDViewToggledEventArgs(FXIViews CurrentView)
        {
            this.CurrentView = CurrentView;
        }
        public FXIViews CurrentView { get; set; }
    }
}
