/*
 * Shows one channel row with a name or logo and an on/off toggle, and reports toggle clicks to its
 * owner. UpdateUI shows the image resource whose key is the upper-cased channel name if there is
 * one, and the text border otherwise. It then stores the name, sets the toggle from the state and
 * refreshes a mask that covers the row while the toggle is unchecked. The control does not send
 * any state change itself; it only raises ChannelStateToggleClicked.
 */
using System;
using System.Windows;
using BrameVan.Portable.GridAPI;
using PrineLia.UI;

namespace PrineLia.MarketMaker.UI
{
    /// <summary>
    /// Interaction logic for ChannelManagerControl.xaml
    /// </summary>
    public partial class ChannelManagerControl
    {
        private string channelName;

        public ChannelManagerControl()
        {
            InitializeComponent();
            Initialize();
        }
        public string ChannelName
        {
            get { return channelName; }
        }
        /// <summary>
        /// Resource lookup errors are swallowed, so the name, toggle state and mask below are still
        /// set even if the image part fails.
        /// </summary>
        public void UpdateUI(string Name, MarketMakerChannelStates ChannelState)
        {
            try
            {
                bool bImageLoaded = false;
                if (!string.IsNullOrEmpty(Name))
                {
                    System.Windows.Controls.Image image = new System.Windows.Controls.Image();

                    // A key such as "fxall" is looked up as "FXALL". A resource that exists but is
                    // not a BitmapImage counts as missing and falls back to the text border.
                    if(Application.Current.Resources[Name.ToUpper()] as System.Windows.Media.Imaging.BitmapImage != null)
                    {
                        channelBorder.Visibility = System.Windows.Visibility.Hidden;
                        channelImageBorder.Visibility = System.Windows.Visibility.Visible;
                        image.Source = Application.Current.Resources[Name.ToUpper()] as System.Windows.Media.Imaging.BitmapImage;
                        image.Stretch = System.Windows.Media.Stretch.None;
                        channelImageBorder.Child = image;

                        bImageLoaded = true;
                    }
                   
                }

                // Also runs for a null or empty name. It clears any logo left from an earlier
                // channel so a reused row does not show a stale image.
                if (!bImageLoaded)
                {
                    channelImageBorder.Child = null;
                    channelImageBorder.Visibility = System.Windows.Visibility.Hidden;
                    channelBorder.Visibility = System.Windows.Visibility.Visible;
                }
            }
            catch { }

            textBlockChannel.Text = channelName = Name;
            // The toggle is checked only when the state's underlying value is 0.
            buttonChannelStateToggle.IsChecked = ChannelState == 0 ? true : false;

            UpdateMask();
        }

        /// <summary>
        /// WPF toggles IsChecked before Click fires, so subscribers read the new state from
        /// buttonChannelStateToggle.
        /// </summary>
        private void OnChannelStateToggleButtonClick(object sender, RoutedEventArgs e)
        {
            if (ChannelStateToggleClicked != null)
            {
                ChannelStateToggleClicked(this, new EventArgs());
            }

            UpdateMask();
        }

        private void Initialize()
        {
            buttonChannelStateToggle.Click += OnChannelStateToggleButtonClick;
        }

        /// <summary>
        /// A null IsChecked counts as unchecked and shows the mask.
        /// </summary>
        private void UpdateMask()
        {
            channelOffMask.Visibility = buttonChannelStateToggle.IsChecked == true ?
                                                Visibility.Collapsed:
                                                Visibility.Visible;
        }

        public event EventHandler ChannelStateToggleClicked;
    }
}
