/*
 * Keeps quote conventions both as an array and as a dictionary keyed by each entry's
 * CcyPairString. The constructor and SetFXRateBasisList refresh the dictionary through
 * UpdateCache, but the FXRateBasises setter replaces only the array. Lookups by name use the
 * dictionary and build a default FXRateBasis on a miss. Lookups by two currencies scan the array
 * and accept either order.
 */
using BrameVan.Portable.Finance;
using BrameVan.Portable.Utils;
using System;
using System.Collections.Generic;

namespace BrameVan.Common.RefData
{
    public class FXRateBasisList
    {
        private FXRateBasis[] fxRateBasises;
        private Dictionary<String, FXRateBasis> fxRateBasisTable;

        public FXRateBasisList()
        {
            fxRateBasisTable = new Dictionary<String, FXRateBasis>();
        }

        public FXRateBasisList(FXRateBasis[] FXRateBasisesObj)
        {
            fxRateBasisTable = new Dictionary<String, FXRateBasis>();
            fxRateBasises = FXRateBasisesObj;
            UpdateCache();
        }

        public void SetFXRateBasisList(FXRateBasis[] FXRateBasisesObj)
        {
            fxRateBasises = FXRateBasisesObj;
            UpdateCache();
        }

        public FXRateBasis[] GetFXRateBasisList()
        {
            return fxRateBasises;
        }

        public void UpdateFXRateBasisList(Dictionary<String, FXRateBasis> FXRateBasisesCollection)
        {
            // Update FXRateBasis which are not found in the collection. 
            // Existing FXRateBasis will not get updated.
            foreach (string key in FXRateBasisesCollection.Keys)
            {
                if (!fxRateBasisTable.ContainsKey(key))
                {
                    fxRateBasisTable[key] = FXRateBasisesCollection[key];
                }
            }
        }

        public FXRateBasis GetFXRateBasis(String CcyPairName)
        {
            FXRateBasis fxRateBasis;
            // TryGetValue leaves null on a miss, and a null name throws ArgumentNullException.
            fxRateBasisTable.TryGetValue(CcyPairName, out fxRateBasis);

            if (fxRateBasis == null)
            {
                // The fallback is not stored in the table, so every miss for the same name builds
                // and logs a new object.
                fxRateBasis = new FXRateBasis(CcyPairName);
                MessageLogger.Instance.LogMessage("Created quote convention for currency pair " + CcyPairName + "...");
            }
            return fxRateBasis;
        }

        public FXRateBasis GetFXRateBasis(String Ccy1, String Ccy2)
        {
            FXRateBasis fxRateBasis = null;

            // If the array was never set, the loop throws, the error is logged, and null is
            // returned.
            try
            {
                // With no match the loop ends holding null. Base and variable
                // currencies are matched in either order.
                for (int i = 0; i < fxRateBasises.GetLength(0); i++)
                {
                    fxRateBasis = fxRateBasises[i];
                    // Example: an entry with base EUR and variable USD is returned for both
                    // ("EUR", "USD") and ("USD", "EUR").
                    if ((fxRateBasis.BaseCurrency == Ccy1 && fxRateBasis.VariableCurrency == Ccy2)
                            || (fxRateBasis.BaseCurrency == Ccy2 && fxRateBasis.VariableCurrency == Ccy1))
                    {
                        break;
                    }
                    fxRateBasis = null;
                }
            }
            catch (Exception exception1)
            {
                MessageLogger.Instance.LogMessage("Exception at FXIRateBasisList.GetFXRateBasis_2: " + exception1.Message + "\r\n" + exception1.StackTrace);
            }
            return fxRateBasis;
        }

        private void UpdateCache()
        {
            if (fxRateBasisTable == null)
            {
                fxRateBasisTable = new Dictionary<String, FXRateBasis>();
            }

            // Entries are only added or overwritten, never removed. Keys left from an earlier
            // array or added by UpdateFXRateBasisList remain, and a duplicate CcyPairString keeps
            // the later array element.
            for (int iFxRateBasis = 0; iFxRateBasis < fxRateBasises.Length; iFxRateBasis++)
            {
                FXRateBasis fxRateBasis = fxRateBasises[iFxRateBasis];
                fxRateBasisTable[fxRateBasis.CcyPairString] = fxRateBasis;
            }
        }

        public FXRateBasis[] FXRateBasises
        {
            get { return fxRateBasises; }
            set { fxRateBasises = value; }
        }
    }
}
