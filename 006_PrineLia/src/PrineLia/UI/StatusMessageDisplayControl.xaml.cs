/*
 * Shows a status message as text with an optional icon, styled by message type. Text colour and
 * icon come from application-wide resources. The constructor taking a HideContent flag can also
 * make the icon, text and container background invisible. Every constructor calls
 * InitializeComponent before touching named elements, because those elements do not exist until it
 * runs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace PrineLia.UI
{
    public partial class StatusMessageDisplayControl : UserControl
    {
        /// <summary>
        /// Parameterless form leaves text, icon and colours as the XAML defines them.
        /// </summary>
        public StatusMessageDisplayControl()
        {
            this.InitializeComponent();
        }

        public StatusMessageDisplayControl(MesssageDisplayTypes MesssageDisplayType, string MessageText)
        {
            // Required to initialize variables
            InitializeComponent();
            this.textBlockMessage.Text = MessageText;
            BitmapImage SourceImage = null;

            // Resources are looked up with "as", so a missing key or a resource of the wrong type
            // yields null rather than an exception; a null brush is still assigned to Foreground.
            switch (MesssageDisplayType)
            {
                case MesssageDisplayTypes.Information:
                    SourceImage = Application.Current.Resources["informationMessageImage"] as BitmapImage;
                    this.textBlockMessage.Foreground = (Application.Current.Resources["informationMessageForeground"] as System.Windows.Media.SolidColorBrush);
                    break;
                // Success sets no image, so the icon keeps whatever Source the XAML gives it.
                case MesssageDisplayTypes.Success:
                    this.textBlockMessage.Foreground = (Application.Current.Resources["successMessageForeground"] as System.Windows.Media.SolidColorBrush);
                    break;
                case MesssageDisplayTypes.Error:
                    SourceImage = Application.Current.Resources["errorMessageImage"] as BitmapImage;
                    this.textBlockMessage.Foreground = (Application.Current.Resources["errorMessageForeground"] as System.Windows.Media.SolidColorBrush);
                    break;
                // Any other enum value keeps the XAML defaults for both colour and icon.
                default:
                    break;
            }

            // Guarding against null keeps the XAML icon when no resource image was found or
            // chosen.
            if (SourceImage != null)
            {
                this.imageIcon.Source = SourceImage;
            }
        }

        /// <summary>
        /// Same styling as the two-argument constructor, followed by an optional step that hides
        /// the content.
        /// </summary>
        public StatusMessageDisplayControl(MesssageDisplayTypes MesssageDisplayType, string MessageText, bool HideContent)
        {
            // Required to initialize variables
            InitializeComponent();
            this.textBlockMessage.Text = MessageText;
            BitmapImage SourceImage = null;

            switch (MesssageDisplayType)
            {
                case MesssageDisplayTypes.Information:
                    SourceImage = Application.Current.Resources["informationMessageImage"] as BitmapImage;
                    this.textBlockMessage.Foreground = (Application.Current.Resources["informationMessageForeground"] as System.Windows.Media.SolidColorBrush);
                    break;
                case MesssageDisplayTypes.Success:
                    this.textBlockMessage.Foreground = (Application.Current.Resources["successMessageForeground"] as System.Windows.Media.SolidColorBrush);
                    break;
                case MesssageDisplayTypes.Error:
                    SourceImage = Application.Current.Resources["errorMessageImage"] as BitmapImage;
                    this.textBlockMessage.Foreground = (Application.Current.Resources["errorMessageForeground"] as System.Windows.Media.SolidColorBrush);
                    break;
                default:
                    break;
            }

            if (SourceImage != null)
            {
                this.imageIcon.Source = SourceImage;
            }
            if (HideContent)
            {
                // Hidden, unlike Collapsed, still reserves the icon's layout space, so the hidden
                // control keeps the size it would have when visible.
                this.imageIcon.Visibility = Visibility.Hidden;
                // This runs after the switch, so it overrides the type-specific brush; the text
                // stays in place but cannot be seen.
                this.textBlockMessage.Foreground = System.Windows.Media.Brushes.Transparent;
                this.messageContainer.Background = System.Windows.Media.Brushes.Transparent;
            }
        }
    }
}
