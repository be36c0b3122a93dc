using System;
using System.IO;
using BrameVan.Common.GridAPI;
using BrameVan.Common.Utils;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Serialization;
using BrameVan.Portable.Utils;
using PrineLia.GridAPI;
using PrineLia.Serialization;
using PrineLia.Utils;

namespace Tests
{
    /// <summary>
    /// The program's service singletons, installed once for the whole run the way MainWindow and
    /// DealingPageControl.Initialize install them. Every test class and fixture that needs them
    /// calls Install first; none replaces them.
    /// </summary>
    public static class ProgramServices
    {
        static readonly object sync = new object();
        static bool installed;

        /// <summary>The run's storage folder: the program's folders, under a fresh temp folder.</summary>
        public static readonly string StorageDirectory = Path.Combine(Path.GetTempPath(), "fxtests-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        public static void Install()
        {
            lock (sync)
            {
                if (installed)
                    return;
                MessageDisplayUtils.Instance = new AppMessageDisplayUtils();
                MD5CryptoService.Instance = new CommonMD5CryptoService();
                SerializationUtils.Instance = new AppSerializationUtils();
                StorageUtils.Instance = new TempStorage();
                ConnectionPropertiesLoader.Instance = new AppConnectionPropertiesLoader();
                FormatterBase.Instance = new FormatUtils();
                MessageLogger.Instance = new AppMessageLogger();
                AutomationLogger.Instance = new AppAutiomationLogger();
                ApplicationInfo.ApplicatiionVersion = MessageDisplayUtils.Instance.GetDisplayText("ID_APPLICATION_VERSION");
                ApplicationInfo.ApplicationBuildTimeStamp = MessageDisplayUtils.Instance.GetDisplayText("ID_APPLICATION_BUILD_TIMESTAMP");
                ApplicationInfo.CopyrightText = MessageDisplayUtils.Instance.GetDisplayText("ID_COPYRIGHT_TEXT");
                AppData.InitializeStorageLocation();
                // The data folders the install brings with its shipped files.
                Directory.CreateDirectory(AppData.ConfigDirectory);
                Directory.CreateDirectory(AppData.SystemDirectory);
                installed = true;
            }
        }

        /// <summary>
        /// The program's AppStorageUtils first asks System.Deployment whether it runs as a
        /// ClickOnce install, which Mono's System.Deployment cannot answer; a locally run build
        /// keeps its user files in the install folder, here the test output. This lays out the
        /// same folders under the run's temp folder instead, so a run starts with no user files;
        /// the install folder (BaseDirectory) stays.
        /// </summary>
        class TempStorage : StorageUtils
        {
            public override StorageInfo GetStorageInfo()
            {
                string sep = Path.DirectorySeparatorChar.ToString();
                return new StorageInfo
                {
                    BaseDirectory = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + sep,
                    StorageDirectory = StorageDirectory,
                    DefaultStorageDirectory = StorageDirectory,
                    CommonOptionsStorageDirectory = StorageDirectory + "Config" + sep,
                    ConfigDirectory = StorageDirectory + "Config" + sep,
                    SystemDirectory = StorageDirectory + "System" + sep,
                    LogDirectory = StorageDirectory + "Log" + sep,
                    CSVDownloadDirectory = StorageDirectory + "Downloads" + sep,
                    WebDataFilesDirectory = StorageDirectory + "WebData" + sep
                };
            }
        }
    }
}
