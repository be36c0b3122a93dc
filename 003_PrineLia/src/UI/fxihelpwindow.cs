/*
 * Shows a help page in an embedded WPF browser, signed in with the program's HTTP session, and
 * routes any new-window request into tracked popup windows. Launch copies the matching cookies
 * from the shared HTTP cookie container into the native browser cookie store, then navigates.
 * OnLoaded and OnNavigated reach the ActiveX browser behind the WPF control by reflection:
 * OnLoaded to cancel new-window requests, OnNavigated to set Silent. CreatePopupWindow reuses an
 * open popup with the same URL or opens a new one. The Closed handler and ReleaseResources keep
 * popupWindows in step.
 */
using System;
using System.Runtime.InteropServices;
using System.Net;
using System.Collections;
using System.Windows;
using System.Reflection;
using System.Windows.Controls;
using Telerik.Windows.Controls;

using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using BrameVan.Portable;

using SHDocVw;

using System.Collections.Generic;

namespace PrineLia.UI
{
	public partial class FXIHelpWindow : Window
	{
		private SHDocVw.WebBrowser nativeBrowser;
		/// <summary>
		/// Open popups, each with a distinct NavigationURL because CreatePopupWindow reuses an
		/// existing match; entries are removed when a window closes.
		/// </summary>
		private List<PopupBrowserWindow> popupWindows = new List<PopupBrowserWindow>();

		public FXIHelpWindow()
		{
			InitializeComponent();

			Loaded += new RoutedEventHandler(OnLoaded);
			webBrowserHelp.Navigated += new System.Windows.Navigation.NavigatedEventHandler(OnNavigated);
		}

        /// <summary>
        /// Takes the native browser behind the WPF control once it exists, so that its new-window
        /// requests open in the program's popup window.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            nativeBrowser = webBrowserHelp.GetType().InvokeMember("ActiveXInstance", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty, null, webBrowserHelp, new object[0]) as SHDocVw.WebBrowser;
            if (nativeBrowser != null)
            {
                nativeBrowser.NewWindow3 += OnNewWindowPopup;
            }
        }

		public void ApplyTheme()
		{
		}

		public void Launch(string HelpUrl)
		{
			try
			{
				string url = HelpUrl;

				Title = BrameVan.Portable.GlobalData.ApplicationInfo.ApplicatiionTitle;
                // Sizes the help window to the main window and sets that window as its owner.
                this.Width = Application.Current.MainWindow.Width;
                this.Height = Application.Current.MainWindow.Height;
                Owner = Application.Current.MainWindow;


				MessageLogger.Instance.LogMessage(MessageLogTypes.SYSTEM, "Help URL: " + url);

				CookieContainer cookies = BrameVan.Portable.GridAPI.HttpManager.CookieCollection;

				// CookieContainer has no public way to list every cookie, so its private domain
				// table is read. Each value holds a private m_list SortedList whose entry values
				// are CookieCollections.
				Hashtable table = (Hashtable)cookies.GetType().GetField("m_domainTable",
								  BindingFlags.Instance | BindingFlags.NonPublic).GetValue(cookies);

				foreach (DictionaryEntry element in table)
				{
					SortedList l1 = (SortedList)element.Value.GetType().GetField("m_list",
									 BindingFlags.Instance | BindingFlags.NonPublic).GetValue(element.Value);

					foreach (var e1 in l1)
					{
						var cl = (CookieCollection)((DictionaryEntry)e1).Value;

						foreach (Cookie fc in cl)
						{
							// Cookies whose domain matches the help URL host are written against the
							// help URL, so the embedded browser sends the signed-in session
							// with the help page request.
							if (!CookieMatchesHost(fc, url))
								continue;
							InternetSetCookie(url, fc.Name, fc.Value);
						}
					}
				}

				// Any exception during the cookie copy lands in the catch below, so the page is
				// then not navigated and the exception is only logged.
				webBrowserHelp.Navigate(url);
				
			}
			catch (Exception ex)
			{
				MessageLogger.Instance.LogException(MessageLogTypes.SYSTEM, "Exception at AdminViewer.Launch() : ", ex);
			}
		}

		public void ReleaseResources()
		{
			try
			{
				foreach (PopupBrowserWindow window in popupWindows.ToArray())
				{
					window.Close();
				}
			}
			catch (Exception) { }
	
			// Closing raises Closed, whose handler removes the window from this list, so the
			// loop runs over a copy; the list is cleared here.
			popupWindows.Clear();
		}

		private void OnNavigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
		{
			try
			{
				dynamic nativeObject = webBrowserHelp.GetType().InvokeMember("ActiveXInstance",
											BindingFlags.Instance | BindingFlags.GetProperty | BindingFlags.NonPublic,
											null, webBrowserHelp, new object[] { });
				if (nativeObject != null)
				{
					// Silent is set again on every navigation, which keeps the browser from
					// showing its own dialogs.
					nativeObject.Silent = true;
				}
			}
			catch { }
		}
		
		void OnNewWindowPopup(
			ref object ppDisp,
			ref bool Cancel,
			uint dwFlags,
			string bstrUrlContext,
			string bstrUrl)
		{
			// Cancelling stops the native browser from opening its own window, so the URL opens in
			// a tracked popup instead.
			Cancel = true;
			CreatePopupWindow(bstrUrl);
		}

		void OnPopupRequested(object sender, string NavigationURL)
		{
			// Popups opened from a popup come back here, so they are tracked in the same list.
			CreatePopupWindow(NavigationURL);
		}

		void OnPopupWinowClosed(object sender, EventArgs e)
		{
			PopupBrowserWindow window = sender as PopupBrowserWindow;
			if (popupWindows.Contains(window))
			{
				popupWindows.Remove(window);
			}
		}

		private PopupBrowserWindow GetPopupWindow(string NavigationURL)
		{
			PopupBrowserWindow window = null;
			foreach (PopupBrowserWindow pw in popupWindows)
			{
				// Exact, case-sensitive string comparison, so URLs that differ only in case or in
				// a trailing slash open separate windows.
				if (pw.NavigationURL == NavigationURL)
				{
					window = pw;
					break;
				}
			}

			return window;
		}

		private void CreatePopupWindow(string NavigationURL)
		{
			PopupBrowserWindow window = GetPopupWindow(NavigationURL);
			if (window != null)
			{
				// A popup already showing this URL is brought forward and reloaded rather than
				// opened a second time.
				window.Activate();
				window.Reload();
				return;
			}

			window = new PopupBrowserWindow();
			
			window.Title = BrameVan.Portable.GlobalData.ApplicationInfo.ApplicatiionTitle;
			window.Icon = Application.Current.MainWindow.Icon;

			window.Show();
			window.Launch(NavigationURL);

			popupWindows.Add(window);

			// Handlers are attached after Launch and after the window is added to the list.
			window.PopupRequested += new PopupBrowserWindow.PopupEventHandler(OnPopupRequested);
			window.Closed += new EventHandler(OnPopupWinowClosed);
		}

		internal static bool CookieMatchesHost(Cookie cookie, string url)
		{
			// Example: cookie domain ".site.test" trims to "site.test"; host "docs.site.test" ends
			// with ".site.test" and matches, while "mysite.test" does not because the dot is
			// required. A URL that cannot be parsed makes the Uri constructor throw.
			string host = new Uri(url).Host;
			string domain = cookie.Domain.TrimStart('.');
			return host.Equals(domain, StringComparison.OrdinalIgnoreCase)
				|| host.EndsWith("." + domain, StringComparison.OrdinalIgnoreCase);
		}

		[DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
		public static extern bool InternetSetCookie(string lpszUrlName, string lbszCookieName, string lpszCookieData);
	}
}
