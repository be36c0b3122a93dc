/*
 * Performs the install without the main window and reports progress and results to Logger instead
 * of the screen. Install stores the parameters, loads AppDetails and may show a splash screen. It
 * then either launches an already-installed app (BasicUI) or starts an Installer with the proxy
 * taken from the parameters. Each outcome handler logs its result and ends by calling
 * NotifyInstallationComplete, which may launch the app and then raises InstallationComplete so App
 * can shut down. All state is static and shared by these handlers.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace ClickOnceInstaller
{
    public class SilentInstaller
    {
        // Fields
        private static AppDetails appDetails = null;
        private static Installer installer = null;
        /// <summary>
        /// The highest percentage logged so far. It starts at 0 and is never reset, so each level
        /// is logged at most once.
        /// </summary>
        private static int progress = 0;
        private static ControlParameters controlParameters;
        /// <summary>
        /// Null unless BasicUI is set; LaunchApp closes it after starting the app.
        /// </summary>
        private static SplashScreen splashScreen;

        /// <summary>
        /// App subscribes to this before calling Install and shuts down when it fires.
        /// </summary>
        public static event EventHandler InstallationComplete;

        /// <summary>
        /// The entry point. The parameters must not be null, because BasicUI is read before any
        /// null check.
        /// </summary>
        public static void Install(ControlParameters ControlParams)
        {
            controlParameters = ControlParams;
            appDetails = AppDetails.Get();
            if (controlParameters.BasicUI)
            {
                splashScreen = new SplashScreen();
                splashScreen.UpdateStatusText("Launching " + appDetails.Name + "...");
                splashScreen.Show();
            }
            Install();
        }

        /// <summary>
        /// Copies the whole ClickOnce log into the Logger output; read errors are ignored.
        /// </summary>
        private static void AppendLogFile(string LogFile)
        {
            try
            {
                TextReader reader = new StreamReader(LogFile);
                Logger.LogMessage(reader.ReadToEnd());
                reader.Close();
            }
            catch
            {
            }
        }

        private static void Install()
        {
            // With BasicUI, an app that is already installed is launched from its shortcut and
            // nothing is downloaded. If the shortcut is missing, the install proceeds.
            if (((controlParameters != null) && controlParameters.BasicUI) && LaunchApp())
            {
                NotifyInstallationComplete(false);
            }
            else
            {
                if (controlParameters != null)
                {
                    // A log file is created only when /log gave a path.
                    if (controlParameters.LogFile != string.Empty)
                    {
                        Logger.CreateLog(controlParameters.LogFile);
                        Logger.LogMessage("Deployment URL: " + appDetails.DepURL);
                    }
                }
                
                // Without a /proxy switch, setting DefaultWebProxy to null makes web requests
                // connect directly and ignore the system proxy.
                if (controlParameters.ProxyHost == string.Empty)
                    System.Net.WebRequest.DefaultWebProxy = null;
                else
                    ProxyHelper.SetProxy(controlParameters.ProxyHost, controlParameters.ProxyPort, controlParameters.ProxyUser, controlParameters.ProxyPwd);

                string depURL = appDetails.DepURL;
                try
                {
                    installer = new Installer();
                    installer.ManifestDownloadFailed += new EventHandler<System.Deployment.Application.GetManifestCompletedEventArgs>(SilentInstaller.OnManifestDownloadFailed);
                    installer.InstallationFailed += new EventHandler<InstallFailureEventArgs>(SilentInstaller.OnInstallationFailed);
                    installer.DownloadProgressChanged += new EventHandler<System.Deployment.Application.DownloadProgressChangedEventArgs>(SilentInstaller.OnDownloadProgressChanged);
                    installer.DownloadCompleted += new EventHandler<System.Deployment.Application.DownloadApplicationCompletedEventArgs>(SilentInstaller.OnDownloadCompleted);
                    installer.InstallApplication(depURL);
                }
                catch (Exception exception)
                {
                    // An error while starting the install ends the run at once, without launching
                    // the app.
                    Logger.LogMessage("Installation failed. " + exception.Message);
                    NotifyInstallationComplete(false);
                }
            }
        }

        /// <summary>
        /// Returns false only when the Start Menu shortcut Programs\Company\Name.appref-ms is
        /// absent. A failure while starting the process is swallowed and still returns true.
        /// </summary>
        private static bool LaunchApp()
        {
            string fileName;
            try
            {
                fileName = Environment.GetFolderPath(Environment.SpecialFolder.Programs) + @"\" + appDetails.Company + @"\" + appDetails.Name + ".appref-ms";
                if (!File.Exists(fileName))
                {
                    return false;
                }
                ProcessStartInfo info = new ProcessStartInfo();
                info.FileName = fileName;
                Process process = new Process();
                process.StartInfo = info;
                process.Start();
                if (splashScreen != null)
                {
                    // Keeps the splash screen visible for 0xbb8 milliseconds after starting the
                    // app, then closes it.
                    Thread.Sleep(0xbb8);
                    splashScreen.Close();
                }
            }
            catch
            {
            }
            return true;
        }

        /// <summary>
        /// StartApp is true only after a successful download. The event is raised in every case so
        /// App can shut down.
        /// </summary>
        private static void NotifyInstallationComplete(bool StartApp)
        {
            if (StartApp)
            {
                LaunchApp();
            }
            if (InstallationComplete != null)
            {
                InstallationComplete(null, new EventArgs());
            }
        }

        private static void OnDownloadCompleted(object sender, System.Deployment.Application.DownloadApplicationCompletedEventArgs e)
        {
            bool startApp = false;
            if (e.Error != null)
            {
                string message = "Installation has failed.\r\nError: ";
                try
                {
                    // If reading e.Error.Message throws, the message is logged without the error
                    // text.
                    message = message + e.Error.Message;
                }
                catch
                {
                }
                Logger.LogMessage(message);
                string logFile = e.LogFilePath;
                if ((logFile != null) && (logFile != string.Empty))
                {
                    // Appends ClickOnce's own log to help diagnose the failure.
                    AppendLogFile(logFile);
                }
            }
            else
            {
                if (e.Cancelled)
                {
                    Logger.LogMessage("Installation cancelled.");
                }
                else
                {
                    try
                    {
                        // Shortcut errors are ignored, so success is still logged and the app is
                        // still launched.
                        AppShortcutUtils.UpdateAppShortcuts(appDetails.Name, appDetails.ShortcutToDelete, appDetails.Company);
                    }
                    catch
                    {
                    }
                    Logger.LogMessage("Installation completed successfuly.");
                    startApp = true;
                }
            }
            NotifyInstallationComplete(startApp);
        }

        private static void OnDownloadProgressChanged(object sender, System.Deployment.Application.DownloadProgressChangedEventArgs e)
        {
            // Example: reports of 10, 10 and 25 log two lines, because the second 10 is not above
            // the stored maximum.
            if (e.ProgressPercentage > progress)
            {
                Logger.LogMessage("Installation " + e.ProgressPercentage.ToString() + "% complete");
                progress = e.ProgressPercentage;
            }
        }

        /// <summary>
        /// Logs the failure, adding the exception message when it can be read, and ends the run
        /// without launching the app.
        /// </summary>
        private static void OnInstallationFailed(object sender, InstallFailureEventArgs e)
        {
            string message = "Installation failed.";
            try
            {
                message = message + e.ExceptionRef.Message;
            }
            catch
            {
            }
            Logger.LogMessage(message);
            NotifyInstallationComplete(false);
        }

        /// <summary>
        /// Unlike MainForm, this makes no proxy credential retry; it logs the failure together with
        /// the ClickOnce log and ends the run.
        /// </summary>
        private static void OnManifestDownloadFailed(object sender, System.Deployment.Application.GetManifestCompletedEventArgs e)
        {
            Logger.LogMessage("Could not download the manifest.\r\nError: " + e.Error.Message);
            string logFile = e.LogFilePath;
            if ((logFile != null) && (logFile != string.Empty))
            {
                AppendLogFile(logFile);
            }
            NotifyInstallationComplete(false);
        }
    }
}
