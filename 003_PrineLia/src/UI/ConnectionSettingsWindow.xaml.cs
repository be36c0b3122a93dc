/*
 * Lets the user edit the login host, HTTP proxy options, proxy credentials and authentication
 * mode. The constructor loads these from the shared ConnectionProperties and ProxyCredentialsStore
 * singletons. OK, back-to-login and the settings button all go through Save. Save runs
 * ValidateData, writes host, proxy and authentication values back to ConnectionProperties,
 * persists them, stores the credentials and only then raises ConnectionSettingsClosed. A failed
 * check shows a message, focuses the field at fault and keeps the window open. Cancel raises the
 * same closed event without writing anything, so nothing reaches the singletons.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows;
using Telerik.Windows.Controls;

using PrineLia.UI;
using PrineLia.UILib;
using PrineLia.GridAPI;
using BrameVan.Portable;
using BrameVan.Portable.GridAPI;

namespace PrineLia.UI
{
	/// <summary>
	/// Interaction logic for ConnectionSettingsWindow.xaml
	/// </summary>
	public partial class ConnectionSettingsWindow : UserControl
	{
		/// <summary>
		/// Backing delegate for the ConnectionSettingsClosed event; it stays null until a handler
		/// is added, which CloseConnectionSettings checks before invoking it.
		/// </summary>
		private EventHandler ConnectionSettingsClosedEvent;

		public ConnectionSettingsWindow()
		{
			this.InitializeComponent();

			{
				// register the event handler
                this.connectionSettings.SettingsButton.Click += this.OnSettingsButtonClick;
                // The embedded control's own settings button saves the same way OK does, and its
                // resize notifications keep this control's height in step with it.
                this.connectionSettings.SettingsResized += this.OnSettingsControlResized;

                // Loading runs after InitializeComponent so that the embedded connectionSettings
                // control exists before its fields are filled.
                this.LoadSettings();
			}
		}

		/// <summary>
		/// Explicit accessors route subscriptions to the private delegate, so the class raises the
		/// event by invoking that field directly.
		/// </summary>
		public event EventHandler ConnectionSettingsClosed
		{
			add
			{
				this.ConnectionSettingsClosedEvent += value;
			}
			remove
			{
				this.ConnectionSettingsClosedEvent -= value;
			}
		}

		/// <summary>
		/// Load values to TextBoxes
		/// </summary>
		private void LoadSettings()
		{
			// populating Server Options
            this.connectionSettings.SetHost(ConnectionProperties.Instance.HostOptionEx, ConnectionProperties.Instance.Host);

            // Proxy options come from ConnectionProperties.HTTPProxy, while the credentials below
            // come from the separate ProxyCredentialsStore; SaveSettings writes each group back to
            // the same place it was read from.
            this.connectionSettings.AutomaticallyDetectProxySettings = ConnectionProperties.Instance.HTTPProxy.IsAutomaticallyDetectSettings;
            this.connectionSettings.UseAutoConfigScriptForProxy = ConnectionProperties.Instance.HTTPProxy.IsAutomaticConfigScript;
            this.connectionSettings.ProxyAutoConfigScriptAddress = ConnectionProperties.Instance.HTTPProxy.AutomaticConfigScriptAddress;
            this.connectionSettings.UseProxyServer = ConnectionProperties.Instance.HTTPProxy.IsProxyServer;
            this.connectionSettings.ProxyHost = ConnectionProperties.Instance.HTTPProxy.Host;
            this.connectionSettings.ProxyPort = ConnectionProperties.Instance.HTTPProxy.Port;
            this.connectionSettings.ProxyUserId = ProxyCredentialsStore.Instance.UserId;
            this.connectionSettings.ProxyPassword = ProxyCredentialsStore.Instance.Password;
            this.connectionSettings.ProxyRealm = ProxyCredentialsStore.Instance.Realm;

            BrameVan.Portable.GlobalData.AuthenticationModes authMode = new BrameVan.Portable.GlobalData.AuthenticationModes();
            // The stored mode is kept as a string and converted here to the enum the control
            // accepts; SaveSettings stores the enum back with ToString, which is the string this
            // conversion receives on the next load.
            authMode = ConnectionProperties.GetAuthenticationMode(ConnectionProperties.Instance.AuthenticationMode);
            this.connectionSettings.SetAuthenticationMode(authMode);
		}
		
		/// <summary>
		/// Validate data then save settings
		/// </summary>
		private Boolean SaveSettings()
		{
			// Validation comes first so that nothing is written to ConnectionProperties or to file
			// when any field is rejected. After it passes, host, proxy and authentication values
			// are updated in memory before SaveConnectionProperties runs, so it sees the new
			// values. Credentials are saved last through their own store.
			if (false == this.ValidateData())
			{
				// exit
				return false;
			}

			// update connection settings
			this.UpdateConnectionSettings();
			// collect proxy settings
            ConnectionProperties.Instance.HTTPProxy.IsAutomaticallyDetectSettings = this.connectionSettings.AutomaticallyDetectProxySettings;
            ConnectionProperties.Instance.HTTPProxy.IsAutomaticConfigScript = this.connectionSettings.UseAutoConfigScriptForProxy;
            ConnectionProperties.Instance.HTTPProxy.AutomaticConfigScriptAddress = this.connectionSettings.ProxyAutoConfigScriptAddress;
            ConnectionProperties.Instance.HTTPProxy.IsProxyServer = this.connectionSettings.UseProxyServer;
            ConnectionProperties.Instance.HTTPProxy.Host = this.connectionSettings.ProxyHost;
            ConnectionProperties.Instance.HTTPProxy.Port = this.connectionSettings.ProxyPort;

			//Save Authentication Mode
            ConnectionProperties.Instance.AuthenticationMode = this.connectionSettings.GetAuthenticationMode().ToString();
            // save settings to file
            BrameVan.Portable.Serialization.SerializationUtils.Instance.SaveConnectionProperties();

            // save proxy credentials
            ProxyCredentialsStore.Instance.Save(
                this.connectionSettings.ProxyUserId,
                this.connectionSettings.ProxyPassword,
                this.connectionSettings.ProxyRealm
                );

			// save success
			return true;
		}

		/// <summary>
		/// Set new connection and proxy settings
		/// </summary>
		private void UpdateConnectionSettings()
		{
            // The chosen option is stored as well as the resolved host, so LoadSettings can pass
            // both back to SetHost the next time the window opens.
            ConnectionProperties.Instance.HostOptionEx = this.connectionSettings.HostOption;
            
			// Each fixed option maps to a constant host; an option with no case here leaves the
			// previous Host unchanged.
			switch (this.connectionSettings.HostOption)
			{
				case HostOptions.Live:
                    ConnectionProperties.Instance.Host = "login.provider.example";
					break;
				case HostOptions.Staging:
					ConnectionProperties.Instance.Host = "ldn.provider.example";
					break;
				case HostOptions.Demo:
                    ConnectionProperties.Instance.Host = "tyo.provider.example";
					break;
                case HostOptions.Pilot:
                    ConnectionProperties.Instance.Host = "uat.provider.example";
                    break;
                case HostOptions.BusinessDemo:
                    // For BusinessDemo the host depends on the running product: a Retail product
                    // code selects the first address, and any other code selects the second.
                    ConnectionProperties.Instance.Host = (BrameVan.Portable.GlobalData.ApplicationInfo.ProductCode == BrameVan.Portable.GlobalData.ProductCodes.Retail) ? "demo.ym.provider.example" : "retaildemo.provider.example";
                    break;
				case HostOptions.Other:
					// The typed text is used as it stands; ValidateData has already rejected an
					// empty box for this option.
					ConnectionProperties.Instance.Host = this.connectionSettings.CustomHostTextBox.Text;
					break;
			}

			return;
		}

		/// <summary>
		/// Validate New connection Settings
		/// </summary>
		private Boolean ValidateData()
		{
            // Only the custom option takes the host from the text box, so an empty box is
            // rejected just in that case; every other option maps to a fixed host in
            // UpdateConnectionSettings.
            if (this.connectionSettings.HostOption == HostOptions.Other && String.IsNullOrEmpty(this.connectionSettings.CustomHostTextBox.Text))
			{
                // Each failed check follows the same pattern: show the display text for its
                // message id, move focus to the field at fault and return false. Later checks are
                // skipped, so only the first problem is reported.
                FXIMessageBox.Show(BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_NO_LOGIN_HOST_ERR"),
                       BrameVan.Portable.GlobalData.ApplicationInfo.ApplicatiionTitle);
                this.connectionSettings.CustomHostTextBox.Focus();
				return false;
			}

            // A PAC script address is required only when the auto-config script option is on; the
            // automatic-detection flag needs no extra value and is not checked.
            if (this.connectionSettings.UseAutoConfigScriptForProxy
                 && String.IsNullOrEmpty(this.connectionSettings.ProxyAutoConfigScriptAddress))
            {
                FXIMessageBox.Show(BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_NO_PAC_SCRIPT_ADDRESS"),
                          BrameVan.Portable.GlobalData.ApplicationInfo.ApplicatiionTitle);
                this.connectionSettings.PACScriptAddressTextBox.Focus();
                this.connectionSettings.PACScriptAddressTextBox.SelectAll();
                return false;
            }

            // Host and port are required only when a manual proxy server is used, and they are
            // checked in that order, so an empty host is reported before the port.
            if (this.connectionSettings.UseProxyServer)
            {
                if (String.IsNullOrEmpty(this.connectionSettings.ProxyHost))
                {
                    FXIMessageBox.Show(BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_NO_PROXY_ADDRESS"),
                              BrameVan.Portable.GlobalData.ApplicationInfo.ApplicatiionTitle);
                    this.connectionSettings.ProxyHostTextBox.Focus();
                    this.connectionSettings.ProxyHostTextBox.SelectAll();
                    return false;
                }
                if (String.IsNullOrEmpty(this.connectionSettings.ProxyPort))
                {
                    FXIMessageBox.Show(BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_NO_PROXY_PORT"),
                              BrameVan.Portable.GlobalData.ApplicationInfo.ApplicatiionTitle);
                    this.connectionSettings.ProxyPortTextBox.Focus();
                    this.connectionSettings.ProxyPortTextBox.SelectAll();
                    return false;
                }

                try
                {
                    // The port stays a string in the settings; parsing only tests that it is an
                    // integer, and any parse exception lands in the catch. For example, "8080"
                    // passes, while "80a" or the overflowing "99999999999" fails.
                    int.Parse(this.connectionSettings.ProxyPort);
                }
                catch
                {
                    FXIMessageBox.Show(BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_INVALID_PROXY_PORT"),
                              BrameVan.Portable.GlobalData.ApplicationInfo.ApplicatiionTitle);
                    this.connectionSettings.ProxyPortTextBox.Focus();
                    this.connectionSettings.ProxyPortTextBox.SelectAll();
                    return false;
                }
            }

            // These credential checks run whether or not a proxy is enabled: a user id and a
            // password must be given together or both left empty.
            if (!string.IsNullOrEmpty(this.connectionSettings.ProxyUserId) && string.IsNullOrEmpty(this.connectionSettings.ProxyPassword))
            {
                FXIMessageBox.Show(BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_NO_PROXY_PASSWORD"),
                              BrameVan.Portable.GlobalData.ApplicationInfo.ApplicatiionTitle);
                this.connectionSettings.ProxyPasswordBox.Focus();
                return false;
            }

            if (!string.IsNullOrEmpty(this.connectionSettings.ProxyPassword) && string.IsNullOrEmpty(this.connectionSettings.ProxyUserId))
            {
                FXIMessageBox.Show(BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_NO_PROXY_USER_ID"),
                              BrameVan.Portable.GlobalData.ApplicationInfo.ApplicatiionTitle);
                this.connectionSettings.ProxyUserIdTextBox.Focus();
                return false;
            }

            // A realm is accepted only together with both a user id and a password; given the two
            // pair checks above, the user id case here is reached only when both are empty.
            if (!string.IsNullOrEmpty(this.connectionSettings.ProxyRealm))
            {
                if (string.IsNullOrEmpty(this.connectionSettings.ProxyUserId))
                {
                    FXIMessageBox.Show(BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_NO_PROXY_USER_ID"),
                                  BrameVan.Portable.GlobalData.ApplicationInfo.ApplicatiionTitle);
                    this.connectionSettings.ProxyUserIdTextBox.Focus();
                    return false;
                }

                if (string.IsNullOrEmpty(this.connectionSettings.ProxyPassword))
                {
                    FXIMessageBox.Show(BrameVan.Portable.Utils.MessageDisplayUtils.Instance.GetDisplayText("ID_NO_PROXY_PASSWORD"),
                                  BrameVan.Portable.GlobalData.ApplicationInfo.ApplicatiionTitle);
                    this.connectionSettings.ProxyPasswordBox.Focus();
                    return false;
                }
            }

			// all validate pass!
			return true;
		}

        /// <summary>
        /// A failed SaveSettings returns early so the window stays open for correction, and the
        /// closed event is raised only after a successful save.
        /// </summary>
        private void Save()
        {
            if (false == this.SaveSettings())
            {
                return;
            }

            this.CloseConnectionSettings();
        }

        private void CloseConnectionSettings()
        {
            // The null check covers the case of no subscribers; the sender is this control and the
            // event arguments are empty.
            if (null != this.ConnectionSettingsClosedEvent)
            {
                this.ConnectionSettingsClosedEvent(this, new EventArgs());
            }

            return;
        }

        #region View events

		/// <summary>
		/// OK button.  Validate before saving new settings
		/// </summary>
		private void OnOKButtonClick(object sender, RoutedEventArgs e)
		{
            this.Save();
		}

        private void OnBackToLoginClick(object sender, RoutedEventArgs e)
        {
            this.Save();
        }

		/// <summary>
		/// Cancel button.  Return to login screen and ignore changes
		/// </summary>
		private void OnCancelButtonClick(object sender, RoutedEventArgs e)
		{
            // Closes without calling SaveSettings, so ConnectionProperties and the credential
            // store keep the values they had when the window was loaded.
            this.CloseConnectionSettings();
		}

        private void OnSettingsButtonClick(object sender, RoutedEventArgs e)
        {
            this.Save();
        }

        /// <summary>
        /// Copies the embedded control's height so that this control grows or shrinks with it
        /// whenever it reports a resize.
        /// </summary>
        private void OnSettingsControlResized(object sender, EventArgs e)
        {
            // apply new height to the whole user control
            this.Height = this.connectionSettings.Height;
        }

        #endregion View events
    }
}
