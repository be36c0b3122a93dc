/*
 * Keeps currencies both as a list and as a dictionary keyed by each currency's ShortName, so name
 * lookups avoid a scan. Until SetCurrencyList is called the dictionary is null and GetCurrency
 * returns null.
 */
using BrameVan.Portable.Finance;
using BrameVan.Portable.Utils;
using System;
using System.Collections.Generic;

namespace BrameVan.Common.RefData
{
    public class CcyList
    {
        private List<Currency> currencyList;
        private Dictionary<String, Currency> currencyDictonary;

        public CcyList()
        {
        }

        public void SetCurrencyList(List<Currency> CurrencyList)
        {
            currencyList = CurrencyList;
            currencyDictonary = new Dictionary<string, Currency>();
            foreach (Currency currency in CurrencyList)
            {
                // The indexer is used instead of Add, so a duplicate ShortName keeps the last
                // currency rather than throwing.
                currencyDictonary[currency.ShortName] = currency;
            }
        }

        public Currency GetCurrency(String CcyName)
        {
            Currency ccy = null;

            try
            {
                // Returns null before SetCurrencyList has run and for a null or empty name;
                // ContainsKey below would throw on a null key.
                if (currencyDictonary == null || string.IsNullOrEmpty(CcyName))
                {
                    return ccy;
                }
                if (!currencyDictonary.ContainsKey(CcyName))
                {
                    return ccy;
                }
                ccy = currencyDictonary[CcyName];
            }
            catch (Exception exception1)
            {
                MessageLogger.Instance.LogMessage("Exception at RefData.CcyList.GetCurrency: " + exception1.Message + "\r\n" + exception1.StackTrace);
            }
            return ccy;
        }

        public List<Currency> GetCurrencyList()
        {
            // Returns the list passed to SetCurrencyList, and the dictionary was built once from
            // it, so items added to this list later are not found by GetCurrency.
            return currencyList;
        }
    }
}
