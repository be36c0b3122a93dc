/*
 * Keeps one FX leg price per order, holding its dealt amounts in both base and term currency.
 * AddLegPrice rejects a second entry for an order id that is already listed. Otherwise it asks the
 * subclass to build the leg, then fills both amounts from the order's unfilled amount and market
 * rate. UpdateDealtAmount lowers the amounts as quantities are consumed and recomputes the other
 * side from the spot rate. RemoveLegPrice and the string indexer find entries by ReferenceId. The
 * bid and offer subclasses differ only in which side of the FXPrice carries the rate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrameVan.Common.GridAPI;
using BrameVan.Common.RefData;
using BrameVan.Portable.Finance;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;

namespace BrameVan.Common.OrderManagement
{
    /// <summary>
    /// Deriving from List leaves methods such as Add public, so only AddLegPrice enforces one entry
    /// per order id.
    /// </summary>
    public abstract class FXLegPrices : List<FXLegPrice>
    {
        public FXLegPrices()
        {
        }

        public bool AddLegPrice(Order OrderObj, string BaseCcy, string VarCcy)
        {
            var fxOnlyId = OrderObj.OrderId;
            // A linear scan over ReferenceId; a match logs the repeat call and returns false,
            // leaving the list unchanged.
            for (var i = 0; i < Count; i++)
            {
                var tmpLegPrice = this[i];

                    if (tmpLegPrice.ReferenceId == fxOnlyId)
                    {                   
                        MessageLogger.Instance.LogMessage("FXLegprices.AddLegPrice called again. Base currency: " + BaseCcy + "\tTerm currency: " + VarCcy + "\tOrder ID: " + OrderObj.OrderId);
                        return false;
                    }

                
            }
            var legPrice = CreateFXLegPrice(OrderObj, BaseCcy, VarCcy);

            // Worked case: dealt in base with unfilled 1,000,000 and market rate 1.25 gives term
            // 1,250,000. Dealt in term with 1,250,000 gives base 1,250,000 / 1.25 = 1,000,000.
            if (OrderObj.DealtCcy == BaseCcy)
            {
                legPrice.BaseCcyDealtAmount = (double)OrderObj.UnfilledAmountReceived;
                legPrice.TermCcyDealtAmount = legPrice.BaseCcyDealtAmount*(double)OrderObj.MarketRate;
            }
            else
            {
                legPrice.TermCcyDealtAmount = (double)OrderObj.UnfilledAmountReceived;
                try
                {
                    legPrice.BaseCcyDealtAmount = legPrice.TermCcyDealtAmount / (double)OrderObj.MarketRate;
                }
                catch (Exception ex)
                {
                    MessageLogger.Instance.LogException(MessageLogTypes.ALL, "Exception at BidLegPrices.AddLegPrice. ", ex);
                }
            }

            // The entry is added even when the base amount could not be computed above and the
            // exception was only logged.
            this.Add(legPrice);
            return true;
        }

        /// <summary>
        /// If OrderID matches no entry, the indexer returns null and the next call throws; the
        /// outer catch logs it and nothing changes. Worked case: base 1,000,000, Amount 400,000 in
        /// base, SpotRate 1.25 gives base 600,000 and term 750,000.
        /// </summary>
        public void UpdateDealtAmount(string BaseCcy, string VarCcy, double Rate, double SpotRate, double Amount, string DealtCcy, string OrderID)
        {
            var BidLegPrice = this[OrderID];
            try
            {
                var dealtAmount = BidLegPrice.GetDealtAmount(DealtCcy);
                // Consuming more than remains clears both sides. An exact match falls through to
                // subtraction and also ends at zero.
                if (dealtAmount < Amount)
                {
                    BidLegPrice.BaseCcyDealtAmount = 0;
                    BidLegPrice.TermCcyDealtAmount = 0;
                }
                else if (DealtCcy == BaseCcy)
                {
                    BidLegPrice.BaseCcyDealtAmount -= Amount;
                    BidLegPrice.TermCcyDealtAmount = BidLegPrice.BaseCcyDealtAmount * SpotRate;
                }
                else
                {
                    BidLegPrice.TermCcyDealtAmount -= Amount;
                    try
                    {
                        BidLegPrice.BaseCcyDealtAmount = BidLegPrice.TermCcyDealtAmount / SpotRate;
                    }
                    catch (Exception ex)
                    {
                        BidLegPrice.BaseCcyDealtAmount = 0;
                        MessageLogger.Instance.LogException(MessageLogTypes.ALL, "Exception at BidLegPrices.UpdateDealtAmount_1.  ", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ALL, "Exception at BidLegPrices.UpdateDealtAmount_2.  ", ex);
            }
        }

        /// <summary>
        /// Removes only the first entry with this ReferenceId; an unknown id is a no-op.
        /// </summary>
        public void RemoveLegPrice(string OrderID)
        {
            var BidLegPrice = this.FirstOrDefault(fxLegPrice =>
                    fxLegPrice.ReferenceId == OrderID );
            if (BidLegPrice != null)
            {
                this.Remove(BidLegPrice);
            }
        }

        /// <summary>
        /// Returns null when no entry has this ReferenceId.
        /// </summary>
        public FXLegPrice this[string Id]
        {
            get
            {
                var BidLegPrice = this.FirstOrDefault(fxLegPrice =>
                    fxLegPrice.ReferenceId == Id );

                return BidLegPrice;
            }
        }

        /// <summary>
        /// Builds the leg with its rate and currency details only; AddLegPrice sets the dealt
        /// amounts afterwards.
        /// </summary>
        protected abstract FXLegPrice CreateFXLegPrice(Order OrderObj, string BaseCcy, string VarCcy);
    }

    public class BidLegPrices : FXLegPrices
    {
        public BidLegPrices() : base()
        {
        }
        /// <summary>
        /// Limit orders are priced at their own Price, and other order types at MarketRate. That
        /// value becomes both Rate and SpotRate on the bid side. DealtCurrency is always the base
        /// currency, while OrderDealtCurrency keeps the order's actual dealt currency. A
        /// MaxDisplaySize of 0 marks the leg Normal; any other value marks it Iceberg.
        /// </summary>
        protected override FXLegPrice CreateFXLegPrice(Order OrderObj, string BaseCcy, string VarCcy)
        {
           
            var BidFXRate = new FXPrice();
            var rate = new FXRate
            {
                BaseCurrency = BaseCcy,
                VariableCurrency = VarCcy
            };

            var price = (double)OrderObj.MarketRate;
            if (OrderObj.OrderType == OrderTypes.LimitOrder)
            {
                price = (double)OrderObj.Price;
            }
            rate.Rate = price;
            rate.SpotRate = price;
            BidFXRate.BidFXRate = rate;

            var FXPriceElementObj = new FXPriceElement
            {
                FXPriceObj = BidFXRate
            };


            var BidLegPrice = new FXLegPrice
            {
                OrderTypeDisplayText  = OrderTypesDisplayNameMap.GetDisplayName(OrderObj.OrderType),
                OrderHandlingType = OrderObj.MaxDisplaySize == 0 
                                        ? OrderHandlingTypes.Normal 
                                        : OrderHandlingTypes.IcebergOrder,
                DealtCurrency = BaseCcy,
                SettledCurrency = VarCcy,
                OrderDealtCurrency = OrderObj.DealtCcy,
                ReferenceId = OrderObj.OrderId,
                FXPriceElementObj = FXPriceElementObj
            };
            
            return BidLegPrice;
           
        }
    }

    public class OfferLegPrices : FXLegPrices
    {
        public OfferLegPrices()
            : base()
        {
        }
        /// <summary>
        /// Mirrors the bid builder field for field, but places the rate on the OfferFXRate side of
        /// the price.
        /// </summary>
        protected override FXLegPrice CreateFXLegPrice(Order OrderObj, string BaseCcy, string VarCcy)
        {
            
            var OfferFXRate = new FXPrice();
            var rate = new FXRate
            {
                BaseCurrency = BaseCcy,
                VariableCurrency = VarCcy
            };

            var price = (double)OrderObj.MarketRate;
            if (OrderObj.OrderType == OrderTypes.LimitOrder)
            {
                price = (double)OrderObj.Price;
            }
            rate.Rate = price;
            rate.SpotRate = price;
            OfferFXRate.OfferFXRate = rate;

            var FXPriceElementObj = new FXPriceElement
            {
                FXPriceObj = OfferFXRate
            };


            var OfferLegPrice = new FXLegPrice
            {
                OrderTypeDisplayText = OrderTypesDisplayNameMap.GetDisplayName(OrderObj.OrderType),
                OrderHandlingType = OrderObj.MaxDisplaySize == 0 
                                            ? OrderHandlingTypes.Normal 
                                            : OrderHandlingTypes.IcebergOrder,
                DealtCurrency = BaseCcy,
                SettledCurrency = VarCcy,
                OrderDealtCurrency = OrderObj.DealtCcy,
                ReferenceId = OrderObj.OrderId,
                FXPriceElementObj = FXPriceElementObj
            };

            return OfferLegPrice;

        }
    }



}
