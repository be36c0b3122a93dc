/*
 * Runs the interactive install. The window offers install and cancel buttons, and Install replaces
 * its content with a DownloadStatusPage. It then starts an Installer on the deployment URL from
 * AppDetails and routes the installer's events to handlers that update that page. The
 * instllationInProgress flag decides whether the page's close button cancels the running install
 * or closes the window. When the manifest download fails with a proxy authentication error, the
 * form asks for credentials on the UI thread, applies them and calls Install again; on success it
 * updates shortcuts, launches the app and closes.
 */
using System;
using System.Deployment.Application;
using System.Diagnostics;
using System.Net;
using System.Security.Principal;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;

namespace ClickOnceInstaller
{
    public partial class MainForm : Window
    {
        // Fields
        private delegate void ProxyCredentialsDelegate(string ProxyHost, int ProxyPort);

        /// <summary>
        /// Set by App before the window is created; the constructor reads it so the window starts
        /// hidden in silent mode.
        /// </summary>
        public static bool HideWindow = false;
        /// <summary>
        /// Text searched for in the manifest error's inner message, to detect that the proxy
        /// demands credentials.
        /// </summary>
        private const string PROXY_AUTH_ERROR = "(407) Proxy Authentication Required";
        private AppDetails appDetails = null;
        private static ControlParameters controlParameters = null;
        private DownloadStatusPage downloadStatusPage = null;
        /// <summary>
        /// True from just before InstallApplication until a completion handler, a failure handler
        /// or a cancel clears it. OnCloseInstaller uses it to choose between cancelling and
        /// closing.
        /// </summary>
        private bool instllationInProgress = false;
        private Installer installer = null;
        /// <summary>
        /// Set only after a successful install, so closing the window then also starts the app.
        /// </summary>
        private bool launchApp = false;
        private string logFile = string.Empty;
        /// <summary>
        /// Written by GetProxyCredentials on the UI thread and read back by SetProxyCredentials
        /// after Dispatcher.Invoke returns.
        /// </summary>
        private bool proxyCredentialsCancelled = false;

        public MainForm()
        {
            InitializeComponent();
            if (HideWindow)
                Visibility = Visibility.Hidden;
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            base.Close();
        }

        private void BtnInstall_Click(object sender, RoutedEventArgs e)
        {
            Install();
        }

        /// <summary>
        /// Returns true when the user supplied credentials, which also restarts the install, and
        /// false when the dialog was cancelled. Dispatcher.Invoke runs GetProxyCredentials on the
        /// window's thread and blocks until it returns, so the flag is final when it is read.
        /// </summary>
        private bool SetProxyCredentials(string ProxyHost, int ProxyPort)
        {
            proxyCredentialsCancelled = false;
            this.Dispatcher.Invoke(new ProxyCredentialsDelegate(this.GetProxyCredentials), new object[] { ProxyHost, ProxyPort });
            return !proxyCredentialsCancelled;
        }
        
        private void GetProxyCredentials(string ProxyHost, int ProxyPort)
        {
            ProxyCredentialsForm form = new ProxyCredentialsForm();
            form.Owner = this;
            form.ShowDialog();
            bool? dialogResult = form.DialogResult;
            // Only an explicit false counts as cancel; a null result is treated like OK and goes
            // on with whatever the form holds.
            if ((dialogResult.GetValueOrDefault() == false) && (dialogResult.HasValue == true))
            {
                proxyCredentialsCancelled = true;
            }
            else
            {
                ProxyHelper.SetProxy(ProxyHost, ProxyPort, form.UserName, form.Password);
                // Starts a new install attempt now that the proxy is configured.
                Install();
            }
        }

        /// <summary>
        /// Each call replaces the window content with a new DownloadStatusPage and creates a new
        /// Installer, so a retry after entering proxy credentials starts from a fresh page.
        /// </summary>
        private void Install()
        {
            if ((controlParameters != null) && (controlParameters.ProxyHost != null) && (controlParameters.ProxyHost != string.Empty))
            {
                ProxyHelper.SetProxy(controlParameters.ProxyHost, controlParameters.ProxyPort, controlParameters.ProxyUser, controlParameters.ProxyPwd);         
            }

            mainWnd.Children.Clear();
            downloadStatusPage = new DownloadStatusPage();
            // Spans both grid rows so the status page fills the whole area the cleared content
            // used.
            Grid.SetRowSpan(downloadStatusPage, 2);
            mainWnd.Children.Add(downloadStatusPage);
            downloadStatusPage.CloseInstaller += new EventHandler(OnCloseInstaller);
            downloadStatusPage.ShowDetails += new EventHandler(OnShowDetails);
            
            // appDetails is loaded in Window_Loaded, so Install must not run before the window has
            // loaded.
            string depURL = appDetails.DepURL;
            try
            {
                installer = new Installer();
                installer.ManifestDownloadFailed += new EventHandler<System.Deployment.Application.GetManifestCompletedEventArgs>(OnManifestDownloadFailed);
                installer.InstallationFailed += new EventHandler<InstallFailureEventArgs>(OnInstallationFailed);
                installer.DownloadProgressChanged += new EventHandler<System.Deployment.Application.DownloadProgressChangedEventArgs>(OnDownloadProgressChanged);
                installer.DownloadCompleted += new EventHandler<System.Deployment.Application.DownloadApplicationCompletedEventArgs>(OnDownloadCompleted);
                // Set before InstallApplication so that a close request during the download
                // cancels instead of closing.
                instllationInProgress = true;
                installer.InstallApplication(depURL);
            }
            catch (Exception exception)
            {
                // An error thrown while starting the install shows its message in the status text
                // instead of going through the failure handlers.
                downloadStatusPage.StatusMsg.Text = exception.Message;
            }
        }
        
        /// <summary>
        /// Returns false both for a user who is not an administrator and when the identity check
        /// throws.
        /// </summary>
        private bool IsAnAdministrator()
        {
            bool flag = false;
            try
            {
                WindowsIdentity current = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(current);
                flag = principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch
            {
            }
            return flag;
        }

        /// <summary>
        /// Opens the .appref-ms shortcut on the desktop that is named after the application; any
        /// failure, such as a missing shortcut, is ignored.
        /// </summary>
        private void LaunchApp()
        {
            try
            {
                string fileName = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + @"\" + appDetails.Name + ".appref-ms";
                ProcessStartInfo info = new ProcessStartInfo();
                info.FileName = fileName;
                Process process = new Process();
                process.StartInfo = info;
                process.Start();
            }
            catch
            {
            }
        }

        private void OnCloseInstaller(object sender, EventArgs e)
        {
            // A first press while installing cancels and relabels the button to Close. The next
            // press takes the else branch and closes the window.
            if (instllationInProgress)
            {
                instllationInProgress = false;
                if (installer != null)
                    installer.Cancel();

                downloadStatusPage.UpdateCancelBtnText("Close");
            }
            else
            {
                // launchApp is true only after success, so closing after a failure or a cancel
                // does not start the app.
                if (launchApp)
                    LaunchApp();
                Close();
            }
        }

        /// <summary>
        /// Handles the end of the download. Error, cancellation and success each relabel the button
        /// to Close and set the header; only success launches the app and closes the window.
        /// </summary>
        private void OnDownloadCompleted(object sender, System.Deployment.Application.DownloadApplicationCompletedEventArgs e)
        {
            instllationInProgress = false;
            if (downloadStatusPage != null)
            {
                if (e.Error != null)
                {
                    // Keeps the ClickOnce log path so the details button can open it in Notepad.
                    logFile = e.LogFilePath;
                    if ((logFile != null) && (logFile != string.Empty))
                    {
                        downloadStatusPage.EnableDetails();
                    }
                    downloadStatusPage.UpdateCancelBtnText("Close");
                    downloadStatusPage.UpdateHeader("Installation failed.");
                    downloadStatusPage.UpdateMessage("Installation has failed.\r\nError: " + e.Error.Message);
                }
                else
                {
                    if (e.Cancelled)
                    {
                        downloadStatusPage.UpdateCancelBtnText("Close");
                        downloadStatusPage.UpdateHeader("Installation cancelled.");
                        // Resets the bar to 0 because a cancelled download never reached 100.
                        downloadStatusPage.UpdateProgress(0);
                        downloadStatusPage.UpdateMessage("");
                    }
                    else
                    {
                        try
                        {
                            // A failure to update shortcuts is ignored, so a finished install is
                            // still reported as successful.
                            AppShortcutUtils.UpdateAppShortcuts(appDetails.Name, appDetails.ShortcutToDelete, appDetails.Company);
                        }
                        catch
                        {
                        }

                        downloadStatusPage.UpdateCancelBtnText("Close");
                        // The bar reaches 100 only here, because OnDownloadProgressChanged caps it
                        // at 99.
                        downloadStatusPage.UpdateProgress(100);
                        downloadStatusPage.UpdateHeader("Installation completed successfuly.");
                        downloadStatusPage.UpdateMessage("");
                        launchApp = true;
                        LaunchApp();
                        Close();
                    }
                }
            }
        }

        private void OnDownloadProgressChanged(object sender, System.Deployment.Application.DownloadProgressChangedEventArgs e)
        {
            if (downloadStatusPage != null)
            {
                int value = e.ProgressPercentage;
                // Holds the bar at 99 so it shows 100 only after OnDownloadCompleted confirms
                // success.
                if (value == 100)
                    value = 99;
                downloadStatusPage.UpdateProgress(value);
            }
        }

        private void OnInstallationFailed(object sender, InstallFailureEventArgs e)
        {
            instllationInProgress = false;
            if (downloadStatusPage != null)
            {
                downloadStatusPage.UpdateHeader("Installation failed.");
                downloadStatusPage.UpdateCancelBtnText("Close");
                downloadStatusPage.UpdateMessage(e.ExceptionRef.Message);
            }
        }

        /// <summary>
        /// Decides whether the failure is a proxy authentication problem that can be retried with
        /// user credentials; otherwise it shows the failure on the status page.
        /// </summary>
        private void OnManifestDownloadFailed(object sender, System.Deployment.Application.GetManifestCompletedEventArgs e)
        {
            instllationInProgress = false;
            string message = string.Empty;
            try
            {
                // The proxy error text is in the inner exception. If Error or InnerException is
                // null, the exception is swallowed and message stays empty, which later skips the
                // credentials prompt.
                message = e.Error.InnerException.Message;
            }
            catch
            {
            }
            string proxyHost = string.Empty;
            int proxyPort = 0;
            if ((controlParameters != null) && (controlParameters.ProxyHost != null) && (controlParameters.ProxyHost != string.Empty))
            {
                proxyHost = controlParameters.ProxyHost;
                proxyPort = controlParameters.ProxyPort;
            }
            else
            {
                // Without a /proxy switch, asks the system default proxy which server it would use
                // for the deployment URL.
                try
                {
                    Uri proxy = WebRequest.DefaultWebProxy.GetProxy(new Uri(appDetails.DepURL));
                    proxyHost = proxy.Host;
                    proxyPort = proxy.Port;
                }
                catch
                {
                }
            }
            bool flag = false;
            // Example: an inner message containing "(407) Proxy Authentication Required" with
            // proxy host proxyserver and port 808 prompts for credentials. Any other message goes
            // straight to the failure display.
            if (message.Contains(PROXY_AUTH_ERROR) && (proxyHost != null) && (proxyHost != string.Empty))
            {
                flag = SetProxyCredentials(proxyHost, proxyPort);
            }
            // When the user supplied credentials, the retry has already started and the failure
            // display is skipped. It shows only when there was no prompt or the prompt was
            // cancelled.
            if (!flag && (downloadStatusPage != null))
            {
                logFile = e.LogFilePath;
                if ((logFile != null) && (logFile != string.Empty))
                    downloadStatusPage.EnableDetails();
                downloadStatusPage.UpdateHeader("Installation failed.");
                downloadStatusPage.UpdateCancelBtnText("Close");
                downloadStatusPage.UpdateMessage("Could not download the manifest.\r\nError: " + e.Error.Message);
            }
        }

        private void OnShowDetails(object sender, EventArgs e)
        {
            ShowLogDetails();
        }

        public static ControlParameters ControlParams
        {
            set
            {
                controlParameters = value;
            }
        }

        /// <summary>
        /// Opens in Notepad the ClickOnce log saved from the last failure; errors starting Notepad
        /// are ignored.
        /// </summary>
        private void ShowLogDetails()
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo();
                info.FileName = "Notepad.exe";
                info.Arguments = logFile;
                Process process = new Process();
                process.StartInfo = info;
                process.Start();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads AppDetails once the window has loaded, which Install relies on; a failure while
        /// building the title is ignored.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            appDetails = AppDetails.Get();
            try
            {
                Title = appDetails.Name + " Installer";
            }
            catch
            {
            }
        }
    }
}
