using System.Collections.Generic;
using BrameVan.Portable.GridAPI;

namespace BrameVan.Common.RefData
{
    /// <summary>
    /// Two providers are equal when Name and Status match. A null or empty Name hashes as 0.
    /// </summary>
    internal class MarketMakerProviderDataComparer : IEqualityComparer<MarketMakerProviderData>
    {
        public bool Equals(MarketMakerProviderData x, MarketMakerProviderData y)
        {
            //Check whether the compared objects reference the same data.
            if (object.ReferenceEquals(x, y))
                return true;

            //Check whether any of the compared objects is null.
            if (object.ReferenceEquals(x, null) || object.ReferenceEquals(y, null))
                return false;

            //Check whether the MarketMakerProviderData' properties are equal.
            return x.Name == y.Name && x.Status== y.Status;
        }

        public int GetHashCode(MarketMakerProviderData MarketMakerProviderDataObj)
        {
            //Check whether the object is null
            if (object.ReferenceEquals(MarketMakerProviderDataObj, null))
                return 0;

            //Get hash code for the Name field if it is not empty.
            int hashMarketMakerProviderData = string.IsNullOrEmpty(MarketMakerProviderDataObj.Name) ? 0 : MarketMakerProviderDataObj.Name.GetHashCode();

            //Get hash code for the Status field.
            int hashProviders = MarketMakerProviderDataObj.Status.GetHashCode();

            //Combine the hash codes.
            return hashMarketMakerProviderData ^ hashProviders;
        }
    }

    /// <summary>
    /// Equality compares Size, Spread, BidSpread and OfferSpread. The hash uses only Size and
    /// Spread, which is allowed because equal items still hash equally.
    /// </summary>
    internal class MarketMakerTieredPricesConfigComparer : IEqualityComparer<MarketMakerTieredPricesConfig>
    {
        public bool Equals(MarketMakerTieredPricesConfig x, MarketMakerTieredPricesConfig y)
        {
            //Check whether the compared objects reference the same data.
            if (object.ReferenceEquals(x, y))
                return true;

            //Check whether any of the compared objects is null.
            if (object.ReferenceEquals(x, null) || object.ReferenceEquals(y, null))
                return false;

            //Check whether the MarketMakerTieredPricesConfig' properties are equal.
            return x.Size == y.Size && x.Spread == y.Spread && x.BidSpread == y.BidSpread && x.OfferSpread == y.OfferSpread;
        }

        public int GetHashCode(MarketMakerTieredPricesConfig MarketMakerTieredPricesConfigObj)
        {
            //Check whether the object is null
            if (object.ReferenceEquals(MarketMakerTieredPricesConfigObj, null))
                return 0;
            
            //Get hash code for the Size field.
            int hashMarketMakerAmountTierSpreadsObj = MarketMakerTieredPricesConfigObj.Size.GetHashCode();

            //Get hash code for the Spread field.
            int hashSpread = MarketMakerTieredPricesConfigObj.Spread.GetHashCode();

            //Combine the hash codes.
            return hashMarketMakerAmountTierSpreadsObj ^ hashSpread;
        }
    }

    /// <summary>
    /// The hash leaves out TierSize, which is consistent because equal items still produce the same
    /// hash.
    /// </summary>
    public class MarketMakerCustomerTierSpreadComparer : IEqualityComparer<MarketMakerCustomerSpreads.TierSpreads>
    {
        public bool Equals(MarketMakerCustomerSpreads.TierSpreads x, MarketMakerCustomerSpreads.TierSpreads y)
        {
            //Check whether the compared objects reference the same data.
            if (object.ReferenceEquals(x, y))
                return true;

            //Check whether any of the compared objects is null.
            if (object.ReferenceEquals(x, null) || object.ReferenceEquals(y, null))
                return false;

            //Check whether the TierSpreads' properties are equal.
            return x.Index == y.Index && x.BidSpread == y.BidSpread && x.OfferSpread == y.OfferSpread && x.TierSize == y.TierSize;
        }

        public int GetHashCode(MarketMakerCustomerSpreads.TierSpreads TierSpreadsObj)
        {
            //Check whether the object is null
            if (object.ReferenceEquals(TierSpreadsObj, null))
                return 0;
            
            //Get hash code for the Index field.
            int hashMarketMakerAmountTierSpreadsObj = TierSpreadsObj.Index.GetHashCode();

            //Get hash code for the BidSpread field.
            int hashBidSpread = TierSpreadsObj.BidSpread.GetHashCode();
            //Get hash code for the OfferSpread field.
            int hashOfferSpread = TierSpreadsObj.OfferSpread.GetHashCode();

            //Combine the hash codes.
            return hashMarketMakerAmountTierSpreadsObj ^ hashBidSpread ^ hashOfferSpread;
        }
    }
}
