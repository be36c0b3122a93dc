/*
 * Keeps an editable working set of per-currency-pair trading options on top of an FXIOptions
 * object and writes that set back on demand. Initialize deep-copies the shared common options and
 * each stored non-metal pair into working state. GetFXICcyPairOptions then returns or creates one
 * working copy per pair, and CopyCommonTradingSettingsToAllCcyPairs pushes the common values onto
 * every listed pair through it. PersistChanges writes the working set back into FXIOptions, and
 * ReleaseResources drops every reference. Initialize must run before the other methods, because
 * they read the common copy it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;

namespace BrameVan.Common.RefData
{
    public class CcyPairOptionsHelper
    {
        /// <summary>
        /// The live options object; this helper writes to it only in PersistChanges.
        /// </summary>
        FXIOptions fxiOptions;

        /// <summary>
        /// Working copies handed to callers; GetFXICcyPairOptions returns an existing entry by name
        /// before adding a new one, so repeated calls for a pair give the same object.
        /// </summary>
        List<FXICcyPairOptions> tempFXICcyPairOptionsList;
        /// <summary>
        /// Working copy of the common options; its IsModified flag marks that copy-to-all was
        /// requested and switches new lookups to clones of it.
        /// </summary>
        FXICcyPairOptions commonFXICcyPairOptions;
        /// <summary>
        /// Pair names from both the currency pair list and the RFS list, nulls dropped; a name in
        /// both lists appears twice.
        /// </summary>
        List<string> ccyPairList = new List<string>();
        /// <summary>
        /// Set by CopyCommonTradingSettingsToAllCcyPairs and cleared by Initialize; PersistChanges
        /// uses it to raise the persisted common-modified flag.
        /// </summary>
        bool copyToAllButtonInTradingSettingsClicked;

        public CcyPairOptionsHelper(FXIOptions FXIOptionsObj)
        {
            fxiOptions = FXIOptionsObj;
            tempFXICcyPairOptionsList = new List<FXICcyPairOptions>();

            foreach (string ccypair in FXIOptionsObj.CurrencyPairList)
            {
                if (ccypair != null)
                    ccyPairList.Add(ccypair);
            }

            foreach (string ccypair in FXIOptionsObj.RFSCurrencyPairList)
            {
                if (ccypair != null)
                    ccyPairList.Add(ccypair);
            }
        }

        public void Initialize()
        {
            tempFXICcyPairOptionsList.Clear();
            // Clearing IsModified on the fresh copy keeps lookups on the stored per-pair settings
            // until copy-to-all is requested.
            commonFXICcyPairOptions = FXICcyPairOptions.CreateDeepCopy(fxiOptions.CommonFXICcyPairOptions);
            commonFXICcyPairOptions.IsModified = false;

            foreach (FXICcyPairOptions fxiCcyPairOpts in fxiOptions.FXICcyPairOptionsList)
            {
                if (fxiOptions != null)
                {
                    // Metal pairs get no working copy here, so PersistChanges writes them back
                    // only if a later lookup adds them.
                    if (!AppData.IsMetalCurrencyPair(fxiCcyPairOpts.CcyPairName))
                    {
                        tempFXICcyPairOptionsList.Add(FXICcyPairOptions.CreateDeepCopy(fxiCcyPairOpts));
                    }
                }
            }

            copyToAllButtonInTradingSettingsClicked = false;
        }

        /// <summary>
        /// Lookup order: working list first, then a clone of the common options if copy-to-all is
        /// pending, then a clone of the stored entry, else a new entry cloned from the common
        /// options; every new object is added to the working list so PersistChanges writes it back.
        /// </summary>
        public FXICcyPairOptions GetFXICcyPairOptions(string CcyPair)
        {
            FXICcyPairOptions fxiCcyPairOptionsObj = tempFXICcyPairOptionsList.FirstOrDefault(fxiCcyPairOptions => fxiCcyPairOptions.CcyPairName == CcyPair);

            //find in temporary list - not persisted
            if (fxiCcyPairOptionsObj != null)
                return fxiCcyPairOptionsObj;

            // Once copy-to-all is requested, a non-metal pair not yet in the working list takes a
            // clone of the common options instead of its stored settings.
            if (commonFXICcyPairOptions.IsModified && !MetalsRepository.IsMetalPair(CcyPair))
            {
                fxiCcyPairOptionsObj = FXICcyPairOptions.CreateDeepCopy(commonFXICcyPairOptions);
                tempFXICcyPairOptionsList.Add(fxiCcyPairOptionsObj);
                fxiCcyPairOptionsObj.CcyPairName = CcyPair;
                return fxiCcyPairOptionsObj;
            }

            if (fxiCcyPairOptionsObj == null)
            {
                //find in already stored list - persisted
                for (int i = 0; i < fxiOptions.FXICcyPairOptionsList.Count; i++)
                {
                    FXICcyPairOptions fxiOptionsObj = fxiOptions.FXICcyPairOptionsList[i];
                    if (fxiOptionsObj != null && fxiOptionsObj.CcyPairName == CcyPair)
                    {
                        fxiCcyPairOptionsObj = FXICcyPairOptions.CreateDeepCopy(fxiOptionsObj);
                        tempFXICcyPairOptionsList.Add(fxiCcyPairOptionsObj);
                        return fxiCcyPairOptionsObj;
                    }
                }
            }

            //return as copy of global obj
            fxiCcyPairOptionsObj = FXICcyPairOptions.CreateDeepCopy(commonFXICcyPairOptions);
            // Default execution ranges from the embedded config replace the common ranges only
            // while the common options have never been persisted as modified; an empty or null
            // default list leaves the common ranges in place.
            if (!fxiOptions.IsCommonCcyPairOptionsModified)
            {
                List<FXIExecutionRangeOptions> executionRangeOptionsList = DefaultFXIExecutionRangeHelper.GetExecutionRangeOptionsList(CcyPair);
                if (executionRangeOptionsList != null && executionRangeOptionsList.Count != 0)
                {
                    fxiCcyPairOptionsObj.PricePanelOptionsObj.FXIExecutionRangeList = executionRangeOptionsList;
                }
            }
            tempFXICcyPairOptionsList.Add(fxiCcyPairOptionsObj);
            fxiCcyPairOptionsObj.CcyPairName = CcyPair;

            // A newly created entry deals in the pair's base currency by default.
            CurrencyPair ccyPair = new CurrencyPair(CcyPair);
            fxiCcyPairOptionsObj.DealtCurrency = ccyPair.BaseCurrency;

            return fxiCcyPairOptionsObj;
        }

        public FXICcyPairOptions GetCopyToAllFXICcyPairOptions()
        {
            commonFXICcyPairOptions.IsModified = true;
            return commonFXICcyPairOptions;
        }

        /// <summary>
        /// Each non-metal pair is fetched through GetFXICcyPairOptions, so it gains a working entry
        /// if it had none; its price and order panel sizes are then overwritten with the common
        /// values, and its execution ranges only when CopyExecutionRange is true.
        /// </summary>
        public void CopyCommonTradingSettingsToAllCcyPairs(bool CopyExecutionRange)
        {
            foreach (string ccypair in ccyPairList)
            {
                if (AppData.IsMetalCurrencyPair(ccypair))
                    continue;

                var fxiOptionsObj = GetFXICcyPairOptions(ccypair);
                if (fxiOptionsObj != null)
                {
                    //Update Price Panel Options
                    fxiOptionsObj.PricePanelOptionsObj.PriceTiersSizes =
                        commonFXICcyPairOptions.PricePanelOptionsObj.PriceTiersSizes;
                    
                    fxiOptionsObj.PricePanelOptionsObj.BuySellSizes = commonFXICcyPairOptions.PricePanelOptionsObj.BuySellSizes;    
                    
                    fxiOptionsObj.PricePanelOptionsObj.DefaultSize =
                        commonFXICcyPairOptions.PricePanelOptionsObj.DefaultSize;

                    fxiOptionsObj.PricePanelOptionsObj.NoEntriesInBook =
                        commonFXICcyPairOptions.PricePanelOptionsObj.NoEntriesInBook;

                    fxiOptionsObj.PricePanelOptionsObj.AdjustMktRangeForTermCcyTrading =
                        commonFXICcyPairOptions.PricePanelOptionsObj.AdjustMktRangeForTermCcyTrading;

                    //Update Order Panel Options
                    fxiOptionsObj.OrderPanelOptionsObj.MaximumOrderSize =
                        commonFXICcyPairOptions.OrderPanelOptionsObj.MaximumOrderSize;

                    fxiOptionsObj.OrderPanelOptionsObj.DefaultSize =
                        commonFXICcyPairOptions.OrderPanelOptionsObj.DefaultSize;

                    fxiOptionsObj.OrderPanelOptionsObj.DefaultShowSize =
                        commonFXICcyPairOptions.OrderPanelOptionsObj.DefaultShowSize;

                    if (CopyExecutionRange) 
                    {
                        // Clear then AddRange replaces the contents of the pair's existing range
                        // list rather than swapping in a new list object.
                        fxiOptionsObj.PricePanelOptionsObj.FXIExecutionRangeList.Clear();
                        fxiOptionsObj.PricePanelOptionsObj.FXIExecutionRangeList.AddRange(commonFXICcyPairOptions.PricePanelOptionsObj.FXIExecutionRangeList);
                    }

                }
            }

            copyToAllButtonInTradingSettingsClicked = true;
        }

        /// <summary>
        /// Synchronized locks on this instance, so concurrent PersistChanges calls on one helper
        /// run one at a time.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void PersistChanges()
        {
            // The finally block refreshes and logs the execution range cache even when persisting
            // fails partway.
            try
            {
                // The persisted common-modified flag is only raised here, never cleared.
                if (!fxiOptions.IsCommonCcyPairOptionsModified)
                {
                    fxiOptions.IsCommonCcyPairOptionsModified = copyToAllButtonInTradingSettingsClicked;
                }

                // When copy-to-all was requested, the working common copy is assigned as the
                // stored common options.
                if (commonFXICcyPairOptions.IsModified)
                {
                    DeleteNonMetalOptions(fxiOptions.FXICcyPairOptionsList);
                    fxiOptions.CommonFXICcyPairOptions = commonFXICcyPairOptions;
                }
                // Each working entry is passed to SetFXICcyPairOptions and then marked unmodified.
                foreach (FXICcyPairOptions fxiCcyPairOptionsObj in tempFXICcyPairOptionsList)
                {
                    fxiOptions.SetFXICcyPairOptions(fxiCcyPairOptionsObj);
                    fxiCcyPairOptionsObj.IsModified = false;
                }

                commonFXICcyPairOptions.IsModified = false;
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so the caller cannot tell whether every
                // entry was written.
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at CcyPairOptionsHelper.PersistChanges: ", ex);
            }
            finally
            {
                //update execution range options for rates available to trade
                fxiOptions.UpdateExecutionRangeCache();
                fxiOptions.LogExecutionRange();
            }
        }

        /// <summary>
        /// Clears both lists and nulls the options references; the other methods read these fields,
        /// so the helper cannot be used afterwards.
        /// </summary>
        public void ReleaseResources()
        {
            if (tempFXICcyPairOptionsList != null)
                tempFXICcyPairOptionsList.Clear();
            if (ccyPairList != null)
                ccyPairList.Clear();
            fxiOptions = null;
            commonFXICcyPairOptions = null;
        }

        /// <summary>
        /// Refreshes number formatting on the working entries and the common copy only; the stored
        /// options in FXIOptions are not touched here.
        /// </summary>
        public void HandleNumberFormatChange()
        {
            foreach (FXICcyPairOptions fxiCcyPairOptionsObj in tempFXICcyPairOptionsList)
            {
                if (fxiCcyPairOptionsObj != null)
                {
                    fxiCcyPairOptionsObj.PricePanelOptionsObj.HandleNumberFormatChange();
                    fxiCcyPairOptionsObj.OrderPanelOptionsObj.HandleNumberFormatChange();
                }
            }
            commonFXICcyPairOptions.PricePanelOptionsObj.HandleNumberFormatChange();
            commonFXICcyPairOptions.OrderPanelOptionsObj.HandleNumberFormatChange();
        }

        /// <summary>
        /// Collects entries of SourceList that are non-null, named and non-metal, then removes
        /// those same objects from the working list; a null SourceList does nothing.
        /// </summary>
        private void DeleteNonMetalOptions(List<FXICcyPairOptions> SourceList)
        {
            if (SourceList == null)
            {
                return;
            }

            List<FXICcyPairOptions> nonMetalCcyPairOptionsList = new List<FXICcyPairOptions>();
            foreach (FXICcyPairOptions fxiCcyPairOptionsObj in SourceList)
            {
                if (fxiCcyPairOptionsObj != null && !string.IsNullOrEmpty(fxiCcyPairOptionsObj.CcyPairName) &&
                    !MetalsRepository.IsMetalPair(fxiCcyPairOptionsObj.CcyPairName))
                {
                    nonMetalCcyPairOptionsList.Add(fxiCcyPairOptionsObj);
                }
            }

            if (nonMetalCcyPairOptionsList.Count > 0)
            {
                foreach (var nonMetalFxiCcyPairOptionsObj in nonMetalCcyPairOptionsList)
                {
                    tempFXICcyPairOptionsList.Remove(nonMetalFxiCcyPairOptionsObj);
                }
            }

        }
    }
}
