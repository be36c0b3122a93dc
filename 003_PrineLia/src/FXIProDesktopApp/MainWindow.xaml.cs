using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using BrameVan.Common.Utils;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using PrineLia;
using PrineLia.UI;
using Telerik.Windows.Controls;

namespace FXIProDesktopApp
{
    /// <summary>
    /// The program's window: it sets up the shared services, starts the dealing page and the
    /// login controller, and moves between the login page and the dealing page for the session:
    /// login, logout, lost-session reconnect and exit. A page serves one session: after a logout or
    /// a lost session a fresh page takes its place for the next login.
    /// </summary>
    public partial class MainWindow : Window
    {
        private LoginViewController loginViewController;
        private bool loggedIn;
        private bool reconnecting;
        private bool exitConfirmed;

        public MainWindow()
        {
            // The display texts, the default theme and the branding/app configuration must be in
            // place before the pages are built.
            MessageDisplayUtils.Instance = new AppMessageDisplayUtils();
            if (MessageLogger.Instance == null)
            {
                MessageLogger.Instance = new PrineLia.Utils.AppMessageLogger();
            }
            ThemeHelper.LoadResources(null);

            InitializeComponent();
            Title = MessageDisplayUtils.Instance.GetDisplayText("ID_PRODUCT_TITLE");

            StartDealingPage();
            if (!dealingPage.Initialized)
            {
                return;
            }
            // Restores the saved window size, position, state and torn-off panels once the page
            // has its layout.
            Loaded += (sender, e) => dealingPage.HandlePageLoadComplete();
            Title = ApplicationInfo.ApplicatiionTitle;

            loginViewController = new LoginViewController(loginPage);
            loginViewController.LoginCompleted += OnLoginCompleted;
            loginViewController.LoginFailed += OnLoginFailed;
            loginViewController.AppVersionUnsupported += OnAppVersionUnsupported;
        }

        /// <summary>
        /// User activity reaches the idle detector through the window's message hook.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            if (source != null)
            {
                source.AddHook(AppIdleDetector.Instance.ProcessMessage);
            }
        }

        private void StartDealingPage()
        {
            dealingPage.LoggedOut += OnLoggedOut;
            dealingPage.PrimaryServerDisconneted += OnPrimaryServerDisconnected;
            dealingPage.Initialize();
            if (IsLoaded)
            {
                dealingPage.HandlePageLoadComplete();
            }
        }

        /// <summary>
        /// Puts a fresh page in the place of the old one, which has released its resources (a forced
        /// logout may still be sending the server logout through it).
        /// </summary>
        private void ReplaceDealingPage()
        {
            Grid grid = (Grid)dealingPage.Parent;
            int index = grid.Children.IndexOf(dealingPage);
            grid.Children.RemoveAt(index);
            dealingPage = new DealingPageControl() { Visibility = Visibility.Collapsed };
            grid.Children.Insert(index, dealingPage);
            StartDealingPage();
        }

        private void OnLoginCompleted(object sender, LoginResponseEventArgs e)
        {
            loginViewController.CloseView();
            reconnectStatus.Visibility = Visibility.Collapsed;
            bool reconnected = reconnecting;
            if (reconnecting)
            {
                // The lost session's page was only cleared: it is released, and the new session
                // gets a fresh page set up as after any login.
                reconnecting = false;
                dealingPage.ReleaseResources();
                ReplaceDealingPage();
            }
            dealingPage.SetHostConnected(loginViewController.GetHostConnected());
            dealingPage.Visibility = Visibility.Visible;
            dealingPage.InitializePostLogin();
            if (reconnected)
            {
                // The shared trade-tick feeds belong to the lost session and are requested again.
                dealingPage.Reconnect();
            }
            loggedIn = true;
        }

        private void OnLoginFailed(object sender, EventArgs e)
        {
            // A failed reconnect leaves the login page for the user to log in again by hand.
            if (reconnecting)
            {
                reconnectStatus.Visibility = Visibility.Collapsed;
                dealingPage.Visibility = Visibility.Collapsed;
                loginPage.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// The server refuses this version: the user is told, and the in-app update runs.
        /// </summary>
        private void OnAppVersionUnsupported(object sender, EventArgs e)
        {
            new FXIUpgradeAlertWindow().ShowDialog();
            dealingPage.UpgradeApp();
        }

        private void OnPrimaryServerDisconnected(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                loggedIn = false;
                reconnecting = true;
                reconnectStatus.textBlockReconnectStatus.Text = MessageDisplayUtils.Instance.GetDisplayText("ID_STATUS_LOGGING_IN");
                reconnectStatus.Visibility = Visibility.Visible;
                loginViewController.Login(IsAutoReconnect: true);
            }));
        }

        /// <summary>
        /// The page reports the window hidden when an installed update restarts the program: this
        /// process then ends. Otherwise the login page comes back, with a fresh page for the next
        /// login.
        /// </summary>
        private void OnLoggedOut(object sender, bool IsVisible)
        {
            loggedIn = false;
            if (!IsVisible)
            {
                Application.Current.Shutdown();
                return;
            }
            ReplaceDealingPage();
            loginPage.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// While logged in, closing asks about open orders first and then logs out; the page shuts
        /// the program down once the logout is done.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!loggedIn || exitConfirmed)
            {
                return;
            }

            e.Cancel = true;
            dealingPage.HasUserConfirmedToExit(OnExitConfirmationClosed);
        }

        private void OnExitConfirmationClosed(object sender, WindowClosedEventArgs e)
        {
            if (e.DialogResult == false)
            {
                return;
            }
            exitConfirmed = true;
            dealingPage.LogOutClicked = false;
            dealingPage.Logout();
        }
    }
}
