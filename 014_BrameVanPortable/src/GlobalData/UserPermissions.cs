/*
 * Turns the comma-separated permission codes received at login into flags on the shared
 * AppData.UserPermissionsObj, then adjusts those flags by product code, branding, organization
 * type and login-response values. ProcessPermissions first calls Reset on that shared object, so
 * each call starts from the same defaults instead of adding to flags from an earlier session. It
 * then sets flags code by code, forces the price spread on for broker organizations, and last runs
 * OverrideUserPermissions, whose combination rules see every flag the codes set. UserPermissions
 * only holds the flags; Reset and the overrides also write AppData.CreateTabbedWorkSpace.
 */
namespace BrameVan.Portable.GlobalData
{
    /// <summary>
    /// indicator object for application permissions. This will be reset to default upon user logout and user login.
    /// </summary>
    public class UserPermissionsController
    {
        /// <summary>
        /// Derive Perms, when new Login/Logout Occures. Process given UserPerms /Comma Sep String.
        /// </summary>
        /// <param name="UserPermissions"></param>
        public static void ProcessPermissions(string UserPermissions)
        {
            //indicator object for application permissions. This will be reset to default upon user logout and user login.
            AppData.UserPermissionsObj.Reset();

            // Returning here also skips OverrideUserPermissions and the broker spread rule below,
            // so with no codes the defaults from Reset stand without the product, branding or
            // login-response adjustments.
            if (string.IsNullOrEmpty(UserPermissions)) return;

            // derive permissions from user permission string
            string[] PermissionsArray = UserPermissions.Split(",".ToCharArray());
            for (int Permi = 0; Permi < PermissionsArray.Length; Permi++)
            {
                // Empty tokens from doubled or trailing commas are skipped; a whitespace-only
                // token passes this check but trims to an empty string that matches no code.
                if (!string.IsNullOrEmpty(PermissionsArray[Permi]))
                {
                    string UserPermission = PermissionsArray[Permi].Trim();

                    // Codes are compared with ==, so matching is exact and case-sensitive after
                    // trimming ("dtwap" sets nothing). Some codes clear a flag that Reset turned
                    // on, others set one that Reset turned off, and no two codes write the same
                    // flag in opposite directions, so token order never changes the result.
                    if (UserPermission == "DTWAP")
                        AppData.UserPermissionsObj.AllowTWAPOrders = false;

                    if (UserPermission == "CDPOS")
                        AppData.UserPermissionsObj.ViewPositionsForOrganization = true;

                    // only enable in OCX broker application
                    if (UserPermission == "OCX" && ApplicationInfo.ProductCode == ProductCodes.BrokerDesktop)
                        AppData.UserPermissionsObj.OCXTradingMode = OCXTradingModes.Trading;

                    // If XTT is also present, OverrideUserPermissions clears both exclusion flags
                    // and hides the trade tick module instead.
                    if (UserPermission == "XMT")
                        AppData.UserPermissionsObj.ExcludeMarketRateTicks = true;

                    if (UserPermission == "XTT")
                        AppData.UserPermissionsObj.ExcludeTradeTicks = true;

                    // HSTOP alone also clears this flag later, so DIDO only matters when stop
                    // orders stay allowed.
                    if (UserPermission == "DIDO")
                        AppData.UserPermissionsObj.AllowIfDoneOrders = false;

                    if (UserPermission == "DTPSL")
                        AppData.UserPermissionsObj.AllowTPSLOrders = false;

                    if (UserPermission == "HSTOP")
                        AppData.UserPermissionsObj.AllowStopOrders = false;

                    if (UserPermission == "FA")
                        AppData.UserPermissionsObj.AllowFullAmountOrders = true;

                    // Either code turns RFS on, but outside the MarketMaker product it is cleared
                    // again when HSPOT, HSWP and HSWPL are all present.
                    if (UserPermission == "RFS" || UserPermission == "RFSSPOTT")
                        AppData.UserPermissionsObj.EnableRFS = true;

                    if (UserPermission == "1WRFSGPS")
                        AppData.UserPermissionsObj.EnableGPSOneWayRFS = true;

                    if (UserPermission == "TM")
                        AppData.UserPermissionsObj.EnableTestMode = true;

                    if (UserPermission == "LET")
                        AppData.UserPermissionsObj.AllowLegalEntityTrading = true;

                    if (UserPermission == "AW")
                        AppData.UserPermissionsObj.AllowAccountDetails = true;

                    // In the MarketMaker product the override clears this again; in any other
                    // product it also turns on AppData.CreateTabbedWorkSpace.
                    if (UserPermission == "adminTAB" || UserPermission == "adminView")
                        AppData.UserPermissionsObj.EnableAdminModule = true;

                    // OverrideUserPermissions overwrites this flag from the product code alone,
                    // true for MarketMaker and false otherwise, whether or not MM was sent.
                    if (UserPermission == "MM")
                        AppData.UserPermissionsObj.EnableMarketMakerModule = true;

                    // Broker organizations and the OCX brand get this flag set later anyway.
                    if (UserPermission == "DPS")
                        AppData.UserPermissionsObj.DisplayPriceSpread = true;

                    // If DBO is also present, the override clears both label flags.
                    if (UserPermission == "DBS")
                        AppData.UserPermissionsObj.DisplayBuySellLabelsInPriceControls = true;

                    if (UserPermission == "DBO")
                        AppData.UserPermissionsObj.DisplayBidOfferLabelsInPriceControls = true;

                    if (UserPermission == "OMS")
                        AppData.UserPermissionsObj.AllowOrdersToOMS = true;

                    // mpView sets this same flag plus ViewOrdersForOrganization, so dbView and
                    // mpView together give the same result as mpView alone.
                    if (UserPermission == "dbView")
                        AppData.UserPermissionsObj.ViewTradesForOrganization = true;

                    if (UserPermission == "HCPD")
                        AppData.UserPermissionsObj.HideFullBookModule = true;

                    if (UserPermission == "HCHART")
                        AppData.UserPermissionsObj.HideChartsModule = true;

                    if (UserPermission == "HLDR")
                        AppData.UserPermissionsObj.HideLadderModule = true;

                    if (UserPermission == "HWL")
                        AppData.UserPermissionsObj.HideWatchlistModule = true;

                    if (UserPermission == "DLP")
                        AppData.UserPermissionsObj.DisplayProviderNameInTradingUI = true;

                    if (UserPermission == "HP1W")
                        AppData.UserPermissionsObj.AllowOneWeekTradeHistory = false;

                    if (UserPermission == "HOE")
                        AppData.UserPermissionsObj.HideOrderEntry = true;

                    if (UserPermission == "HSPOT")
                        AppData.UserPermissionsObj.HideRFSSpotOutrightModule = true;

                    if (UserPermission == "HSWP")
                        AppData.UserPermissionsObj.HideRFSSwapModule = true;

                    if (UserPermission == "HSWPL")
                        AppData.UserPermissionsObj.HideRFSSwapPointsModule = true;

                    // Any of the three codes turns off the swap full book that Reset turns on.
                    if (UserPermission == "HRFSFB" || UserPermission == "prime" || UserPermission == "SLP")
                        AppData.UserPermissionsObj.ShowRFSSwapFullBook = false;

                    if (UserPermission == "mpView")
                    {
                        AppData.UserPermissionsObj.ViewTradesForOrganization = true;
                        AppData.UserPermissionsObj.ViewOrdersForOrganization = true;
                    }

                    // Cleared again by the override when the login response carries
                    // LEGALENTITIESFORTRADING with a null or empty value.
                    if (UserPermission == "SDT")
                        AppData.UserPermissionsObj.AllowSalesDealerTrading = true;

                    // HORG is ignored for organizations that are not broker organizations.
                    if (AppData.IsBrokerOrganization && UserPermission == "HORG")
                        AppData.UserPermissionsObj.HideBlotterOrganizationView = true;

                    // Kept only if the login response has MIFIDENABLED with a value other than
                    // "false"; a missing key or a null login response behave differently, see the
                    // override.
                    if (UserPermission == "MIFID")
                        AppData.UserPermissionsObj.ShowMifid = true;

                    if (UserPermission == "MSS")
                        AppData.UserPermissionsObj.ShowMarketSnapshot = true;

                    if (UserPermission == "APSO")
                        AppData.UserPermissionsObj.AllowSalesDealerPositiveSpreadsOnly = true;

                    if (UserPermission == "LOOP")
                        AppData.UserPermissionsObj.ShowLoopOrders = true;

                    if (UserPermission == "HTT")
                        AppData.UserPermissionsObj.HideTradeTickModule = true;

                    //Only allow if server and client permissions are enabled.
                    if (UserPermission == "MP" && AppData.IsBrokerOrganization)
                        AppData.UserPermissionsObj.AllowManualRFQ = true;

                    // ManualRFQ records the server-side grant that the override checks against MP.
                    // For a broker organization, "MP,ManualRFQ" keeps AllowManualRFQ true, while
                    // "MP" alone ends false; token order does not matter because the check runs
                    // after the loop.
                    if (UserPermission == "ManualRFQ")
                        AppData.UserPermissionsObj.ManualRFQEnabledInServer = true;

                    if (UserPermission == "CV")
                        AppData.UserPermissionsObj.ShowCompactViewOptions = true;
                        
                    if (UserPermission == "HORP")
                        AppData.UserPermissionsObj.HideOutrightPoints = true;
                }
            }

            // Applied after the loop, so broker organizations always see the spread whatever codes
            // were sent.
            if (AppData.IsBrokerOrganization)
                AppData.UserPermissionsObj.DisplayPriceSpread = true;

            // Must run after every token is processed, because its rules depend on combinations of
            // flags, such as XMT with XTT.
            OverrideUserPermissions();
        }

        /// <summary>
        /// Reconciles combinations of flags and applies product, branding and login-response rules.
        /// Order inside matters: ShowMifid is settled before AllowMTF reads it, and the stop-order
        /// rule runs after the product rules.
        /// </summary>
        private static void OverrideUserPermissions()
        {
            // when these modes enabled, dont need trade ticks and market rate ticks. 
            // Hence disabling some existing modules.
            if (AppData.UserPermissionsObj.ExcludeTradeTicks && AppData.UserPermissionsObj.ExcludeMarketRateTicks)
            {
                // With only one of XMT or XTT present, that single exclusion stays set and this
                // block is skipped.
                AppData.UserPermissionsObj.ExcludeTradeTicks = false;
                AppData.UserPermissionsObj.ExcludeMarketRateTicks = false;
                AppData.UserPermissionsObj.HideTradeTickModule = true;
            }

            // if order trading enabled, set/reset specific features that are available for trading.
            if (AppData.UserPermissionsObj.OCXTradingMode == OCXTradingModes.Trading)
            {
                // Trading mode is reachable only through the OCX code in the BrokerDesktop
                // product, since Reset leaves ViewOnly.
                AppData.UserPermissionsObj.EnablePegOrders = true;
                AppData.UserPermissionsObj.AllowNonFixingRiskNetOrders = true;
                AppData.UserPermissionsObj.AllowOCXFixingOrders = true;
                AppData.UserPermissionsObj.AllowLitSwitchAlgoOrders = true;
                AppData.UserPermissionsObj.AllowDarkSwitchAlgoOrders = true;
                AppData.UserPermissionsObj.AllowQucikOrders = true;
            }

            // if both Buy/Sell and Bid/Offer prefixes are enabled by server, then look & feel is not consistent with single touch. so disable both.
            if (AppData.UserPermissionsObj.DisplayBidOfferLabelsInPriceControls && AppData.UserPermissionsObj.DisplayBuySellLabelsInPriceControls)
            {
                AppData.UserPermissionsObj.DisplayBidOfferLabelsInPriceControls = false;
                AppData.UserPermissionsObj.DisplayBuySellLabelsInPriceControls = false;
            }

            // Exact, case-sensitive match on the brand name.
            if (ApplicationInfo.BrandingConfig.BrandName == "OCX")
            {
                AppData.UserPermissionsObj.DisplayPriceSpread = true;
            }

            if (ApplicationInfo.ProductCode == ProductCodes.MarketMaker)
            {
                // Need MM Permission to view this Module
                // Useful for viewing different MM module(s) for different orgs, in the same MM/System Admin profile
                // Set this flag to false, as unnecessary module seen when loading default profile.
                AppData.UserPermissionsObj.EnableMarketMakerModule = true;
                // These assignments override any adminTAB, adminView or AW codes and the tabbed
                // and detachable defaults from Reset.
                AppData.UserPermissionsObj.EnableAdminModule = false;
                AppData.UserPermissionsObj.AllowTabbedTradingWindows = false;
                AppData.CreateTabbedWorkSpace = false;
                AppData.UserPermissionsObj.AllowDetachablePanels = false;
                AppData.UserPermissionsObj.OCXTradingMode = OCXTradingModes.ViewOnly;
                AppData.UserPermissionsObj.AllowAccountDetails = false;
            }
            else
            {
                // Outside the MarketMaker product the module is always off, even with the MM code.
                AppData.UserPermissionsObj.EnableMarketMakerModule = false;

                if (AppData.UserPermissionsObj.EnableAdminModule)
                {
                    // Reset sets the workspace flag false, so outside the MarketMaker product only
                    // the admin module turns it back on.
                    AppData.CreateTabbedWorkSpace = true;
                }

                // RFS is dropped only when all three RFS modules are hidden; for example, HSPOT
                // and HSWP without HSWPL keep EnableRFS as the codes set it.
                if (AppData.UserPermissionsObj.HideRFSSwapModule && AppData.UserPermissionsObj.HideRFSSpotOutrightModule && AppData.UserPermissionsObj.HideRFSSwapPointsModule)
                {
                    AppData.UserPermissionsObj.EnableRFS = false;
                }
            }

            // HSTOP therefore clears TPSL and If-Done orders even when DTPSL and DIDO were not
            // sent.
            if (!AppData.UserPermissionsObj.AllowStopOrders)
            {
                AppData.UserPermissionsObj.AllowTPSLOrders = false;
                AppData.UserPermissionsObj.AllowIfDoneOrders = false;
            }

            // Only a present key with a null or empty value drops the permission; a missing key or
            // a null LoginResponse keeps it.
            if (AppData.UserPermissionsObj.AllowSalesDealerTrading && AppData.LoginResponse != null && AppData.LoginResponse.ContainsKey("LEGALENTITIESFORTRADING") && string.IsNullOrEmpty(AppData.LoginResponse["LEGALENTITIESFORTRADING"]))
            {
                AppData.UserPermissionsObj.AllowSalesDealerTrading = false;
                Utils.MessageLogger.Instance.LogMessage("LegalEntitiesForTrading parameter value is null/empty. Ignoring sales dealer permission. ");
            }

            // With no login response, ShowMifid stays as the codes set it and AllowMTF stays
            // false.
            if (AppData.LoginResponse != null)
            {
                // If MIFID not enabled
                if (!AppData.LoginResponse.ContainsKey("MIFIDENABLED") || (AppData.LoginResponse.ContainsKey("MIFIDENABLED") && Utils.Converter.ConvertToLower(AppData.LoginResponse["MIFIDENABLED"]) == "false"))
                {
                    AppData.UserPermissionsObj.ShowMifid = false;
                }

                // MTF needs the key, ShowMifid still true after the previous step, and a value
                // that lowercases to "true"; "yes" does not qualify.
                if ((AppData.LoginResponse.ContainsKey("MTFTAKERORG")) && (AppData.UserPermissionsObj.ShowMifid) && (Utils.Converter.ConvertToLower(AppData.LoginResponse["MTFTAKERORG"]) == "true"))
                {
                    AppData.UserPermissionsObj.AllowMTF = true;
                }
            }
            // Needs both the MP client code, honoured only for broker organizations, and the
            // ManualRFQ server code.
            if (AppData.UserPermissionsObj.AllowManualRFQ && !AppData.UserPermissionsObj.ManualRFQEnabledInServer)
            {
                Utils.MessageLogger.Instance.LogMessage("ManualRFQ server permission is missing. Ignoring client permission.");
                AppData.UserPermissionsObj.AllowManualRFQ = false;
            }
        }
    }

    /// <summary>
    /// Plain holder of permission flags shared through AppData.UserPermissionsObj. The constructor
    /// sets only a few flags, and with different values from Reset (AllowTabbedTradingWindows and
    /// AllowDetachablePanels are false here but true after Reset); flags it skips start as false,
    /// and OCXTradingMode starts at the enum's zero value.
    /// </summary>
    public class UserPermissions
    {
        /// <summary>
        /// Intantiate Permission Obj
        /// </summary>
        public UserPermissions()
        {
            // These values hold only until Reset runs at login.
            DisplayUserOwnOrdersInFullbook = false;
            AllowDetachablePanels = false;
            UploadLogFilesAtPeriodInternval = false;
            AllowTabbedTradingWindows = false;
            AllowFullAmountOrders = false;
            AllowOCXFixingOrders = false;
            AllowLitSwitchAlgoOrders = false;
            AllowDarkSwitchAlgoOrders = false;
            AllowActiveOrderAmendment = true;
            DisplayPriceSpread = false;
            DisplayBuySellLabelsInPriceControls = false;
            DisplayBidOfferLabelsInPriceControls = false;
        }

        /// <summary>
        /// Initialize Permissions .
        /// </summary>
        public void Reset()
        {
            // Full default set applied at the start of ProcessPermissions.
            // EnableMarketMakerModule, DisplayUserOwnOrdersInFullbook and
            // UploadLogFilesAtPeriodInternval are not written here, so they keep whatever value
            // they had before the call.
            AllowNonFixingRiskNetOrders = false;
            AllowTWAPOrders = true;
            ViewPositionsForTrader = true;
            ViewPositionsForOrganization = false;
            AllowQucikOrders = false;
            EnablePegOrders = false;
            EnableApplicationThemes = true;
            AllowLocalSystemTime = true;
            ExcludeMarketRateTicks = false;
            ExcludeTradeTicks = false;
            AllowIfDoneOrders = true;
            OCXTradingMode = OCXTradingModes.ViewOnly;
            AllowTPSLOrders = true;
            AllowTabbedTradingWindows = true;
            AllowFullAmountOrders = false;
            AllowOCXFixingOrders = false;
            AllowLitSwitchAlgoOrders = false;
            AllowDarkSwitchAlgoOrders = false;
            AllowDetachablePanels = true;
            EnableRFS = false;
            EnableGPSOneWayRFS = false;
            EnableTestMode = false;
            AllowLegalEntityTrading = false;
            AllowAccountDetails = false;
            EnableAdminModule = false;
            DisplayProviderNameInTradingUI = false;
            ViewTradesForOrganization = false;
            ViewOrdersForOrganization = false;
            AllowActiveOrderAmendment = true;
            DisplayPriceSpread = false;
            DisplayBuySellLabelsInPriceControls = false;
            DisplayBidOfferLabelsInPriceControls = false;
            AllowOrdersToOMS = false;

            // Reset also writes global state on AppData; only the admin module path in
            // OverrideUserPermissions sets it back to true.
            AppData.CreateTabbedWorkSpace = false;
            HideChartsModule = false;
            HideFullBookModule = false;
            HideLadderModule = false;
            HideWatchlistModule = false;
            AllowOneWeekTradeHistory = true;
            AllowQucikOrders = false;
            
            HideOrderEntry = false;
            HideRFSSpotOutrightModule = false;
            HideRFSSwapModule = false;
            HideRFSSwapPointsModule = false;
            ShowRFSSwapFullBook = true;
            AllowStopOrders = true;

            AllowSalesDealerTrading = false;

            HideBlotterOrganizationView = false;
            ShowMifid = false;
            ShowMarketSnapshot = false;
            AllowSalesDealerPositiveSpreadsOnly = false;
            ShowLoopOrders = false;
            AllowMTF = false;
            HideTradeTickModule = false;

            UseClientSidePositionManagement = false;
            AllowManualRFQ = false;
            // Clearing the server grant here keeps a ManualRFQ code from an earlier login from
            // satisfying the check in OverrideUserPermissions.
            ManualRFQEnabledInServer = false;

            ShowCompactViewOptions = false;
            HideOutrightPoints = false;
        }

        public bool AllowNonFixingRiskNetOrders
        {
            get;
            set;
        }

        public bool AllowTWAPOrders
        {
            get;
            set;
        }

        public bool ViewPositionsForTrader
        {
            get;
            set;
        }

        public bool ViewPositionsForOrganization
        {
            get;
            set;
        }

        public bool AllowQucikOrders
        {
            get;
            set;
        }

        public bool EnablePegOrders
        {
            get;
            set;
        }

        public bool EnableApplicationThemes
        {
            get;
            set;
        }

        public bool AllowLocalSystemTime
        {
            get;
            set;
        }

        public bool ExcludeMarketRateTicks
        {
            get;
            set;
        }

        public bool ExcludeTradeTicks
        {
            get;
            set;
        }

        /// <summary>
        /// ViewOnly after Reset; becomes Trading only through the OCX code in BrokerDesktop, and is
        /// forced back to ViewOnly in the MarketMaker product.
        /// </summary>
        public OCXTradingModes OCXTradingMode
        {
            get;
            set;
        }

        public bool AllowDetachablePanels
        {
            get;
            set;
        }

        public bool DisplayUserOwnOrdersInFullbook
        {
            get;
            set;
        }

        public bool AllowIfDoneOrders
        {
            get;
            set;
        }

        public bool UploadLogFilesAtPeriodInternval
        {
            get;
            set;
        }

        public bool AllowTPSLOrders
        {
            get;
            set;
        }

        public bool AllowTabbedTradingWindows
        {
            get;
            set;
        }

        public bool AllowFullAmountOrders
        {
            get;
            set;
        }

        public bool AllowOCXFixingOrders
        {
            get;
            set;
        }

        public bool AllowLitSwitchAlgoOrders
        {
            get;
            set;
        }

        public bool AllowDarkSwitchAlgoOrders
        {
            get;
            set;
        }

        public bool AllowStopOrders
        {
            get;
            set;
        }

        /// <summary>
        /// Set by RFS or RFSSPOTT, and cleared outside the MarketMaker product when all three RFS
        /// modules are hidden.
        /// </summary>
        public bool EnableRFS
        {
            get;
            set;
        }

        public bool EnableGPSOneWayRFS
        {
            get;
            set;
        }

        public bool EnableTestMode
        {
            get;
            set;
        }

        public bool AllowLegalEntityTrading
        {
            get;
            set;
        }

        public bool EnableMarketMakerModule
        {
            get;
            set;
        }

        public bool EnableAdminModule
        {
            get;
            set;
        }

        public bool AllowAccountDetails
        {
            get;
            set;
        }

        public bool DisplayProviderNameInTradingUI
        {
            get;
            set;
        }

        public bool ViewTradesForOrganization
        {
            get;
            set;
        }

        public bool ViewOrdersForOrganization
        {
            get;
            set;
        }

        public bool AllowActiveOrderAmendment
        {
            get;
            set;
        }

        public bool DisplayPriceSpread
        {
            get;
            set;
        }

        public bool DisplayBuySellLabelsInPriceControls
        {
            get;
            set;
        }

        public bool DisplayBidOfferLabelsInPriceControls
        {
            get;
            set;
        }

        public bool AllowOrdersToOMS
        {
            get;
            set;
        }

        public bool HideFullBookModule
        {
            get;
            set;
        }

        public bool HideLadderModule
        {
            get;
            set;
        }

        public bool HideWatchlistModule
        {
            get;
            set;
        }

        public bool HideChartsModule
        {
            get;
            set;
        }

        public bool AllowOneWeekTradeHistory
        {
            get;
            set;
        }

        public bool HideOrderEntry
        {
            get;
            set;
        }

        public bool HideRFSSpotOutrightModule
        {
            get;
            set;
        }

        public bool HideRFSSwapModule
        {
            get;
            set;
        }

        public bool HideRFSSwapPointsModule
        {
            get;
            set;
        }

        /// <summary>
        /// True after Reset and only ever turned off, by HRFSFB, prime or SLP.
        /// </summary>
        public bool ShowRFSSwapFullBook
        {
            get;
            set;
        }

        public bool AllowSalesDealerTrading
        {
            get;
            set;
        }

        public bool HideBlotterOrganizationView
        {
            get;
            set;
        }

        public bool ShowMifid
        {
            get;
            set;
        }


        /// <summary>
        /// No permission code sets this; only the MTFTAKERORG login-response value can, and only
        /// while ShowMifid is true.
        /// </summary>
        public bool AllowMTF
        {
            get;
            set;
        }

        public bool ShowMarketSnapshot
        {
            get;
            set;
        }

        public bool AllowSalesDealerPositiveSpreadsOnly
        {
            get;
            set;
        }

        public bool ShowLoopOrders
        {
            get;
            set;
        }

        public bool HideTradeTickModule
        {
            get;
            set;
        }

        /// <summary>
        /// Reset sets it false and no permission code in ProcessPermissions changes it.
        /// </summary>
        public bool UseClientSidePositionManagement
        {
            get;
            set;
        }

        /// <summary>
        /// Client-side half of the manual RFQ permission; cleared by the override unless
        /// ManualRFQEnabledInServer is also true.
        /// </summary>
        public bool AllowManualRFQ
        {
            get;
            set;
        }

        public bool ShowCompactViewOptions
        {
            get;
            set;
        }

        public bool HideOutrightPoints
        {
            get;
            set;
        }

        /// <summary>
        /// Whether server has enabled the Manual RFQ permission
        /// </summary>
        internal bool ManualRFQEnabledInServer
        {
            get;
            set;
        }
    }
}
