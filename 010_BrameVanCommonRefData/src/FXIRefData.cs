/*
 * Gathers reference data: organizations, a main and an RFS currency-pair collection, currencies,
 * quote conventions, tenors and RiskNet data. The constructor creates each one empty, and each can
 * be replaced through its property. The lookup methods delegate to these collections, log any
 * errors, and fall back to defaults: a newly built FXRateBasis for an unknown quote convention,
 * precision 2 and rounding type 6 for an unknown currency, and the RFS pairs when the main pairs
 * lack a name.
 */
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using System;
using System.Collections.Generic;


namespace BrameVan.Common.RefData
{
    public class FXIRefData
    {
        private List<Organization> organizationList;
        private CcyPairList ccyPairList;
        private CcyPairList rfsCcyPairList;
        private CcyList ccyList;
        private FXRateBasisList fxRateBasisList;
        private List<string> tenorList;
        private RiskNetReferenceData riskNetReferenceData;
        
        public FXIRefData()
        {
            organizationList = new List<Organization>();
            ccyPairList = new CcyPairList();
            rfsCcyPairList = new CcyPairList();
            ccyList = new CcyList();
            fxRateBasisList = new FXRateBasisList();
            tenorList = new List<string>();
            riskNetReferenceData = new RiskNetReferenceData();
        }

        /// <summary>
        /// The method is static and touches no FXIRefData instance. Its result is whatever
        /// Loader.Load returns.
        /// </summary>
        public static Boolean Load(Boolean FromCache)
        {
            return Loader.Load(FromCache);
        }

        public List<Organization> Organizations
        {
            get { return organizationList; }
            set { organizationList = value; }
        }

        public CcyPairList CurrencyPairs
        {
            get { return ccyPairList; }
            set { ccyPairList = value; }
        }

        public CcyPairList RFSCurrencyPairs
        {
            get { return rfsCcyPairList; }
            set { rfsCcyPairList = value; }
        }

        /// <summary>
        /// Only this getter replaces a null field with an empty CcyList. The other properties
        /// return null if null was assigned.
        /// </summary>
        public CcyList Currencies
        {
            get
            {
                if (ccyList == null)
                {
                    ccyList = new CcyList();
                }
                return ccyList;
            }
            set { ccyList = value; }
        }

        public FXRateBasisList QuoteConventions
        {
            get { return fxRateBasisList; }
            set { fxRateBasisList = value; }
        }

        public List<String> TenorList
        {
            get { return tenorList; }
            set { tenorList = value; }
        }

        public RiskNetReferenceData RiskNetRefData
        {
            get { return riskNetReferenceData; }
            set { riskNetReferenceData = value; }
        }

        public FXRateBasis GetQuoteConvention(string CcyPairName)
        {
            FXRateBasis fxRateBasis = null;
            try
            {
                fxRateBasis = fxRateBasisList.GetFXRateBasis(CcyPairName);
            }
            catch (Exception)
            {
            }
            // FXRateBasisList.GetFXRateBasis already builds a fallback when it misses. This branch
            // covers the case where that call throws, for example on a null list or a null name,
            // and the exception is swallowed without logging.
            if (fxRateBasis == null)
            {
                fxRateBasis = new FXRateBasis(CcyPairName);
                MessageLogger.Instance.LogMessage("Created quote convention for currency pair " + CcyPairName + "...");
            }
            return fxRateBasis;
        }

        public Currency GetCurrency(string CcyName)
        {
            Currency ccy = null;
            try
            {
                // This uses the field directly, not the Currencies getter, so a null ccyList is
                // caught and logged and yields null instead of being recreated.
                ccy = ccyList.GetCurrency(CcyName);

            }
            catch (Exception exception1)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIRefData.GetCurrency: " + exception1.Message + "\r\n" + exception1.StackTrace);
            }
            return ccy;
        }

        public int GetCurrencyPrecision(string CcyName)
        {
            // Precision 2 is returned when the currency is unknown or the lookup throws.
            int precision = 2;
            try
            {
                Currency ccy = Currencies.GetCurrency(CcyName);
                if (ccy != null)
                {
                    precision = ccy.Precision;
                }
                else
                {
                    MessageLogger.Instance.LogMessage("Currency Precision not found for " + CcyName);
                }
            }
            catch (Exception exception1)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIRefData.GetCurrencyPrecision: " + exception1.Message + "\r\n" + exception1.StackTrace);
            }
            return precision;
        }

        public int GetCurrencyRoundingType(string CcyName)
        {
            // Rounding type 6 is returned when the currency is unknown or the lookup throws.
            int roundingType = 6;
            try
            {
                Currency ccy = Currencies.GetCurrency(CcyName);
                if (ccy != null)
                {
                    roundingType = ccy.RoundingType;
                }
                else
                {
                    MessageLogger.Instance.LogMessage("Currency Rounding Type not found for " + CcyName);
                }
            }
            catch (Exception exception1)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIRefData.GetCurrencyRoundingType: " + exception1.Message + "\r\n" + exception1.StackTrace);
            }
            return roundingType;
        }

        public CurrencyPair GetCurrencyPair(string CcyPairName)
        {
            CurrencyPair ccyPair = null;
            try
            {
                // The main pairs are searched first, so a name present in both collections
                // resolves to the main entry, and the RFS entry is used only when the main search
                // returns null.
                ccyPair = ccyPairList.GetCurrencyPair(CcyPairName);
                if (ccyPair == null)
                {
                    ccyPair = rfsCcyPairList.GetCurrencyPair(CcyPairName);
                }
            }
            catch (Exception exception1)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIRefData.GetCurrencyPair: " + exception1.Message + "\r\n" + exception1.StackTrace);
            }
            return ccyPair;
        }
    }
}
