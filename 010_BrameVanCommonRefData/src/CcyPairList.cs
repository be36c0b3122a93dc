/*
 * Stores an array of currency pairs, finds one by name with a linear scan, and orders a list of
 * pair names through CurrencyPairComparer. SortCurrencyPairList resolves each name with
 * GetCurrencyPair, then sorts the resolved pairs by primary sort order, then secondary sort order,
 * then name, and returns their names. Errors are logged and swallowed, so callers get null or an
 * empty or partial list instead of an exception.
 */
using BrameVan.Portable.Finance;
using BrameVan.Portable.Utils;
using System;
using System.Collections.Generic;

namespace BrameVan.Common.RefData
{
    public class CcyPairList
    {
        private CurrencyPair[] currencyPairList;

        public CcyPairList()
        {
        }

        public void SetCurrencyPairList(CurrencyPair[] CurrencyPairList)
        {
            currencyPairList = CurrencyPairList;
        }

        public CurrencyPair[] GetCurrencyPairList()
        {
            return currencyPairList;
        }

        public CurrencyPair GetCurrencyPair(String CcyPairName)
        {
            CurrencyPair ccyPair = null;

            try
            {
                if (currencyPairList == null)
                {
                    return ccyPair;
                }

                Boolean ccyFound = false;
                // The scan stops at the first match, so if two pairs share a name the earlier one
                // wins.
                for (int i = 0; i < currencyPairList.GetLength(0); i++)
                {
                    ccyPair = currencyPairList[i];

                    // String == compares by value, case-sensitively, so "eurusd" does not match
                    // "EURUSD".
                    if (ccyPair.Name == CcyPairName)
                    {
                        ccyFound = true;
                        break;
                    }
                }

                // Without this reset, a failed search would return the last element the loop
                // looked at.
                if (!ccyFound)
                {
                    ccyPair = null;
                }
            }
            catch (Exception exception1)
            {
                MessageLogger.Instance.LogMessage("Exception at RefData.CcyPairList.GetCurrencyPair: " + exception1.Message + "\r\n" + exception1.StackTrace);
            }
            return ccyPair;
        }

        /// <summary>
        /// A null input list throws inside the try, and the method returns an empty list.
        /// </summary>
        public List<String> SortCurrencyPairList(List<string> CurrencyPairsList)
        {
            List<CurrencyPair> ccyPairList = new List<CurrencyPair>();
            List<String> retVal = new List<string>();
            try
            {
                // Names not found in the array are logged and left out, so the result can be
                // shorter than the input.
                foreach (String currencyPairStr in CurrencyPairsList)
                {
                    CurrencyPair ccyPair = GetCurrencyPair(currencyPairStr);
                    if (ccyPair != null)
                    {
                        ccyPairList.Add(ccyPair);
                    }
                    else
                    {
                        MessageLogger.Instance.LogMessage("RefData.CcyPairList.SortCurrencyPairList - CurrencyPair object is null for : " + currencyPairStr);
                    }
                }
                ccyPairList.Sort(new CurrencyPairComparer());
                foreach (CurrencyPair ccyPair in ccyPairList)
                {
                    retVal.Add(ccyPair.Name);
                }
            }
            catch (Exception exception1)
            {
                MessageLogger.Instance.LogMessage("Exception at RefData.CcyPairList.SortCurrencyPairList: " + exception1.Message + "\r\n" + exception1.StackTrace);
            }
            return retVal;
        }
    }

    public class CurrencyPairComparer : Comparer<CurrencyPair>
    {
        public CurrencyPairComparer()
        {
        }

        /// <summary>
        /// Lower sort values come first. Example: primary orders 2 and 1 give 1, so y goes ahead of
        /// x. If both sort orders are equal, the names decide: "EURUSD" against "GBPUSD" gives -1.
        /// Any other outcome of the name comparison, including equal names, gives 1.
        /// </summary>
        public override int Compare(CurrencyPair x, CurrencyPair y)
        {
            if (x.PrimarySortOrder.Equals(y.PrimarySortOrder))
            {
                if (x.SecondarySortOrder.Equals(y.SecondarySortOrder))
                {
                    if (x.Name.CompareTo(y.Name) < 0)
                        return -1;
                    else
                        return 1;
                }
                else if (x.SecondarySortOrder > y.SecondarySortOrder)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }
            else if (x.PrimarySortOrder > y.PrimarySortOrder)
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }
    }
}
