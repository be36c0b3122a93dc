/*
 * Runs the login screen for a WPF page. The constructor wires the page's events, and the
 * mode-specific form is checked before any request is sent. Login, forgot-password and
 * change-password requests each run on a BackgroundWorker, and their completion handlers update
 * the page. A successful login stores the user and server details globally and saves the
 * connection, then may show a license agreement before LoginCompleted is raised. Login sets
 * isAutoReconnect and loginRequestObj before the worker starts, and the completion path later
 * reads both; loginResponseObj holds the response until NotifyLoginComplete sends it out.
 */
using PrineLia.GridAPI;
using BrameVan.Common.GridAPI;
using BrameVan.Common.Utils;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Serialization;
using BrameVan.Portable.Utils;
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Deployment.Application;
using Telerik.Windows.Controls;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Threading.Tasks;
using System.Threading;
using BrameVan.Common.Data;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Input;

namespace PrineLia.UI
{
    /// <summary>
    /// Holds no UI of its own: every visible change goes through the LoginPageControl passed to the
    /// constructor, plus a ConnectionSettingsWindow and a lazily created LicenseViewer.
    /// </summary>
    public class LoginViewController
    {
        #region Private Methods

        /// <summary>
        /// Handles the page's Loaded event: it pushes the current host into the settings panel,
        /// fills the host and mode-specific fields, and sets focus. It then logs in without user
        /// action, but only when a command-line password exists and the org and user boxes are both
        /// non-empty.
        /// </summary>
        private void OnLoginControlLoaded(object sender, RoutedEventArgs e)
        {
            connectionSettingsWindow.connectionSettings.SetHost(ConnectionProperties.Instance.HostOptionEx, ConnectionProperties.Instance.Host);
            LoadConnectionSettings();
            LoadLoginUI();
            SetFoucs();
            if (!string.IsNullOrEmpty(BrameVan.Portable.GlobalData.AppData.CommandLinePassword) && !string.IsNullOrEmpty(loginPage.OrgNameTextBox.Text) && !string.IsNullOrEmpty(loginPage.UserNameTextBox.Text))
            {
                loginPage.PasswordBox.Password = BrameVan.Portable.GlobalData.AppData.CommandLinePassword;
                // The command-line password is cleared right after it is copied into the box, so
                // it drives a single automatic attempt and later Loaded events do not log in
                // again.
                BrameVan.Portable.GlobalData.AppData.CommandLinePassword = null;
                // Auto login with password supplied in command line without prompting user.
                Login(IsAutoReconnect: false);
            }
        }

        /// <summary>
        /// Both the button and the auto-login path pass IsAutoReconnect false, so a license
        /// agreement check can still happen on success.
        /// </summary>
        private void OnLoginButtonClicked(object sender, EventArgs e)
        {
            Login(IsAutoReconnect: false);
        }

        private void OnForgotPasswordClick(object sender, MouseButtonEventArgs e)
        {
            SendForgotPasswordRequest();
        }

        private void OnChangePasswordButtonClicked(object sender, System.EventArgs e)
        {
            ChangePassword();
        }

        /// <summary>
        /// Takes a snapshot of the host option before the settings panel opens, so
        /// OnConnectionSettingsClosed can tell whether the user changed it.
        /// </summary>
        private void OnSettingsButtonClicked(object sender, EventArgs e)
        {
            currentlySelectedHost = ConnectionProperties.Instance.HostOptionEx;
            loginPage.SetTransitionControlContent(connectionSettingsWindow);
        }

        /// <summary>
        /// Closing the settings panel swaps the login form back in and clears any old error. A
        /// changed host option gets a full reload through LoadConnectionSettings (host fields and
        /// display name); an unchanged one only refreshes the display name. LoadLoginUI always
        /// runs, because it re-reads the authentication mode from ConnectionProperties.
        /// </summary>
        private void OnConnectionSettingsClosed(object sender, EventArgs e)
        {
            loginPage.ResetTransitionControlContent();
            SetErrorMessage(string.Empty);
            if (currentlySelectedHost != ConnectionProperties.Instance.HostOptionEx)
            {
                LoadConnectionSettings();
            }
            else
            {
                UpdateConnectionName();
            }
            LoadLoginUI();
        }

        /// <summary>
        /// Focuses the first field that needs input, checked in the order org, user, password. The
        /// one-time-password box is reached only when both text boxes are filled, the password box
        /// is disabled and the OTP box is visible.
        /// </summary>
        private void SetFoucs()
        {
            if (string.IsNullOrEmpty(loginPage.OrgNameTextBox.Text))
            {
                loginPage.OrgNameTextBox.Focus();
            }
            else if (string.IsNullOrEmpty(loginPage.UserNameTextBox.Text))
            {
                loginPage.UserNameTextBox.Focus();
            }
            else if (loginPage.PasswordBox.IsEnabled)
            {
                loginPage.PasswordBox.Focus();
            }
            else if (loginPage.OneTimePasswordBox.Visibility == Visibility.Visible)
            {
                loginPage.OneTimePasswordBox.Focus();
            }
        }

        /// <summary>
        /// Turns an error code into display text, in three cases. The unsupported-version code gets
        /// the application title as a message parameter. Codes that begin with the OTP
        /// internal-error prefix use the prefix's text, with the code's remaining suffix put in
        /// place of the #VACMAN_ERR_CODE# placeholder. Any other code is looked up directly. For
        /// example, "LOGIN: ERR_OTP_INTERNAL_SERVER_ERROR_42" yields the prefix text with "42"
        /// filled in.
        /// </summary>
        private string GetErrorMessage(string LoginErrorCode)
        {
            string ErrorMessage = string.Empty;
            if (LoginErrorCode == "LOGIN: UNSUPPORTED_CLIENT_VERSION")
            {
                object[] msgParams = new object[] { BrameVan.Portable.GlobalData.ApplicationInfo.ApplicatiionTitle };
                ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText(LoginErrorCode, msgParams);
            }
            else if (BrameVan.Portable.Utils.StringUtils.StartsWith(LoginErrorCode, "LOGIN: ERR_OTP_INTERNAL_SERVER_ERROR_", true))
            {
                string ErrorCodeKey = "LOGIN: ERR_OTP_INTERNAL_SERVER_ERROR_";
                ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText(ErrorCodeKey);
                // The placeholder is only replaced when a display text was found. An empty lookup
                // falls through to the fixed fallback below.
                if (!string.IsNullOrEmpty(ErrorMessage))
                {
                    string VacmanErrorCode = LoginErrorCode.Replace(ErrorCodeKey, string.Empty);
                    ErrorMessage = ErrorMessage.Replace("#VACMAN_ERR_CODE#", VacmanErrorCode);
                }
            }
            else
            {
                ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText(LoginErrorCode);
            }
            // Because of this fallback, the method never returns an empty string, even for unknown
            // codes.
            if (string.IsNullOrEmpty(ErrorMessage))
            {
                ErrorMessage = "Login failed. Please check connection settings.";
            }
            return ErrorMessage;
        }

        #region Login Methods

        /// <summary>
        /// Runs on the worker thread. Any exception is turned into its message string in e.Result,
        /// so LoginRequestCompleted tells the two outcomes apart by type: a LoginResponse or a
        /// string.
        /// </summary>
        private void LoginAsync(object sender, DoWorkEventArgs e)
        {
            try
            {
                LoginRequest loginRequest = (LoginRequest)e.Argument;
                e.Result = GridAPIClient.Instance.Login(loginRequest);
            }
            catch (Exception exp)
            {
                e.Result = exp.Message;
            }
        }

        /// <summary>
        /// Handles a proxy challenge. If no proxy credentials are set yet and the store holds a
        /// user id, the stored values are applied and the login is retried with no prompt.
        /// Otherwise a modal dialog asks for them. Confirming it optionally persists the values,
        /// applies them and retries. Cancelling ends the attempt with the progress already hidden.
        /// </summary>
        private void HandleProxyAuthentication()
        {
            if (ConnectionProperties.Instance.GetProxyCredentials() == null && !string.IsNullOrEmpty(ProxyCredentialsStore.Instance.UserId))
            {
                ConnectionProperties.Instance.SetProxyCredentials(ProxyCredentialsStore.Instance.UserId, ProxyCredentialsStore.Instance.Password, ProxyCredentialsStore.Instance.Realm);
                // The retry calls Login with its default, so isAutoReconnect is reset to false for
                // the new attempt.
                Login();
            }
            else
            {
                ProxyCredentialsWindow proxyCredentials = new ProxyCredentialsWindow();
                proxyCredentials.Owner = Application.Current.MainWindow;
                // ShowDialog returns a nullable bool; Value is true only when the dialog closed
                // with a positive result.
                if (proxyCredentials.ShowDialog().Value)
                {
                    if (proxyCredentials.StoreCredentials)
                        ProxyCredentialsStore.Instance.Save(proxyCredentials.UserId, proxyCredentials.Password, proxyCredentials.Realm);
                    ConnectionProperties.Instance.SetProxyCredentials(proxyCredentials.UserId, proxyCredentials.Password, proxyCredentials.Realm);
                    Login();
                }
            }
        }

        /// <summary>
        /// BackgroundWorker raises this on the context captured by RunWorkerAsync, which is the UI
        /// thread when Login is called from the page. So the page can be touched directly here.
        /// </summary>
        private void LoginRequestCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            LoginResponse loginResponse = e.Result as LoginResponse;

            // A null cast means LoginAsync caught an exception, and e.Result holds its message,
            // which is shown as is. LoginFailed is not raised on this path.
            if (loginResponse == null)
            {
                loginPage.HideProgress();
                SetErrorMessage(e.Result as string);
                return;
            }

            if (!loginResponse.IsSuccessful)
            {
                // On the two version errors, and only for a ClickOnce network deployment, the
                // progress is switched to an update message and AppVersionUnsupported then
                // LoginFailed are raised. The progress stays visible. Outside a network deployment
                // these codes fall through to the general error handling below.
                if (loginResponse.ErrorCode == "LOGIN: UNSUPPORTED_CLIENT_VERSION" || loginResponse.ErrorCode == "LOGIN: UNSUPPORTED_CUSTOMER_VERSION")
                {
                    if (ApplicationDeployment.IsNetworkDeployed)
                    {
                        string ProgressMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_STATUS_FOREGROUND_UPDATE");
                        loginPage.ShowProgress(ProgressMessage);
                        if (AppVersionUnsupported != null)
                            AppVersionUnsupported(this, new EventArgs());
                        if (LoginFailed != null)
                            LoginFailed(this, new EventArgs());
                        return;
                    }
                }
                loginPage.HideProgress();
                // Proxy failure returns before LoginFailed, since HandleProxyAuthentication may
                // start a new attempt right away.
                if (loginResponse.ErrorCode == "PROXY_AUTHENTICATION_FAILED")
                {
                    HandleProxyAuthentication();
                    return;
                }
                else if (loginResponse.ErrorCode == "LOGIN: changePassword" || loginResponse.ErrorCode == "LOGIN: user.password.expired")
                {
                    SetErrorMessage(GetErrorMessage("ID_CHANGE_PASSWORD_ERR"));
                    loginPage.ShowChangePasswordUI();
                }
                else
                {
                    string ErrorText = GetErrorMessage(loginResponse.ErrorCode);
                    if (string.IsNullOrEmpty(ErrorText))
                    {
                        ErrorText = MessageDisplayUtils.Instance.GetDisplayText("LOGIN_FAILURE_GENERIC_ERR1");
                    }
                    SetErrorMessage(ErrorText);
                }
                if (LoginFailed != null)
                    LoginFailed(this, new EventArgs());
                return;
            }
            // Login Success
            BrameVan.Portable.GlobalData.UserInfo.UserOrganizationName = loginPage.OrgNameTextBox.Text;
            // The password and one-time password come from loginRequestObj, which was captured
            // when the request was built, not from the boxes as they are now. The org and user
            // names are read from the boxes.
            BrameVan.Portable.GlobalData.UserInfo.UserName = loginPage.UserNameTextBox.Text;
            BrameVan.Portable.GlobalData.UserInfo.Password = loginRequestObj.Password;
            BrameVan.Portable.GlobalData.UserInfo.OneTimePassword = loginRequestObj.OneTimePassword;
            BrameVan.Portable.GlobalData.ServerInfo.ServerName = ConnectionProperties.Instance.Host;
            // Kept so NotifyLoginComplete can send the response later, which may be after the user
            // accepts the license agreement.
            loginResponseObj = loginResponse;
            // The session values and the user's permissions come from the login response.
            AppData.Update(ConnectionProperties.Instance.GetHTTPServerURL(), loginResponse.ParameterCollection);
            string userPermissions;
            // TryGetValue leaves userPermissions null when the permission key is missing, and that
            // null is passed on as is.
            loginResponse.ParameterCollection.TryGetValue(FXIConstants.FXI_USER_PERMISSION, out userPermissions);
            UserPermissionsController.ProcessPermissions(userPermissions);
            // Connection details are persisted only after a successful login, so failed attempts
            // never overwrite the saved org, user or host.
            SaveConnectionSettings();

            try
            {
                BenchmarkDataStore.GetInstance().InitializeSecondaryServer("EUR/USD");
            }
            catch
            {
                // Swallow exception as it will not hinder login completion.
            }

            // The agreement gate is the last step. Without it LoginCompleted fires at once; with
            // it, LoginCompleted waits for the user to agree in the license viewer.
            bool IsLicenseAgreementRequired = IsClickThroughAgreementRequired(loginResponse);
            if (!IsLicenseAgreementRequired)
            {
                NotifyLoginComplete();
            }
            else
            {
                ShowLicenseViewer();
            }
        }

        /// <summary>
        /// Shows retrieval progress and reuses one LicenseViewer across attempts. The agreement is
        /// then fetched on a worker.
        /// </summary>
        private void ShowLicenseViewer()
        {
            MessageLogger.Instance.LogMessage("Showing legal agreement");

            loginPage.ShowProgress(MessageDisplayUtils.Instance.GetDisplayText("ID_LIC_RETRIEVE_STATUS_MSG"));
            if (licenseViewer == null)
            {
                licenseViewer = new LicenseViewer();
            }
            try
            {
                // Removing a handler that is not attached is a no-op for C# events. Removing both
                // before adding keeps exactly one subscription each, no matter how many times the
                // viewer is shown.
                licenseViewer.btnDecline.Click -= OnLicenseViewerDeclineButtonClicked;
                licenseViewer.btnAgree.Click -= OnLicenseViewerAgreeButtonClicked;
            }
            catch (Exception){
            }
            finally
            {
                licenseViewer.btnDecline.Click += OnLicenseViewerDeclineButtonClicked;
                licenseViewer.btnAgree.Click += OnLicenseViewerAgreeButtonClicked;
            }

            BackgroundWorker getLicenseAgreement = new BackgroundWorker();
            getLicenseAgreement.DoWork += GetLicenseAgreementAsync;
            getLicenseAgreement.RunWorkerCompleted += OnLicenseAgreementRetrived;
            getLicenseAgreement.RunWorkerAsync();

        }

        /// <summary>
        /// The agreement status update runs as a fire-and-forget task on the thread pool. Login
        /// completion goes ahead without waiting for its result, using the stored loginResponseObj.
        /// </summary>
        private void OnLicenseViewerAgreeButtonClicked(object sender, RoutedEventArgs e)
        {
            MessageLogger.Instance.LogMessage("User accepted legal agreement");

            Task task = new Task(() => GridAPIClient.Instance.UpdateLicenseAgreementStatus());
            task.Start();
            loginPage.ResetTransitionControlContent();
            loginPage.ShowProgress(MessageDisplayUtils.Instance.GetDisplayText("ID_STATUS_LOGGING_IN"));
            NotifyLoginComplete();
        }

        /// <summary>
        /// Declining swaps the form back in, shows an error and logs out on a pool thread. Neither
        /// LoginCompleted nor LoginFailed is raised here.
        /// </summary>
        private void OnLicenseViewerDeclineButtonClicked(object sender, RoutedEventArgs e)
        {
            MessageLogger.Instance.LogMessage("User declined legal agreement");

            loginPage.ResetTransitionControlContent();
            loginPage.SetErrorMessage(MessageDisplayUtils.Instance.GetDisplayText("ID_LIC_DECLINE_ERR"));
            Task task = new Task(() => GridAPIClient.Instance.Logout());
            task.Start();
        }

        /// <summary>
        /// The viewer is shown only when the response succeeded, the agreement file exists on disk
        /// and the text is non-empty. Any other case hides progress, shows an error and logs out
        /// synchronously on the UI thread.
        /// </summary>
        private void OnLicenseAgreementRetrived(object sender, RunWorkerCompletedEventArgs e)
        {
            LicenseAgreementResponse licenseAgreementResponse = e.Result as LicenseAgreementResponse;

            string licenseAgreementFilePath = Path.Combine(StorageUtils.Instance.GetStorageInfo().SystemDirectory, "Agreement.html");

            if (!licenseAgreementResponse.IsSuccessful || !File.Exists(licenseAgreementFilePath) || string.IsNullOrEmpty(licenseAgreementResponse.LicenseAgreementText))
            {
                loginPage.HideProgress();
                SetErrorMessage(MessageDisplayUtils.Instance.GetDisplayText("ID_LIC_RETRIEVE_ERR"));
                GridAPIClient.Instance.Logout();
                return;
            }

            // Navigates the viewer's browser to the local HTML file written by
            // GetLicenseAgreementAsync.
            licenseViewer.webBrowserLicenseView.Navigate(licenseAgreementFilePath);

            Action control = new Action(() =>
            {
                loginPage.HideProgress();
                loginPage.SetTransitionControlContent(licenseViewer);
            });

            // A pool thread waits one second and then queues the swap onto the page's dispatcher.
            // The UI thread is not blocked during the wait, and the viewer appears about a second
            // after Navigate was issued.
            Task UIUpdate = new Task(() => { Thread.Sleep(1000); loginPage.Dispatcher.BeginInvoke(control); });
            UIUpdate.Start();
        }

        /// <summary>
        /// Runs on the worker thread. It fetches the agreement and writes its text to
        /// Agreement.html in the system storage directory, overwriting any earlier copy (append is
        /// false). A failed write is only logged, and the response is returned either way.
        /// </summary>
        private void GetLicenseAgreementAsync(object sender, DoWorkEventArgs e)
        {
            LicenseAgreementResponse licenseAgreementResponse = GridAPIClient.Instance.GetLicenseAgreement();

            try
            {
                if (!string.IsNullOrEmpty(licenseAgreementResponse.LicenseAgreementText))
                {
                    string licenseAgreementFilePath = Path.Combine(StorageUtils.Instance.GetStorageInfo().SystemDirectory, "Agreement.html");

                    using (var stream = new StreamWriter(licenseAgreementFilePath, false))
                    {
                        stream.Write(licenseAgreementResponse.LicenseAgreementText);
                        stream.Flush();
                    }
                }
            }
            catch (Exception exp)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Error while saving to license agreement .", exp);
            }

            e.Result = licenseAgreementResponse;
        }

        /// <summary>
        /// Returns true only when this is not an auto-reconnect, the response has
        /// LEGALAGREEMENTSTATUS, and its lowercased value is "false". For example, "False" gives
        /// true, while "true", an empty value or a missing key all give false.
        /// </summary>
        private bool IsClickThroughAgreementRequired(LoginResponse LoginResponseObj)
        {
            // No need show license agreement in case of AutoReconnect.
            if (isAutoReconnect)
            {
                return false;
            }
            
            if (!LoginResponseObj.ParameterCollection.ContainsKey("LEGALAGREEMENTSTATUS"))
                return false;

            string strLAStatus = LoginResponseObj.ParameterCollection["LEGALAGREEMENTSTATUS"];
            if (!string.IsNullOrEmpty(strLAStatus) && Converter.ConvertToLower(strLAStatus) == "false")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sends the stored login response to LoginCompleted subscribers. With no subscriber,
        /// nothing happens.
        /// </summary>
        private void NotifyLoginComplete()
        {
            if (LoginCompleted != null)
            {
                LoginCompleted(this, new LoginResponseEventArgs() { LoginResponseObj = loginResponseObj });
            }
        }

        #endregion

        #region  User Settings

        /// <summary>
        /// Fills the page's host fields from ConnectionProperties, then refreshes the display name
        /// that follows from them.
        /// </summary>
        private void LoadConnectionSettings()
        {
            loginPage.SetHost(ConnectionProperties.Instance.HostOptionEx, ConnectionProperties.Instance.Host);
            UpdateConnectionName();
        }

        private void UpdateConnectionName()
        {
            // Preset host options show the settings control's display name for that option, while
            // CUSTOMURL shows the raw host string. The result is also kept for GetHostConnected.
            displayConnectionName = ConnectionProperties.Instance.HostOptionEx != HostOptions.CUSTOMURL ? connectionSettingsWindow.connectionSettings.GetDisplayConnectionName(ConnectionProperties.Instance.HostOptionEx) : ConnectionProperties.Instance.Host;
            loginPage.SetConnectionName(displayConnectionName);
        }

        /// <summary>
        /// Picks the form layout from the configured authentication mode. A mode other than these
        /// three leaves the current layout unchanged.
        /// </summary>
        private void LoadLoginUI()
        {
            BrameVan.Portable.GlobalData.AuthenticationModes mode = ConnectionProperties.GetAuthenticationMode(ConnectionProperties.Instance.AuthenticationMode);
            switch (mode)
            {
                case BrameVan.Portable.GlobalData.AuthenticationModes.NONE:
                    loginPage.ShowStaticPasswordLoginUI();
                    break;
                case BrameVan.Portable.GlobalData.AuthenticationModes.ONETIMEPASSWORD:
                    loginPage.ShowOneTimePasswordLoginUI();
                    break;
                case BrameVan.Portable.GlobalData.AuthenticationModes.TWOFACTOR:
                    loginPage.Show2FAuthenicationLoginUI();
                    break;
            }
        }

        /// <summary>
        /// Saves connection and user details.
        /// </summary>
        private void SaveConnectionSettings()
        {
            // Update the properties of  Local data: ConnectionProperties in case of any immediate usages later:
            ConnectionProperties.Instance.OrgName = loginPage.OrgNameTextBox.Text;
            // The host option saved below comes from the settings control, while org and user come
            // from the login boxes.
            ConnectionProperties.Instance.UserName = loginPage.UserNameTextBox.Text;

            Connection userConnection = new Connection()
            {
                HostOptionEx = connectionSettingsWindow.connectionSettings.HostOption,
                OrgName = loginPage.OrgNameTextBox.Text,
                UserName = loginPage.UserNameTextBox.Text
            };
            // Updates the in-memory connection details first, then SerializationUtils writes the
            // connection properties out.
            ConnectionProperties.Instance.SaveConnectionDetails(userConnection);
            SerializationUtils.Instance.SaveConnectionProperties();
        }

        #endregion

        #region Forgot Password
        /// <summary>
        /// Checks the org and user fields, shows a status message (not an error), then sends the
        /// request on a worker with ForgotPasswordRequestCompleted as its callback.
        /// </summary>
        private void SendForgotPasswordRequest()
        {
            if (!ValidateForgotPasswordFormData())
            {
                return;
            }

            string ProgressMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_STATUS_RESETTING_PASSWORD");

            loginPage.SetStatusMessage(ProgressMessage);

            ForgotPasswordRequest req = new ForgotPasswordRequest();
            req.Organization = loginPage.OrgNameTextBox.Text;
            req.User = loginPage.UserNameTextBox.Text;

            BackgroundWorker SendForgotPassword = new BackgroundWorker();
            SendForgotPassword.DoWork += SendForgotPasswordRequestAsync;
            SendForgotPassword.RunWorkerCompleted += ForgotPasswordRequestCompleted;
            SendForgotPassword.RunWorkerAsync(req);
        }


        /// <summary>
        /// Follows the same pattern as LoginAsync: on exception, e.Result holds a string, and the
        /// completion handler's cast to ForgotPasswordResponse yields null.
        /// </summary>
        private void SendForgotPasswordRequestAsync(object sender, DoWorkEventArgs e)
        {
            try
            {
                ForgotPasswordRequest request = e.Argument as ForgotPasswordRequest;
                e.Result = GridAPIClient.Instance.SendForgotPasswordRequest(request);
            }
            catch (Exception exp)
            {
                e.Result = exp.Message;
            }
        }

        /// <summary>
        /// Clears the status first. A caught exception and an unsuccessful response both give the
        /// same send-error message, so the exception text is never shown. On success the
        /// confirmation appears as a status message.
        /// </summary>
        private void ForgotPasswordRequestCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            loginPage.SetStatusMessage(string.Empty);
            ForgotPasswordResponse ForgotPasswordRes = e.Result as ForgotPasswordResponse;

            if (ForgotPasswordRes == null)
            {
                SetErrorMessage(GetErrorMessage("ID_FORGOT_PASSWD_PASSWORD_SEND_ERR"));
                return;
            }

            if (!ForgotPasswordRes.IsSuccessful)
            {
                SetErrorMessage(GetErrorMessage("ID_FORGOT_PASSWD_PASSWORD_SEND_ERR"));
                return;
            }
            // GetErrorMessage is used here only as a display-text lookup: this key takes its
            // general branch.
            SetStatusMessage(GetErrorMessage("ID_FORGOT_PASSWD_PASSWORD_SENT"));
        }

        #endregion

        #region Change Password
        /// <summary>
        /// Checks the old, new and confirm boxes, then builds a request from the org name and the
        /// old and new passwords and sends it on a worker.
        /// </summary>
        private void ChangePassword()
        {
            if (!ValidateChangePasswordFormData())
            {
                return;
            }

            string ProgressMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_STATUS_CHANGING_PASSWORD");

            loginPage.SetStatusMessage(ProgressMessage);

            ChangePasswordRequest req = new ChangePasswordRequest(loginPage.OrgNameTextBox.Text, loginPage.OldPasswordBox.Password, loginPage.NewPasswordBox.Password);

            BackgroundWorker changePassword = new BackgroundWorker();
            changePassword.DoWork += ChangePasswordAsync;
            changePassword.RunWorkerCompleted += ChangePasswordRequestCompleted;
            changePassword.RunWorkerAsync(req);

        }
        /// <summary>
        /// Uses the same exception-to-string pattern as the other workers, so a failure reaches the
        /// completion handler as a non-response result.
        /// </summary>
        private void ChangePasswordAsync(object sender, DoWorkEventArgs e)
        {
            try
            {
                ChangePasswordRequest request = (ChangePasswordRequest)e.Argument;
                e.Result = GridAPIClient.Instance.ChangePassword(request);
            }
            catch (Exception exp)
            {
                e.Result = exp.Message;
            }
        }

        /// <summary>
        /// On failure, the server's error code is looked up with the brand's application name as a
        /// parameter. With no response or no text for that code, a generic change-failed message is
        /// shown. On success, the new password is copied into the login box so ReLogin uses it.
        /// </summary>
        private void ChangePasswordRequestCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            loginPage.SetStatusMessage(string.Empty);
            PasswordChangeResponse ChangePasswordRes = e.Result as PasswordChangeResponse;

            if (ChangePasswordRes == null || !ChangePasswordRes.IsSuccessful)
            {
                object[] msgParams = new object[] { BrameVan.Portable.GlobalData.ApplicationInfo.BrandingConfig.ApplicationName };

                string ErrorText = string.Empty;
                if (ChangePasswordRes != null)
                {
                    ErrorText = MessageDisplayUtils.Instance.GetDisplayText(ChangePasswordRes.ErrorCode, msgParams);
                }
                if (string.IsNullOrEmpty(ErrorText))
                {
                    ErrorText = MessageDisplayUtils.Instance.GetDisplayText("ID_PASSWORD_CHANGE_FAILED_ERR");
                }
                SetErrorMessage(ErrorText);
                return;
            }
            loginPage.PasswordBox.Password = loginPage.NewPasswordBox.Password;
            ReLogin();
        }

        /// <summary>
        /// Enum.Parse throws on a null or unknown mode string. That is logged, and the mode stays
        /// NONE, so a plain password login runs. The OTP and two-factor modes only switch the form,
        /// since the user must enter a fresh code before logging in again.
        /// </summary>
        private void ReLogin()
        {
            // Login with the new password.
            AuthenticationModes AuthenticationMode = AuthenticationModes.NONE;
            try
            {
                AuthenticationMode = (AuthenticationModes)Enum.Parse(typeof(AuthenticationModes), ConnectionProperties.Instance.AuthenticationMode);
            }
            catch (Exception exp)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at LoginViewController.ReLogin.", exp);
            }

            switch (AuthenticationMode)
            {
                case AuthenticationModes.NONE:
                    Login();
                    break;
                case AuthenticationModes.ONETIMEPASSWORD:
                    loginPage.ShowOneTimePasswordLoginUI();
                    break;
                case AuthenticationModes.TWOFACTOR:
                    loginPage.Show2FAuthenicationLoginUI();
                    break;
            }
        }

        #endregion

        #region Validation

        /// <summary>
        /// Builds the request from the current boxes and ConnectionProperties. The one-time
        /// password is included for every mode except NONE. AdditionalInfo carries APP_VERSION and
        /// BRAND, and BRAND is "OCX" when no branding config is loaded.
        /// </summary>
        public LoginRequest GetLoginRequest()
        {
            LoginRequest request = new LoginRequest(loginPage.UserNameTextBox.Text, loginPage.PasswordBox.Password, loginPage.OrgNameTextBox.Text);
            request.AuthenticationMode = ConnectionProperties.Instance.AuthenticationMode;
            // Reads the isAutoReconnect field, so Login must set it before calling this method.
            request.IsReconnecting = isAutoReconnect;
            if (GetCurrentAuthenticationMode() != AuthenticationModes.NONE)
            {
                request.OneTimePassword = loginPage.OneTimePasswordBox.Password;
            }
            Dictionary<string, string> AdditionalInfo = new Dictionary<string, string>();
            string AppInfo = "[DT-" + BrameVan.Portable.GlobalData.ApplicationInfo.ApplicatiionVersion + "]";


            AdditionalInfo["APP_VERSION"] = BrameVan.Portable.GlobalData.ApplicationInfo.ApplicatiionVersion;
            AdditionalInfo["BRAND"] = BrameVan.Portable.GlobalData.ApplicationInfo.BrandingConfig == null ? "OCX" : BrameVan.Portable.GlobalData.ApplicationInfo.BrandingConfig.BrandName;
                        
            request.AdditionalInfo = AdditionalInfo;
            return request;
            
        }

        /// <summary>
        /// Clears the old error, then runs every check instead of stopping at the first failure.
        /// Any gap produces one generic credentials message. Org and user are always required. The
        /// per-mode rules are: NONE needs the password, ONETIMEPASSWORD needs the OTP, and
        /// TWOFACTOR needs both.
        /// </summary>
        private bool ValidateFormData()
        {
            SetErrorMessage(string.Empty);

            bool IsValidationSuccess = true;
            if (string.IsNullOrEmpty(loginPage.UserNameTextBox.Text) || string.IsNullOrEmpty(loginPage.OrgNameTextBox.Text))
            {
                IsValidationSuccess = false;
            }
            switch (GetCurrentAuthenticationMode())
            {
                case AuthenticationModes.NONE:
                    if (string.IsNullOrEmpty(loginPage.PasswordBox.Password))
                    {
                        IsValidationSuccess = false;
                    }
                    break;
                case AuthenticationModes.ONETIMEPASSWORD:
                    if (string.IsNullOrEmpty(loginPage.OneTimePasswordBox.Password))
                    {
                        IsValidationSuccess = false;
                    }
                    break;
                case AuthenticationModes.TWOFACTOR:
                    if (string.IsNullOrEmpty(loginPage.PasswordBox.Password) ||
                        string.IsNullOrEmpty(loginPage.OneTimePasswordBox.Password))
                    {
                        IsValidationSuccess = false;
                    }
                    break;
            }

            if (!IsValidationSuccess)
            {
                string ErrorText = MessageDisplayUtils.Instance.GetDisplayText("ID_NO_LOGIN_CREDENTIALS_ERR");
                SetErrorMessage(ErrorText);
            }
            return IsValidationSuccess;
        }

        /// <summary>
        /// Checks org before user and reports only the first missing field.
        /// </summary>
        private bool ValidateForgotPasswordFormData()
        {
            SetErrorMessage(string.Empty);
            if (string.IsNullOrEmpty(loginPage.OrgNameTextBox.Text))
            {
                string OrgMissingMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_NO_FORGOT_PASSWD_ORG_ERR");
                SetErrorMessage(OrgMissingMessage);
                return false;
            }
            else if (string.IsNullOrEmpty(loginPage.UserNameTextBox.Text))
            {
                string UserNameMissingMessage = MessageDisplayUtils.Instance.GetDisplayText("ID_NO_FORGOT_PASSWD_USER_ERR");
                SetErrorMessage(UserNameMissingMessage);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks in the order old, new, confirm, then match, reporting the first failure and
        /// focusing the box concerned. A mismatch focuses the new-password box.
        /// </summary>
        private bool ValidateChangePasswordFormData()
        {
            SetErrorMessage(string.Empty);
            if (string.IsNullOrEmpty(loginPage.OldPasswordBox.Password))
            {
                SetErrorMessage(MessageDisplayUtils.Instance.GetDisplayText("ID_ENTER_OLD_PASSWORD"));
                loginPage.OldPasswordBox.Focus();
                return false;
            }
            else if (string.IsNullOrEmpty(loginPage.NewPasswordBox.Password))
            {
                SetErrorMessage(MessageDisplayUtils.Instance.GetDisplayText("ID_ENTER_NEW_PASSWORD"));
                loginPage.NewPasswordBox.Focus();
                return false;
            }
            else if (string.IsNullOrEmpty(loginPage.ConfirmPasswordBox.Password))
            {
                SetErrorMessage(MessageDisplayUtils.Instance.GetDisplayText("ID_ENTER_CONFIRM_PASSWORD"));
                loginPage.ConfirmPasswordBox.Focus();
                return false;
            }
            else if (loginPage.NewPasswordBox.Password != loginPage.ConfirmPasswordBox.Password)
            {
                SetErrorMessage(MessageDisplayUtils.Instance.GetDisplayText("ID_PASSWORDS_DONT_MATCH"));
                loginPage.NewPasswordBox.Focus();
                return false;
            }
            return true;
        }
        #endregion
        /// <summary>
        /// Turns the stored mode string into the enum through ConnectionProperties, the same source
        /// LoadLoginUI uses.
        /// </summary>
        private AuthenticationModes GetCurrentAuthenticationMode()
        {
            AuthenticationModes ActiveAuthenticationMode = ConnectionProperties.GetAuthenticationMode(ConnectionProperties.Instance.AuthenticationMode);
            return ActiveAuthenticationMode;
        }


        /// <summary>
        /// Lets SetErrorMessage queue a call to itself on the page's dispatcher with the text as
        /// the argument.
        /// </summary>
        private delegate void ErrorStatusMessageUpdater(string ErrorText);
        /// <summary>
        /// Sets the status message
        /// </summary>
        private void SetStatusMessage(string ErrorText)
        {
            loginPage.SetStatusMessage(ErrorText);

        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Records isAutoReconnect before validation, because GetLoginRequest and the later
        /// agreement check both read it. The loggers are set up with the user and org before the
        /// request is sent. loginRequestObj is stored before the worker starts, so the completion
        /// handler can read the submitted credentials. Exceptions in this setup become a generic
        /// error; exceptions during the request itself are handled in LoginAsync.
        /// </summary>
        public void Login(bool IsAutoReconnect = false)
        {
            try
            {
                this.isAutoReconnect = IsAutoReconnect;
                if (!ValidateFormData())
                {
                    return;
                }

                string progress = MessageDisplayUtils.Instance.GetDisplayText("ID_STATUS_LOGGING_IN");
                loginPage.ShowProgress(progress);

                MessageLogger.Instance.Initialize(loginPage.UserNameTextBox.Text, loginPage.OrgNameTextBox.Text, BrameVan.Portable.GlobalData.ApplicationInfo.ApplicatiionVersion, BrameVan.Portable.GlobalData.ApplicationInfo.ApplicationBuildTimeStamp);
                // Initialize automation logger
                BrameVan.Portable.Utils.AutomationLogger.Instance.Initialize(loginPage.UserNameTextBox.Text, loginPage.OrgNameTextBox.Text, BrameVan.Portable.GlobalData.ApplicationInfo.ApplicatiionVersion, BrameVan.Portable.GlobalData.ApplicationInfo.ApplicationBuildTimeStamp);

                LoginRequest request = GetLoginRequest();
                loginRequestObj = request;

                BackgroundWorker Login = new BackgroundWorker();
                Login.DoWork += LoginAsync;
                Login.RunWorkerCompleted += LoginRequestCompleted;
                Login.RunWorkerAsync(request);
            }
            catch
            {
                string ErrorText = MessageDisplayUtils.Instance.GetDisplayText("LOGIN_FAILURE_GENERIC_ERR1");
                SetErrorMessage(ErrorText);
            }
        }

        /// <summary>
        /// Does nothing when there is no page. From a non-UI thread, the call is queued with
        /// BeginInvoke and returns before the message appears.
        /// </summary>
        public void SetErrorMessage(string ErrorText)
        {
            if (loginPage == null)
            {
                return;
            }

            if (!loginPage.Dispatcher.CheckAccess())
            {
                loginPage.Dispatcher.BeginInvoke(new ErrorStatusMessageUpdater(SetErrorMessage), ErrorText);
                return;
            }

            loginPage.SetErrorMessage(ErrorText);
        }

        /// <summary>
        /// Returns the name set by UpdateConnectionName, which is null until the page has loaded or
        /// the settings have been closed.
        /// </summary>
        public string GetHostConnected()
        {
            return displayConnectionName;
        }

        /// <summary>
        /// Uses the same dispatcher pattern as SetErrorMessage: an off-thread call queues itself on
        /// the page's dispatcher and returns.
        /// </summary>
        public void HideProgressBar()
        {
            if (loginPage == null)
            {
                return;
            }

            if (!loginPage.Dispatcher.CheckAccess())
            {
                loginPage.Dispatcher.BeginInvoke(new Action(HideProgressBar));
                return;
            }

            loginPage.HideProgress();
        }

        /// <summary>
        /// Hides the progress and collapses the page on the UI thread. The page's event
        /// subscriptions stay in place.
        /// </summary>
        public void CloseView()
        {
            if (loginPage == null)
            {
                return;
            }

            if (!loginPage.Dispatcher.CheckAccess())
            {
                loginPage.Dispatcher.BeginInvoke(new Action(CloseView));
                return;
            }
            loginPage.HideProgress();
            loginPage.Visibility = Visibility.Collapsed;
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Wires the page's events and creates the settings window once, for the controller's whole
        /// lifetime. The background image is applied only when the "LoginBackgroundImage" resource
        /// is a BitmapImage.
        /// </summary>
        public LoginViewController(LoginPageControl LoginView)
        {
            loginPage = LoginView;
            loginPage.SetAppVersion(BrameVan.Portable.GlobalData.ApplicationInfo.ApplicatiionVersion);
            loginPage.PopulateSupportDetails();
            loginPage.Loaded += OnLoginControlLoaded;
            loginPage.ForgotPasswordTextBlock.MouseLeftButtonUp += OnForgotPasswordClick;
            loginPage.SettingsButtonClicked += OnSettingsButtonClicked;
            loginPage.LoginUserControl.LoginButtonClicked += OnLoginButtonClicked;
            loginPage.LoginUserControl.ChangePasswordButtonClicked += OnChangePasswordButtonClicked;
            connectionSettingsWindow = new ConnectionSettingsWindow();
            connectionSettingsWindow.ConnectionSettingsClosed += OnConnectionSettingsClosed;
            BitmapImage backgroundImage = Application.Current.Resources["LoginBackgroundImage"] as BitmapImage;
            if (backgroundImage != null)
            {
                ImageBrush imageBrush = new ImageBrush();
                imageBrush.ImageSource = backgroundImage;
                loginPage.SetBackgroundImage(imageBrush);
            }
            var dispatcher = Application.Current.Dispatcher;
            // Queued with BeginInvoke, so the initial trading windows are created on the
            // application dispatcher after the constructor returns, not during it.
            dispatcher.BeginInvoke((Action)ESPTradingWindowFactory.CreateInitialTradingWindows);
        }
        #endregion

        #region Public Events

        /// <summary>
        /// Raised by NotifyLoginComplete, either right after a successful login or after the
        /// license agreement is accepted, and it carries the stored login response.
        /// </summary>
        public event EventHandler<LoginResponseEventArgs> LoginCompleted;

        /// <summary>
        /// Event fired when login fails.
        /// </summary>
        public event EventHandler LoginFailed;

        /// <summary>
        /// Event fired when login fails due to unsupported app version.
        /// </summary>
        public event EventHandler AppVersionUnsupported;

        #endregion

        #region Private Members
        /// <summary>
        /// Created on first need by ShowLicenseViewer and then reused, together with its button
        /// subscriptions.
        /// </summary>
        private LicenseViewer licenseViewer;
        private LoginPageControl loginPage;
        private ConnectionSettingsWindow connectionSettingsWindow;
        /// <summary>
        /// The host option as it was when the settings panel opened. It is only compared when the
        /// panel closes.
        /// </summary>
        private HostOptions currentlySelectedHost;
        private string displayConnectionName;
        /// <summary>
        /// The last request sent by Login. Its credentials are copied into the global user info on
        /// success.
        /// </summary>
        private LoginRequest loginRequestObj;
        private LoginResponse loginResponseObj;
        /// <summary>
        /// Set on every Login call. It is sent in the request and suppresses the license agreement
        /// check for reconnects.
        /// </summary>
        private bool isAutoReconnect = false;
        #endregion
    }
}
