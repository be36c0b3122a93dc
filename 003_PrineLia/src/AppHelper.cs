/*
 * Prepares the per-user storage area of a network-deployed install and carries connection settings
 * over from a legacy installation. UpdateStorageLocationDataFolders creates the storage, config,
 * log and system folders. It then copies the shipped Config and System files into them under
 * per-file overwrite rules, and runs MigrateServerCfg. Copy and migration failures become messages
 * in the shared static ErrorCollection, which Initialize resets, while folder-creation failures
 * propagate to the caller. MigrateServerCfg first asks IsServerConfigMigrationRequired whether to
 * act. It then copies proxy and authentication values, the host choice, decrypted proxy
 * credentials and login names from the legacy ServerCfg.xml into the local ServerConfig.xml.
 */
using System;
using System.Collections.Generic;
using System.Deployment.Application;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;
using System.Xml.XPath;
using PrineLia.GridAPI;
using BrameVan.Common.RefData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;

namespace PrineLia
{
    /// <summary>
    /// Holds only static members, so every caller shares the one ErrorCollection list.
    /// </summary>
    class AppHelper
    {
        /// <summary>
        /// Collects the messages of failures caught during storage setup. The field is public and
        /// replaceable, so the code that adds to it checks for null first; entries accumulate
        /// across calls until Initialize swaps in a new list.
        /// </summary>
        public static List<string> ErrorCollection = new List<string>();


        /// <summary>
        /// Initialize.
        /// </summary>
        public static void Initialize()
        {
            // Assigns a new list rather than clearing the old one, so a reference taken earlier
            // still holds its old messages.
            AppHelper.ErrorCollection = new List<string>();
        }

        /// <summary>
        /// Update Storage Location.
        /// </summary>
        public static void UpdateStorageLocationDataFolders()
        {
            // Only network-deployed installs get their storage prepared; otherwise nothing is
            // created, copied or migrated. The guard also keeps CopyFiles from reading
            // ApplicationDeployment.CurrentDeployment, which throws outside such a deployment.
            if (!ApplicationDeployment.IsNetworkDeployed)
            {
                return;
            }

            // CreateFolder is called outside any try here, so a folder that cannot be created ends
            // the whole setup with an exception instead of a collected message.
            var storageFolder = StorageUtils.Instance.GetStorageInfo().StorageDirectory;
            CreateFolder(storageFolder);

            var appDefaultConfigFolder = StorageUtils.Instance.GetStorageInfo().ConfigDirectory;
            CreateFolder(appDefaultConfigFolder);
            try
            {
                // The path is built by concatenation, so BaseDirectory must end with a separator.
                // A copy failure is recorded and setup continues with the remaining folders.
                CopyFiles(StorageUtils.Instance.GetStorageInfo().BaseDirectory + "Config\\", appDefaultConfigFolder);
            }
            catch (Exception ex) 
            {
                if (AppHelper.ErrorCollection != null)
                {
                    AppHelper.ErrorCollection.Add(ex.Message);
                }
            }
            
            //Log Folder
            var appDefaultLogFolder = storageFolder + "Log\\";
            // The log folder only needs to exist and gets no files; storageFolder must end with a
            // separator for "Log\\" to form a subfolder.
            CreateFolder(appDefaultLogFolder);

            //System Folder
            var appDefaultSystemFolder = StorageUtils.Instance.GetStorageInfo().SystemDirectory;
            CreateFolder(appDefaultSystemFolder);
            try
            {
                // Uses the same overwrite rules as the config copy. Each of the three steps has
                // its own try, so one failure does not skip the others.
                CopyFiles(StorageUtils.Instance.GetStorageInfo().BaseDirectory + "System\\", appDefaultSystemFolder);
            }
            catch (Exception ex)
            {
                if (AppHelper.ErrorCollection != null)
                {
                    AppHelper.ErrorCollection.Add(ex.Message);
                }
            }

            // Migrate ServerCfg
            try
            {
                
                // Runs after the config copy because MigrateServerCfg loads ServerConfig.xml from
                // that same config directory. If the file is absent the load throws, and the
                // message is collected here.
                MigrateServerCfg();
            }
            catch (Exception ex)
            {
                if (AppHelper.ErrorCollection != null)
                {
                    AppHelper.ErrorCollection.Add(ex.Message);
                }
            }
        }

        /// <summary>
        /// Create Folder Method.
        /// </summary>
        /// <param name="FolderPath">The folder path.</param>
        private static void CreateFolder(string FolderPath)
        {
            // Directory.CreateDirectory also creates missing parent folders. Any failure is
            // rethrown as a plain Exception with localized text naming the path and the cause, so
            // callers lose the original exception type.
            try
            {
                if (!Directory.Exists(FolderPath))
                {
                    Directory.CreateDirectory(FolderPath);
                }
            }
            catch (Exception ex)
            {
                var errorText = MessageDisplayUtils.Instance.GetDisplayText("ERR_FOLDER_CREATION_FAILED", FolderPath, ex.Message);
                throw new Exception(errorText);
            }
        }

        /// <summary>
        /// Copies the files.
        /// </summary>
        /// <param name="SourcePath">The source path.</param>
        /// <param name="DestinationPath">The destination path.</param>
        private static void CopyFiles(string SourcePath, string DestinationPath)
        {
            try
            {
                // GetFiles("*") lists only the top level of SourcePath, so subfolders are not
                // copied. A missing source folder throws and is rewrapped below.
                DirectoryInfo d = new DirectoryInfo(SourcePath);
                FileInfo[] Files = d.GetFiles("*");

                // Read once before the loop; callers have already checked for a network
                // deployment, so this gives the deployment used for the first-run test.
                ApplicationDeployment deployment = ApplicationDeployment.CurrentDeployment;

                foreach (FileInfo file in Files)
                {
                    var dstFile = Path.Combine(DestinationPath, file.Name);
                    var doOverWrite = false;

                    // Files absent at the destination are always copied. Of existing files, the
                    // two names below are refreshed on every run, and AppConfig.xml and
                    // BrandingConfig.xml are replaced only on a deployment's first run. Every
                    // other existing file is kept. Example: an existing Foo.xml is skipped, while
                    // an existing AppConfig.xml is replaced only when IsFirstRun is true.
                    if (File.Exists(dstFile))
                    {
                        // NB: IsFirstRun -> completed for upgrades too
                        if (file.Name == "def_ICCOpt.xml" || file.Name == "DefaultLayout.xml")
                        {
                            doOverWrite = true;
                        }
                        else if (deployment == null || !deployment.IsFirstRun || (file.Name != "AppConfig.xml" && file.Name != "BrandingConfig.xml"))
                        {
                            continue;
                        }
                        else
                        {
                            doOverWrite = true;
                        }
                    }

                    // With doOverWrite false the destination was absent at the check, so CopyTo
                    // creates it; with true it replaces the existing copy.
                    file.CopyTo(dstFile, doOverWrite);
                }
            }
            catch (Exception ex)
            {
                // The first failing file stops the loop, and files copied before it stay in place.
                // The new exception carries only the localized text.
                var errorText = MessageDisplayUtils.Instance.GetDisplayText("ERR_FILES_COPY_FAILED", SourcePath, DestinationPath, ex.Message);
                throw new Exception(errorText);
            }
        }

        /// <summary>
        /// Migrates the legacy connection properties (ServerConfig.xml in FXIPro) to v4.6 schema.
        /// </summary>
        /// <remarks> 
        /// Steps
        /// 1. If server config migration is not required at all, simply return.
        /// 2. If server cfg has been migrated, but fxipro server cfg is not present, migration flag is updated and return.
        /// 3. Update proxy, auth and login detail properties with fxipro server config file.
        /// 4. Also migrate the credentials (stored seperately) to the new schema.
        /// 5. Update the 4.6 server connection details with migration flag to true.
        /// Note - FXIPro server config file will remain untouched.
        /// </remarks>
        private static void MigrateServerCfg()
        {
            // The same file is read again by the check below; here it becomes an XDocument that
            // collects every edit before a single save.
            var localAppConfigFile = StorageUtils.Instance.GetStorageInfo().ConfigDirectory + "ServerConfig.xml";

            // Item1 says to migrate, and Item2 says to flag the local file as migrated. (false,
            // false) means not deployed or already flagged, so there is nothing to do. (false,
            // true) means there is no legacy file, so only the flag is set. (true, true) means a
            // full migration.
            Tuple<bool, bool> returnValue = IsServerConfigMigrationRequired();
            if (!returnValue.Item1)
            {
                if (returnValue.Item2)
                {
                    XDocument serverCfgDoc = XDocument.Load(localAppConfigFile);
                    // In the flag-only case an existing Migrated element is set to true, but a
                    // missing one is not added, so the check runs again on the next start.
                    XElement migratedElement = serverCfgDoc.XPathSelectElement("/ConnectionProperties/Migrated");
                    if (migratedElement != null)
                    {
                        migratedElement.Value = "true";
                        serverCfgDoc.Save(localAppConfigFile);
                    }
                }
                
                return;
            }

            // Each path serves as both source and destination, so the legacy and current files
            // must share these element paths. What happens to a path missing in either file is
            // decided by XmlUtility.CopyData.
            string[] properties = { 
                "/ConnectionProperties/HTTPProxy/IsIESettings", 
                "/ConnectionProperties/HTTPProxy/IsAutomaticallyDetectSettings",
                "/ConnectionProperties/HTTPProxy/IsAutomaticConfigScript",
                "/ConnectionProperties/HTTPProxy/AutomaticConfigScriptAddress",
                "/ConnectionProperties/HTTPProxy/IsProxyServer",
                "/ConnectionProperties/HTTPProxy/Host",
                "/ConnectionProperties/HTTPProxy/Port",
                "/ConnectionProperties/HTTPProxy/IsBypassProxyForLocalAddresses",
                "/ConnectionProperties/HTTPProxy/BypassProxyAddresses",
                "/ConnectionProperties/AuthenticationMode", 
            };

            XDocument currentCfgDoc = XDocument.Load(localAppConfigFile);

            string fxiStorageFolder = GetFXIProStorageFolder();

            string fxiServerCfgPath = Path.Combine(fxiStorageFolder, "Config\\", "ServerCfg.xml");
            // Throws if the legacy file is gone after the check; the caller's catch collects the
            // message and the local file is not saved.
            XDocument fxiServerCfgDoc = XDocument.Load(fxiServerCfgPath);

            foreach (var property in properties)
            {
                XmlUtility.CopyData(fxiServerCfgDoc, currentCfgDoc, property, property);
            }

            // The flag is set only in memory here. The file is written at one of the later Save
            // calls, so an exception before them leaves the local file unchanged.
            XElement migratedInCurrent = currentCfgDoc.XPathSelectElement("/ConnectionProperties/Migrated");
            if (migratedInCurrent != null)
            {
                migratedInCurrent.Value = "true";
            }
            else
            {
                migratedInCurrent = new XElement("Migrated", "true");
                currentCfgDoc.Root.Add(migratedInCurrent);                
            }

            // Stays Live when the legacy file has no server ID. In that case the host, host option
            // and credentials are left alone and only the login names are migrated.
            var serverHostOption = HostOptions.Live;
            XElement serverIdElement = fxiServerCfgDoc.XPathSelectElement("/ConnectionProperties/ID");
            if (serverIdElement != null && !string.IsNullOrEmpty(serverIdElement.Value))
            {
                // Only the two live IDs are mapped. Any other non-empty ID saves the copied
                // properties and the flag, then returns without writing a Connections entry.
                // Example: an ID such as "TEST" stops here, while "LIVE - LDN" continues with the
                // LDN host option.
                if (serverIdElement.Value != "LIVE - LDN" && serverIdElement.Value != "LIVE")
                {
                    currentCfgDoc.Save(localAppConfigFile);
                    return;
                }

                string serverHost = "login.tradinghost.example"; // live
                // These values are for plain "LIVE" and are overwritten just below for "LIVE -
                // LDN". The file name selects the legacy cache file holding that server's proxy
                // credentials.
                string serverConfigCachePath = "FXI_LIVE_SS.obj";

                if (serverIdElement.Value == "LIVE - LDN")
                {
                    serverHostOption = HostOptions.LiveLDN;
                    serverHost = "ldn.tradinghost.example"; // ldn
                    serverConfigCachePath = "FXI_LIVE - LDN_SS.obj"; 
                }
                
                // HostOption
                XElement hostOption = currentCfgDoc.XPathSelectElement("ConnectionProperties/HostOption");
                // Relative paths are evaluated from the document node, so they reach the same
                // root-level elements as the absolute paths above. HostOption and Host are only
                // updated when already present; they are never created.
                if (hostOption != null)
                {
                    hostOption.Value = Converter.ConvertToString(serverHostOption);
                }

                // Host
                XElement currentServerHost = currentCfgDoc.XPathSelectElement("ConnectionProperties/Host");
                if (currentServerHost != null)
                {
                    currentServerHost.Value = serverHost;
                }

                // Proxy Credentials
                // Check if SS file is present for the current server.
                var serverConfigCacheFile = Path.Combine(fxiStorageFolder, "System\\", serverConfigCachePath);
                // Credentials are migrated only if that server's legacy cache file exists. They
                // are saved only when decryption yields a non-empty user ID; a failed decryption
                // yields null, so nothing is stored.
                if (File.Exists(serverConfigCacheFile))
                {
                    string userId = string.Empty;
                    string password = string.Empty;
                    string realm = string.Empty;
                    
                    // Decrypt FXIPro Credentials
                    GetProxyCredentailsFromFXIPro(serverConfigCacheFile, out userId, out password, out realm);

                    if (!string.IsNullOrEmpty(userId))
                    {
                        ProxyCredentialsStore.Instance.Save(userId, password, realm);
                    }
                }
            }

            // Also store login details (org and username) to allow smooth migration.
            string orgName = string.Empty;
            string userName = string.Empty;
            // Organization and user name stay empty strings when the legacy elements are missing
            // or empty, and are still written as empty elements.
            XElement orgNameElement = fxiServerCfgDoc.XPathSelectElement("ConnectionProperties/LoginDetails/Organization");
            if (orgNameElement != null && !string.IsNullOrEmpty(orgNameElement.Value))
            {
                orgName = orgNameElement.Value;
            }

            // Username
            XElement userNameElement = fxiServerCfgDoc.XPathSelectElement("ConnectionProperties/LoginDetails/UserName");
            if (userNameElement != null && !string.IsNullOrEmpty(userNameElement.Value))
            {
                userName = userNameElement.Value;
            }

            XElement connections = currentCfgDoc.XPathSelectElement("ConnectionProperties/Connections");
            if (connections == null)
            {
                connections = new XElement("Connections");
                currentCfgDoc.Root.Add(connections);
            }
            else
            {
                // RemoveAll drops every existing child and attribute of Connections, so after
                // migration the list holds exactly the one entry built below.
                connections.RemoveAll();
            }

            // Pairs the host option chosen above (Live when no ID was present) with the legacy
            // login names.
            XElement connection = new XElement("Connection", new object[]{
                new XElement("HostOption", Converter.ConvertToString(serverHostOption)),
                new XElement("OrgName", orgName),
                new XElement("UserName", userName)});
            connections.Add(connection);
            // This single save persists the copied properties, the Migrated flag, the host values
            // and the Connections entry together.
            currentCfgDoc.Save(localAppConfigFile);
        }

        /// <summary>
        /// Get FXIPro Storage folder
        /// </summary>
        /// <returns></returns>
        private static string GetFXIProStorageFolder()
        {
            // Builds a folder under the user's local application data. Path.Combine keeps the
            // trailing separator, so callers can combine further parts onto it directly.
            var localAppDataDir = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            var defaultStorageFolder = System.IO.Path.Combine(localAppDataDir, "Zenvito\\FXInside\\");
            // The "OCX" brand reads the legacy data from the FXInside folder. Other brands read
            // from a folder named after the brand, such as "Zenvito\Acme\" for brand "Acme".
            if (ApplicationInfo.BrandingConfig.BrandName != "OCX")
            {
                // The brand name is inserted as given, so it must be usable as a folder name.
                string folderFormat = "Zenvito\\$BRAND$\\".Replace("$BRAND$", ApplicationInfo.BrandingConfig.BrandName);
                defaultStorageFolder = System.IO.Path.Combine(localAppDataDir, folderFormat);
            }

            return defaultStorageFolder;
        }

        /// <summary>
        /// Check whether server config needs to be migrated by 
        /// - checking migration element in server config file.
        /// - check whether fxipro server config file is available or not.
        /// </summary>
        /// <returns>Boolean indicating that server config migration is required.</returns>
        /// <remarks>
        /// Return value => Migrated Flag -> FXIPro store file exists
        /// false => true => true
        /// true => false => true
        /// </remarks>
        private static Tuple<bool, bool> IsServerConfigMigrationRequired()
        {
            // Repeats the caller's deployment guard, so this method answers (false, false)
            // wherever it is called from.
            if (!ApplicationDeployment.IsNetworkDeployed)
            {
                return new Tuple<bool, bool>(false, false);
            }
            
            var localAppConfigFile = StorageUtils.Instance.GetStorageInfo().ConfigDirectory + "ServerConfig.xml";

            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            // Throws if ServerConfig.xml is missing or malformed; the exception passes through
            // MigrateServerCfg to the collecting catch.
            xmlDoc.Load(localAppConfigFile);

            // Check Migrated element is available
            // Migrated element will point towards serverconfig being migrated successfully.
            // if yes, nothing needs to be done further.
            System.Xml.XmlNode migratedNode = xmlDoc.SelectSingleNode("/ConnectionProperties/Migrated");
            // The match is exact and case-sensitive: "True" or " true" does not count as migrated,
            // so migration would run again.
            if (migratedNode != null && migratedNode.InnerText == "true")
            {
                return new Tuple<bool, bool>(false, false);
            }

            // Check for ServerCfg.xml under FXInside Application Folder.
            // if file is not present, nothing to migrate.
            var fxiStorageFolder = GetFXIProStorageFolder();
            string fxiServerCfgPath = Path.Combine(fxiStorageFolder, "Config\\", "ServerCfg.xml");
            if (!File.Exists(fxiServerCfgPath))
            {
                // No legacy file means nothing to migrate, but Item2 still asks the caller to flag
                // the local file.
                return new Tuple<bool, bool>(false, true);
            }

            return new Tuple<bool, bool>(true, true);
        }

        /// <summary>
        /// Get Proxy Credentials from FXIPro for migration
        /// </summary>
        /// <param name="FilePath"></param>
        /// <param name="UserId"></param>
        /// <param name="Password"></param>
        /// <param name="Realm"></param>
        private static void GetProxyCredentailsFromFXIPro(string FilePath, out string UserId, out string Password, out string Realm)
        {
            // The passphrase from which the decryption key is derived, together with the salt
            // stored in the file.
            string encryptPwd = "<ENCRYPTION-PASSWORD>";

            // Setting the outputs to null first means every path, including the catch, leaves them
            // assigned.
            UserId = null;
            Password = null;
            Realm = null;

            // NB: All errors have been ignored as credentials are stored in local cache for auto connections.
            try
            {
                byte[] encryptedStream;
                using (FileStream source = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
                {
                    // Reads the whole file into one buffer. Read may return fewer bytes than
                    // asked, so the loop continues until all bytes arrive; it stops on 0 so a file
                    // that shrinks while being read cannot loop forever.
                    encryptedStream = new byte[source.Length];
                    int num = (int)source.Length;
                    int n = 0;
                    while (num > 0)
                    {
                        int num2 = source.Read(encryptedStream, n, num);
                        if (num2 == 0)
                        {
                            break;
                        }
                        n += num2;
                        num -= num2;
                    }
                }

                using (MemoryStream memoryStream = new MemoryStream(encryptedStream, false))
                {
                    // The file starts with an 8-byte salt, then a 16-byte IV, then the ciphertext.
                    // Reading the first two leaves the stream positioned at the ciphertext for the
                    // CryptoStream.
                    byte[] salt = new byte[8];
                    byte[] iv = new byte[16];
                    memoryStream.Read(salt, 0, salt.Length);
                    memoryStream.Read(iv, 0, iv.Length);

                    // Uses the platform's default symmetric algorithm, whose IV must be 16 bytes;
                    // setting one of another length would throw. The key is the first 16 bytes
                    // derived from the passphrase and salt, and PKCS7 padding is stripped from the
                    // last block.
                    SymmetricAlgorithm symmetricAlgorithm = SymmetricAlgorithm.Create();
                    symmetricAlgorithm.IV = iv;
                    symmetricAlgorithm.Key = new PasswordDeriveBytes(encryptPwd, salt).GetBytes(16);
                    symmetricAlgorithm.Padding = PaddingMode.PKCS7;

                    CryptoStream cryptoStream = new CryptoStream(memoryStream, symmetricAlgorithm.CreateDecryptor(), CryptoStreamMode.Read);
                    StreamReader sr = new StreamReader(cryptoStream);
                    // The plaintext is three lines in the order user ID, password, realm; a
                    // missing line yields null for that value.
                    UserId = sr.ReadLine();
                    Password = sr.ReadLine();
                    Realm = sr.ReadLine();
                    sr.Close();
                    cryptoStream.Clear();
                    memoryStream.Close();
                }
            }
            catch
            {
                // A wrong key, corrupt data or a failed padding check all end here with all three
                // values null, so the caller stores nothing.
                UserId = null;
                Password = null;
                Realm = null;
            }
        }
    }
}
