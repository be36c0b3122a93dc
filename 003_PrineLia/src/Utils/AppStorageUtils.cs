using System;
using System.Deployment.Application;
using System.IO;
using BrameVan.Portable.Utils;

namespace PrineLia.Utils
{
    /// <summary>
    /// The program's storage folders, installed as StorageUtils.Instance by
    /// DealingPageControl.Initialize. BaseDirectory is the install folder, which carries the shipped
    /// Config, System and Resources folders. A ClickOnce install keeps its data in the user's
    /// roaming folder (AppHelper.UpdateStorageLocationDataFolders copies the shipped files there);
    /// a locally run build uses the install folder itself, where those files already are.
    /// </summary>
    public class AppStorageUtils : StorageUtils
    {
        public override StorageInfo GetStorageInfo()
        {
            string sep = Path.DirectorySeparatorChar.ToString();
            string baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
            if (!baseDirectory.EndsWith(sep))
            {
                baseDirectory += sep;
            }

            string storageDirectory = baseDirectory;
            if (ApplicationDeployment.IsNetworkDeployed)
            {
                storageDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    AppDomain.CurrentDomain.FriendlyName.Replace(".exe", string.Empty)) + sep;
            }

            StorageInfo info = new StorageInfo();
            info.BaseDirectory = baseDirectory;
            info.StorageDirectory = storageDirectory;
            info.DefaultStorageDirectory = storageDirectory;
            info.CommonOptionsStorageDirectory = storageDirectory + "Config" + sep;
            info.ConfigDirectory = storageDirectory + "Config" + sep;
            info.SystemDirectory = storageDirectory + "System" + sep;
            info.LogDirectory = storageDirectory + "Log" + sep;
            info.CSVDownloadDirectory = storageDirectory + "Downloads" + sep;
            info.WebDataFilesDirectory = storageDirectory + "WebData" + sep;
            return info;
        }
    }
}
