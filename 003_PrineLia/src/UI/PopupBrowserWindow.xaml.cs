using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;
using MessageBox = System.Windows.MessageBox;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using System.Windows.Controls;
using System.Windows.Navigation;
using BrameVan.Portable.Utils;
using SHDocVw;

namespace PrineLia.UI
{
	/// <summary>
	/// Class implementing the popup browser window
	/// </summary>
	/// <remarks>
	/// This class implements a browser.  It also intercepts the new window event and sends a popup event with the URL.  This
	/// is used to intercept popups from the admin page.
	/// </remarks>
	public partial class PopupBrowserWindow : Window
	{
		#region Members
		/// <summary>
		/// The native browser is held only in this field; nothing shown assigns it.
		/// </summary>
		private SHDocVw.WebBrowser _NativeBrowser = null;
		private string _NavigationURL;

		#region OnPopup

		/// <summary>
		/// Delegate used to notify that a popup window has been requested
		/// </summary>
		/// 
		/// <param name="sender">The window raising the request</param>
		/// <param name="NavigationURL">The URL the popup wants to navigate to</param>
		public delegate void PopupEventHandler(object sender, string NavigationURL);

		/// <summary>
		/// Backing field for PopupRequested; when null, new-window requests open another popup
		/// window instead of going to a listener.
		/// </summary>
		private PopupEventHandler _popupEventHandler;

		/// <summary>
		/// Handler for the popup even the control provides to inform the parent that a new window has been requested
		/// </summary>
		public event PopupEventHandler PopupRequested
		{
			add { _popupEventHandler += value; }
			remove { _popupEventHandler -= value; }
		}
		#endregion OnPopup

		#endregion Members

		#region Constructor

		/// <summary>
		/// Constructs a PopupBrowserWindow object
		/// </summary>
		public PopupBrowserWindow ()
		{
			InitializeComponent ();

			// Loaded is subscribed here, but OnLoaded is not among the handlers defined in this
			// file.
			Loaded += OnLoaded;

			// Setup the NavigationDelegate.
			webBrowser.Navigated += OnNavigated;
		}

		#endregion	// Constructor

		#region Methods
		/// <summary>
		/// Navigates the browser to the given page
		/// </summary>
		/// 
		/// <param name="AdminURL">The URL to navigate to for the admin page</param>
		/// 
		public void Launch (string AdminURL)
		{
			// Kept so NavigationURL reports the admin page last passed to Launch.
			_NavigationURL = AdminURL;
			webBrowser.Navigate (AdminURL);
		}

		/// <summary>
		/// Reloads the currently browsed URL
		/// </summary>
		public void Reload ()
		{
			// Refresh reloads whatever page the control shows now, which can differ from
			// NavigationURL after in-page navigation.
			webBrowser.Refresh ();
		}

		/// <summary>
		/// URL that this popup will navigate to.
		/// </summary>
		public string NavigationURL
		{
			get
			{
				return _NavigationURL;
			}

			set
			{
				_NavigationURL = value;
			}
		}

		/// <summary>
		/// Read by other popups when they hand this window's Application object back as the
		/// new-window target; the setter is private and is not called anywhere in this class.
		/// </summary>
		public SHDocVw.WebBrowser NativeBrowser
		{
			get;
			private set;
		}
		#endregion  // Methods


		#region Event Handlers

		/// <summary>
		/// Handles the browser window closing
		/// </summary>
		/// <param name="IsChildWindow">Whether the closing window is a child window.</param>
		/// <param name="Cancel">The cancel.</param>

		private void OnWindowClosing (bool IsChildWindow, ref bool Cancel)
		{
			// close the window when it is still visible
			if (this.IsVisible)
			{
				// Close only while the window is still visible, so a window already hidden or
				// closing is not closed a second time.
				Close ();
			}
		}

		/// <summary>
		/// NewWindow3 handler. A listener, if present, gets the URL and ppDisp is left unset;
		/// otherwise a new popup is opened and its browser is returned through ppDisp, so the
		/// content loads in that window.
		/// </summary>
		private void OnNewWindowPopup (ref object ppDisp, ref bool Cancel, uint dwFlags, string bstrUrlContext, string bstrUrl)
		{
			if (_popupEventHandler != null)
			{
				_popupEventHandler (this, bstrUrl);
			}
            else
			{
				MessageLogger.Instance.LogMessage (MessageLogTypes.MESSAGE, LogLevels.INFO, "PopupBrowserWindow:NewWindow3 Event is raised");

                PopupBrowserWindow wnd = PopupBrowserWindowManager.Instance.ShowPopupBrowser(bstrUrl);
                // Throws if the new window's NativeBrowser is null, because Application is read
                // from it without a check.
                ppDisp = wnd.NativeBrowser.Application;
            }
        }

        /// <summary>
        /// Handles the browser control's NewWindow2Event
        /// <source>http://www.codeproject.com/KB/cs/avoidsingleuseiesession.aspx</source>
        /// </summary>
        /// <param name="ppDisp">The ppDisp.</param>
        /// <param name="Cancel">The cancel.</param>
        private void OnNewWindowPopup(ref object ppDisp, ref bool Cancel)
        {
            // NewWindow2 carries no URL, so the new popup opens empty and the browser navigates it
            // through ppDisp.
            MessageLogger.Instance.LogMessage(MessageLogTypes.MESSAGE, LogLevels.INFO, "PopupBrowserWindow:NewWindow2 Event is raised");

            PopupBrowserWindow wnd = PopupBrowserWindowManager.Instance.ShowPopupBrowser();
            ppDisp = wnd.NativeBrowser.Application;
        }

        /// <summary>
        /// Takes the native browser behind the WPF control once it exists, so that its new-window
        /// requests open in the program's popup window and a script's window.close reaches it.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            _NativeBrowser = webBrowser.GetType().InvokeMember("ActiveXInstance", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty, null, webBrowser, new object[0]) as SHDocVw.WebBrowser;
            if (_NativeBrowser != null)
            {
                _NativeBrowser.NewWindow3 += OnNewWindowPopup;
                _NativeBrowser.NewWindow2 += OnNewWindowPopup;
                _NativeBrowser.WindowClosing += OnWindowClosing;
            }
        }

		// OnNavigated Event Handler
		#region UserControl_OnNavigated

		/// <summary>
		/// Hanldes the event that is called when the browser controls navigates to a particular URL
		/// </summary>
		/// 
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnNavigated (object sender, NavigationEventArgs e)
		{
			// The ActiveX instance is reached through a non-public member by reflection and can
			// fail, so every exception is swallowed; script errors then simply stay unsilenced.
			try
			{
				// Suppress script errors in this web control.
				dynamic activeX = webBrowser.GetType ().InvokeMember ("ActiveXInstance", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty, null, webBrowser, new object[0]);
				// The ActiveX instance can be null before the native control exists; Silent is set
				// again on every navigation.
				if (activeX != null)
				{
					activeX.Silent = true;
				}
			}
			catch
			{
			}
		}
		#endregion	// OnNavigated Event Handler
		#endregion  // Event Handlers
	}
}
