using System;
using System.Deployment.Application;

namespace ClickOnceInstaller
{
    /// <summary>
    /// Installs a ClickOnce application from its deployment manifest through InPlaceHostingManager:
    /// downloads the manifest, checks the requirements, then downloads and installs the application.
    /// Each outcome is raised as one of the events below.
    /// </summary>
    class Installer
    {
        private InPlaceHostingManager iphm = null;

        public event EventHandler<GetManifestCompletedEventArgs> ManifestDownloadFailed;
        public event EventHandler<InstallFailureEventArgs> InstallationFailed;
        public event EventHandler<DownloadProgressChangedEventArgs> DownloadProgressChanged;
        public event EventHandler<DownloadApplicationCompletedEventArgs> DownloadCompleted;

        /// <summary>
        /// Starts the asynchronous install. A bad URL or an unsupported platform throws here; the
        /// callers catch it.
        /// </summary>
        public void InstallApplication(string DeployManifestUrl)
        {
            // False: the application is installed, not hosted in a browser.
            iphm = new InPlaceHostingManager(new Uri(DeployManifestUrl), false);
            iphm.GetManifestCompleted += new EventHandler<GetManifestCompletedEventArgs>(OnGetManifestCompleted);
            iphm.GetManifestAsync();
        }

        public void Cancel()
        {
            if (iphm != null)
                iphm.CancelAsync();
        }

        private void OnGetManifestCompleted(object sender, GetManifestCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                if (ManifestDownloadFailed != null)
                    ManifestDownloadFailed(this, e);
                return;
            }
            // Cancelled while the manifest downloaded: the caller has already shown the cancel.
            if (e.Cancelled)
                return;

            try
            {
                iphm.AssertApplicationRequirements(true);
                iphm.DownloadProgressChanged += new EventHandler<DownloadProgressChangedEventArgs>(OnDownloadProgressChanged);
                iphm.DownloadApplicationCompleted += new EventHandler<DownloadApplicationCompletedEventArgs>(OnDownloadApplicationCompleted);
                iphm.DownloadApplicationAsync();
            }
            catch (Exception exception)
            {
                if (InstallationFailed != null)
                    InstallationFailed(this, new InstallFailureEventArgs(exception));
            }
        }

        private void OnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            if (DownloadProgressChanged != null)
                DownloadProgressChanged(this, e);
        }

        private void OnDownloadApplicationCompleted(object sender, DownloadApplicationCompletedEventArgs e)
        {
            if (DownloadCompleted != null)
                DownloadCompleted(this, e);
        }
    }

    /// <summary>
    /// Carries the exception that stopped an install after the manifest was read.
    /// </summary>
    class InstallFailureEventArgs : EventArgs
    {
        private Exception exceptionRef;

        public InstallFailureEventArgs(Exception ExceptionRef)
        {
            exceptionRef = ExceptionRef;
        }

        public Exception ExceptionRef
        {
            get
            {
                return exceptionRef;
            }
        }
    }
}
