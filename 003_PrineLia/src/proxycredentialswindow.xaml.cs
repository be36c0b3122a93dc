namespace PrineLia
{
    #region Using Directives

    using System.Windows;
    using System.Windows.Controls;

    using PrineLia.UI;
    using BrameVan.Portable.GlobalData;
    using BrameVan.Portable.Utils;

    #endregion

    /// <summary>
    /// Proxy Credentials Window
    /// </summary>
    public partial class ProxyCredentialsWindow : Window
    {

        #region Constructors

        /// <summary>
        /// Constructs a new <see cref="ProxyCredentialsWindow"/>.
        /// </summary>
        public ProxyCredentialsWindow()
        {
            this.InitializeComponent();
            // Focus set right after InitializeComponent so typing starts in the user ID field when
            // the dialog opens.
            this.textBoxProxyUserId.Focus();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Proxy User Id
        /// </summary>
        public string UserId
        {
            get
            {
                return this.textBoxProxyUserId.Text;
            }
        }

        /// <summary>
        /// Proxy Password
        /// </summary>
        public string Password
        {
            get
            {
                // PasswordBox exposes its text only through Password, which is why it is read here
                // rather than bound.
                return this.passwordBoxProxyPassword.Password;
            }
        }

        /// <summary>
        /// Proxy Realm
        /// </summary>
        public string Realm
        {
            get
            {
                return textBoxProxyRealm.Text;
            }
        }

        /// <summary>
        /// Checks if proxy credentials are to be stored
        /// </summary>
        public bool StoreCredentials
        {
            get
            {
                // The XAML sets no IsChecked and no IsThreeState, so the box starts unchecked
                // (false) and the cast never meets null.
                return (bool)checkBoxSaveProxyCredentials.IsChecked;
            }
        }
        #endregion


        #region Private methods

        /// <summary>
        /// Ok (Submit) button click event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnOKButtonClick(object sender, RoutedEventArgs e)
        {
            if (!ValidateData())
            {
                return;
            }
            // Setting DialogResult closes the window and makes ShowDialog return true; only
            // reached when both required fields are filled.
            this.DialogResult = true;
        }

        /// <summary>
        /// Validates Proxy Credentials data
        /// </summary>
        private bool ValidateData()
        {
            // Realm is not checked, so it may be empty. Whitespace-only input passes, as only null
            // or empty fails.
            if (string.IsNullOrEmpty(UserId))
            {
                FXIMessageBox.Show(MessageDisplayUtils.Instance.GetDisplayText("ID_NO_PROXY_USER_ID"), ApplicationInfo.ApplicatiionTitle);
                this.textBoxProxyUserId.Focus();
                return false;
            }
            // Checked after the user ID, so when both are empty only the user ID warning shows and
            // focus goes there.
            if (string.IsNullOrEmpty(Password))
            {
                FXIMessageBox.Show(MessageDisplayUtils.Instance.GetDisplayText("ID_NO_PROXY_PASSWORD"), ApplicationInfo.ApplicatiionTitle);
                this.passwordBoxProxyPassword.Focus();
                return false;
            }
            return true;
        }
        #endregion
    }
}
