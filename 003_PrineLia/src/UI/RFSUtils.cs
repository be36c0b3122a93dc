/*
 * Static helpers for RFS screens that validate and split tenor strings, choose tenor lists for
 * outright and swap legs, and map server validation codes to display errors. Others compute a rate
 * for max-notional checks and reconcile provider lists with the enabled providers. Many helpers
 * read the shared AppData.OptionsObj as Options, so their results depend on the configured
 * supported tenors, tenor suffixes, enabled providers and legal entities. IsValidTenor and
 * ExtractTenorComponents walk the suffix list with the same parsing rules. ExtractValueDate builds
 * on IsValidTenor to tell a tenor from a date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrameVan.Common.OrderManagement;
using BrameVan.Portable.Utils;
using System.Windows.Controls;
using BrameVan.Common.RefData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.GlobalData;
using Telerik.Windows.Controls;
using BrameVan.Common.Utils;
using BrameVan.Common.Data;
using System.Text.RegularExpressions;
using BrameVan.Common.GridAPI;
using System.Windows.Interop;
using static BrameVan.Common.Utils.ValidationUtils;

namespace PrineLia.UI
{
    internal class RFSUtils
    {

        #region Static methods

        /// <summary>
        /// A tenor is accepted when it is a supported tenor, the bare word IMM (only if IMM is a
        /// configured suffix), or a positive number joined to a configured suffix. With suffix "M"
        /// in the list, "3m" is upper-cased to "3M", the suffix is cut off and "3" parses to 3, so
        /// the tenor is valid; "0M" fails because the number must be above zero.
        /// </summary>
        public static bool IsValidTenor(string Tenor)
        {
            Options AppOptions = AppData.OptionsObj as Options;
            // Without the application options there is no tenor configuration to check against, so
            // the tenor is rejected.
            if (AppOptions == null)
            {
                return false;
            }

            if (String.IsNullOrEmpty(Tenor))
            {
                return false;
            }

            string TenorUpper = Converter.ConvertToUpper(Tenor);

            // Overnight shortcuts such as ON or T/N are rejected before the supported list is
            // consulted, so they fail here even when SupportedTenorsList contains them.
            if (RFSUtils.IsValidTenorShortcut(TenorUpper))
            {
                return false;
            }

            if (AppOptions.FXIOptionsObj.SupportedTenorsList.Contains(TenorUpper))
            {
                return true;
            }

            // The list lookup is case-sensitive, so this branch needs the suffix stored exactly as
            // IMM.
            if (AppOptions.FXIOptionsObj.TenorSuffixList.Contains("IMM") && TenorUpper == "IMM")
            {
                return true;
            }

            bool IsTenorValid = false;

            // Suffix parsing runs only for text that passes the alphanumeric check; anything else
            // falls through to false.
            if (Validator.IsAlphaNumeric(TenorUpper, false))
            {
                foreach (string TenorSuffix in AppOptions.FXIOptionsObj.TenorSuffixList)
                {
                    string TenorSuffixUpper = Converter.ConvertToUpper(TenorSuffix);
                    String Number = String.Empty;

                    //Tenor suffix not as substring in Tenor
                    if (TenorUpper.EndsWith(TenorSuffixUpper, true, null))
                    {
                        // The number is whatever precedes the suffix: "12W" with suffix "W" leaves
                        // "12".
                        Number = TenorUpper.Substring(0, TenorUpper.Length - TenorSuffixUpper.Length);
                    }
                    //For IMM preference
                    else if (TenorUpper.StartsWith(TenorSuffixUpper, true, null) && TenorSuffixUpper == "IMM")
                    {
                        // For IMM-led tenors only the last character is taken as the number, so
                        // "IMM2" yields "2" and "IMM12" also yields "2".
                        Number = TenorUpper.Substring(TenorUpper.Length - 1);
                    }

                    // If neither branch matched, Number stays empty. Any exception from parsing is
                    // swallowed and the loop moves on to the next suffix, so the first suffix that
                    // gives a positive number decides.
                    try
                    {
                        int OutputValue = Validator.ParseInt(Number);
                        if (OutputValue > 0)
                            return IsTenorValid = true;
                    }
                    catch
                    { }
                }
            }
            return false;
        }

        /// <summary>
        /// A valid tenor takes priority and is returned trimmed and upper-cased; otherwise the text
        /// is parsed as a date in dateFormat. When neither applies, Tenor stays empty and
        /// DateTimeObj stays DateTime.MinValue.
        /// </summary>
        public static void ExtractValueDate(string DateTenor, string dateFormat, out string Tenor, out DateTime DateTimeObj)
        {
            Tenor = string.Empty;
            DateTimeObj = DateTime.MinValue;

            if (String.IsNullOrEmpty(DateTenor))
            {
                return;
            }

            if (IsValidTenor(DateTenor))
            {
                Tenor = Converter.ConvertToUpper(DateTenor.Trim());
                return;
            }

            if (TimeValidator.IsValidateDate(DateTenor, dateFormat))
                DateTimeObj = Converter.ConvertToDateTime(DateTenor, dateFormat);
        }

        /// <summary>
        /// Uses the first bid and offer quotes. With both nonzero the result is their average, e.g.
        /// 1.1000 and 1.1002 give 1.1001. With one side missing or zero, Math.Max returns the other
        /// side when it is positive. With both missing the result is 0.
        /// </summary>
        public static decimal GetMidRateForMaxNotionalAmountValidation(BrameVan.Common.Data.MarketDataBook MarketDataBookObj)
        {
            decimal BidRate = 0;
            decimal OfferRate = 0;
            decimal GetRateForMaxAmountValidation = 0;

            // Each side is read from index 0 only after checking that the list exists, is
            // non-empty and has a quote, so a missing side leaves its rate at 0.
            if (MarketDataBookObj.BidRates != null && MarketDataBookObj.BidRates.Count > 0 && MarketDataBookObj.BidRates[0].FXQuoteObj != null)
            {
                BidRate = MarketDataBookObj.BidRates[0].FXQuoteObj.Rate;
            }
            if (MarketDataBookObj.OfferRates != null && MarketDataBookObj.OfferRates.Count > 0 && MarketDataBookObj.OfferRates[0].FXQuoteObj != null)
            {
                OfferRate = MarketDataBookObj.OfferRates[0].FXQuoteObj.Rate;
            }

            if (BidRate != 0 && OfferRate != 0)
            {
                GetRateForMaxAmountValidation = (BidRate + OfferRate) / 2;
            }
            else if (BidRate == 0 || OfferRate == 0)
            {
                GetRateForMaxAmountValidation = Math.Max(BidRate, OfferRate);
            }

            return GetRateForMaxAmountValidation;
        }

        /// <summary>
        /// The supported tenors are copied into a new list before ON, TN and SN are removed, so the
        /// configured list is not altered. Remove drops only the first occurrence of each and
        /// ignores absent ones.
        /// </summary>
        public static List<string> GetOutrightTenors()
        {
            List<string> outrightTenors = new List<string>();
            Options AppOptions = AppData.OptionsObj as Options;
            outrightTenors.AddRange(AppOptions.FXIOptionsObj.SupportedTenorsList);
            outrightTenors.Remove("ON");
            outrightTenors.Remove("TN");
            outrightTenors.Remove("SN");
            return outrightTenors;
        }

        /// <summary>
        /// Near legs allow all supported tenors, including ON, TN and SN; the list is returned as
        /// the options expose it, not as a copy made here.
        /// </summary>
        public static List<string> GetSwapNearTenors()
        {
            Options AppOptions = AppData.OptionsObj as Options;
            return AppOptions.FXIOptionsObj.SupportedTenorsList;
        }

        /// <summary>
        /// Far legs use the outright list minus TOD; GetOutrightTenors returns a fresh list, so
        /// editing it leaves the options untouched.
        /// </summary>
        public static List<string> GetSwapFarTenors()
        {
            List<string> Tenors = RFSUtils.GetOutrightTenors();
            Tenors.Remove("TOD");
            return Tenors;
        }
        /// <summary>
        /// Recognises the three overnight shortcuts in both plain and slashed form, ignoring case;
        /// null or empty input is not a shortcut.
        /// </summary>
        public static bool IsValidTenorShortcut(string TenorShortcut)
        {
            if (string.IsNullOrEmpty(TenorShortcut))
            {
                return false;
            }

            TenorShortcut = Converter.ConvertToUpper(TenorShortcut);
            if (TenorShortcut == "ON" || TenorShortcut == "O/N" || TenorShortcut == "TN" ||
                TenorShortcut == "T/N" || TenorShortcut == "SN" || TenorShortcut == "S/N")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Expands a shortcut into its two legs: ON gives TOD to TOM, TN gives TOM to SPOT, and SN
        /// gives SPOT to 1D. Any other text leaves both outputs empty.
        /// </summary>
        public static void GetNearAndFarTenorForTenorShortCut(string TenorShortcut, out string NearTenor, out string FarTenor)
        {
            NearTenor = String.Empty;
            FarTenor = String.Empty;

            TenorShortcut = Converter.ConvertToUpper(TenorShortcut);
            if (TenorShortcut == "ON" || TenorShortcut == "O/N")
            {
                NearTenor = "TOD";
                FarTenor = "TOM";
            }
            else if (TenorShortcut == "TN" || TenorShortcut == "T/N")
            {
                NearTenor = "TOM";
                FarTenor = "SPOT";
            }
            else if (TenorShortcut == "SN" || TenorShortcut == "S/N")
            {
                NearTenor = "SPOT";
                FarTenor = "1D";
            }
        }

        /// <summary>
        /// Uses the same suffix-parsing rules as IsValidTenor but reports the parts: with suffix
        /// "M" configured, "6M" gives TenorSuffix "M" and Number 6. Unlike IsValidTenor it keeps
        /// looping after a match, so if several suffixes parse, the last one in the list wins. With
        /// no match, TenorSuffix stays empty and Number stays null.
        /// </summary>
        public static void ExtractTenorComponents(string Tenor, out string TenorSuffix, out int? Number)
        {
            TenorSuffix = String.Empty;
            Number = null;

            Options AppOptions = AppData.OptionsObj as Options;
            if (String.IsNullOrEmpty(Tenor))
            {
                return;
            }

            Tenor = Converter.ConvertToUpper(Tenor);

            if (Validator.IsAlphaNumeric(Tenor, false))
            {
                foreach (String TenorSuffixStr in AppOptions.FXIOptionsObj.TenorSuffixList)
                {
                    string TenorSuffixUpperCase = Converter.ConvertToUpper(TenorSuffixStr);

                    String Num = String.Empty;

                    //Tenor suffix not as substring in Tenor
                    if (Tenor.EndsWith(TenorSuffixUpperCase, true, null))
                    {
                        Num = Tenor.Substring(0, Tenor.Length - TenorSuffixUpperCase.Length);
                    }
                    //For IMM preference
                    else if (Tenor.StartsWith(TenorSuffixUpperCase, true, null) && TenorSuffixUpperCase == "IMM")
                    {
                        // As in IsValidTenor, an IMM-led tenor yields only its last character as
                        // the number.
                        Num = Tenor.Substring(Tenor.Length - 1);
                    }

                    // Any exception from parsing is swallowed so the remaining suffixes are still
                    // tried, and the outputs keep their earlier values.
                    try
                    {
                        int OutputValue = Validator.ParseInt(Num);
                        if (OutputValue > 0)
                        {
                            TenorSuffix = TenorSuffixUpperCase;
                            Number = OutputValue;
                        }
                    }
                    catch
                    { }
                }
            }
        }

        /// <summary>
        /// Maps known server validation codes to display text, looked up by key, and to the leg
        /// whose tenor field the error belongs to. An empty or unknown code returns the default
        /// struct, with a null message and the enum's zero value as type.
        /// </summary>
        public static RFSErrorDetails GetErrorMessage(string ServerErrorCode)
        {
            RFSErrorDetails RFSErrorInfoObj = new RFSErrorDetails();

            if (String.IsNullOrEmpty(ServerErrorCode))
            {
                return RFSErrorInfoObj;
            }

            String ServerErrorCodeKey = ServerErrorCode;

            // Matching is exact and case-sensitive against the full code string.
            switch (ServerErrorCodeKey)
            {
                case "Request.Validation.Trade.ValueDate.NotBusinessDate":
                    RFSErrorInfoObj.ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("INVALID_NEAR_LEG_BUSINESS_DATE");
                    RFSErrorInfoObj.ErrorType = RFSErrorTypes.NearLegTenor;
                    break;
                case "Request.Validation.Trade.FarLeg.ValueDate.NotBusinessDate":
                    RFSErrorInfoObj.ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("INVALID_FAR_LEG_BUSINESS_DATE");
                    RFSErrorInfoObj.ErrorType = RFSErrorTypes.FarLegTenor;
                    break;
                case "Request.Validation.Trade.ValueDate.BeforeTradeDate":
                    RFSErrorInfoObj.ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("NEAR_LEG_BEFORE_TRADE_DATE");
                    RFSErrorInfoObj.ErrorType = RFSErrorTypes.NearLegTenor;
                    break;
                case "Request.Validation.Trade.FarLeg.ValueDate.BeforeTradeDate":
                    RFSErrorInfoObj.ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("FAR_LEG_BEFORE_TRADE_DATE");
                    RFSErrorInfoObj.ErrorType = RFSErrorTypes.FarLegTenor;
                    break;
                case "Request.Validation.Trade.ValueDate.LaterThanMaxTenor":
                    RFSErrorInfoObj.ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("NEAR_LEG_VALUE_DATE_EXCEEDS_MAX_TENOR");
                    RFSErrorInfoObj.ErrorType = RFSErrorTypes.NearLegTenor;
                    break;
                case "Request.Validation.Trade.FarLeg.ValueDate.LaterThanMaxTenor":
                    RFSErrorInfoObj.ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("FAR_LEG_VALUE_DATE_EXCEEDS_MAX_TENOR");
                    RFSErrorInfoObj.ErrorType = RFSErrorTypes.FarLegTenor;
                    break;
                // A mismatch between near and far value dates is attributed to the near leg.
                case "Request.Validation.Trade.ValueDate.Mismatch":
                    RFSErrorInfoObj.ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("INVALID_NEAR_LEG_FAR_LEG_VALUE_DATES");
                    RFSErrorInfoObj.ErrorType = RFSErrorTypes.NearLegTenor;
                    break;
                case "Request.Validation.Tenor/ValueDate.Missing":
                    RFSErrorInfoObj.ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("NEAR_LEG_TENOR_VALUE_MISSING");
                    RFSErrorInfoObj.ErrorType = RFSErrorTypes.NearLegTenor;
                    break;
                case "Request.Validation.FarLeg.Tenor/ValueDate.Missing":
                    RFSErrorInfoObj.ErrorMessage = MessageDisplayUtils.Instance.GetDisplayText("FAR_LEG_TENOR_VALUE_MISSING");
                    RFSErrorInfoObj.ErrorType = RFSErrorTypes.FarLegTenor;
                    break;
            }
            return RFSErrorInfoObj;
        }

        /// <summary>
        /// Item1 keeps the given order but drops providers that are not enabled, and drops
        /// duplicates. Item2 lists enabled providers absent from the given order, in enabled-list
        /// order. For sorted [B, X, A] and enabled [A, B, C], Item1 is [B, A] and Item2 is [C].
        /// Both are deferred LINQ queries, evaluated when enumerated.
        /// </summary>
        public static Tuple<IEnumerable<string>, IEnumerable<string>> GetSyncronizedRFSSortedProviders(IEnumerable<string> SortedProviders)
        {
            Options AppOptions = AppData.OptionsObj as Options;
            List<String> EnabledProviders = AppOptions.FXIOptionsObj.GetRFSEnabledProvidersList();

            var IntersetProviders = SortedProviders.Intersect(EnabledProviders);
            var ExceptProviders = EnabledProviders.Except(SortedProviders);

            return new Tuple<IEnumerable<string>, IEnumerable<string>>(IntersetProviders, ExceptProviders);
        }

        /// <summary>
        /// Filters the selection down to enabled providers, keeping the selection's order and
        /// removing duplicates; the query runs when enumerated.
        /// </summary>
        public static IEnumerable<string> GetSyncronizedRFSSelectedProviders(IEnumerable<string> SelectedProviders)
        {
            Options AppOptions = AppData.OptionsObj as Options;
            List<String> EnabledProviders = AppOptions.FXIOptionsObj.GetRFSEnabledProvidersList();

            var SyncronizedProviders = SelectedProviders.Intersect(EnabledProviders);
            return SyncronizedProviders;
        }
        #endregion

        /// <summary>
        /// Only the exact upper-case SPOT is shortened to SP; any other value, including null, is
        /// returned unchanged.
        /// </summary>
        public static string GetDisplayTenor(string DisplayTenor)
        {
            if (DisplayTenor == "SPOT")
                return "SP";

            return DisplayTenor;
        }

        /// <summary>
        /// A new list is built on each call, so changes a caller makes don't carry over to later
        /// calls.
        /// </summary>
        public static List<String> GetMifidTakerCapacityList()
        {
            return new List<string> { "DEAL", "MTCH", "AOTC" };
        }

        /// <summary>
        /// Refills the combo box with the configured legal entities. It selects SelectedLegalEntity
        /// if the box contains it and the first entry otherwise; a null control is ignored.
        /// </summary>
        public static void LoadAccountDropdown(FXIComboBox comboAccountsControl, string SelectedLegalEntity)
        {
            if (comboAccountsControl == null)
            {
                return;
            }
            // Clearing first keeps repeated loads from duplicating entries.
            comboAccountsControl.Items.Clear();
            Options AppOptions = AppData.OptionsObj as Options;

            foreach (string AccountStr in AppOptions.ICCOptionsObj.LegalEntities)
            {
                comboAccountsControl.Items.Add(AccountStr);
            }

            if (String.IsNullOrEmpty(SelectedLegalEntity) || !comboAccountsControl.Items.Contains(SelectedLegalEntity))
            {
                SelectedLegalEntity = comboAccountsControl.Items[0] as String;
                comboAccountsControl.SelectedItem = SelectedLegalEntity;
            }
            else
            {
                comboAccountsControl.SelectedItem = SelectedLegalEntity;
            }
        }

        /// <summary>
        /// Provider configuration is blocked only for broker customers whose options list exactly
        /// one RFS-enabled provider. Missing options, a null list or any other count leave it
        /// allowed.
        /// </summary>
        public static bool IsProviderConfigurationAllowed()
        {
            bool IsProviderConfigurationAllowed = true;
            if (AppData.IsBrokerCustomer)
            {
                Options appOptionsObj = AppData.OptionsObj as Options;
                if (appOptionsObj != null)
                {
                    List<string> enabledProviders = appOptionsObj.FXIOptionsObj.GetRFSEnabledProvidersList();
                    if (enabledProviders != null && enabledProviders.Count == 1)
                    {
                        IsProviderConfigurationAllowed = false;
                    }
                }
            }
            return IsProviderConfigurationAllowed;
        }

        /// <summary>
        /// Surrounding whitespace is ignored, so " 42 " passes while "-5" and "4.2" fail. There is
        /// no range check, so digit strings too long for an int still pass.
        /// </summary>
        public static bool IsValidInteger(string ValidateText)
        {
            if(String.IsNullOrEmpty(ValidateText))
            {
                return false;
            }
            // Checks that the trimmed text consists of digits only, so "12ab" fails.
            if (Regex.IsMatch(ValidateText.Trim(), @"^[0-9]+$"))
                return true;
            else
                return false;
        }
    }
}
