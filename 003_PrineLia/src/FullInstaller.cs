/*
 * Fallback updater that downloads a zipped package stored next to the ClickOnce update location,
 * unpacks it into a temporary folder, and installs from the .application manifest found inside.
 * Update runs a BackgroundWorker whose DoWork downloads and extracts the package and returns the
 * manifest path as its result. The completion handler passes that path to InstallApplication,
 * which chains manifest download, requirements check and application download through async
 * events. Each stage reports through UpdateFailed or UpdateCompleted, and DoCleanup deletes the
 * temporary folder once the install chain ends or fails.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Deployment.Application;
using BrameVan.Portable.Utils;
using System.IO;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Common.GridAPI;
using System.ComponentModel;
using Telerik.Windows.Zip;
using BrameVan.Common.Utils;
using Microsoft.Win32;

namespace PrineLia
{
    class FullInstaller
    {
        /// <summary>
        /// Appended to the log directory string to form the extraction folder; DoCleanup deletes
        /// the same folder.
        /// </summary>
        public const String INSTALLER_TEMP_FOLDER = "ClickOnce";
        /// <summary>
        /// Resolved relative to the update location, so it replaces the last path segment:
        /// ".../app/x.application" becomes ".../app/ocx.css". The downloaded bytes are read as a
        /// zip archive.
        /// </summary>
        public const String OCX_CLICKONCE_PACKAGE = "ocx.css";

        /// <summary>
        /// Manager for the current install run; InstallApplication replaces it.
        /// </summary>
        static InPlaceHostingManager iphm = null;
        /// <summary>
        /// Raised with a null sender, possibly from more than one stage of a failing run.
        /// </summary>
        public static event EventHandler UpdateFailed;
        /// <summary>
        /// Raised with a null sender after the application download completes without error or
        /// cancellation.
        /// </summary>
        public static event EventHandler UpdateCompleted;
        /// <summary>
        /// Path of the extracted .application file. Update clears it, and the worker's result sets
        /// it.
        /// </summary>
        static string appManifest;

        #region Public Methods

        /// <summary>
        /// Returns at once; the download, extraction and install all continue asynchronously.
        /// </summary>
        public static void Update()
        {
            appManifest = string.Empty;

            BackgroundWorker w = new BackgroundWorker();
            w.DoWork += new DoWorkEventHandler(DownloadFullInstallerAsync);
            w.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnFullInstallerDownloaded);
            w.RunWorkerAsync();
        }

        #endregion

        #region Private Methods

        static void DownloadFullInstallerAsync(object sender, DoWorkEventArgs e)
        {
            // When the app is not network deployed, the result stays null, so
            // OnFullInstallerDownloaded reports failure.
            if (!ApplicationDeployment.IsNetworkDeployed)
            {
                return;
            }

            MessageLogger.Instance.LogMessage("ClickOnce: Attempting upgrade using full installer...");

            try
            {
                ApplicationDeployment ad = ApplicationDeployment.CurrentDeployment;
                Uri oneUri = new Uri(ad.UpdateLocation.AbsoluteUri);

                Uri FIFileName = new Uri(oneUri, FullInstaller.OCX_CLICKONCE_PACKAGE);

                MessageLogger.Instance.LogMessage("ClickOnce: Downloading full installer " + FIFileName.AbsoluteUri);

                FileDownloadData fdd = ((GridAPIClientBase)GridAPIClient.Instance).DownloadFile(FIFileName.AbsoluteUri, true);

                if (fdd != null && fdd.RequestSuccessful)
                {
                    MessageLogger.Instance.LogMessage("ClickOnce: Full installer download successful.");
                    // Removes any earlier extraction first, so the manifest path found below comes
                    // from this package only.
                    String STemp = Path.Combine(AppData.LogDirectory + INSTALLER_TEMP_FOLDER);
                    if (Directory.Exists(STemp))
                    {
                        Directory.Delete(STemp, true);
                    }

                    // The root gets exactly one trailing separator, so the prefix test matches
                    // only paths inside the folder. With root "L\ClickOnce\", the path
                    // "L\ClickOnceX\a" fails the test.
                    String STempRoot = Path.GetFullPath(STemp).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;

                    Stream zipStream = new MemoryStream(fdd.FileData);
                    using (ZipArchive archive = new ZipArchive(zipStream))
                    {
                        foreach (ZipArchiveEntry entry in archive.Entries)
                        {
                            String SFile = Path.Combine(STemp, entry.FullName);
                            // Entries such as "..\x" that resolve outside the root are logged and
                            // skipped.
                            if (!Path.GetFullPath(SFile).StartsWith(STempRoot, StringComparison.OrdinalIgnoreCase))
                            {
                                MessageLogger.Instance.LogMessage("ClickOnce: Skipping full installer entry outside the extraction folder: " + entry.FullName);
                                continue;
                            }

                            String SFileFolder = Path.GetDirectoryName(SFile);

                            if (!Directory.Exists(SFileFolder))
                            {
                                Directory.CreateDirectory(SFileFolder);
                            }

                            String FileName = Path.GetFileName(SFile);
                            // Entries with an empty file name, meaning directory entries, only get
                            // their folder created.
                            if (!String.IsNullOrEmpty(FileName))
                            {
                                if (Path.GetExtension(SFile).ToLower() == ".application")
                                {
                                    // The comparison ignores case through ToLower. If several
                                    // entries end in .application, the last one extracted becomes
                                    // the result.
                                    e.Result = SFile;
                                }

                                using (MemoryStream oneStream = new MemoryStream())
                                {
                                    entry.Open().CopyTo(oneStream);
                                    File.WriteAllBytes(SFile, oneStream.ToArray());
                                }
                            }
                        }
                    }
                }
                else
                {
                    MessageLogger.Instance.LogMessage("ClickOnce: Full installer download failed.");
                }
            }
            catch (Exception Ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.Error, "ClickOnce:Application could not be updated using full installer. ", Ex);
                // A null result makes the completion handler treat this run as failed.
                e.Result = null;
                NotifyUpdateFailure();
            }
        }

        /// <summary>
        /// A null result covers four cases: not deployed, failed download, no .application entry,
        /// or an exception in DoWork.
        /// </summary>
        static void OnFullInstallerDownloaded(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Result == null)
            {
                NotifyUpdateFailure();
                return;
            }

            try
            {
                appManifest = (string)e.Result;
                // InstallApplication rethrows URI and platform errors as plain Exceptions. They
                // are caught here, followed by cleanup and a failure report.
                InstallApplication();
            }
            catch (Exception Ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.Error, "ClickOnce: Update using full installer failed. ", Ex);
                DoCleanup();
                NotifyUpdateFailure();
            }
        }

        static void InstallApplication()
        {
            try
            {
                if (string.IsNullOrEmpty(appManifest))
                {
                    NotifyUpdateFailure();
                    return;
                }

                // The extracted file path is a local absolute path, which Uri turns into a file
                // URI.
                Uri oneUri = new Uri(appManifest);
                iphm = new InPlaceHostingManager(oneUri, false);

            }
            catch (UriFormatException UFE)
            {
                throw new Exception("Cannot install the application: The deployment manifest URL supplied is not a valid URL.\r\nError: " + UFE.Message);
            }
            catch (PlatformNotSupportedException PNSE)
            {
                throw new Exception("Cannot install the application: This program requires Windows Windows 7 or higher.\r\nError: " + PNSE.Message);
            }
            catch (ArgumentException AEXC)
            {
                throw new Exception("Cannot install the application: The deployment manifest URL supplied is not a valid URL.\r\nError: " + AEXC.Message);
            }

            iphm.GetManifestCompleted += new EventHandler<GetManifestCompletedEventArgs>(OnGetManifestCompleted);
            iphm.GetManifestAsync();
        }

        /// <summary>
        /// Each failure here deletes the extraction folder before reporting, because no later
        /// callback will run.
        /// </summary>
        static void OnGetManifestCompleted(object sender, GetManifestCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.Error, "ClickOnce: Update using full installer failed. Could not download the manifest.\r\nError: ", e.Error);
                DoCleanup();
                NotifyUpdateFailure();
                return;
            }

            try
            {
                // Do not proceed if verification was unsuccessful
                iphm.AssertApplicationRequirements(true);
            }
            catch (Exception AE)
            {
                String sMsg = "An error occurred while verifying the application. ";
                // When the verification message mentions "GAC", a framework-version hint is added
                // to the logged text.
                if (AE.Message != null && AE.Message.Contains("GAC"))
                {
                    sMsg += "\r\n\r\nPlease note that the application requires Microsoft .NET Framework 4.5 or higher version."; 
                }
                MessageLogger.Instance.LogException(MessageLogTypes.Error, "ClickOnce: Update using full installer failed. " + sMsg, AE);
                DoCleanup();
                NotifyUpdateFailure();
                return;
            }

            iphm.DownloadProgressChanged += new EventHandler<System.Deployment.Application.DownloadProgressChangedEventArgs>(OnDownloadProgressChanged);
            iphm.DownloadApplicationCompleted += new EventHandler<DownloadApplicationCompletedEventArgs>(OnDownloadApplicationCompleted);

            try
            {
                // Initiate the download of the application
                iphm.DownloadApplicationAsync();
            }
            catch (Exception AE)
            {
                String LogMsg = "Cannot initiate download of application ";
                MessageLogger.Instance.LogException(MessageLogTypes.Error, "ClickOnce: Update using full installer failed. " + LogMsg, AE);
                DoCleanup();
                NotifyUpdateFailure();
                return;
            }
        }

        static void OnDownloadProgressChanged(object sender, System.Deployment.Application.DownloadProgressChangedEventArgs e)
        {
            MessageLogger.Instance.LogMessage("ClickOnce: Updating using full installer...  " + e.ProgressPercentage.ToString() + "%");
        }

        /// <summary>
        /// A cancellation counts as failure. All three outcomes end with DoCleanup deleting the
        /// extracted package.
        /// </summary>
        static void OnDownloadApplicationCompleted(object sender, DownloadApplicationCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.Error, "ClickOnce: Update using full installer failed. ", e.Error);
                NotifyUpdateFailure();
            }
            else if (e.Cancelled)
            {
                MessageLogger.Instance.LogMessage("ClickOnce: Update using full installer cancelled.");
                NotifyUpdateFailure();
            }
            else
            {
                MessageLogger.Instance.LogMessage("ClickOnce: Application updated successfully.");
                NotifyUpdateCompletion();
            }

            DoCleanup();
        }

        /// <summary>
        /// Cleanup errors are swallowed, so they never replace the outcome that was already
        /// reported.
        /// </summary>
        static void DoCleanup()
        {
            try
            {
                String STemp = Path.Combine(AppData.LogDirectory + INSTALLER_TEMP_FOLDER);
                if (Directory.Exists(STemp))
                {
                    Directory.Delete(STemp, true);
                }
            }
            catch { }
        }

        static void NotifyUpdateFailure()
        {
            if (FullInstaller.UpdateFailed != null)
            {
                FullInstaller.UpdateFailed(null, new EventArgs());
            }
        }

        static void NotifyUpdateCompletion()
        {
            if (FullInstaller.UpdateCompleted != null)
            {
                FullInstaller.UpdateCompleted(null, new EventArgs());
            }
        }

        #endregion
    }
}
