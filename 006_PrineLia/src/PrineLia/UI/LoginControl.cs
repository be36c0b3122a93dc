/*
 * Implements a WPF login panel that switches between static-password, one-time-password,
 * two-factor and change-password layouts by resizing grid rows and setting the control's own
 * Height. It forwards button clicks and Enter presses to subscribers through three custom events.
 * The currentLoginUIMode field is shared by the Show* methods and the Tab handling in OnKeyDown.
 * Any move out of change-password mode first goes through HidePasswordChangeUI, which restores the
 * login rows and recomputes Height from the one-time-password row. Row heights also act as state:
 * OnKeyDown picks which event to raise from whichever button row is non-zero. Host code reaches
 * the inner controls through read-only properties.
 */
#region Using Directives

using System;

using System.Windows;

using System.Windows.Controls;

using System.Windows.Input;

using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Input;

using BrameVan.Portable.Utils;

using BrameVan.Portable.GridAPI;

using BitmapImage = System.Windows.Media.Imaging.BitmapImage;
using Button = System.Windows.Controls.Button;
using PasswordBox = System.Windows.Controls.PasswordBox;
using TextBox = System.Windows.Controls.TextBox;


#endregion



namespace PrineLia.UI

{

    public partial class LoginControl : UserControl

    {

        #region Private Member Declarations

        public const int DEFAULT_ROW_HEIGHT = 40;
        public const int LOGIN_BUTTON_ROW_HEIGHT = 48;
        public const int LOGIN_CONTROL_EXPANDED_HEIGHT = 400;
        public const double LOGIN_CONTROL_HEIGHT = 360;
        /// <summary>
        /// The one-time-password row toggles between 0 and this height, and Height grows or shrinks
        /// by the same amount, so 360 plus 40 gives 400, the value of
        /// LOGIN_CONTROL_EXPANDED_HEIGHT.
        /// </summary>
        public const double LOGIN_CONTROL_EXPANDED_PASSWORD_ROW_HEIGHT = DEFAULT_ROW_HEIGHT;
        /// <summary>
        /// Absolute heights used in change-password mode: 415 with the guidelines expander closed
        /// and 655 with it open.
        /// </summary>
        public const double CHANGE_PWD_HEIGHT = 415;
        public const double CHANGE_PWD_WITH_GUIDELINES_HEIGHT = 655;
        /// <summary>
        /// Backing delegates for the public events below; each stays null until something
        /// subscribes, so every raising site checks for null first.
        /// </summary>
        private EventHandler SettingsButtonClickedEvent;
        private EventHandler LoginButtonClickedEvent;
        private EventHandler ChangePasswordButtonClickedEvent;

        /// <summary>
        /// Read by the Show* methods to decide whether the change-password layout must be undone,
        /// and by OnKeyDown to choose the Tab wrap-around behaviour.
        /// </summary>
        private LoginUIModes currentLoginUIMode;

        #endregion



        #region Constructor

        public LoginControl()

        {

            // Must run before any wiring below, because the named elements used from here on are
            // created by this call.
            InitializeComponent();



            this.currentLoginUIMode = LoginUIModes.StaticPasswordLogin;



            // Enter is not bound to the button here; the control-level KeyDown handler raises the
            // login or change-password event itself.
            this.buttonLogin.Click += new RoutedEventHandler(this.OnLoginButtonClick);

            this.KeyDown += new KeyEventHandler(this.OnKeyDown);

            this.buttonSettings.Click += new RoutedEventHandler(this.OnSettingsButtonClick);

            this.buttonChangePassword.Click += new RoutedEventHandler(this.OnChangePasswordButtonClick);

            // The double-click is swallowed so it does not bubble past the settings button.
            this.buttonSettings.MouseDoubleClick += new MouseButtonEventHandler(this.OnSettingsButtonMouseDoubleClick);



            // Both text boxes and all five password boxes select their whole content on focus, so
            // typing replaces the old value.
            this.textBoxOrgName.GotFocus += new RoutedEventHandler(this.OnTextBoxGotFocus);

            this.textBoxUserName.GotFocus += new RoutedEventHandler(this.OnTextBoxGotFocus);



            this.passwordBoxPassword.GotFocus += new RoutedEventHandler(this.OnPasswordBoxGotFocus);

            this.passwordBoxOneTimePassword.GotFocus += new RoutedEventHandler(this.OnPasswordBoxGotFocus);

            this.passwordBoxOldPassword.GotFocus += new RoutedEventHandler(this.OnPasswordBoxGotFocus);

            this.passwordBoxNewPassword.GotFocus += new RoutedEventHandler(this.OnPasswordBoxGotFocus);

            this.passwordBoxConfirmPassword.GotFocus += new RoutedEventHandler(this.OnPasswordBoxGotFocus);



            // Each box updates its own watermark as its content changes, showing prompt text only
            // while the box is empty.
            this.textBoxOrgName.TextChanged += new TextChangedEventHandler(this.OnOrgNameTextChanged);

            this.textBoxUserName.TextChanged += new TextChangedEventHandler(this.OnUserNameTextChanged);



            this.passwordBoxPassword.PasswordChanged += new RoutedEventHandler(this.OnPasswordTextChanged);

            this.passwordBoxOneTimePassword.PasswordChanged += new RoutedEventHandler(OnOneTimePasswordTextChanged);

            this.passwordBoxOldPassword.PasswordChanged += new RoutedEventHandler(OnOldPasswordTextChanged);

            this.passwordBoxNewPassword.PasswordChanged += new RoutedEventHandler(OnNewPasswordTextChanged);

            this.passwordBoxConfirmPassword.PasswordChanged += new RoutedEventHandler(OnConfirmPasswordTextChanged);



            // Opening or closing the guidelines expander resizes the whole control between the two
            // change-password heights.
            this.pwdGuidelines.expanderQuickStartCard.Expanded += new RadRoutedEventHandler(OnPasswordGuidelinesExpandedCollapsed);

            this.pwdGuidelines.expanderQuickStartCard.Collapsed += new RadRoutedEventHandler(OnPasswordGuidelinesExpandedCollapsed);



            // The indexer returns null for a missing key, and the "as" cast gives null for a
            // non-bitmap resource; either way the image is left empty.
            this.imageOrganization.Source = Application.Current.Resources["imageOrganization"] as BitmapImage;

            this.imageUser.Source = Application.Current.Resources["imageUser"] as BitmapImage;

            this.imagePassword.Source = Application.Current.Resources["imagePassword"] as BitmapImage;

            // The one-time, old, new and confirm password rows reuse the same password icon.
            this.imageOTP.Source = Application.Current.Resources["imagePassword"] as BitmapImage;
            this.imageOldPassword.Source = Application.Current.Resources["imagePassword"] as BitmapImage;
            this.imageNewPassword.Source = Application.Current.Resources["imagePassword"] as BitmapImage;
            this.imageConfirmPassword.Source = Application.Current.Resources["imagePassword"] as BitmapImage;

        }



        #endregion



        #region Public Methods

        /// <summary>
        /// Looks up the stored connection for the chosen host and fills in the name fields through
        /// PopulateConnectionDetails, which also clears the password.
        /// </summary>
        public void SetHost(BrameVan.Portable.GridAPI.HostOptions HostOptionSelected, string CustomHostName)
        {
            this.PopulateConnectionDetails(HostOptionSelected);
        }



        public void ShowStaticPasswordLoginUI()

        {

            // The change-password rows must be hidden first, because HidePasswordChangeUI resets
            // Height from the current one-time-password row, which the step below then adjusts.
            if (this.currentLoginUIMode == LoginUIModes.ChangePassword)
            {
                this.HidePasswordChangeUI();
            }

            this.currentLoginUIMode = LoginUIModes.StaticPasswordLogin;

            this.textBoxUserName.IsEnabled = true;

            this.passwordBoxPassword.IsEnabled = true;



            // Only shrinks when the row is open, so repeated calls do not subtract twice; for
            // example, Height goes from 400 to 360 once, and a second call leaves it at 360.
            if (this.rowOneTimePassword.Height.Value == LOGIN_CONTROL_EXPANDED_PASSWORD_ROW_HEIGHT)

            {

                this.rowOneTimePassword.Height = new GridLength(0);

                this.Height -= LOGIN_CONTROL_EXPANDED_PASSWORD_ROW_HEIGHT;

            }



            this.passwordBoxOneTimePassword.Visibility = Visibility.Hidden;

        }



        /// <summary>
        /// Disables the static password and shows the one-time-password box, growing the control by
        /// one row if needed.
        /// </summary>
        public void ShowOneTimePasswordLoginUI()

        {

            if (this.currentLoginUIMode == LoginUIModes.ChangePassword)
            {
                this.HidePasswordChangeUI();
            }

            this.currentLoginUIMode = LoginUIModes.OneTimePasswordLogin;

            this.passwordBoxPassword.IsEnabled = false;



            // Grows only when the row is collapsed, for example from 360 to 400, so switching
            // between the two OTP-using modes does not add the row height again.
            if (this.rowOneTimePassword.Height.Value == 0)

            {

                this.rowOneTimePassword.Height = new GridLength(LOGIN_CONTROL_EXPANDED_PASSWORD_ROW_HEIGHT);

                this.Height += LOGIN_CONTROL_EXPANDED_PASSWORD_ROW_HEIGHT;

            }



            this.passwordBoxOneTimePassword.Visibility = Visibility.Visible;

            this.passwordBoxOneTimePassword.IsEnabled = true;

        }

        /// <summary>
        /// Like the one-time-password mode, but the static password box stays enabled, so both the
        /// password and the one-time code are entered.
        /// </summary>
        public void Show2FAuthenicationLoginUI()
        {

            if (this.currentLoginUIMode == LoginUIModes.ChangePassword)
            {
                this.HidePasswordChangeUI();
            }
            this.currentLoginUIMode = LoginUIModes.TwoFactorAuthenticationLogin;
            this.passwordBoxPassword.IsEnabled = true;



            if (this.rowOneTimePassword.Height.Value == 0)
            {

                this.rowOneTimePassword.Height = new GridLength(LOGIN_CONTROL_EXPANDED_PASSWORD_ROW_HEIGHT);

                this.Height += LOGIN_CONTROL_EXPANDED_PASSWORD_ROW_HEIGHT;

            }



            this.passwordBoxOneTimePassword.Visibility = Visibility.Visible;

            this.passwordBoxOneTimePassword.IsEnabled = true;

        }



        /// <summary>
        /// Unlike the other Show* methods, this sets an absolute Height instead of adjusting by
        /// row, so the one-time-password row state does not affect the result.
        /// </summary>
        public void ShowChangePasswordUI()

        {

            this.currentLoginUIMode = LoginUIModes.ChangePassword;



            this.rowOrgName.Height = new GridLength(0);

            this.rowPassword.Height = new GridLength(0);

            // With the login button row at zero height, OnKeyDown sends Enter to the
            // change-password event instead of the login event.
            this.rowLoginButton.Height = new GridLength(0);



            this.textBlockForgotPassword.Visibility = Visibility.Collapsed;

            this.buttonSettings.Visibility = Visibility.Hidden;



            this.rowHostOptions.Height = new GridLength(0);

            this.rowCustomHost.Height = new GridLength(0);


            // Controls in the collapsed rows are taken out of the tab order so Tab does not land
            // on invisible fields.
            this.textBoxOrgName.IsTabStop = this.passwordBoxPassword.IsTabStop = this.buttonLogin.IsTabStop = false;

            this.rowOldPassword.Height = new GridLength(LOGIN_CONTROL_EXPANDED_PASSWORD_ROW_HEIGHT);
            this.rowNewPassword.Height = new GridLength(LOGIN_CONTROL_EXPANDED_PASSWORD_ROW_HEIGHT);
            this.rowConfirmPassword.Height = new GridLength(LOGIN_CONTROL_EXPANDED_PASSWORD_ROW_HEIGHT);
            this.rowChangePasswordButton.Height = new GridLength(LOGIN_BUTTON_ROW_HEIGHT);
            // Auto lets the guidelines row take the size of its content when the expander opens or
            // closes.
            this.rowPwdGuidelines.Height = GridLength.Auto;
            this.pwdGuideContainer.Visibility = Visibility.Visible;



            // HidePasswordChangeUI overrides this later with 360 plus the one-time-password row
            // height.
            this.Height = CHANGE_PWD_HEIGHT;



            this.passwordBoxOneTimePassword.IsEnabled = false;



            this.passwordBoxOldPassword.IsTabStop = this.passwordBoxNewPassword.IsTabStop = this.passwordBoxConfirmPassword.IsTabStop = this.buttonChangePassword.IsTabStop = true;



            this.textBoxUserName.IsEnabled = false;



            this.passwordBoxOldPassword.Focus();

        }



        public void PopulateConnectionDetails(BrameVan.Portable.GridAPI.HostOptions HostOption)

        {

            // The connection is looked up from the shared ConnectionProperties instance by host
            // option; a null result clears the fields below.
            var connection = ConnectionProperties.Instance.GetConnectionDetails(HostOption);

            PopulateConnectionDetails(connection);

        }

        /// <summary>
        /// Fills the organization and user names from the given connection, or blanks them when it
        /// is null.
        /// </summary>
        public void PopulateConnectionDetails(BrameVan.Portable.GridAPI.Connection ConnectionDetails)

        {

            if (ConnectionDetails != null)

            {

                this.OrgNameTextBox.Text = ConnectionDetails.OrgName;

                this.UserNameTextBox.Text = ConnectionDetails.UserName;

            }

            else
            {
                this.OrgNameTextBox.Text = string.Empty;
                this.UserNameTextBox.Text = string.Empty;
            }

            // The password is cleared in both branches, so a password typed for one connection
            // does not carry over to the next.
            this.PasswordBox.Password = String.Empty;

        }



        /// <summary>
        /// Delegates to the embedded guidelines control.
        /// </summary>
        public void ExpandPasswordGuidelines()

        {

            this.pwdGuidelines.Expand();

        }

        #endregion



        #region Public Events

        /// <summary>
        /// Explicit accessors wrap the private delegates so the class can raise the same event from
        /// both a button click and the Enter key.
        /// </summary>
        public event EventHandler SettingsButtonClicked
        {
            add { this.SettingsButtonClickedEvent += value; }
            remove { this.SettingsButtonClickedEvent -= value; }
        }

        public event EventHandler LoginButtonClicked
        {
            add { this.LoginButtonClickedEvent += value; }
            remove { this.LoginButtonClickedEvent -= value; }
        }

        public event EventHandler ChangePasswordButtonClicked
        {
            add { this.ChangePasswordButtonClickedEvent += value; }
            remove { this.ChangePasswordButtonClickedEvent -= value; }
        }
        #endregion



        #region Public Properties

        /// <summary>
        /// These read-only properties expose the inner elements so host code can set texts, read
        /// the passwords and drive the progress bar and message blocks.
        /// </summary>
        public TextBlock ForgotPasswordTextBlock

        {

            get

            {

                return this.textBlockForgotPassword;

            }

        }



        public TextBlock ContactUsTextBlock

        {

            get

            {

                return this.textBlockContactUs;

            }

        }



        public TextBlock HelpTextBlock

        {

            get

            {

                return this.textBlockHelp;

            }

        }



        public TextBox OrgNameTextBox

        {

            get

            {

                return this.textBoxOrgName;

            }

        }



        public TextBox UserNameTextBox

        {

            get

            {

                return this.textBoxUserName;

            }

        }



        public PasswordBox PasswordBox

        {

            get

            {

                return this.passwordBoxPassword;

            }

        }



        public PasswordBox OneTimePasswordBox

        {

            get

            {

                return this.passwordBoxOneTimePassword;

            }

        }



        public Button LoginButton

        {

            get

            {

                return this.buttonLogin;

            }

        }



        public PasswordBox OldPasswordBox

        {

            get

            {

                return this.passwordBoxOldPassword;

            }

        }



        public PasswordBox NewPasswordBox

        {

            get

            {

                return this.passwordBoxNewPassword;

            }

        }



        public PasswordBox ConfirmPasswordBox

        {

            get

            {

                return this.passwordBoxConfirmPassword;

            }

        }



        public Button ChangePasswordButton

        {

            get

            {

                return this.buttonChangePassword;

            }

        }



        public TextBlock AppVersionTextBlock

        {

            get

            {

                return this.textBlockAppVersion;

            }

        }



        public RadProgressBar LoginProgressBar

        {

            get

            {

                return this.progressBarLogin;

            }

        }



        public TextBlock StatusMessageTextBlock

        {

            get

            {

                return this.textBlockStatusMsg;

            }

        }



        public TextBlock ErrorMessageTextBlock

        {

            get

            {

                return this.textBlockErrMsg;

            }

        }



        #endregion



        #region Private Methods

        /// <summary>
        /// Reverses ShowChangePasswordUI. Callers then set the mode and adjust the
        /// one-time-password row, and they rely on Height being rebuilt here from that row.
        /// </summary>
        private void HidePasswordChangeUI()
        {
            rowOldPassword.Height = rowNewPassword.Height = rowConfirmPassword.Height = rowChangePasswordButton.Height = new GridLength(0);
            // The organization, password and login button rows are all restored to the 40-unit row
            // height.
            rowOrgName.Height = rowPassword.Height = rowLoginButton.Height = new GridLength(LOGIN_CONTROL_EXPANDED_PASSWORD_ROW_HEIGHT);

            buttonSettings.Visibility = Visibility.Visible;

            textBlockForgotPassword.Visibility = Visibility.Visible;

            this.pwdGuideContainer.Visibility = Visibility.Collapsed;

            // For example, with the one-time-password row open (40), Height becomes 400; with it
            // collapsed, Height becomes 360.
            this.Height = LOGIN_CONTROL_HEIGHT + this.rowOneTimePassword.Height.Value;

            this.textBoxUserName.IsEnabled = true;

            this.textBoxOrgName.IsTabStop = this.passwordBoxPassword.IsTabStop = this.buttonLogin.IsTabStop = true;

            // Both login passwords are cleared on the way back, so the user starts the login step
            // with empty password fields.
            this.passwordBoxPassword.Password = this.passwordBoxOneTimePassword.Password = String.Empty;

            this.passwordBoxPassword.Focus();
        }

        /// <summary>
        /// Sets the watermark to the localized prompt from MessageDisplayUtils when the box is
        /// empty, and to an empty string once text is present, so the prompt and the typed text
        /// never show together.
        /// </summary>
        private void OnOrgNameTextChanged(object sender, TextChangedEventArgs e)

        {

            textBoxOrgName.SetValue(TextBoxHelper.WatermarkProperty, (textBoxOrgName.Text == string.Empty ? MessageDisplayUtils.Instance.GetDisplayText("LOGIN_WATERMARK_ORGANIZATION") : string.Empty));

        }



        private void OnUserNameTextChanged(object sender, TextChangedEventArgs e)

        {

            textBoxUserName.SetValue(TextBoxHelper.WatermarkProperty, (textBoxUserName.Text == string.Empty ? MessageDisplayUtils.Instance.GetDisplayText("LOGIN_WATERMARK_USERNAME") : string.Empty));

        }



        /// <summary>
        /// The password boxes follow the same rule as the text boxes, reading Password instead of
        /// Text and setting the PasswordBoxHelper watermark.
        /// </summary>
        private void OnPasswordTextChanged(object sender, RoutedEventArgs e)
        {
            passwordBoxPassword.SetValue(PasswordBoxHelper.WatermarkProperty, (passwordBoxPassword.Password == string.Empty ? MessageDisplayUtils.Instance.GetDisplayText("LOGIN_WATERMARK_PASSWORD") : string.Empty));
        }



        private void OnOneTimePasswordTextChanged(object sender, RoutedEventArgs e)
        {
            passwordBoxOneTimePassword.SetValue(PasswordBoxHelper.WatermarkProperty, (passwordBoxOneTimePassword.Password == string.Empty ? MessageDisplayUtils.Instance.GetDisplayText("LOGIN_WATERMARK_ONETIME_PASSWORD") : string.Empty));
        }



        private void OnConfirmPasswordTextChanged(object sender, RoutedEventArgs e)

        {

            passwordBoxConfirmPassword.SetValue(PasswordBoxHelper.WatermarkProperty, (passwordBoxConfirmPassword.Password == string.Empty ? MessageDisplayUtils.Instance.GetDisplayText("LOGIN_WATERMARK_CONFIRM_PASSWORD") : string.Empty));

        }



        private void OnNewPasswordTextChanged(object sender, RoutedEventArgs e)

        {

            passwordBoxNewPassword.SetValue(PasswordBoxHelper.WatermarkProperty, (passwordBoxNewPassword.Password == string.Empty ? MessageDisplayUtils.Instance.GetDisplayText("LOGIN_WATERMARK_NEW_PASSWORD") : string.Empty));

        }



        private void OnOldPasswordTextChanged(object sender, RoutedEventArgs e)

        {

            passwordBoxOldPassword.SetValue(PasswordBoxHelper.WatermarkProperty, (passwordBoxOldPassword.Password == string.Empty ? MessageDisplayUtils.Instance.GetDisplayText("LOGIN_WATERMARK_OLD_PASSWORD") : string.Empty));

        }



        /// <summary>
        /// Handles Enter and Tab at control level, for keys raised anywhere inside the panel.
        /// </summary>
        private void OnKeyDown(object sender, KeyEventArgs e)

        {

            if (e.Key == Key.Return)

            {

                // The visible button row decides the action: the login row is non-zero in every
                // login mode, and it is zeroed only in change-password mode, where the
                // change-password row takes over.
                if (this.rowLoginButton.Height.Value != 0)

                {

                    if (LoginButtonClickedEvent != null)

                    {

                        // Unlike OnLoginButtonClick, this path does not clear the error message
                        // before raising the event.
                        LoginButtonClickedEvent(this, new EventArgs());

                    }

                }

                else if (this.rowChangePasswordButton.Height.Value != 0)

                {

                    if (ChangePasswordButtonClickedEvent != null)

                    {

                        ChangePasswordButtonClickedEvent(this, new EventArgs());

                    }

                }

            }

            else if (e.Key == Key.Tab)

            {

                // Only the static-password and change-password modes wrap focus; in the two
                // one-time-password modes, Tab follows the normal order.
                switch (this.currentLoginUIMode)

                {

                    case LoginUIModes.StaticPasswordLogin:

                        // Tab from the login button wraps back to the organization field. The
                        // modifier keys are not checked in this mode, so Shift+Tab from the button
                        // also jumps there.
                        if (this.buttonLogin.IsFocused)

                        {

                            this.textBoxOrgName.Focus();

                            e.Handled = true;

                        }

                        break;



                    case LoginUIModes.ChangePassword:

                        // Shift+Tab from the change button moves back to the confirm field, while
                        // plain Tab wraps around to the old-password field, keeping focus within
                        // the change-password rows.
                        if (KeyboardModifiers.Modifiers == ModifierKeys.Shift)

                        {

                            if (this.buttonChangePassword.IsFocused)

                            {

                                this.passwordBoxConfirmPassword.Focus();

                                e.Handled = true;

                            }

                        }

                        else if (this.buttonChangePassword.IsFocused)

                        {

                            this.passwordBoxOldPassword.Focus();

                            e.Handled = true;

                        }

                        break;

                }

            }

        }



        private void OnTextBoxGotFocus(object sender, RoutedEventArgs e)

        {

            // The "as" cast with a null check ignores any sender that is not a TextBox, even
            // though only text boxes are wired to this handler.
            TextBox textBox = sender as TextBox;

            if (textBox != null)

                textBox.SelectAll();

        }



        private void OnPasswordBoxGotFocus(object sender, RoutedEventArgs e)

        {

            PasswordBox passwordBox = sender as PasswordBox;

            if (passwordBox != null)

                passwordBox.SelectAll();

        }



        private void OnLoginButtonClick(object sender, RoutedEventArgs e)

        {

            // Any previous error text is cleared before subscribers start a new login attempt.
            this.textBlockErrMsg.Text = string.Empty;

            if (LoginButtonClickedEvent != null)

            {

                LoginButtonClickedEvent(this, new EventArgs());

            }

        }



        private void OnSettingsButtonClick(object sender, RoutedEventArgs e)

        {

            if (SettingsButtonClickedEvent != null)

            {

                SettingsButtonClickedEvent(this, new EventArgs());

            }

        }



        private void OnChangePasswordButtonClick(object sender, RoutedEventArgs e)

        {

            if (ChangePasswordButtonClickedEvent != null)

            {

                ChangePasswordButtonClickedEvent(this, new EventArgs());

            }

        }



        private void OnSettingsButtonMouseDoubleClick(object sender, MouseButtonEventArgs e)

        {

            // Marking the event handled stops the double-click from routing to parent elements
            // after the single Click has already fired.
            e.Handled = true;

        }



        private void OnPasswordGuidelinesExpandedCollapsed(object sender, RadRoutedEventArgs e)

        {

            // Switches between 655 with the guidelines shown and 415 without them.
            if (this.pwdGuidelines.expanderQuickStartCard.IsExpanded)

                this.Height = LoginControl.CHANGE_PWD_WITH_GUIDELINES_HEIGHT;

            else

                this.Height = LoginControl.CHANGE_PWD_HEIGHT;

        }



        #endregion

    }

}
