/*
 * Keeps one process-wide list of the popup browser windows it has opened. CreatePopupWindow builds
 * each window, gives it the application title and the main window's icon, shows it and adds it to
 * the list. Each window's Closed event removes it again, so the list holds only windows that are
 * still open. Both ShowPopupBrowser overloads return a newly created window; the URL overload also
 * stores the address on it.
 */
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace PrineLia.UI
{
    /// <summary>
    /// This manages the list of popup browser win currently open
    /// </summary>
    public class PopupBrowserWindowManager
    {
        /// <summary>
        /// Created lazily by the Instance getter; the constructor is private, so the getter is the
        /// only way to get one.
        /// </summary>
        private static PopupBrowserWindowManager instance;
        /// <summary>
        /// Windows currently open; entries are added on creation and removed by OnPopupWinowClosed.
        /// </summary>
        private List<PopupBrowserWindow> popupWindows = new List<PopupBrowserWindow>();
        /// <summary>
        /// Guards the lazy creation so two threads reading Instance at the same time cannot create
        /// two managers.
        /// </summary>
        private static object instanceLockObj = new object();

        #region Contructors

        /// <summary>
        /// Default constructor
        /// </summary>
        private PopupBrowserWindowManager()
        {
        }

        #endregion Constructors

        #region Methods

        public PopupBrowserWindow ShowPopupBrowser(String NavigationURL)
        {
            PopupBrowserWindow popupWindow = null;
            
            if (popupWindow != null)
            {
                popupWindow.Activate();
                popupWindow.Reload();
            }
            else
            {
                // The new window is already shown before NavigationURL is set.
                popupWindow = CreatePopupWindow();
                popupWindow.NavigationURL = NavigationURL;
            }

            return popupWindow;
        }

        /// <summary>
        /// Used when the request gives no target URL; the caller plugs the new window's native
        /// browser in as the target of the new-window request.
        /// </summary>
        public PopupBrowserWindow ShowPopupBrowser()
        {
            PopupBrowserWindow popupWindow = CreatePopupWindow();       
            return popupWindow;
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>
        /// The instance.
        /// </value>
        public static PopupBrowserWindowManager Instance
        {
            get
            {
                lock (instanceLockObj)
                {
                    if (instance == null)
                    {
                        instance = new PopupBrowserWindowManager();
                    }
                }
                return instance;
            }
        }

        #endregion Properties

        #region Private Methods

        /// <summary>
        /// Handles the popup winowclosed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnPopupWinowClosed(object sender, EventArgs e)
        {
            PopupBrowserWindow popupWindow = sender as PopupBrowserWindow;
            // Windows not in the list are ignored, so a second Closed event for the same window
            // does nothing.
            if (popupWindows.Contains(popupWindow))
            {
                popupWindows.Remove(popupWindow);
            }
        }

        /// <summary>
        /// Gets the currently opened window by navigation URL
        /// </summary>
        /// <param name="NavigationURL">The navigation URL to look for.</param>
        /// <returns>The matching window, or null if none is open.</returns>
        private PopupBrowserWindow GetPopupWindow(String NavigationURL)
        {
            PopupBrowserWindow foundWindow = null;
            foreach (PopupBrowserWindow curPopupWindow in popupWindows)
            {
                // Plain string equality, so URLs that differ only in case or in a trailing slash
                // do not match.
                if (curPopupWindow.NavigationURL == NavigationURL)
                {
                    foundWindow = curPopupWindow;
                    break;
                }
            }
            return foundWindow;
        }

        private PopupBrowserWindow CreatePopupWindow()
        {
            PopupBrowserWindow popupWindow = new PopupBrowserWindow();
            popupWindow.Title = ApplicationInfo.ApplicatiionTitle;
            // Needs Application.Current.MainWindow to exist, because its Icon is read here.
            popupWindow.Icon = Application.Current.MainWindow.Icon;
            popupWindow.Show();

            this.popupWindows.Add(popupWindow);
            // Subscribing to Closed is what keeps the list from holding closed windows.
            popupWindow.Closed += OnPopupWinowClosed;
            return popupWindow;
        }
        #endregion Private Methods
    }
}
