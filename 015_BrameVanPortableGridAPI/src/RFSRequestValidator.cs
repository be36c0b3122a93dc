/*
 * Static checks for RFS price and trade requests. Each method returns false at the first rule that
 * fails, after logging one message naming it, and returns true only when every rule passes. A
 * price request needs a pair that splits into two currencies, a dealt currency that is one of them
 * and a non-zero amount, plus checks that depend on the trade type. A trade request needs only a
 * pair, a dealt currency and a quote id.
 */
using System;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Finance;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    public class RFSRequestValidator
    {
        public static bool ValidatePriceRequest(RFSPriceRequest RFSPriceRequestObj)
        {
            if (RFSPriceRequestObj == null)
            {
                MessageLogger.Instance.LogMessage("RFS: Price Request Validation Error, RFSPriceRequest is null");
                return false;
            }

            // Only a zero amount is rejected; a negative amount passes.
            if (string.IsNullOrEmpty(RFSPriceRequestObj.CcyPair) ||
               string.IsNullOrEmpty(RFSPriceRequestObj.DealtCcy) ||
                RFSPriceRequestObj.DealtAmount == 0)
            {
                MessageLogger.Instance.LogMessage("RFS: Price Request Validation Error, CcyPair/Dealtccy/DealtAmount is empty");
                return false;
            }

            // A pair string that CurrencyPair cannot split into two non-empty currencies is
            // rejected.
            CurrencyPair ccyPair = new CurrencyPair(RFSPriceRequestObj.CcyPair);
            if (string.IsNullOrEmpty(ccyPair.BaseCurrency) || string.IsNullOrEmpty(ccyPair.VariableCurrency))
            {
                MessageLogger.Instance.LogMessage("RFS: Price Request Validation Error, Invalid CcyPair:" + RFSPriceRequestObj.CcyPair);
                return false;
            }

            // Uses exact string comparison: pair EURUSD with dealt currency GBP fails, and so does
            // "eur".
            if (ccyPair.BaseCurrency != RFSPriceRequestObj.DealtCcy && ccyPair.VariableCurrency != RFSPriceRequestObj.DealtCcy)
            {
                MessageLogger.Instance.LogMessage("RFS: Price Request Validation Error, Invalid dealt Ccy:" + RFSPriceRequestObj.CcyPair + "|" + RFSPriceRequestObj.DealtCcy);
                return false;
            }

            // Spot needs the exact tenor "SPOT". Trade types other than Spot and Swap get no tenor
            // or date check.
            if (RFSPriceRequestObj.PriceType == TradeTypes.Spot)
            {
                if (RFSPriceRequestObj.Tenor != "SPOT")
                {
                    MessageLogger.Instance.LogMessage("RFS: Price Request Validation Error, Invalid tenor:" + RFSPriceRequestObj.Tenor);
                    return false;
                }
            }
            else if (RFSPriceRequestObj.PriceType == TradeTypes.Swap)
            {
                // Each swap leg needs either a value date or a tenor; DateTime.MinValue counts as
                // no date.
                if (RFSPriceRequestObj.ValueDate == DateTime.MinValue && string.IsNullOrEmpty(RFSPriceRequestObj.Tenor))
                {
                    MessageLogger.Instance.LogMessage("RFS: Price Request Validation Error, Invalid Near Leg Tenor/ValueDate :" + RFSPriceRequestObj.Tenor + "|" + RFSPriceRequestObj.ValueDate.ToString());
                    return false;
                }
                else if (RFSPriceRequestObj.FarValueDate == DateTime.MinValue && string.IsNullOrEmpty(RFSPriceRequestObj.FarTenor))
                {
                    MessageLogger.Instance.LogMessage("RFS: Price Request Validation Error, Invalid far Leg Tenor/ValueDate :" + RFSPriceRequestObj.FarTenor + "|" + RFSPriceRequestObj.FarValueDate.ToString());
                    return false;
                }
                else if (RFSPriceRequestObj.DealtAmount == 0 || RFSPriceRequestObj.FarDealtAmount == 0)
                {
                    MessageLogger.Instance.LogMessage("RFS: Price Request Validation Error, Invalid near or far Dealt Amount :" + RFSPriceRequestObj.DealtAmount.ToString() + "|" + RFSPriceRequestObj.FarDealtAmount.ToString());
                    return false;
                }
            }

            return true;
        }

        public static bool ValidateTradeRequest(RFSTradeRequest RFSTradeRequestObj)
        {
            if (RFSTradeRequestObj == null)
            {
                MessageLogger.Instance.LogMessage("RFS: Trade Request Validation Error, RFSTradeRequest is null");
                return false;
            }

            if (string.IsNullOrEmpty(RFSTradeRequestObj.CcyPair) ||
               string.IsNullOrEmpty(RFSTradeRequestObj.DealtCcy))
            {
                MessageLogger.Instance.LogMessage("RFS: Trade Request Validation Error, CcyPair/Dealtccy is empty");
                return false;
            }

            // No amount, price or side is checked for trade requests.
            if (string.IsNullOrEmpty(RFSTradeRequestObj.RFSQuoteId))
            {
                MessageLogger.Instance.LogMessage("RFS: Trade Request Validation Error, QuoteId is empty");
                return false;
            }

            return true;
        }
    }
}
