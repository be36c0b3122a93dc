/*
 * Holds process-wide application state in static members: storage paths, client mode, user
 * permissions, layouts, login details and feature flags. The static constructor sets an extended
 * OCX layout and an empty permissions object before any member is used. InitializeStorageLocation
 * copies paths from StorageUtils into fields that the directory and file-path properties build on,
 * so it must run before those properties are read. Update takes the host URL and login response
 * parameters. It forwards them to SessionControlParameters and SupportInfo and derives the virtual
 * server name, admin portal URL and the two broker flags. Most other members are plain get/set
 * holders that other code fills in.
 */
using BrameVan.Portable.Utils;
using System.Collections.Generic;

namespace BrameVan.Portable.GlobalData
{
    public class AppData
    {
        public static CustomerOrganizations CustomerOrganizationsObj = new CustomerOrganizations();

        /// <summary>
        /// Set only by InitializeStorageLocation, as are the other storage location fields below;
        /// until that call they are null.
        /// </summary>
        static string FXIBaseDirectory;

        static string fxiStorageLocation; 

        static string fxiDefaultBrandStorageLocation; 
        public static string FXIAppVersion;
        static string fxiWebDataFilesFolder;
        static string applicationLogsLocation = null;

        /// <summary>
        /// Starts as Standard until the ClientMode setter changes it.
        /// </summary>
        static ClientModes clientMode = ClientModes.Standard;

        static string defaultTenor = string.Empty;

        static UserPermissions userPermissions;

        static object optionsObj;

        static object fxiRefDataObj;

        static object marketMakerConfigurationObj;

        public static System.DateTime LoggedInTime { get; set; }

        public static System.DateTime TradeDate { get; set; }

        static ApplicationLayout applicationLayout;
        static ApplicationLayout defaultApplicationLayout;

        public static Dictionary<string, string> ConfigFilesDownloaded { get; set; }

        /// <summary>
        /// Starts empty rather than null, so readers can query it before any login; Update does not
        /// write to it, and only the LoginResponse setter replaces it.
        /// </summary>
        static Dictionary<string, string> loginResponse = new Dictionary<string, string>();

        static string virtualServerName = null;

        static string adminPortalURL = null;

        static string serverURL = null;

        static bool isBrokerOrganization = false;
        static bool isBrokerCustomer = false;

        public static bool IsTradingEnabled { get; set; }

        public static bool IsAdvanceTradingEnabled { get; set; }

        public static bool IsFastMarketEnabled { get; set; }

        public static bool IsAutomationEnabled { get; set; }
        
        public static bool ActiveOrderQueryIsInProgress { get; set; }

        /// <summary>
        /// Runs once before the first use of any AppData member. A failure is logged and swallowed,
        /// so if GetLayout throws, both CurrentLayout and UserPermissionsObj stay null.
        /// </summary>
        static AppData()
        {
            try
            {
                CurrentLayout = OCXLayouts.GetLayout(OCXLayoutTypes.Extended);
                UserPermissionsObj = new UserPermissions();
                
                ActiveOrderQueryIsInProgress = false;
            }
            catch (System.Exception e)
            {
                MessageLogger.Instance.LogMessage("Exception at AppData.static constructor: " + e.Message + "\r\n" + e.StackTrace);
            }
        }

        /// <summary>
        /// LoginResponseParams must not be null, since ContainsKey is called on it. Missing keys
        /// leave virtualServerName and adminPortalURL at their previous values. Both broker flags,
        /// by contrast, are reset to false on every call and set again only when their keys
        /// qualify.
        /// </summary>
        public static void Update(string HostURL, Dictionary<string,string> LoginResponseParams)
        {
            serverURL = HostURL;
            SessionControlParameters.Update(LoginResponseParams);
            SupportInfo.Update(LoginResponseParams);
            if (LoginResponseParams.ContainsKey("ENCVSNAME")) virtualServerName = LoginResponseParams["ENCVSNAME"];

            string adminPortal = string.Empty;
            if (LoginResponseParams.ContainsKey("ADMINURL")) adminPortal = LoginResponseParams["ADMINURL"];
            // A blank or missing ADMINURL keeps the old value. Otherwise one trailing '/' is
            // removed and the result trimmed, so a value ending in 'portal/' is stored ending in
            // 'portal'.
            if (adminPortal != null && adminPortal.Trim() != string.Empty)
            {
                if (StringUtils.EndsWith(adminPortal, "/", true)) adminPortal = adminPortal.Remove(adminPortal.Length - 1, 1);
                adminPortalURL = adminPortal.Trim();
            }

            isBrokerOrganization = false;
            if(LoginResponseParams.ContainsKey("BROKER"))
            {
                string orgBrokerStatus = LoginResponseParams["BROKER"];
                // The comparison happens after lower-casing, so 'TRUE' and 'True' also set the
                // flag; any other value leaves it false.
                if(!string.IsNullOrEmpty(orgBrokerStatus) && Converter.ConvertToLower(orgBrokerStatus) == "true")
                {
                    isBrokerOrganization = true;
                }
            }

            isBrokerCustomer = false;
            if (LoginResponseParams.ContainsKey("BROKERORG"))
            {
                string parentBrokerHostStatus = LoginResponseParams["BROKERORG"];
                // Any non-empty value other than the exact text 'NULL' marks a broker customer;
                // 'NULL' or an empty string leaves the flag false.
                if (!string.IsNullOrEmpty(parentBrokerHostStatus) && parentBrokerHostStatus != "NULL")
                {
                    isBrokerCustomer = true;
                }
            }
        }

        /// <summary>
        /// Reads StorageUtils once and caches four paths; calling it again refreshes them.
        /// </summary>
        public static void InitializeStorageLocation()
        {
            StorageInfo storageInfo = StorageUtils.Instance.GetStorageInfo();
            FXIBaseDirectory = storageInfo.BaseDirectory;
            fxiStorageLocation = storageInfo.StorageDirectory;
            fxiDefaultBrandStorageLocation = storageInfo.DefaultStorageDirectory;
            fxiWebDataFilesFolder = storageInfo.WebDataFilesDirectory;
        }

        public static string GetFXIBaseDirectory()
        {
            return FXIBaseDirectory;
        }

        public static string GetFXIStorageLocation()
        {
            return fxiStorageLocation;
        }

        public static string FXIWebDataFilesFolder
        {
            get { return fxiWebDataFilesFolder; }
        }

        public static string GetFXIDefaultBrandStorageLocation()
        {
            return fxiDefaultBrandStorageLocation;
        }

        /// <summary>
        /// Unlike the cached locations, this and ApplicationLogs ask StorageUtils again on every
        /// read.
        /// </summary>
        public static string GetCommonOptionsStorageLocation()
        {
            return StorageUtils.Instance.GetStorageInfo().CommonOptionsStorageDirectory;
        }

        /// <summary>
        /// Subfolder names are appended directly, so the stored locations are expected to end with
        /// a path separator. Before InitializeStorageLocation runs, the base is null and the result
        /// is just the suffix, such as 'System\'.
        /// </summary>
        public static string DefaultSystemDirectory
        {
            get { return GetFXIDefaultBrandStorageLocation() + @"System\"; }
        }

        public static string SystemDirectory
        {
            get { return GetFXIStorageLocation() + @"System\"; }
        }

        public static string LogDirectory
        {
            get { return GetFXIStorageLocation() + @"Log\"; }
        }

        public static string ConfigDirectory
        {
            get { return GetFXIStorageLocation() + @"Config\"; }
        }

        public static string ResourcesDirectory
        {
            get { return GetFXIBaseDirectory() + @"Resources\"; }
        }

        public static string ApplicationLogs
        {
            get { return StorageUtils.Instance.GetStorageInfo().LogDirectory; }                     
        }

        /// <summary>
        /// Resolves to the storage location followed by Config\ServerConfig.xml; the two file paths
        /// below follow the same pattern.
        /// </summary>
        public static string ConnectionsFilePath
        {
            get { return ConfigDirectory + @"ServerConfig.xml"; }
        }

        public static string BrandingConfigFilePath
        {
            get { return ConfigDirectory + @"BrandingConfig.xml"; }
        }

        public static string AppConfigFilePath
        {
            get { return ConfigDirectory + @"AppConfig.xml"; }
        }

        public static ClientModes ClientMode 
        { 
            get { return clientMode; } 
            set {clientMode = value;}
        }

        public static UserPermissions UserPermissionsObj
        {
            get { return userPermissions; }
            set { userPermissions = value; }
        }

        public static string DefaultTenor
        {
            get { return defaultTenor; }
            set { defaultTenor = value; }
        }

        public static bool IsBrokerOrganization
        {
            get { return isBrokerOrganization; }
        }

        public static bool IsBrokerCustomer
        {
            get { return isBrokerCustomer; }
        }

        /// <summary>
        /// False when no permissions object is set; otherwise true if the user may view either
        /// trades or orders for the whole organization.
        /// </summary>
        public static bool IsChiefDealerUser
        {
            get
            {
                if (userPermissions == null) return false;
                return userPermissions.ViewTradesForOrganization || UserPermissionsObj.ViewOrdersForOrganization;
            }
        }

        public static bool IsMetalCurrencyPair(string CcyPair)
        {
            return MetalsRepository.IsMetalPair(CcyPair);
        }

        public static object OptionsObj
        {
            get { return optionsObj; }
            set { optionsObj = value; }
        }

        public static object FXIRefDataObj
        {
            get { return fxiRefDataObj; }
            set { fxiRefDataObj = value; }
        }

        public static object MarketMakerConfigurationObj
        {
            get { return marketMakerConfigurationObj; }
            set { marketMakerConfigurationObj = value; }
        }

        public static ApplicationLayout Layout
        {
            get { return applicationLayout; }
            set { applicationLayout = value; }
        }
        
        public static ApplicationLayout DefaultLayout
        {
            get { return defaultApplicationLayout; }
            set { defaultApplicationLayout = value; }
        }

        /// <summary>
        /// Set to the extended layout by the static constructor. It is independent of Layout and
        /// DefaultLayout, which hold ApplicationLayout objects.
        /// </summary>
        public static OCXLayout CurrentLayout { get; set; }

        public static Dictionary<string, string> LoginResponse
        {
            get { return loginResponse; }
            set { loginResponse = value; }
        }

        public static string PreferredProvider { get; set; }

        public static bool CreateTabbedWorkSpace { get; set; }

        public static bool RestoringLayout { get; set; }

        /// <summary>
        /// Read-only from outside; Update is the only code that assigns this value and the two
        /// below it.
        /// </summary>
        public static string VirtualServerName
        {
            get { return virtualServerName; }
        }

        public static string AdminPortalURL
        {
            get { return adminPortalURL; }
        }

        public static string ServerURL
        {
            get { return serverURL; }
        }
        public static string CommandLinePassword { get; set; }
    }
}
