/*
 * Shows a modal alert or validation dialog styled from application resources. Both constructors
 * run Initialize, which loads the layout, sets the information icon, font and style, and wires the
 * five buttons: OK, Override and Yes close with DialogResult true, while Cancel and No close with
 * false. The header, text and image constructor then swaps the icon by AlertImages and fills the
 * text block. ShowValidationError places the window beside a control or centres it on the owner,
 * picks the visible buttons and the focused one, then blocks in ShowDialog.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using PrineLia.GlobalData;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for FXIAlertWindow.xaml
    /// </summary>
    public partial class FXIAlertWindow : FXIRadWindowBase
    {
        #region Constants

        /// <summary>
        /// Set as the window size just before ShowDialog; the width also decides whether the dialog
        /// fits to the right of the validated control.
        /// </summary>
        public const double VALIDATION_WINDOW_WIDTH = 400.0;
        public const double VALIDATION_WINDOW_HEIGHT = 160.0;
        public const double COMMAND_BUTTON_COLUMN_WIDTH = 80.0;

        #endregion

        #region Ctor
        /// <summary>
        /// Leaves the text block as the layout defines it; only the three-argument constructor
        /// writes alertText into it.
        /// </summary>
        public FXIAlertWindow()
        {
            Initialize();
        }

        public FXIAlertWindow(string HeaderText, string AlertText,AlertImages AlertImage)
        {
            Initialize();

            this.Header = HeaderText;
            alertText = AlertText;
            alertImage = AlertImage;

            BitmapImage icon = null;

            // Any value not listed below falls back to the information image.
            switch (alertImage)
            {
                case AlertImages.ForcedLogout:
                    icon = Application.Current.Resources["imageForcedLogout"] as BitmapImage;
                    break;

                case AlertImages.Error:
                    icon = Application.Current.Resources["imageError"] as BitmapImage;                    
                    break;

                case AlertImages.HighPriorityAlert:                    
                    icon = Application.Current.Resources["imageAlert"] as BitmapImage;
                    break;

                default:                    
                    icon = Application.Current.Resources["imageInformation"] as BitmapImage;
                    break;
            }

            // The as cast yields null for a missing or non-BitmapImage resource, and then the
            // information icon set by Initialize stays.
            if (icon != null)
            {
                imageAlert.Source = icon;
            }

            textBlockAlertText.Text = alertText;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// PointToScreen needs ControlValidated to be in a shown window, otherwise it throws
        /// InvalidOperationException.
        /// </summary>
        public void ShowValidationError(FrameworkElement ControlValidated, ValidationErrorWindowButtons ValidationErrorWindowButton, ValidationErrorWindowButtons DefaultButton)
        {
            //if ControlValidated is null, then show the window at center of the owner window
            if (ControlValidated != null)
            {
                this.WindowStartupLocation = WindowStartupLocation.Manual;

                double left, top;
                // Screen coordinates of the control's top-left corner; the dialog's top edge is
                // aligned with it.
                var pointFromScreen = ControlValidated.PointToScreen(new Point(0, 0));
                left = pointFromScreen.X;
                top = ControlValidated.PointToScreen(new Point(0, 0)).Y;
                var virtualScreenWidth = SystemParameters.VirtualScreenWidth;

                // The free space to the right of the control on the virtual screen decides the
                // side. With the control at X=1500, width 200 and a virtual width of 2000, the 300
                // left over is under 400, so the dialog goes to X=1100, left of the control. The
                // rendered width is used, so a control with no explicit Width is placed the same
                // way.
                double available = virtualScreenWidth - (left + ControlValidated.ActualWidth);
                if (available >= VALIDATION_WINDOW_WIDTH)
                {
                    left = left + ControlValidated.ActualWidth;
                }
                else
                {
                    left = left - VALIDATION_WINDOW_WIDTH;
                }

                this.Left = left;
                this.Top = top;
            }
            else
            {
                this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            // Values other than these three cases leave the layout's buttons and focus unchanged.
            switch (ValidationErrorWindowButton)
            {
                case ValidationErrorWindowButtons.OverrideCancel:

                    //hide and collapse OK button
                    columnOK.Width = new GridLength(0);
                    buttonOK.Visibility = Visibility.Collapsed;

                    //enable and show Override and Cancel buttons
                    columnOverride.Width = columnCancel.Width = new GridLength(80);
                    buttonOverride.Visibility = System.Windows.Visibility.Visible;
                    buttonCancel.Visibility = System.Windows.Visibility.Visible;

                    if (DefaultButton == ValidationErrorWindowButtons.Override)
                    {
                        buttonOverride.Focus();
                    }
                    else
                        buttonCancel.Focus();

                    // Preset to false, so a close that does not go through a button handler
                    // reports false.
                    DialogResult = false;
                    break;

                case ValidationErrorWindowButtons.YesNo:

                    //hide and collapse OK button
                    columnOK.Width = new GridLength(0);
                    buttonOK.Visibility = Visibility.Collapsed;

                    //enable and show Yes and No buttons
                    columnYes.Width = columnNo.Width = new GridLength(80);
                    buttonYes.Visibility = Visibility.Visible;
                    buttonNo.Visibility = Visibility.Visible;

                    if (DefaultButton == ValidationErrorWindowButtons.Yes)
                    {
                        buttonYes.Focus();
                    }
                    else
                        buttonNo.Focus();

                    DialogResult = false;

                    break;

                case ValidationErrorWindowButtons.OK:

                    buttonOK.Focus();
                    DialogResult = false;

                    break;
            }

            // The main window becomes the owner that CenterOwner uses; IsTopmost keeps the dialog
            // above other windows.
            this.Owner = Application.Current.MainWindow;
            this.IsTopmost = true;

            this.Width = VALIDATION_WINDOW_WIDTH;
            this.Height = VALIDATION_WINDOW_HEIGHT;
            // Blocks until a handler or a close ends the dialog; callers read DialogResult
            // afterwards for the choice.
            this.ShowDialog();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Setting it changes only the stored string; the visible text block is filled once, in the
        /// three-argument constructor.
        /// </summary>
        public string AlertMessage
        {
            get { return alertText; }
            set { alertText = value; }
        }

        /// <summary>
        /// As with AlertMessage, setting this does not change the displayed image.
        /// </summary>
        public AlertImages AlertIcon
        {
            get { return alertImage; }
            set { alertImage = value; }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Shared by OK, Override and Yes, so each of them means true to the caller.
        /// </summary>
        private void OnOKButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Shared by Cancel and No, so each of them means false to the caller.
        /// </summary>
        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            Close();
        }
        
        /// <summary>
        /// Runs first in both constructors, because named elements such as imageAlert and buttonOK
        /// exist only after InitializeComponent.
        /// </summary>
        private void Initialize()
        {
            InitializeComponent();

            BitmapImage icon = Application.Current.Resources["imageInformation"] as BitmapImage;
            if (icon != null)
            {
                imageAlert.Source = icon;
            }

            this.FontFamily = Application.Current.Resources["FXIFontName"] as System.Windows.Media.FontFamily;
            this.Style = Application.Current.Resources["AlertWindowStyle"] as Style;

            buttonOK.Click += OnOKButtonClick;
            buttonOverride.Click += OnOKButtonClick;
            buttonCancel.Click += OnCancelButtonClick;
            buttonYes.Click += OnOKButtonClick;
            buttonNo.Click += OnCancelButtonClick;
        }

        private string alertText = string.Empty;
        private AlertImages alertImage;

        #endregion
    }
}
