using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Finance;
using BrameVan.Portable.Utils;

namespace BrameVan.Common.RefData
{
    /// <summary>
    /// Class controls for Option values with both PanelOptions
    /// </summary>
    public class FXICcyPairOptions
    {
        #region Private accessors
        /// <summary>
        /// Holds the currency pair name
        /// </summary>
        private string ccyPairName;

        /// <summary>
        /// Holds the dealt currency
        /// </summary>
        private string dealtCurrency;

        /// <summary>
        /// Holds the value of the PricePanelOptions
        /// </summary>
        private PricePanelOptions pricePanelOptions;

        /// <summary>
        /// Holds the value of the OrderPanelOptions
        /// </summary>
        private OrderPanelOptions orderPanelOptions;

        /// <summary>
        /// Specify the FXITenorOptions has been modified
        /// </summary>
        private bool bIsModified;

        /// <summary>
        /// Specifies a list holding ALL FXITenorOptions specific to each tenor.
        /// </summary>
        private List<FXITenorOptions> fxiTenorOptionsList;
        #endregion

        #region Constructor
        /// <summary>
        /// Leaves dealtCurrency null so the DealtCurrency getter works it out from the pair name on
        /// first read. The panel options and tenor list start non-null, so a fresh instance can be
        /// read without null checks.
        /// </summary>
        public FXICcyPairOptions()
        {
            ccyPairName = "";
            pricePanelOptions = new PricePanelOptions();
            orderPanelOptions = new OrderPanelOptions();
            fxiTenorOptionsList = new List<FXITenorOptions>();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// To create deepcopy of an CcyOptions object
        /// </summary>
        /// <param name="ccyPairOptionsObj">FXICcyPairOptions object to be deep copied</param>
        /// <returns>deep copy of FXICcyPairOptions object</returns>
        public static FXICcyPairOptions CreateDeepCopy(FXICcyPairOptions ccyPairOptionsObj)
        {
            // Stays null on null input and also when the copy throws part-way, because the catch
            // only logs. Callers must expect null back from a non-null source.
            FXICcyPairOptions ccyPairOption = null;
            if (ccyPairOptionsObj == null)
            {
                return ccyPairOption;
            }

            try
            {
                ccyPairOption = new FXICcyPairOptions();

                // The getter fills in DealtCurrency when it is empty, so the copy ends up holding
                // a currency that was stored explicitly even if the source never set one.
                ccyPairOption.CcyPairName = ccyPairOptionsObj.CcyPairName;
                ccyPairOption.DealtCurrency = ccyPairOptionsObj.DealtCurrency;
                // Carries the modified flag across, so a copy of changed settings still reports
                // itself as changed.
                ccyPairOption.IsModified = ccyPairOptionsObj.IsModified;

                // Create Deep copy of PricePanelOption
                PricePanelOptions pricePanelOption = new PricePanelOptions();
                // Copy Available Pricing provider list
                for (int index = 0; index < ccyPairOptionsObj.PricePanelOptionsObj.AvailableProviderList.Count; index++)
                {
                    Organization provider = ccyPairOptionsObj.PricePanelOptionsObj.AvailableProviderList[index];
                    // Providers are added through AddProvider with a request type instead of being
                    // assigned as lists. The same method fills both the streaming and the RFS
                    // lists, and the request type picks which one.
                    pricePanelOption.AddProvider(provider, SubscriptionRequestTypes.StreamingPrices);
                }

                // Copy Selected Pricing provider list
                for (int index = 0; index < ccyPairOptionsObj.PricePanelOptionsObj.SelectedProviderList.Count; index++)
                {
                    Organization provider = ccyPairOptionsObj.PricePanelOptionsObj.SelectedProviderList[index];
                    pricePanelOption.AddSelectedProvider(provider, SubscriptionRequestTypes.StreamingPrices);
                }


                // Copy Available RFS Pricing provider list
                for (int index = 0; index < ccyPairOptionsObj.PricePanelOptionsObj.RFSAvailableProviderList.Count; index++)
                {
                    Organization provider = ccyPairOptionsObj.PricePanelOptionsObj.RFSAvailableProviderList[index];
                    pricePanelOption.AddProvider(provider, SubscriptionRequestTypes.PricedRFS);
                }

                // Copy Selected RFS Pricing provider list
                for (int index = 0; index < ccyPairOptionsObj.PricePanelOptionsObj.RFSSelectedProviderList.Count; index++)
                {
                    Organization provider = ccyPairOptionsObj.PricePanelOptionsObj.RFSSelectedProviderList[index];
                    pricePanelOption.AddSelectedProvider(provider, SubscriptionRequestTypes.PricedRFS);
                }

                // Copy TenorOptionsList List.
                for (int index = 0; index < ccyPairOptionsObj.fxiTenorOptionsList.Count; index++)
                {
                    FXITenorOptions fxiTenorObj = ccyPairOptionsObj.fxiTenorOptionsList[index];
                    // Each tenor entry is copied, so changing a tenor size on the copy leaves the
                    // source as it was.
                    ccyPairOption.fxiTenorOptionsList.Add(fxiTenorObj.Clone());
                }

                pricePanelOption.DefaultSize = ccyPairOptionsObj.PricePanelOptionsObj.DefaultSize;
                pricePanelOption.DisplayMaxSize = ccyPairOptionsObj.PricePanelOptionsObj.DisplayMaxSize;
                pricePanelOption.DisplayMinSize = ccyPairOptionsObj.PricePanelOptionsObj.DisplayMinSize;
                pricePanelOption.NoEntriesInBook = ccyPairOptionsObj.PricePanelOptionsObj.NoEntriesInBook;
                // Reference-typed values such as sizes and tenor collections are assigned, not
                // cloned, so these may stay shared with the source.
                pricePanelOption.BuySellSizes = ccyPairOptionsObj.PricePanelOptionsObj.BuySellSizes;
                pricePanelOption.PriceTiersSizes = ccyPairOptionsObj.PricePanelOptionsObj.PriceTiersSizes;
                pricePanelOption.LastDealtBidSize = ccyPairOptionsObj.PricePanelOptionsObj.LastDealtBidSize;
                pricePanelOption.LastDealtOfferSize = ccyPairOptionsObj.PricePanelOptionsObj.LastDealtOfferSize;
                pricePanelOption.OutrightTenors = ccyPairOptionsObj.PricePanelOptionsObj.OutrightTenors;
                pricePanelOption.SwapTenors = ccyPairOptionsObj.PricePanelOptionsObj.SwapTenors;
                pricePanelOption.MarketRange = ccyPairOptionsObj.pricePanelOptions.MarketRange;
                pricePanelOption.FillAtMarketRange = ccyPairOptionsObj.pricePanelOptions.FillAtMarketRange;
                pricePanelOption.PositionRollTenor = ccyPairOptionsObj.pricePanelOptions.PositionRollTenor;
                pricePanelOption.QuickOrderPipTick = ccyPairOptionsObj.pricePanelOptions.QuickOrderPipTick;
                pricePanelOption.SalesDealerSpreadTick = ccyPairOptionsObj.pricePanelOptions.SalesDealerSpreadTick;
                pricePanelOption.NoEntriesInBulletinBoard = ccyPairOptionsObj.pricePanelOptions.NoEntriesInBulletinBoard;
                pricePanelOption.AdjustMktRangeForTermCcyTrading = ccyPairOptionsObj.pricePanelOptions.AdjustMktRangeForTermCcyTrading;

                for (int index = 0; index < ccyPairOptionsObj.pricePanelOptions.FXIExecutionRangeList.Count; index++)
                {
                    FXIExecutionRangeOptions executionRangeOptions = ccyPairOptionsObj.pricePanelOptions.FXIExecutionRangeList[index];
                    // Execution range entries are shared with the source, not copied.
                    pricePanelOption.FXIExecutionRangeList.Add(executionRangeOptions);
                }
                // The copied panel options are attached only after every field is set. If an
                // exception is thrown before this point, the result is discarded anyway because
                // null is returned.
                ccyPairOption.PricePanelOptionsObj = pricePanelOption;

                // Create Deep copy of OrderPanelOption
                OrderPanelOptions orderPanelOption = new OrderPanelOptions();
                orderPanelOption.DefaultSize = ccyPairOptionsObj.OrderPanelOptionsObj.DefaultSize;
                orderPanelOption.MaximumOrderSize = ccyPairOptionsObj.OrderPanelOptionsObj.MaximumOrderSize;
                orderPanelOption.DefaultShowSize = ccyPairOptionsObj.OrderPanelOptionsObj.DefaultShowSize;
                ccyPairOption.OrderPanelOptionsObj = orderPanelOption;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage("Exception at FXICcyPairOptions.CreateDeepCopy: " + ex.Message + "\r\n" + ex.StackTrace);
            }

            return ccyPairOption;
        }

        /// <summary>
        /// Load the FXITenorOptions of the specified tenor. 
        /// 1. If exists, returns the FXITenorOptions object in the FXITenorOptionsList.
        /// 2. If none, returns a new FXITenorOptions object.
        /// </summary>
        /// <param name="TenorName">Tenor Period</param>
        /// <returns>FXITenorOptions of the requested tenor</returns>
        public FXITenorOptions GetFXITenorOptions(string TenorName)
        {
            // A null or empty tenor gets a detached blank instance that is never added to the
            // list. Changes made to it are not kept.
            FXITenorOptions LastTradedCounterpartyPanelOptionsTemp = new FXITenorOptions();
            if (TenorName == null || TenorName == string.Empty)
            {
                return LastTradedCounterpartyPanelOptionsTemp;
            }

            bool TenorFound = false;
            try
            {
                // First loop through the List to locate the FXITenorOptions belonging to the specified tenor.
                if (fxiTenorOptionsList != null && fxiTenorOptionsList.Count > 0)
                {
                    foreach (FXITenorOptions fxiTenorOptions in fxiTenorOptionsList)
                    {
                        // Matching is exact and case-sensitive, and the first match wins if a
                        // tenor appears twice.
                        if (fxiTenorOptions != null && fxiTenorOptions.TenorName == TenorName)
                        {
                            LastTradedCounterpartyPanelOptionsTemp = fxiTenorOptions;
                            TenorFound = true;
                            break;
                        }
                    }
                }

                // if not found, Create a FXITenorOptions for the specified tenor
                if (!TenorFound)
                {
                    // The list can be null after XML deserialisation or through the setter, so it
                    // is recreated here before the add.
                    if (fxiTenorOptionsList == null)
                    {
                        fxiTenorOptionsList = new List<FXITenorOptions>();
                    }

                    // A new tenor is seeded from the current pair-level sizes, so it inherits
                    // whatever the panels hold at this moment. It is then stored, so later calls
                    // return the same instance.
                    LastTradedCounterpartyPanelOptionsTemp = new FXITenorOptions(TenorName, this);
                    fxiTenorOptionsList.Add(LastTradedCounterpartyPanelOptionsTemp);
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogMessage("Exception at FXICcyPairOptions.GetFXITenorOptions: " + ex.Message + "\r\n" + ex.StackTrace);
            }

            return LastTradedCounterpartyPanelOptionsTemp;
        }

        /// <summary>
        /// Gets the Min. FillSize, based on the MetalsCurrencyPairsList
        /// </summary>
        /// <returns>MetalsDefaultMinSize or DisplayMinSize based on the Currency</returns>
        public Amount GetMinFillSize()
        {
            // if metals and 1k size then return 1(new defaut that change only when its metals and 1k)
            if (AppData.IsMetalCurrencyPair(ccyPairName) && pricePanelOptions.DisplayMinSize.AbbreviatedAmount == "1K")
            {
                return PricePanelOptions.MetalsDefaultMinSize;
            }
            else
            {
                // default behavior.
                return pricePanelOptions.DisplayMinSize;
            }
        }

        /// <summary>
        /// Compares the price panel, order panel and execution range options.
        /// If requested and default execution range options exist for the
        /// given currency pair, these defaults are compared instead of the
        /// execution range options of the current object.
        /// </summary>
        /// <param name="FXICcyPairOptionsObj">FXICcyPairOptions to compare</param>
        /// <param name="CompareExecutionRangeWithDefault">True to compare the execution range against the defaults</param>
        /// <returns>true, if the properties are equal. Else false.</returns>
        public bool IsEqual(FXICcyPairOptions FXICcyPairOptionsObj, bool CompareExecutionRangeWithDefault)
        {
            // Throws NullReferenceException when the argument or either panel object is null;
            // there is no guard.
            if (!PricePanelOptionsObj.IsEqual(FXICcyPairOptionsObj.PricePanelOptionsObj))
            {
                return false;
            }

            if (!OrderPanelOptionsObj.IsEqual(FXICcyPairOptionsObj.OrderPanelOptionsObj))
            {
                return false;
            }

            List<FXIExecutionRangeOptions> ExecutionRangeOptionsList =
                PricePanelOptionsObj.FXIExecutionRangeList;

            if (CompareExecutionRangeWithDefault)
            {
                // The defaults are looked up by the other object's pair name. They replace this
                // object's ranges only when the lookup returns a non-empty list, and otherwise
                // this object's own list is used.
                List<FXIExecutionRangeOptions> defaultExecutionRange =
                    DefaultFXIExecutionRangeHelper.GetExecutionRangeOptionsList(FXICcyPairOptionsObj.ccyPairName);

                if (defaultExecutionRange != null && defaultExecutionRange.Count > 0)
                {
                    ExecutionRangeOptionsList = defaultExecutionRange;
                }
            }

            // The other object's own ranges are always the right-hand side, even when the defaults
            // are compared.
            if (!IsExecutionRangesEqual(
                ExecutionRangeOptionsList,
                FXICcyPairOptionsObj.PricePanelOptionsObj.FXIExecutionRangeList))
            {
                return false;
            }

            return true;
        }



        /// <summary>
        /// Checks whether both execution range options lists
        /// hold the same entries.
        /// </summary>
        /// <param name="SourceList">Execution Range Options List</param>
        /// <param name="TargetList">Execution Range Options List</param>
        /// <returns>True/False</returns>
        private bool IsExecutionRangesEqual(List<FXIExecutionRangeOptions> SourceList, List<FXIExecutionRangeOptions> TargetList)
        {
            // Two null lists count as not equal.
            if (SourceList == null || TargetList == null)
            {
                return false;
            }

            // Equal counts plus the lookup below make this a membership check in one direction
            // only. For example, source {A, A} against target {A, B} passes, because B is never
            // looked for.
            if (SourceList.Count != TargetList.Count)
            {
                return false;
            }

            for (int index = 0; index < SourceList.Count; index++)
            {
                // Null source entries are skipped, so a null can pair with any unmatched target
                // entry without failing.
                if (SourceList[index] != null)
                {
                    bool IsFound = false;
                    for (int loop = 0; loop < TargetList.Count; loop++)
                    {
                        FXIExecutionRangeOptions ExecutionRangeOptions = TargetList[loop];
                        // Order does not matter. Sizes are compared by AbsoluteAmount, and the
                        // other fields by ==, which may be reference equality depending on their
                        // types.
                        if (ExecutionRangeOptions != null &&
                            ExecutionRangeOptions.DealtSize.AbsoluteAmount
                                == SourceList[index].DealtSize.AbsoluteAmount &&
                            ExecutionRangeOptions.MarketRange == SourceList[index].MarketRange &&
                            ExecutionRangeOptions.UseMarketRange == SourceList[index].UseMarketRange &&
                            ExecutionRangeOptions.FillAtMarketRange == SourceList[index].FillAtMarketRange &&
                            ExecutionRangeOptions.Expiry == SourceList[index].Expiry)
                        {
                            IsFound = true;
                            break;
                        }
                    }

                    if (!IsFound)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
        #endregion

        #region Public Accessors
        /// <summary>
        /// Gets or sets the CurrencyPairName
        /// </summary>
        public string CcyPairName
        {
            get { return ccyPairName; }
            set { ccyPairName = value; }
        }

        /// <summary>
        /// Gets or sets the DealtCurrency
        /// </summary>
        public string DealtCurrency
        {
            get
            {
                if (dealtCurrency == null || dealtCurrency == "")
                {
                    // Derives the base currency from the pair name and caches it in the field, so
                    // later changes to CcyPairName do not change an already cached value.
                    CurrencyPair kCurrencyPair = new CurrencyPair(ccyPairName); ;
                    dealtCurrency = kCurrencyPair.BaseCurrency;
                }

                return dealtCurrency;
            }
            set { dealtCurrency = value; }
        }

        /// <summary>
        /// Gets or sets the value of PricePanelOptions
        /// </summary>
        public PricePanelOptions PricePanelOptionsObj
        {
            get { return pricePanelOptions; }
            set { pricePanelOptions = value; }
        }

        /// <summary>
        /// Gets or sets the value of OrderPanelOptions
        /// </summary>
        public OrderPanelOptions OrderPanelOptionsObj
        {
            get { return orderPanelOptions; }
            set { orderPanelOptions = value; }
        }

        /// <summary>
        /// To check for the modification in each CcyPair
        /// </summary>
        public bool IsModified
        {
            get { return bIsModified; }
            set { bIsModified = value; }
        }


        /// <summary>
        /// Get or Set the TenorOptionsList object.
        /// </summary>
        [XmlArray(ElementName = "TenorOptionsList"),
        XmlArrayItem(ElementName = "FXITenorOptions")]
        public List<FXITenorOptions> FXITenorOptionsList
        {
            get { return fxiTenorOptionsList; }
            set { fxiTenorOptionsList = value; }
        }


        #endregion
    }
}
