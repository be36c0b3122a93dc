/*
 * Checks for and applies application updates through ClickOnce in-place hosting, and falls back to
 * FullInstaller when that route fails. The public entry points set the global WebRequest proxy and
 * build an InPlaceHostingManager from the deployment's update location, or from a copy of it with
 * the host swapped. They then start an asynchronous manifest download. When the manifest arrives,
 * OnGetManifestCompleted either only compares versions or checks requirements and downloads the
 * new version. Static flags carry state between these steps, and a background thread renames
 * versioned shortcuts after a successful download.
 */
using System;
using System.Net;
using System.Threading;
using System.Deployment.Application;
using BrameVan.Portable.Utils;
using System.IO;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Common.GridAPI;
using Telerik.Windows.Zip;

namespace PrineLia
{
    /// <summary>
    /// Provides methods to update the FXIPro installation using ClickOnce technology.
    /// </summary>
    class ClickOnceUpdater
    {
        public const string TIME_TO_CHECK_LAST_APP_UPGRADE	        = "09:45:00 PM";
        public const string TIMEFORMAT_TO_CHECK_LAST_APP_UPGRADE    = "hh:mm:ss tt";
        public const int MIN_INTERVAL_TO_CHECK_APP_UPGRADE_BEFORE_EOD  = 30;    // minutes
     	public const int APP_UPGRADE_CHECK_INTERVAL                    = 120;   // minutes

        /// <summary>
        /// Set to true just before a manifest request is built and reset to false as the async
        /// chain ends. While it is true, every public entry point returns early, so only one
        /// hosting-manager run is started at a time.
        /// </summary>
        static bool currentlyUpdating = false;
        /// <summary>
        /// Result of the last version-only check. CheckIfNewVersionAvailable resets it to false
        /// first, so a check that fails or is skipped reads as no new version.
        /// </summary>
        static bool newVersionAvailable = false;
        /// <summary>
        /// Hosting manager for the current run. Each attempt replaces it, and
        /// OnGetManifestCompleted uses it to verify requirements and start the download.
        /// </summary>
        static InPlaceHostingManager iphm = null;
        /// <summary>
        /// Version announced by the last manifest that led to a download attempt. It is recorded
        /// before the download starts, while upgraded turns true only when the download completes.
        /// </summary>
        static Version upgradedVersion = null;
        /// <summary>
        /// Together with upgradedVersion, this stops the same new version from being downloaded
        /// twice in one session.
        /// </summary>
        static bool upgraded = false;
        /// <summary>
        /// True only after the alternate-host Update overload ran. UpdateEx resets it, so a
        /// default-URL attempt clears it again.
        /// </summary>
        static bool upgradeAttemptedFromDealingServer = false;

        /// <summary>
        /// Makes OnGetManifestCompleted call DoVersionCheck instead of downloading.
        /// CheckIfNewVersionAvailable sets it; the Update overloads and DoVersionCheck clear it.
        /// </summary>
        static bool checkForNewVersionOnly = false;

        /// <summary>
        /// Raised only when the manifest download fails in full-update mode, with the type object
        /// as sender. Failures during version-only checks do not raise it.
        /// </summary>
        public static event EventHandler ManifestDownloadFailed;
        /// <summary>
        /// Raised on each way a version check ends: busy, no request started, exception, or from
        /// DoVersionCheck after the manifest callback. Listeners then read NewVersionAvailable.
        /// </summary>
        public static event EventHandler VersionCheckCompleted;

        public static bool CurrentlyUpdating
        {
            get { return ClickOnceUpdater.currentlyUpdating; }
        }

        public static bool NewVersionAvailable
        {
            get { return ClickOnceUpdater.newVersionAvailable; }
        }

        public static bool Upgraded
        {
            get { return upgraded; }
        }

        public static bool UpgradeAttemptedFromDealingServer
        {
            get { return upgradeAttemptedFromDealingServer; }
        }

        /// <summary>
        /// Reads the proxy settings from ConnectionProperties and starts a manifest download in
        /// check-only mode. The answer arrives later through VersionCheckCompleted rather than as a
        /// return value.
        /// </summary>
        public static void CheckIfNewVersionAvailable()
        {
            newVersionAvailable = false;

            try
            {
                String ProxyHost = String.Empty;
                int ProxyPort = 0;
                String UserName = String.Empty;
                String Password = String.Empty;

                // Proxy values are read only when some proxy mode is enabled. Otherwise ProxyHost
                // stays empty, and SetProxy clears the default proxy so the connection is direct.
                if (ConnectionProperties.Instance.HTTPProxy != null)
                {
                    if (ConnectionProperties.Instance.HTTPProxy.IsAutomaticallyDetectSettings ||
                        ConnectionProperties.Instance.HTTPProxy.IsAutomaticConfigScript ||
                        ConnectionProperties.Instance.HTTPProxy.IsProxyServer)
                    {
                        try
                        {
                            ProxyHost = ConnectionProperties.Instance.HTTPProxy.Host;
                            // A non-numeric port makes int.Parse throw, and the catch below
                            // handles it. By then ProxyHost has already been assigned while
                            // ProxyPort is still 0.
                            ProxyPort = int.Parse(ConnectionProperties.Instance.HTTPProxy.Port);

                            // Only a NetworkCredential supplies a user name and password. Any
                            // other credential type leaves both empty, which makes SetProxy choose
                            // a plain WebProxy.
                            NetworkCredential nc = ConnectionProperties.Instance.GetProxyCredentials() as NetworkCredential;
                            if (nc != null)
                            {
                                UserName = nc.UserName;
                                Password = nc.Password;
                            }
                        }
                        catch (Exception Ex)
                        {
                            MessageLogger.Instance.LogException(MessageLogTypes.Error, "Exception while trying to retrieve proxy settings at UpgradeAppAsync", Ex);
                        }
                    }
                }

                // The busy test comes after the proxy read. It still raises VersionCheckCompleted
                // so a waiting caller is released, and NewVersionAvailable stays false from the
                // reset above.
                if (currentlyUpdating)
                {
                    MessageLogger.Instance.LogMessage("ClickOnce Updater: Version check attempted while previous update was in progress...");
                    if (ClickOnceUpdater.VersionCheckCompleted != null)
                    {
                        ClickOnceUpdater.VersionCheckCompleted(typeof(ClickOnceUpdater), new EventArgs());
                    }
                    return;
                }

                // Set before UpdateEx starts the async request, so the manifest callback, which
                // runs when the download completes, takes the DoVersionCheck branch.
                checkForNewVersionOnly = true;

                // First attempt to update using the default URL
                if (!UpdateEx(ProxyHost, ProxyPort, UserName, Password))
                {
                    // A false result from UpdateEx means no manifest request was started and no
                    // callback will come. So the flag is reset and completion is signalled here
                    // instead.
                    checkForNewVersionOnly = false;
                    
                    if (ClickOnceUpdater.VersionCheckCompleted != null)
                    {
                        ClickOnceUpdater.VersionCheckCompleted(typeof(ClickOnceUpdater), new EventArgs());
                    }
                }
            }
            catch (Exception Ex)
            {
                // The event is raised on the exception path as well, so listeners are not left
                // waiting for a callback that may never fire.
                if (ClickOnceUpdater.VersionCheckCompleted != null)
                {
                    ClickOnceUpdater.VersionCheckCompleted(typeof(ClickOnceUpdater), new EventArgs());
                }

                MessageLogger.Instance.LogException(MessageLogTypes.Error, "Exception at ClickOnceUpdater.CheckIfNewVersionAvailable.", Ex);
            }
        }

        /// <summary>
        /// Full update from the default update location. It returns true once the manifest request
        /// has started; failures after that point are handled in the callbacks and do not show in
        /// the return value.
        /// </summary>
        public static bool Update(String ProxyHost, int ProxyPort, String ProxyUserName, String ProxyPassword)
        {
            if (currentlyUpdating)
            {
                MessageLogger.Instance.LogMessage("ClickOnce Updater: Update attempted while previous update was in progress...");
                return false;
            }
            
            // Cleared so the callback downloads the application, even if an earlier check left the
            // flag set.
            checkForNewVersionOnly = false;
            bool bRetVal = ClickOnceUpdater.UpdateEx(ProxyHost, ProxyPort, ProxyUserName, ProxyPassword);

            if (!bRetVal)
            {
                // Falls back to the full installer only when UpdateEx could not start a request,
                // for example because the app is not network deployed.
                FullInstaller.Update();
            }

            return bRetVal;
        }

        /// <summary>
        /// Shared core of the version check and the default-URL update. It returns false when the
        /// app is not network deployed, when CurrentDeployment is null, or when the manager cannot
        /// be built, and true once GetManifestAsync has been called. Callers must test
        /// currentlyUpdating before calling it.
        /// </summary>
        static bool UpdateEx(String ProxyHost, int ProxyPort, String ProxyUserName, String ProxyPassword)
        {
            // Reset so that UpgradeAttemptedFromDealingServer reflects only the alternate-host
            // overload.
            upgradeAttemptedFromDealingServer = false;

            if (ApplicationDeployment.IsNetworkDeployed)
            {
                MessageLogger.Instance.LogMessage("ClickOnce Updater: App is network deployed.");

                ApplicationDeployment ad = ApplicationDeployment.CurrentDeployment;

                if (ad != null)
                {
                    // SetProxy replaces WebRequest.DefaultWebProxy. It is called before the
                    // manager is created so the manifest and application downloads use that proxy.
                    SetProxy(ProxyHost, ProxyPort, ProxyUserName, ProxyPassword);

                    // Set before construction; each catch below puts it back to false because no
                    // callback will follow.
                    currentlyUpdating = true;
                    MessageLogger.Instance.LogMessage("ClickOnce Updater: Checking for updates... Manifest URL: " + ad.UpdateLocation.AbsoluteUri);

                    try
                    {
                        iphm = new InPlaceHostingManager(new Uri(ad.UpdateLocation.AbsoluteUri), false);
                    }
                    catch (UriFormatException UFE)
                    {
                        MessageLogger.Instance.LogMessage("ClickOnce Updater: Cannot update the application: The manifest URL supplied is not a valid URL.\r\nError: " + UFE.Message);
                        currentlyUpdating = false;
                        return false;
                    }
                    catch (PlatformNotSupportedException PNSE)
                    {
                        MessageLogger.Instance.LogMessage("ClickOnce Updater: Cannot update the application: This program requires Windows XP or higher.\r\nError: " + PNSE.Message);
                        currentlyUpdating = false;
                        return false;
                    }
                    catch (ArgumentException AEXC)
                    {
                        MessageLogger.Instance.LogMessage("ClickOnce Updater: Cannot update the application: The manifest URL supplied is not a valid URL.\r\nError: " + AEXC.Message);
                        currentlyUpdating = false;
                        return false;
                    }

                    // The handler is attached before the async call so its completion cannot be
                    // missed. A new manager is created each run, so handlers from earlier runs do
                    // not stack on it.
                    iphm.GetManifestCompleted += new EventHandler<GetManifestCompletedEventArgs>(OnGetManifestCompleted);
                    iphm.GetManifestAsync();
                }
                else
                {
                    MessageLogger.Instance.LogMessage("ClickOnce Updater: ApplicationDeployment is null.");
                    return false;
                }
            }
            else
            {
                MessageLogger.Instance.LogMessage("ClickOnce Updater: App is not network deployed.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// This method tries to updates the application if available by making a request to the URL supplied as the 
        /// DealingServerReadOnly property when the request to the default path fails.
        /// </summary>
        /// <param name="DealingServer">VAlue of DealingServerReadOnly property</param>
        public static bool Update(String DealingServer, String ProxyHost, int ProxyPort, String ProxyUserName, String ProxyPassword)
        {
            if (currentlyUpdating)
            {
                MessageLogger.Instance.LogMessage("ClickOnce Updater: Update using alternate URL attempted while previous update was in progress...");
                return false;
            }

            checkForNewVersionOnly = false;
            // Set before the deployment checks, so it reads true even when this method returns
            // false below.
            upgradeAttemptedFromDealingServer = true;

            if (ApplicationDeployment.IsNetworkDeployed)
            {
                ApplicationDeployment ad = ApplicationDeployment.CurrentDeployment;

                if (ad != null)
                {
                    SetProxy(ProxyHost, ProxyPort, ProxyUserName, ProxyPassword);

                    currentlyUpdating = true;

                    // Parsed only to read the Host part of the update location.
                    Uri oneUri = new Uri(ad.UpdateLocation.AbsoluteUri);

                    // String.Replace changes each occurrence of the host text in the URI string.
                    // The scheme, port and path stay as in the update location, so only the server
                    // name differs.
                    String sUrl = ad.UpdateLocation.AbsoluteUri.Replace(oneUri.Host, DealingServer);

                    MessageLogger.Instance.LogMessage("ClickOnce Updater: Checking for updates using alternate URL: " + sUrl);

                    try
                    {
                        iphm = new InPlaceHostingManager(new Uri(sUrl), false);
                    }
                    catch (UriFormatException UFE)
                    {
                        MessageLogger.Instance.LogMessage("ClickOnce Updater: Cannot update the application: The manifest URL supplied is not a valid URL.\r\nError: " + UFE.Message);
                        currentlyUpdating = false;
                        return false;
                    }
                    catch (PlatformNotSupportedException PNSE)
                    {
                        MessageLogger.Instance.LogMessage("ClickOnce Updater: Cannot update the application: This program requires Windows XP or higher.\r\nError: " + PNSE.Message);
                        currentlyUpdating = false;
                        return false;
                    }
                    catch (ArgumentException AEXC)
                    {
                        MessageLogger.Instance.LogMessage("ClickOnce Updater: Cannot update the application: The manifest URL supplied is not a valid URL.\r\nError: " + AEXC.Message);
                        currentlyUpdating = false;
                        return false;
                    }

                    iphm.GetManifestCompleted += new EventHandler<GetManifestCompletedEventArgs>(OnGetManifestCompleted);
                    iphm.GetManifestAsync();
                }
                else
                {
                    MessageLogger.Instance.LogMessage("ClickOnce Updater: ApplicationDeployment is null.");
                    return false;
                }
            }
            else
            {
                MessageLogger.Instance.LogMessage("ClickOnce Updater: App is not network deployed.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Renames the shortcuts on a separate thread so the download-completed callback returns
        /// without waiting on file operations. A failure to start the thread is only logged.
        /// </summary>
        public static void UpdateClickOnceShortcut()
        {
            try
            {
                ThreadStart threadStart = new ThreadStart(UpdateClickOnceShortcutInBackground);
                Thread bgThread = new Thread(threadStart);
                bgThread.Start();
            }
            catch (Exception Ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.Error, "Exception at ClickOnceUpdater.UpdateClickOnceShortcut: ", Ex);
            }
        }

        /// <summary>
        /// An empty or null host sets no proxy, meaning a direct connection. A user name selects
        /// CustomWebProxy with credentials; otherwise a plain WebProxy is used. BypassProxyOnLocal
        /// is false in both cases, so local addresses also go through the proxy.
        /// </summary>
        static void SetProxy(String ProxyHost, int ProxyPort, String UserName, String Password)
        {
            if (ProxyHost == null || ProxyHost == String.Empty)
            {
                WebRequest.DefaultWebProxy = null;
                MessageLogger.Instance.LogMessage("ClickOnce Updater: No proxy set.");
                return;
            }
            else
            {
                MessageLogger.Instance.LogMessage("ClickOnce Updater: Proxy URI: " + ProxyHost + " Port: " + ProxyPort.ToString());
                
                if (UserName != null && UserName != String.Empty)
                {
                    CustomWebProxy WebProxy = new CustomWebProxy(ProxyHost, ProxyPort);
                    WebProxy.BypassProxyOnLocal = false;
                    NetworkCredential nc = new NetworkCredential(UserName, Password);
                    WebProxy.SetCredentials(nc);
                    
                    WebRequest.DefaultWebProxy = WebProxy;
                    MessageLogger.Instance.LogMessage("ClickOnce Updater: Custom web proxy set.");
                }
                else
                {
                    WebProxy proxy = new WebProxy(ProxyHost, ProxyPort);
                    proxy.BypassProxyOnLocal = false;
                    WebRequest.DefaultWebProxy = proxy;
                    MessageLogger.Instance.LogMessage("ClickOnce Updater: Default web proxy set.");
                }
            }
        }

        #region InPlaceHostingManager Event Handlers

        /// <summary>
        /// Decides each run's next step in order: check-only mode, manifest error, failed
        /// requirements, same version, or a version already downloaded this session. Only when none
        /// of these applies does it start the application download.
        /// </summary>
        static void OnGetManifestCompleted(object sender, GetManifestCompletedEventArgs e)
        {
            if (checkForNewVersionOnly)
            {
                DoVersionCheck(e);
                return;
            }

            if (e.Error != null)
            {
                String Msg = String.Empty;
                // The inner exception's message is appended when there is one; otherwise an empty
                // string is appended.
                if (e.Error.InnerException != null)
                {
                    Msg = e.Error.InnerException.Message;
                }

                MessageLogger.Instance.LogMessage("ClickOnce Updater: Could not download the manifest.\r\nError: " + e.Error.Message + "    " + Msg);
                currentlyUpdating = false;
                
                if (ClickOnceUpdater.ManifestDownloadFailed != null)
                {
                    ClickOnceUpdater.ManifestDownloadFailed(typeof(ClickOnceUpdater), new EventArgs());
                }

                // The full installer is tried on manifest failure here, but not when the
                // requirements check below fails.
                FullInstaller.Update();
                
                return;
            }

            try
            {
                // Do not proceed if verification was unsuccessful
                iphm.AssertApplicationRequirements(true);
            }
            catch (Exception AE)
            {
                String LogMsg = "An error occurred while verifying the application.\r\nError: " + AE.Message;

                MessageLogger.Instance.LogMessage("ClickOnce Updater: " + LogMsg);
                // A failed requirements check ends the run without any fallback or event.
                currentlyUpdating = false;
                return;
            }

            MessageLogger.Instance.LogMessage("ClickOnce Updater: Check for update completed.");

            if (ApplicationDeployment.CurrentDeployment.CurrentVersion == e.Version)
            {
                MessageLogger.Instance.LogMessage("ClickOnce Updater: Update unavailable.");
                currentlyUpdating = false;
                return;
            }

            if (upgraded)
            {
                if (e.Version == upgradedVersion)
                {
                    MessageLogger.Instance.LogMessage("ClickOnce Updater: Application already updated in earlier session. User is yet to logout to use the newer version.");
                    currentlyUpdating = false;
                    return;
                }
                else
                {
                    // Manifest downloaded just now has a newer version
                    upgraded = false;
                }
            }

            try
            {
                // The assignment comes before the log call. If ToString(4) throws because the
                // version has fewer than four parts, the empty catch hides that and
                // upgradedVersion is still set.
                upgradedVersion = e.Version;
                MessageLogger.Instance.LogMessage("ClickOnce Updater: Newer version " + e.Version.ToString(4) + " is available.");
            }
            catch
            {
            }

            // Handlers are attached to this run's manager only, just before the download starts.
            iphm.DownloadProgressChanged += new EventHandler<System.Deployment.Application.DownloadProgressChangedEventArgs>(OnDownloadProgressChanged);
            iphm.DownloadApplicationCompleted += new EventHandler<DownloadApplicationCompletedEventArgs>(OnDownloadApplicationCompleted);

            try
            {
                MessageLogger.Instance.LogMessage("ClickOnce Updater: Updating application...");
                // Initiate the download of the application
                iphm.DownloadApplicationAsync();
            }
            catch (Exception AE)
            {
                String LogMsg = "Cannot initiate download of application. Error: \r\n" + AE.Message;
                MessageLogger.Instance.LogMessage("ClickOnce Updater: " + LogMsg);
                currentlyUpdating = false;
                // Falls back to the full installer when the download cannot even be started.
                FullInstaller.Update();
                return;
            }
        }

        /// <summary>
        /// Clears both flags before reporting, so listeners can start an Update right away from the
        /// event. On a manifest error, newVersionAvailable keeps the false set by the caller.
        /// </summary>
        static void DoVersionCheck(GetManifestCompletedEventArgs e)
        {
            checkForNewVersionOnly = false;
            currentlyUpdating = false;

            try
            {
                if (e.Error == null)
                {
                    // Any difference counts as new, whether the manifest version is higher or
                    // lower.
                    newVersionAvailable = ApplicationDeployment.CurrentDeployment.CurrentVersion == e.Version ? false : true;
                    MessageLogger.Instance.LogMessage("ClickOnce Updater: Version check done. New version available: " + newVersionAvailable.ToString());
                }
                else
                {
                    MessageLogger.Instance.LogMessage("ClickOnce Updater: Could not download the manifest.\r\nError: " + e.Error.Message);
                }
            }
            catch (Exception Ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.Error, "ClickOnce Updater: Exception at ClickOnceUpdater.DoVersionCheck", Ex);
            }

            // Raised after the flags are cleared, whether or not the comparison succeeded.
            if (ClickOnceUpdater.VersionCheckCompleted != null)
            {
                ClickOnceUpdater.VersionCheckCompleted(typeof(ClickOnceUpdater), new EventArgs());
            }
        }

        static void OnDownloadProgressChanged(object sender, System.Deployment.Application.DownloadProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// An error falls back to the full installer, a cancellation ends quietly, and success
        /// marks the session as upgraded and renames the shortcuts. In all three cases
        /// currentlyUpdating is cleared last.
        /// </summary>
        static void OnDownloadApplicationCompleted(object sender, DownloadApplicationCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageLogger.Instance.LogMessage("ClickOnce Updater: Update failed.\r\nError: " + e.Error.Message);
                FullInstaller.Update();
            }
            else if (e.Cancelled)
            {
                MessageLogger.Instance.LogMessage("ClickOnce Updater: The update of the application's latest version was cancelled.");
            }
            else
            {
                upgraded = true;

                MessageLogger.Instance.LogMessage("ClickOnce Updater: Update completed.");

                MessageLogger.Instance.LogMessage("ClickOnce Updater: The application has been updated successfully.");

                UpdateClickOnceShortcut();
            }

            currentlyUpdating = false;
        }

        #endregion

        /// <summary>
        /// Looks for "&lt;title&gt; -*.appref-ms" on the desktop and in each immediate subfolder of
        /// the Start menu Programs folder, and renames the first match in each place to
        /// "&lt;title&gt;.appref-ms". For example, with title T, "T -x.appref-ms" becomes
        /// "T.appref-ms".
        /// </summary>
        static void UpdateClickOnceShortcutInBackground()
        {
            try
            {
                String ShortCutFileName = ApplicationInfo.ApplicatiionTitle + " -*.appref-ms"; 
                String DefShortCutFileName = ApplicationInfo.ApplicatiionTitle + ".appref-ms";
                String StartPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);

                DirectoryInfo di = new DirectoryInfo(StartPath + Path.DirectorySeparatorChar);
                FileInfo[] shortcuts = di.GetFiles(ShortCutFileName);
                if (shortcuts.Length > 0)
                {
                    String OldName = StartPath + Path.DirectorySeparatorChar + shortcuts[0].Name;
                    String NewName = StartPath + Path.DirectorySeparatorChar + DefShortCutFileName;
                    RenameShortcut(OldName, NewName);
                }

                StartPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Programs);
                // Only direct subfolders are searched, not the Programs folder itself or deeper
                // levels. One try block covers the loop, so an exception stops the remaining
                // folders.
                String[] directories = System.IO.Directory.GetDirectories(StartPath);
                foreach (String Folder in directories)
                {
                    di = new DirectoryInfo(Folder + Path.DirectorySeparatorChar);
                    shortcuts = di.GetFiles(ShortCutFileName);
                    if (shortcuts.Length > 0)
                    {
                        String OldName = Folder + Path.DirectorySeparatorChar + shortcuts[0].Name;
                        String NewName = Folder + Path.DirectorySeparatorChar + DefShortCutFileName;
                        RenameShortcut(OldName, NewName);
                    }
                }

            }
            catch (Exception Ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.Error, "Exception at ClickOnceUpdater.UpdateClickOnceShortcutInBackground: ", Ex);
            }
        }

        /// <summary>
        /// Uses copy-then-delete, removing an existing target first, so it can replace a shortcut
        /// that is already there. If the copy fails after that delete, the target is gone, the
        /// source stays, and the error is logged.
        /// </summary>
        static void RenameShortcut(String SourceShortcut, String TargetShortcut)
        {
            if (File.Exists(SourceShortcut))
            {
                try
                {
                    if (File.Exists(TargetShortcut))
                    {
                        File.Delete(TargetShortcut);
                    }
                    File.Copy(SourceShortcut, TargetShortcut);
                    File.Delete(SourceShortcut);
                }
                catch (Exception Ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.Error, "Exception at ClickOnceUpdater.RenameShortcut. ", Ex);
                }
            }
        }
    }
}
