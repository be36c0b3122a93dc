using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using BrameVan.Portable.GridAPI;

namespace PrineLia.UI
{
    /// <summary>
    /// Interaction logic for AdminViewer.xaml
    /// </summary>
    public partial class AdminViewer : UserControl
    {
        /// <summary>
        /// Placeholders marked with # and $ are replaced in Launch; any placeholder not replaced is
        /// sent literally.
        /// </summary>
        private const string MAKER_PORTAL_AUTO_LOGIN_REQUEST_PARAMETERS = "/SecurityLoginServlet?userName=#USER_NAME#&namespace=#ORG_SHORT_NAME#&jspApplication=AdminApp&sid=#JSESSION_ID#&ref=#SERVER_URL#/fxi&event=Login&vs=$VS$";
        /// <summary>
        /// $ORG_CODE$ and $REQ_ID$ are replaced in NavigateToManualRFQPage.
        /// </summary>
        private const String MRFQ_URL = "/Forward.do?forwardURI=Admin.PriceMaking.RFQManual&objectForm.objectType=com.zenvito.user.OrganizationC&objectForm.encryptedId=$ORG_CODE$&encryptedObjectId=$ORG_CODE$&mrfqreqID=$REQ_ID$";

        private SHDocVw.WebBrowser nativeBrowser;
        /// <summary>
        /// Initializes a new instance of the <see cref="AdminViewer"/> class.
        /// </summary>
        public AdminViewer()
        {
            InitializeComponent();
            this.Loaded += OnLoaded;
            webBrowserAdmin.Navigated += new NavigatedEventHandler(OnNavigated);
        }

        /// <summary>
        /// Takes the native browser behind the WPF control once it exists, so that its new-window
        /// requests open in the program's popup window.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            nativeBrowser = webBrowserAdmin.GetType().InvokeMember("ActiveXInstance", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty, null, webBrowserAdmin, new object[0]) as SHDocVw.WebBrowser;
            if (nativeBrowser != null)
            {
                nativeBrowser.NewWindow3 += OnNewWindowPopup;
                nativeBrowser.NewWindow2 += OnNewWindowPopup;
            }
        }

        /// <summary>
        /// Launches this instance.
        /// </summary>
        public void Launch()
        {
            try
            {
                String adminURL = AppData.AdminPortalURL + MAKER_PORTAL_AUTO_LOGIN_REQUEST_PARAMETERS;

                // Replace #USER_NAME#
                adminURL = adminURL.Replace("#USER_NAME#", UserInfo.UserName);

                // Replace #ORG_SHORT_NAME# 
                adminURL = adminURL.Replace("#ORG_SHORT_NAME#", UserInfo.OrganizationName);

                // Replace #SERVER_URL#
                adminURL = adminURL.Replace("#SERVER_URL#", AppData.ServerURL);

                // Replace URL Encoded JSESSION_ID
                String jsessionId = BrameVan.Common.GridAPI.GridAPIClient.Instance.GetSessionId();
                // The session id is substituted as returned, without further encoding.
                adminURL = adminURL.Replace("#JSESSION_ID#", jsessionId);

                // Replace VIRTUAL_SERVER_NAME
                adminURL = adminURL.Replace("$VS$", AppData.VirtualServerName);

                MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, "Admin portal URL: " + AppData.AdminPortalURL);

                CookieContainer cookies = BrameVan.Portable.GridAPI.HttpManager.CookieCollection;
                // Reads the private m_domainTable field of CookieContainer through reflection,
                // because the container exposes no way to list cookies across all domains.
                // Renaming that field would break this with an exception, which is logged.
                Hashtable domainsList = (Hashtable)cookies.GetType().InvokeMember("m_domainTable", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, cookies, new object[] { });
                foreach (DictionaryEntry domainEntry in domainsList)
                {
                    // Each domain entry holds a private m_list SortedList whose values are
                    // CookieCollection objects.
                    SortedList cookiesList = (SortedList)domainEntry.Value.GetType().InvokeMember("m_list", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetField, null, domainEntry.Value, new object[] { });
                    foreach (object cookieEntry in cookiesList)
                    {
                        CookieCollection cookieCollection = (CookieCollection)((DictionaryEntry)cookieEntry).Value;
                        foreach (Cookie cookieObj in cookieCollection)
                        {
                            // Copies each cookie whose domain matches the portal host into the
                            // WinINet store used by the WebBrowser control, so the portal page
                            // receives the client's session cookies. The cookies must be copied
                            // before Navigate, or the first request goes out without them.
                            if (!FXIHelpWindow.CookieMatchesHost(cookieObj, adminURL))
                                continue;
                            InternetSetCookie(adminURL, cookieObj.Name, cookieObj.Value);
                        }
                    }
                }

                // Navigate controll to URL
                webBrowserAdmin.Navigate(adminURL);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at AdminViewer.Launch() : ", ex);
            }
        }

        /// <summary>
        /// Navigates to manual RFQ page.
        /// </summary>
        /// <param name="RequestId">The request id.</param>
        public void NavigateToManualRFQPage(String RequestId)
        {
            String ORG_CODE = String.Empty;
            // ENCORGNAME may be absent, leaving an empty org code in the URL.
            if (AppData.LoginResponse.ContainsKey("ENCORGNAME"))
            {
                ORG_CODE = AppData.LoginResponse["ENCORGNAME"];
            }
            String MRFQ_URL_DETAILED = MRFQ_URL.Replace("$ORG_CODE$", ORG_CODE);
            MRFQ_URL_DETAILED = MRFQ_URL_DETAILED.Replace("$REQ_ID$", RequestId);
            String adminURL = AppData.AdminPortalURL + MRFQ_URL_DETAILED;

            MessageLogger.Instance.LogMessage("Manual RFQ Admin url:" + adminURL);

            // Navigate controll to URL
            webBrowserAdmin.Navigate(adminURL);
        }

        /// <summary>
        /// Triggered on navigation
        /// </summary>
        /// <param name="sender">orgin object</param>
        /// <param name="e">Event Argument</param>
        private void OnNavigated(object sender, NavigationEventArgs e)
        {
            // to avoid script error
            try
            {
                // Uses the non-public ActiveXInstance to reach the native browser and set Silent,
                // which suppresses script error dialogs. Failures are ignored, since this only
                // affects those dialogs.
                dynamic axIWebBrowser2 = webBrowserAdmin.GetType().InvokeMember("ActiveXInstance", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.GetProperty, null, webBrowserAdmin, new object[] { });
                if (axIWebBrowser2 != null)
                {
                    axIWebBrowser2.Silent = true;
                }
            }
            catch
            {
            }
        }

        [DllImport("wininet.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool InternetSetCookie(string lpszUrlName, string lbszCookieName, string lpszCookieData);

        /// <summary>
        /// Raised when a new window is about to be created.
        /// </summary>
        /// <param name="ppDisp">New WebBrowser.</param>
        /// <param name="Cancel">Whether to cancel the popup creation operation.</param>
        /// <param name="dwFlags">Window options</param>
        /// <param name="bstrUrlContext">URL of the site on which the popup is about to be shown.</param>
        /// <param name="bstrUrl">URL that is about to get loaded on the popup.</param>
        private void OnNewWindowPopup(ref object ppDisp, ref bool Cancel, uint dwFlags, String bstrUrlContext, String bstrUrl)
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.INFORMATION, "AdminViewer:NewWindow3 Event is raised");
            PopupBrowserWindow popupWindow = PopupBrowserWindowManager.Instance.ShowPopupBrowser(bstrUrl);
            // Handing back the popup's native browser makes the new window open inside the popup
            // instead of a separate browser.
            ppDisp = popupWindow.NativeBrowser.Application;
        }

        private void OnNewWindowPopup(ref object ppDisp, ref bool Cancel)
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.ERROR, LogLevels.INFORMATION, "AdminViewer:NewWindow3 Event is raised");
            PopupBrowserWindow popupWindow = PopupBrowserWindowManager.Instance.ShowPopupBrowser();
            ppDisp = popupWindow.NativeBrowser.Application;
        }
    }
}
