/*
 * Holds session-wide settings as static fields that any code can read or set through properties.
 * The static constructor sets the starting values, and a few setters clamp what they receive.
 * Update takes the key/value pairs returned at login and stores them in AppData.LoginResponse.
 * From them it derives two settings: the persistent-orders flag and the minimum wait before a
 * session is treated as disconnected. Every other setting changes only through its setter.
 */
using BrameVan.Portable.Utils;
using System.Collections.Generic;

namespace BrameVan.Portable.GlobalData
{
    public class SessionControlParameters
    {
        private static AuthenticationModes authenticationMode;
        private static int waitTimeToDisplayPendingAlert;
        private static int providerNameDisplayLength;
        private static bool useHiddenBookForMatching;
        private static bool useFullAvailableAmountForMatching;
        private static bool useFullAvailableAmountForDisplay;
        private static bool useServerSideMatching;
        private static bool persistentOrdersEnabled;
        private static bool displayPricesWithZeroSize;
        private static bool displayAddInManagementMenus;
        private static bool useServerSidePositionManagement;
        private static bool allowMultipleFXTabbedBoard;
        private static bool allowColorSchemes;
        private static bool serverMidMarketEnabled;
        private static int bulletinBoardRefreshInterval;
        private static bool isFxiDirectEnabled;
        private static double orderTradeSyncInterval;
        private static int minWaitTimeToDisconnectSession;

        /// <summary>
        /// authenticationMode is not set here and keeps the enum's default value.
        /// OrderTradeSyncInterval is assigned through its property, so its floor applies, while
        /// waitTimeToDisplayPendingAlert is written to the field directly.
        /// </summary>
        static SessionControlParameters()
        {
            providerNameDisplayLength = 5;
            useHiddenBookForMatching = false;
            useFullAvailableAmountForMatching = false;
            // Because this defaults to true, UseFullAvailableAmountForMatching reads as true from
            // the start.
            useFullAvailableAmountForDisplay = true;
            useServerSideMatching = false;
            persistentOrdersEnabled = false;
            displayPricesWithZeroSize = false;
            displayAddInManagementMenus = false;
            useServerSidePositionManagement = false;
            allowMultipleFXTabbedBoard = false;
            allowColorSchemes = false;
            serverMidMarketEnabled = false;
            bulletinBoardRefreshInterval = 5000;
            isFxiDirectEnabled = false;
            minWaitTimeToDisconnectSession = 5000;
            waitTimeToDisplayPendingAlert = 10000;
            OrderTradeSyncInterval = 60000d;
        }

        public static void Update(Dictionary<string, string> LoginResponseParams)
        {
            // On null or empty input the method returns before touching PersistentOrdersEnabled or
            // minWaitTimeToDisconnectSession, so both keep whatever an earlier call left.
            if (LoginResponseParams is null || LoginResponseParams.Keys.Count is 0)
            {
                AppData.LoginResponse = new Dictionary<string, string>();
                return;
            }

            // The caller's dictionary itself is stored, so later changes to it show up in
            // AppData.LoginResponse.
            AppData.LoginResponse = LoginResponseParams;

            string persistentOrders = string.Empty;
            string cancelOnDisconnectEnabled = string.Empty;
            if (LoginResponseParams.ContainsKey("PERSISTENTORDERSENABLED"))
            {
                persistentOrders = LoginResponseParams["PERSISTENTORDERSENABLED"];
            }
            if (LoginResponseParams.ContainsKey("CANCELONDISCONNECT"))
            {
                cancelOnDisconnectEnabled = LoginResponseParams["CANCELONDISCONNECT"];
            }

            // The flag is reset first, so a login response that lacks or rejects the keys turns it
            // off rather than inheriting the old value.
            SessionControlParameters.PersistentOrdersEnabled = false;

            // The flag goes on only when PERSISTENTORDERSENABLED is "TRUE" and CANCELONDISCONNECT
            // is present and "FALSE" after ConvertToUpper. "TRUE" with CANCELONDISCONNECT missing
            // or "TRUE" logs OFF and leaves the flag false.
            if (!string.IsNullOrEmpty(persistentOrders) && Converter.ConvertToUpper(persistentOrders) == "TRUE")
            {
                if (!string.IsNullOrEmpty(cancelOnDisconnectEnabled) &&
                    Converter.ConvertToUpper(cancelOnDisconnectEnabled) == "FALSE")
                {
                    SessionControlParameters.PersistentOrdersEnabled = true;
                    MessageLogger.Instance.LogMessage(MessageLogTypes.Dealing, "Persistent orders support turned ON.");
                }
                else
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.Dealing, "Persistent orders support turned OFF.");
                }
            }
            else
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.Dealing, "Persistent orders support turned OFF.");
            }

            if (LoginResponseParams.ContainsKey("MINELAPSEDTIMETODETECTNETWORKFAILURE"))
            {
                try
                {
                    // A value below 5000 is raised to 5000, so "2000" gives 5000 and "8000" stays
                    // 8000. If the entry is null or the conversion throws, the exception is
                    // swallowed before the assignment and the previous value stays.
                    minWaitTimeToDisconnectSession = Converter.ConvertToInt32(LoginResponseParams["MINELAPSEDTIMETODETECTNETWORKFAILURE"].ToString());

                    if (minWaitTimeToDisconnectSession < 5000)
                    {
                        minWaitTimeToDisconnectSession = 5000;
                    }
                }
                catch
                {
                }
            }
        }

        public static AuthenticationModes AuthenticationMode
        {
            get => authenticationMode;
            set => authenticationMode = value;
        }

        public static int WaitTimeToDisplayPendingAlert
        {
            get => waitTimeToDisplayPendingAlert;
            set
            {
                // The value is clamped between 3000 and 30000: 1000 stores 3000, 45000 stores
                // 30000, and 10000 is kept.
                if (value < 3000)
                {
                    waitTimeToDisplayPendingAlert = 3000;
                }
                else if (value > 30000)
                {
                    waitTimeToDisplayPendingAlert = 30000;
                }
                else
                {
                    waitTimeToDisplayPendingAlert = value;
                }
            }
        }

        /// <summary>
        /// No validation is done here or in the plain setters below, so any value is stored as
        /// given.
        /// </summary>
        public static int ProviderNameDisplayLength
        {
            get => providerNameDisplayLength;
            set => providerNameDisplayLength = value;
        }

        public static bool UseHiddenBookForMatching
        {
            get => useHiddenBookForMatching;
            set => useHiddenBookForMatching = value;
        }

        public static bool UseFullAvailableAmountForMatching
        {
            // This getter writes the field: whenever the display flag is true it forces matching
            // to true. That stays after the display flag is later cleared, until the setter
            // assigns false. For example, with display true a read gives true, and after setting
            // display to false a read still gives true.
            get
            {
                if (useFullAvailableAmountForDisplay)
                {
                    useFullAvailableAmountForMatching = true;
                }
                return useFullAvailableAmountForMatching;
            }
            set => useFullAvailableAmountForMatching = value;
        }

        public static bool UseFullAvailableAmountForDisplay
        {
            get => useFullAvailableAmountForDisplay;
            set => useFullAvailableAmountForDisplay = value;
        }

        public static bool DisplayAddInManagementMenus
        {
            get => displayAddInManagementMenus;
            set => displayAddInManagementMenus = value;
        }

        public static bool UseServerSideMatching
        {
            get => useServerSideMatching;
            set => useServerSideMatching = value;
        }

        public static bool PersistentOrdersEnabled
        {
            get => persistentOrdersEnabled;
            set => persistentOrdersEnabled = value;
        }

        public static bool DisplayPricesWithZeroSize
        {
            get => displayPricesWithZeroSize;
            set => displayPricesWithZeroSize = value;
        }

        public static bool UseServerSidePositionManagement
        {
            get => useServerSidePositionManagement;
            set => useServerSidePositionManagement = value;
        }

        public static bool AllowMultipleFXTabbedBoard
        {
            get => allowMultipleFXTabbedBoard;
            set => allowMultipleFXTabbedBoard = value;
        }

        public static bool AllowColorSchemes
        {
            get => allowColorSchemes;
            set => allowColorSchemes = value;
        }

        public static bool ServerMidMarketEnabled
        {
            get => serverMidMarketEnabled;
            set => serverMidMarketEnabled = value;
        }

        public static int BulletinBoardRefreshInterval
        {
            get => bulletinBoardRefreshInterval;
            set => bulletinBoardRefreshInterval = value;
        }

        public static bool IsFXIDirectEnabled
        {
            get => isFxiDirectEnabled;
            set => isFxiDirectEnabled = value;
        }

        public static double OrderTradeSyncInterval
        {
            get => orderTradeSyncInterval;
            set
            {
                // Only a floor of 30000 applies, with no upper limit: 10000 stores 30000, while
                // 90000 stays 90000.
                if (value < 30000d)
                {
                    orderTradeSyncInterval = 30000d;
                }
                else
                {
                    orderTradeSyncInterval = value;
                }
            }
        }

        /// <summary>
        /// Read-only; only the static constructor and Update change it.
        /// </summary>
        public static int MinWaitTimeToDisconnectSession => minWaitTimeToDisconnectSession;
    }
}
