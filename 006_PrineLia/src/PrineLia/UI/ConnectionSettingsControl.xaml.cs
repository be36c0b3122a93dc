/*
 * Code-behind for a WPF login settings panel where the user picks a server host, a password mode
 * and proxy options. Host radio buttons, the custom-host box and the proxy expander all feed
 * HandleHostChange and CalculateSettingsControlHeight, which keep the hostOption field and the
 * control's Height in step with what is on screen. Each height change raises SettingsResized so a
 * containing window can resize to match. A key sequence checked by NewConnectionEasterEgg reveals
 * the hidden custom-host option. Callers read and write settings through the properties, which map
 * directly onto the XAML controls.
 */
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for ConnectionSettingsControl.xaml
    /// </summary>
    public partial class ConnectionSettingsControl : UserControl
    {
        #region Constants
        public const double CUSTOM_HOST_ROW_HEIGHT = 30;
        /// <summary>
        /// Height of the fixed part of the control; CalculateSettingsControlHeight adds the
        /// custom-host and proxy row heights to it.
        /// </summary>
        private const double SETTINGS_CONTROL_MIN_HEIGHT = 234;
        /// <summary>
        /// Proxy row height while the expander is open; the collapsed value leaves room for the
        /// expander header only.
        /// </summary>
        private const double PROXY_SETTINGS_EXPANDED_ROW_HEIGHT = 358;
        private const double PROXY_SETTINGS_COLLAPSED_ROW_HEIGHT = 30;
        #endregion

        #region Member Variables
        /// <summary>
        /// Last host recorded by HandleHostChange; it keeps its previous value, starting at the
        /// enum default, when no host radio button is checked.
        /// </summary>
        HostOptions hostOption;
        /// <summary>
        /// Receives each key from OnKeyUp and reports through IsCracked when the sequence that
        /// reveals the custom host has been typed.
        /// </summary>
        private NewConnectionEasterEgg newConnectionEasterEgg = new NewConnectionEasterEgg();
        #endregion

        public ConnectionSettingsControl()
        {
            InitializeComponent();

            // Checking the auto-config box enables the script address box, and the Unchecked
            // handler OnUseAutoConfigScriptcheckBoxChecked disables it again.
            checkBoxUseAutoConfigScript.Checked += OnUseAutoConfigScriptCheckBoxChecked;
            checkBoxUseAutoConfigScript.Unchecked += OnUseAutoConfigScriptcheckBoxChecked;
            checkBoxUseProxyServer.Checked += OnUseProxyServerCheckBoxChecked;
            checkBoxUseProxyServer.Unchecked += OnUseProxyServerCheckBoxUnchecked;

            // Subscribed after InitializeComponent, because the named XAML controls exist only
            // from that point on.
            SubscribeToControlEvents();
        }

        #region COMMON PUBLIC METHODS

        /// <summary>
        /// Checks the radio button for the given host, and for HOST_CUSTOM also fills in and shows
        /// the custom host box. Checking a button that was not already checked raises Checked,
        /// which runs OnHostOptionChanged. The explicit HandleHostChange at the end still updates
        /// hostOption and focus when the button was already checked or when the value matches no
        /// case.
        /// </summary>
        public void SetHost(HostOptions HostOptionSelected, string CustomHostName)
        {
            switch (HostOptionSelected)
            {
                case HostOptions.HOST_LIVE_NY: hostLive.IsChecked = true; break;
                case HostOptions.HOST_UAT: hostUAT.IsChecked = true; break;
                case HostOptions.HOST_LIVE_LDN: hostLiveLdn.IsChecked = true; break;
                case HostOptions.HOST_LIVE_TYO: hostLiveTyo.IsChecked = true; break;
                case HostOptions.HOST_DEMO: hostDemo.IsChecked = true; break;

                case HostOptions.HOST_CUSTOM:
                    hostCustom.IsChecked = true;
                    textBoxCustomHost.Text = CustomHostName;
                    customConnectionStackPanel.Visibility = Visibility.Visible;
                    hostCustom.Visibility = Visibility.Visible;
                    UpdateCustomHostTextBoxState(true);
                    break;
            }
            HandleHostChange();
        }

        /// <summary>
        /// Returns the radio button's Content as the display name. The result is empty for a value
        /// matched by no case and null when Content is not a string.
        /// </summary>
        public string GetDisplayConnectionName(HostOptions HostOption)
        {
            string hostName = string.Empty;

            switch (HostOption)
            {
                case HostOptions.HOST_LIVE_NY: hostName = hostLive.Content as string; break;
                case HostOptions.HOST_UAT: hostName = hostUAT.Content as string; break;
                case HostOptions.HOST_LIVE_LDN: hostName = hostLiveLdn.Content as string; break;
                case HostOptions.HOST_LIVE_TYO: hostName = hostLiveTyo.Content as string; break;
                case HostOptions.HOST_DEMO: hostName = hostDemo.Content as string; break;
                case HostOptions.HOST_CUSTOM: hostName = hostCustom.Content as string; break;
            }
            return hostName;
        }

        /// <summary>
        /// Static and any value matched by no case both select the static password button.
        /// </summary>
        public void SetAuthenticationMode(AuthenticationModes AuthenticationMode)
        {
            switch (AuthenticationMode)
            {
                case AuthenticationModes.OTP:
                    passwordOTP.IsChecked = true;
                    break;
                case AuthenticationModes.TwoFactor:
                    password2FA.IsChecked = true;
                    break;
                default:
                    passwordStatic.IsChecked = true;
                    break;
            }
        }

        /// <summary>
        /// Checks OTP first, then two-factor, and falls back to Static, so the result is Static
        /// whenever neither of those two buttons is checked.
        /// </summary>
        public AuthenticationModes GetAuthenticationMode()
        {
            if (passwordOTP.IsChecked == true)
            {
                return AuthenticationModes.OTP;
            }
            else if (password2FA.IsChecked == true)
            {
                return AuthenticationModes.TwoFactor;
            }
            return AuthenticationModes.Static;
        }
        #endregion

        #region EVENT HANDLING
        private void OnUseAutoConfigScriptCheckBoxChecked(object sender, RoutedEventArgs e)
        {
            textBoxPacScriptURL.IsEnabled = true;
        }

        private void OnUseAutoConfigScriptcheckBoxChecked(object sender, RoutedEventArgs e)
        {
            textBoxPacScriptURL.IsEnabled = false;
        }

        private void OnUseProxyServerCheckBoxChecked(object sender, RoutedEventArgs e)
        {
            textBoxProxyServer.IsEnabled = true;
            textBoxProxyServerPort.IsEnabled = true;
        }

        private void OnUseProxyServerCheckBoxUnchecked(object sender, RoutedEventArgs e)
        {
            textBoxProxyServer.IsEnabled = false;
            textBoxProxyServerPort.IsEnabled = false;
        }

        /// <summary>
        /// Wired only to Checked, so it runs once for the newly chosen host and never for the one
        /// being unchecked.
        /// </summary>
        private void OnHostOptionChanged(object sender, RoutedEventArgs e)
        {
            // HandleHostChange reads hostCustom, so nothing happens until that field has been set.
            if (hostCustom == null)
                return;

            HandleHostChange();

            CalculateSettingsControlHeight();
        }

        /// <summary>
        /// Keys typed into any of the text entry boxes are ignored, so normal typing cannot advance
        /// the hidden sequence. Once IsCracked reports a match while the custom panel is still
        /// collapsed, the panel and the custom radio button are shown. The host text box stays
        /// collapsed until the custom option is checked, when UpdateCustomHostTextBoxState makes it
        /// visible.
        /// </summary>
        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            if ((textBoxPacScriptURL.IsFocused == false) &&
                (textBoxProxyServer.IsFocused == false) &&
                (textBoxCustomHost.IsFocused == false) &&
                (textBoxProxyServerPort.IsFocused == false) &&
                (textBoxProxyUserId.IsFocused == false) &&
                (passwordBoxProxyPassword.IsFocused == false) &&
                (textBoxProxyRealm.IsFocused == false) &&
                (newConnectionEasterEgg != null) &&
                (newConnectionEasterEgg.IsCracked(e.Key)) &&
                (customConnectionStackPanel.Visibility == Visibility.Collapsed))
            {
                customConnectionStackPanel.Visibility = Visibility.Visible;
                hostCustom.Visibility = Visibility.Visible;
                textBoxCustomHost.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The watermark is the localized LOGIN_WATERMARK_HOSTNAME text while the box is empty and
        /// is cleared as soon as it holds any text.
        /// </summary>
        private void OnCustomHostTextChanged(object sender, TextChangedEventArgs e)
        {
            textBoxCustomHost.SetValue(TextBoxHelper.WatermarkProperty,
                                       textBoxCustomHost.Text == string.Empty ? MessageDisplayUtils.Instance.GetDisplayText("LOGIN_WATERMARK_HOSTNAME")
                                                                              : string.Empty);         
        }

        // *********************************************************************************************
        //  Function:   OnProxySettingsExpanded
        //
        /// <summary>
        ///  <para> This event gets fired when the proxy settings have been expanded </para>
        /// </summary>
        // *********************************************************************************************
        private void OnProxySettingsExpanded(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            // Example: with the expanded row at 358 and a custom host row of 30,
            // CalculateSettingsControlHeight gives 234 + 30 + 358 = 622.
            rowProxySettings.Height = new GridLength(PROXY_SETTINGS_EXPANDED_ROW_HEIGHT);
            CalculateSettingsControlHeight();
        }

        // *********************************************************************************************
        //  Function:   OnProxySettingsCollapsed
        //
        /// <summary>
        ///  <para> This event gets fired when the proxy settings have been collapsed </para>
        /// </summary>
        // *********************************************************************************************
        private void OnProxySettingsCollapsed(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            rowProxySettings.Height = new GridLength(PROXY_SETTINGS_COLLAPSED_ROW_HEIGHT);
            CalculateSettingsControlHeight();
        }

        /// <summary>
        /// Marking the double-click as handled stops it from bubbling up to parent elements.
        /// </summary>
        private void OnButtonSettingsMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
        #endregion

        #region INTERNAL METHODS

        /// <summary>
        /// Every host button shares one Checked handler, so any host change runs HandleHostChange
        /// and then recalculates the height.
        /// </summary>
        private void SubscribeToControlEvents()
        {
            this.KeyUp                  += OnKeyUp;
            hostLive.Checked            += OnHostOptionChanged;
            hostUAT.Checked             += OnHostOptionChanged;
            hostLiveLdn.Checked         += OnHostOptionChanged;
            hostLiveTyo.Checked         += OnHostOptionChanged;
            hostDemo.Checked            += OnHostOptionChanged;
            hostCustom.Checked          += OnHostOptionChanged;
            textBoxCustomHost.TextChanged+= OnCustomHostTextChanged;
            buttonSettings.MouseDoubleClick += OnButtonSettingsMouseDoubleClick;
            expanderProxySettings.Expanded += OnProxySettingsExpanded;
            expanderProxySettings.Collapsed += OnProxySettingsCollapsed;
        }


        // *********************************************************************************************
        //  Function:   CalculateSettingsControlHeight
        //
        /// <summary>
        ///  <para> Calculate the height demand for the settings control and fire an event </para>
        /// </summary>
        // *********************************************************************************************
        private void CalculateSettingsControlHeight()
        {
            // Uses the row heights as numbers. Example: a custom host row of 30 with the proxy row
            // collapsed to 30 gives 234 + 30 + 30 = 294.
            Height = SETTINGS_CONTROL_MIN_HEIGHT +
                rowCustomHost.Height.Value +
                rowProxySettings.Height.Value;

            // Raised only after Height has been updated, so handlers see the new value.
            if (SettingsResized != null)
            {
                SettingsResized(this, new EventArgs());
            }
        }

        /// <summary>
        /// Showing the box takes focus only when it was not already visible, so repeated calls do
        /// not pull focus back. Hiding uses Hidden rather than Collapsed, so the box keeps its
        /// layout space, and it drops the box out of tab order.
        /// </summary>
        private void UpdateCustomHostTextBoxState(bool ShowControl)
        {
            if (ShowControl)
            {
                if (textBoxCustomHost.Visibility != System.Windows.Visibility.Visible)
                {
                    textBoxCustomHost.Visibility = System.Windows.Visibility.Visible;
                    textBoxCustomHost.IsTabStop = true;
                    textBoxCustomHost.Focus();
                }
            }
            else
            {
                textBoxCustomHost.Visibility = System.Windows.Visibility.Hidden;
                textBoxCustomHost.IsTabStop = false;
            }
        }

        /// <summary>
        /// Shows the custom host box only while the custom host is checked. It then records the
        /// checked host in hostOption and focuses that button, which moves focus away from the host
        /// box that UpdateCustomHostTextBoxState just focused.
        /// </summary>
        private void HandleHostChange()
        {
            if (hostCustom.IsChecked == true)
            {
                UpdateCustomHostTextBoxState(true);
            }
            else
            {
                UpdateCustomHostTextBoxState(false);
            }

            if (hostLive.IsChecked == true)
            {
                hostOption = HostOptions.HOST_LIVE_NY;
                hostLive.Focus();
            }
            else if (hostLiveLdn.IsChecked == true)
            {
                hostOption = HostOptions.HOST_LIVE_LDN;
                hostLiveLdn.Focus();
            }
            else if (hostLiveTyo.IsChecked == true)
            {
                hostOption = HostOptions.HOST_LIVE_TYO;
                hostLiveTyo.Focus();
            }
            else if (hostUAT.IsChecked == true)
            {
                hostOption = HostOptions.HOST_UAT;
                hostUAT.Focus();
            }
            else if (hostDemo.IsChecked == true)
            {
                hostOption = HostOptions.HOST_DEMO;
                hostDemo.Focus();
            }
            else if (hostCustom.IsChecked == true)
            {
                hostOption = HostOptions.HOST_CUSTOM;
                hostCustom.Focus();
            }
        }
        #endregion

        #region PROPERTIES

        /// <summary>
        /// Raised by CalculateSettingsControlHeight each time the host or proxy expander changes
        /// the control's Height.
        /// </summary>
        public event EventHandler SettingsResized;

        public TextBox PACScriptAddressTextBox
        {
            get { return textBoxPacScriptURL; }
        }
        public TextBox ProxyHostTextBox
        {
            get { return textBoxProxyServer; }
        }
        public TextBox ProxyPortTextBox
        {
            get { return textBoxProxyServerPort; }
        }
        public TextBox ProxyUserIdTextBox
        {
            get { return textBoxProxyUserId; }
        }
        public PasswordBox ProxyPasswordBox
        {
            get { return passwordBoxProxyPassword; }
        }
        public TextBox CustomHostTextBox
        {
            get { return textBoxCustomHost; }
        }
        public Button SettingsButton
        {
            get { return buttonSettings; }
        }

        /// <summary>
        /// IsChecked.Value throws InvalidOperationException if the checkbox is in its null
        /// (indeterminate) state; the same holds for the other two checkbox properties.
        /// </summary>
        public bool AutomaticallyDetectProxySettings
        {
            get { return checkBoxAutoDetectProxy.IsChecked.Value; }
            set { checkBoxAutoDetectProxy.IsChecked = value; }
        }
        public bool UseAutoConfigScriptForProxy
        {
            get { return checkBoxUseAutoConfigScript.IsChecked.Value; }
            set { checkBoxUseAutoConfigScript.IsChecked = value; }
        }
        public string ProxyAutoConfigScriptAddress
        {
            get { return textBoxPacScriptURL.Text; }
            set { textBoxPacScriptURL.Text = value; }
        }
        public bool UseProxyServer
        {
            get { return checkBoxUseProxyServer.IsChecked.Value; }
            set { checkBoxUseProxyServer.IsChecked = value; }
        }
        public string ProxyHost
        {
            // Host and port are returned trimmed of surrounding whitespace, while the user id,
            // password and realm are returned exactly as typed.
            get { return textBoxProxyServer.Text.Trim(); }
            set { textBoxProxyServer.Text = value; }
        }
        public string ProxyPort
        {
            get { return textBoxProxyServerPort.Text.Trim(); }
            set { textBoxProxyServerPort.Text = value; }
        }
        public string ProxyUserId
        {
            get { return textBoxProxyUserId.Text; }
            set { textBoxProxyUserId.Text = value; }
        }
        public string ProxyPassword
        {
            get { return passwordBoxProxyPassword.Password; }
            set { passwordBoxProxyPassword.Password = value; }
        }
        public string ProxyRealm
        {
            get { return textBoxProxyRealm.Text; }
            set { textBoxProxyRealm.Text = value; }
        }

        /// <summary>
        /// Read-only; it changes only when HandleHostChange runs, which happens through SetHost or
        /// a host button being checked.
        /// </summary>
        public HostOptions HostOption
        {
            get { return hostOption; }
        }
        #endregion
    }
}
