/*
 * Lets the signed-in user set a new password. It shows the user name from global user info and
 * enables submit only while both password boxes hold non-blank text. On submit or Enter it checks
 * that the two entries match, then sends a change request on a background worker, built from the
 * organization name, the stored old password and the new one. When the worker completes, success
 * raises PasswordChanged and stores the new password; any failure marks the first box invalid with
 * a looked-up or fallback message, and editing either box clears the marks.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using BrameVan.Portable;
using BrameVan.Portable.GridAPI;
using BrameVan.Common.GridAPI;
using BrameVan.Portable.Utils;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for PwdMaintenanceControl.xaml
    /// </summary>
    public partial class PwdMaintenanceControl : UserControl
    {
        /// <summary>
        /// Raised with no arguments only after the server reports success, before the stored
        /// password is updated.
        /// </summary>
        public delegate void PasswordChangedEventHandler();
        public event PasswordChangedEventHandler PasswordChanged;

        public PwdMaintenanceControl()
        {
            this.InitializeComponent();
            this.Initialize();
        }

        private void Initialize()
        {
            this.textBoxUserName.Text = BrameVan.Portable.GlobalData.UserInfo.UserName;
            // SetValidationError and ClearValidationError both fetch the binding expression on
            // TagProperty that this sets up, so these two calls must run before any validation
            // mark is applied.
            UIHelpers.SetValidationBinding(this.passwordBoxPwd, PasswordBox.TagProperty);
            UIHelpers.SetValidationBinding(this.passwordBoxConfirmPwd, PasswordBox.TagProperty);
            this.SubscribeEvents();
        }

        private void SubscribeEvents()
        {
            // Both boxes share the handlers, so a change in either re-evaluates the submit button
            // and clears errors, and Enter in either box submits.
            this.passwordBoxPwd.PasswordChanged += new RoutedEventHandler(OnPasswordChanged);
            this.passwordBoxPwd.KeyDown += new KeyEventHandler(OnKeyDown);
            this.passwordBoxConfirmPwd.PasswordChanged += new RoutedEventHandler(OnPasswordChanged);
            this.passwordBoxConfirmPwd.KeyDown += new KeyEventHandler(OnKeyDown);
            this.buttonSubmit.Click += new RoutedEventHandler(OnSubmitClick);
        }

        /// <summary>
        /// Marks the given box invalid through its Tag binding, sets the error tooltip and moves
        /// focus there so the user can retype.
        /// </summary>
        private void SetValidationError(string errMsg, System.Windows.Controls.PasswordBox pwdBox)
        {

            System.Windows.Data.BindingExpression be = pwdBox.GetBindingExpression(PasswordBox.TagProperty);
            ValidationError validationError = new ValidationError(new ControlErrorValidator(), be);
            validationError.ErrorContent = errMsg;
            Validation.MarkInvalid(pwdBox.GetBindingExpression(PasswordBox.TagProperty), validationError);
            UIHelpers.SetErrorToolTip(pwdBox, errMsg);
            pwdBox.Focus();

        }



        /// <summary>
        /// Clears both boxes whichever one was marked.
        /// </summary>
        private void ClearValidationError()
        {

            Validation.ClearInvalid(this.passwordBoxPwd.GetBindingExpression(PasswordBox.TagProperty));
            this.passwordBoxPwd.ToolTip = null;
            Validation.ClearInvalid(this.passwordBoxConfirmPwd.GetBindingExpression(PasswordBox.TagProperty));
            this.passwordBoxConfirmPwd.ToolTip = null;

        }

        private void ShowServerFailure()
        {
            // A blank lookup result falls back to the built-in English text.
            string errMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_PASSWORD_CHANGE_FAILED_ERR");
            
            if (string.IsNullOrWhiteSpace(errMsg))
            {
                errMsg = "Password could not be changed. Please retry.";
            }
            this.SetValidationError(errMsg, this.passwordBoxPwd);
        }

        private void ChangePassword()
        {
            // string.Equals is ordinal and case-sensitive, so "Abc" against "abc" is a mismatch;
            // the confirm box is marked and no request is sent.
            if(!this.passwordBoxPwd.Password.Equals(this.passwordBoxConfirmPwd.Password))
            {
                string errMsg = MessageDisplayUtils.Instance.GetDisplayText("ID_PASSWORDS_DONT_MATCH");

                if (string.IsNullOrWhiteSpace(errMsg))
                {
                    errMsg = "New password and confirm password do not match. Please retry.";
                }
                this.SetValidationError(errMsg, this.passwordBoxConfirmPwd);
                return;
            }
            // The old password comes from global user info rather than from user input.
            string oldPwd = BrameVan.Portable.GlobalData.UserInfo.Password;
            ChangePasswordRequest pwdReq = new ChangePasswordRequest(BrameVan.Portable.GlobalData.UserInfo.UserOrganizationName, oldPwd, this.passwordBoxPwd.Password);

            // Disabling the whole control blocks edits and a second submit while the request is in
            // flight; the completion handler re-enables it on every path.
            this.IsEnabled = false;
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += new DoWorkEventHandler(ChangePasswordAsync);
            bw.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ChangePasswordAsyncCompleted);

            bw.RunWorkerAsync(pwdReq);
        }

        /// <summary>
        /// Runs on the worker thread; any exception is stored as the Result instead of escaping,
        /// because reading Result on completion would throw if the worker had faulted.
        /// </summary>
        private void ChangePasswordAsync(object sender, DoWorkEventArgs e)
        {
            try
            {
                ChangePasswordRequest pwdReq = (ChangePasswordRequest)e.Argument;
                e.Result = GridAPIClient.Instance.ChangePassword(pwdReq);
            }
            catch (System.Exception ex)
            {
                e.Result = ex;
            }
        }

        /// <summary>
        /// Chooses a branch by the type of Result: a response, a caught exception, or anything
        /// else, such as null from the client, which gets the generic failure message.
        /// </summary>
        private void ChangePasswordAsyncCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Result is PasswordChangeResponse)
            {
                PasswordChangeResponse res = e.Result as PasswordChangeResponse;
                if (res != null)
                {
                    if (res.IsSuccessful)
                    {
                        if (this.PasswordChanged != null)
                        {
                            this.PasswordChanged();
                        } 
                        // Storing the new password makes it the old password sent by any later
                        // change.
                        BrameVan.Portable.GlobalData.UserInfo.Password = this.passwordBoxPwd.Password;
                        MessageLogger.Instance.LogMessage(MessageLogTypes.GENERAL, LogLevels.DEBUG, "Password is changed sucessfully");
                    }
                    else
                    {
                        // The application name is passed as the format argument for the message
                        // looked up by the server's error code, and the quick-start expander is
                        // opened on rejection.
                        string appName = BrameVan.Portable.GlobalData.ApplicationInfo.BrandingConfig.ApplicationName;
                        System.Object[] argsInString = { appName};
                        string errMsg = MessageDisplayUtils.Instance.GetDisplayText(res.ErrorCode, argsInString);
                        this.expanderQuickStartCard.Expand();
                        if (string.IsNullOrWhiteSpace(errMsg))
                        {
                            errMsg = "Password could not be changed. Please retry.";
                        }
                        this.SetValidationError(errMsg, this.passwordBoxPwd);

                    }
                }
                else
                {
                    this.ShowServerFailure();
                }
            }
            else if (e.Result is System.Exception)
            {
                Exception ex = e.Result as System.Exception;

                MessageLogger.Instance.LogException(MessageLogTypes.GENERAL, "Password Maintenance", ex);

                this.ShowServerFailure();
            }
            else
            {
                this.ShowServerFailure();
            }

            this.IsEnabled = true;
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            // Whitespace-only input counts as empty, so "   " in the confirm box keeps submit
            // disabled.
            if (!string.IsNullOrWhiteSpace(this.passwordBoxPwd.Password) && !string.IsNullOrWhiteSpace(this.passwordBoxConfirmPwd.Password))
            {
                this.buttonSubmit.IsEnabled = true;
            }
            else
            {
                this.buttonSubmit.IsEnabled = false;
            }

            this.ClearValidationError();
        }

        private void OnSubmitClick(object sender, RoutedEventArgs e)
        {
            this.ChangePassword();
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter only submits while the button is enabled, so the keyboard path keeps the
                // same non-blank rule.
                if (this.buttonSubmit.IsEnabled)
                {
                    this.ChangePassword();
                }
            }
        }
    }

}
