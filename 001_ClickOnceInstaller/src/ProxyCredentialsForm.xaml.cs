using System.Windows;

namespace ClickOnceInstaller
{
    /// <summary>
    /// Asks for the proxy user name and password after a (407) answer. OK closes with
    /// DialogResult true, Cancel (IsCancel) with false.
    /// </summary>
    public partial class ProxyCredentialsForm : Window
    {
        public ProxyCredentialsForm()
        {
            InitializeComponent();
        }

        public string UserName
        {
            get
            {
                return TxtUserName.Text;
            }
        }

        public string Password
        {
            get
            {
                return TxtPassword.Password;
            }
        }

        private void BtnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
