using BrameVan.Portable.Utils;
using BrameVan.Portable.GlobalData;


namespace BrameVan.Portable.GlobalData
{
    public class ApplicationInfo
    {
        public static string ApplicatiionTitle { get; set; }

        static string applicatiionVersion;
        public static string ApplicatiionVersion 
        {
            get { return applicatiionVersion; }
            set { applicatiionVersion = value; }
        }

        static string applicationBuildTimeStamp;
        public static string ApplicationBuildTimeStamp 
        {
            get { return applicationBuildTimeStamp; }
            set { applicationBuildTimeStamp = value; }
        }
        
        static string displayVersion;
        public static string DisplayVersion 
        {
            get { return displayVersion; }
            set { displayVersion = value; }
        }
        
        static string displayBuildTimeStamp;
        public static string DisplayBuildTimeStamp 
        {
            get { return displayBuildTimeStamp; }
            set { displayBuildTimeStamp = value; }
        }

        static bool bAppReadOnly;
        public static bool AppReadOnly
        {
            get { return bAppReadOnly; }
            set { bAppReadOnly = value;}
        }

        static string copyrightText;
        public static string CopyrightText
        {
            get { return copyrightText; }
            set { copyrightText = value; }
        }

        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        static string helpUrl = string.Empty;
        public static string HelpUrl
        {
            get { return helpUrl; }
            set { helpUrl = value; }
        }

        /// <summary>
        /// Defaults to true until something assigns false.
        /// </summary>
        static bool disableCTA = true;
        public static bool DisableCTA
        {
            get { return disableCTA; }
            set { disableCTA = value; }
        }

        /// <summary>
        /// This and IsFirstRun both start false and change only through their setters.
        /// </summary>
        static bool isNetworkDeployed = false;
        public static bool IsNetworkDeployed
        {
            get { return isNetworkDeployed; }
            set { isNetworkDeployed = value; }
        }

        static bool isFirstRun = false;
        public static bool IsFirstRun
        {
            get { return isFirstRun; }
            set { isFirstRun = value; }
        }

        /// <summary>
        /// This and ClickOnceVersion stay null until set, so readers must allow for a missing
        /// update URL and version.
        /// </summary>
        static string clickOnceUpdateUrl = null;
        public static string ClickOnceUpdateUrl
        {
            get { return clickOnceUpdateUrl; }
            set { clickOnceUpdateUrl = value; }
        }

        static string clickOnceVersion = null;
        public static string ClickOnceVersion 
        {
            get { return clickOnceVersion; }
            set { clickOnceVersion = value; }
        }

        /// <summary>
        /// Defaults to FXTrading when nothing else assigns it.
        /// </summary>
        static ProductCodes productCode = ProductCodes.FXTrading;
        public static ProductCodes ProductCode
        {
            get { return productCode; }
            set { productCode = value; }
        }

        /// <summary>
        /// This and AppConfig are auto-properties that stay null until assigned.
        /// </summary>
        public static BrandingConfiguration BrandingConfig { get; set; }

        public static ApplicationConfig AppConfig { get; set; }
    }
}
