/*
 * Computes customer spread amounts for one provider and writes them onto RFS quotes. The
 * constructor merges every organisation's TenorSpreadDefinition into one list of spot definitions
 * and one list of forward definitions. As a result, matching spreads from all organisations add
 * together. UpdateSpread always sets the spot spread and, for non-spot trades, the forward-points
 * spread for the given value date. Spot totals are cached per side, keyed by the exact rate and
 * guarded by one lock per side, while forward totals are recomputed on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Finance;
using BrameVan.Portable.MathUtils;
using BrameVan.Portable.Utils;
using Newtonsoft.Json.Linq;

namespace BrameVan.Portable.GridAPI
{
    public class ProviderSpreadConfig
    {
        private FXRateBasis fxRateBasisObj;
        private string provider = string.Empty;
        private List<TenorSpreadDefinition> tenorSpreads = new List<TenorSpreadDefinition>();

        /// <summary>
        /// Each cache maps an input rate to its rounded total spread. Entries are never removed
        /// here, so a cached value keeps the rounding precision in force when it was first
        /// computed.
        /// </summary>
        private Dictionary<decimal, decimal> bidSpotSpreadCache = new Dictionary<decimal, decimal>();
        private Dictionary<decimal, decimal> offerSpotSpreadCache = new Dictionary<decimal, decimal>();

        /// <summary>
        /// Bid and offer have separate locks, so a lookup on one side does not wait for the other.
        /// </summary>
        private object bidSpreadLockObj = new object();
        private object offerSpreadLockObj = new object();
        
        private List<SpreadDefinition> spotSpreads = new List<SpreadDefinition>();
        private List<SpreadDefinition> forwardSpreads = new List<SpreadDefinition>();

        public ProviderSpreadConfig(JProperty JPropertyObj)
        {
            provider = JPropertyObj.Name;
            JObject objVal = JPropertyObj.Value as JObject;            
            foreach (JProperty prop in objVal.Children<JProperty>())
            {
                TenorSpreadDefinition spreadObj = new TenorSpreadDefinition(prop);
                tenorSpreads.Add(spreadObj);
                // A tenor entry without "spot" adds a null here; CalculateSpotRateSpread skips
                // null entries.
                spotSpreads.Add(spreadObj.SpotSpread);
                forwardSpreads.AddRange(spreadObj.ForwardSpreads);
            }
        }

        public void UpdateSpread(RFSQuote RFSQuoteObj, DateTime ValueDate)
        {
            // For spot trades the quote's Rate is used as the spot rate; for other trades the
            // separate SpotRate field is used, so the spot spread is always based on the spot
            // component.
            decimal rate = 
                RFSQuoteObj.TradeType == TradeTypes.Spot 
                ? RFSQuoteObj.Rate 
                : RFSQuoteObj.SpotRate;

            RFSQuoteObj.CustomerSpotSpread = GetSpotRateSpread(rate, RFSQuoteObj.IsBid);
            if (RFSQuoteObj.TradeType != TradeTypes.Spot)
            {
                RFSQuoteObj.CustomerFwdPointsSpread = GetFwdPointsSpread(RFSQuoteObj.SpotRate, RFSQuoteObj.ForwardPoints, RFSQuoteObj.IsBid, ValueDate);
            }
        }

        private decimal GetFwdPointsSpread(decimal SpotRate, decimal FowardPoints, bool IsBid, DateTime ValueDate)
        {
            decimal totalFwdPointsSpread = 0;
            // Only definitions whose ValueDate equals the given date exactly, time included,
            // count. With no match the total stays 0 before rounding.
            var enumerableFwdSpreads = forwardSpreads.Where(fwdSpreadDef => fwdSpreadDef.ValueDate == ValueDate);
            foreach (SpreadDefinition objSpreadDef in enumerableFwdSpreads)
            {
                decimal spread = IsBid ? objSpreadDef.Bid : objSpreadDef.Offer;
                if (objSpreadDef.SpreadType == SpreadTypes.BPS || objSpreadDef.SpreadType == SpreadTypes.BPSSpot)
                {
                    // Basis points of spot: spot 1.2500 with spread 2 gives 1.25 × 0.0002 =
                    // 0.00025.
                    spread = SpotRate * (spread / 10000);
                }
                else if (objSpreadDef.SpreadType == SpreadTypes.PercentageOfFwdPoints)
                {
                    // Works on the absolute points, so both sign branches give the same positive
                    // result for a spread between 0 and 100. For 50 points at 10%, bid gives 50 −
                    // 50/1.1 ≈ 4.545 and offer gives 50/0.9 − 50 ≈ 5.556.
                    decimal fwdPointsValue = Math.Abs(FowardPoints);
                    
                    if (FowardPoints < 0) // -ve forard points
                    {
                        if (IsBid)
                        {
                            spread = fwdPointsValue - fwdPointsValue / (1 + spread / 100);
                        }
                        else
                        {
                            spread = fwdPointsValue / (1 - spread / 100) - fwdPointsValue;
                        }
                    }
                    else
                    {
                        if (IsBid)
                        {
                            spread = fwdPointsValue - fwdPointsValue / (1 + spread / 100);
                        }
                        else
                        {
                            spread = fwdPointsValue / (1 - spread / 100) - fwdPointsValue;
                        }
                    }                                        
                }
                // Any other spread type adds its raw bid or offer value as an absolute amount.
                totalFwdPointsSpread += spread;                
            }

            // Rounded with the forward-rate precision from the basis, so fxRateBasisObj must be
            // set by this point.
            totalFwdPointsSpread = MathUtil.round(totalFwdPointsSpread, fxRateBasisObj.GetForwardRatePrecision(), 2);

            return totalFwdPointsSpread;
        }

        private decimal GetSpotRateSpread(decimal SpotRate, bool IsBid)
        {
            decimal totalSpotRateSpread = 0;
            bool isFoundInCache = false;
            
            Dictionary<decimal, decimal> spreadCache = IsBid ? bidSpotSpreadCache : offerSpotSpreadCache;
            object lockObj = IsBid ? bidSpreadLockObj : offerSpreadLockObj;
            lock (lockObj)
            {
                if (spreadCache.ContainsKey(SpotRate))
                {
                    totalSpotRateSpread = spreadCache[SpotRate];
                    isFoundInCache = true;
                }
            }

            // The calculation runs outside the lock, so two threads that both miss may both
            // compute. The later store then overwrites with the result for the same inputs.
            if (!isFoundInCache)
            {
                totalSpotRateSpread = CalculateSpotRateSpread(SpotRate, IsBid);

                lock (lockObj)
                {
                    spreadCache[SpotRate] = totalSpotRateSpread;
                }
            }

            return totalSpotRateSpread;
        }

        private decimal CalculateSpotRateSpread(decimal SpotRate, bool IsBid)
        {
            decimal totalSpotRateSpread = 0;
            foreach (SpreadDefinition objSpreadDef in spotSpreads)
            {
                if (objSpreadDef != null)
                {
                    decimal spread = IsBid ? objSpreadDef.Bid : objSpreadDef.Offer;
                    // Only plain BPS is converted here. BPSSpot and every other type add their raw
                    // value, unlike the forward calculation, which also scales BPSSpot.
                    if (objSpreadDef.SpreadType == SpreadTypes.BPS)
                    {
                        spread = SpotRate * (spread / 10000);
                    }
                                    
                    totalSpotRateSpread += spread;
                }
            }
            // Rounded with the spot precision from the basis; this rounded value is what gets
            // cached.
            totalSpotRateSpread = MathUtil.round(totalSpotRateSpread, fxRateBasisObj.SpotPrecision, 2);
            return totalSpotRateSpread;           
        }

        public string Provider
        {
            get { return provider; }
        }

        /// <summary>
        /// Returns the live list, so changes by a caller affect this object.
        /// </summary>
        public List<TenorSpreadDefinition> Spreads
        {
            get { return tenorSpreads; }
        }

        public FXRateBasis FXRateBasisObj
        {
            get { return fxRateBasisObj; }
            set { fxRateBasisObj = value; }
        }
    }
}
