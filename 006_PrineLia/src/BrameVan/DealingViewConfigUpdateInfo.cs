/*
 * Carries one dealing view's settings (currency pair, tenor, dealt amount and currency, providers,
 * view types, linking flag) along with the property that changed. The copy constructor gives it
 * its own provider list and a blank ID.
 */
using System.Collections.Generic;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.GridAPI;

namespace BrameVan
{
    public struct DealingViewConfigUpdateInfo
    {
        public string CcyPair;
        public string Tenor;
        public decimal DealtAmount;
        public string DealtCcy;
        public List<string> ProviderList;
        public string ID;
        public DealingViewConfigProperties ModifiedProperty;
        public FXIViews FXIView;
        public MarketDataViewTypes MarketDataViewType;
        public bool ExcludeFromPanelLinking;

        public DealingViewConfigUpdateInfo(DealingViewConfigUpdateInfo SourceObj)
        {
            CcyPair = SourceObj.CcyPair;
            Tenor = SourceObj.Tenor;
            DealtAmount = SourceObj.DealtAmount;
            DealtCcy = SourceObj.DealtCcy;
            // The copy gets its own list, so adding or removing providers on either struct does
            // not affect the other. A null source list stays null.
            if (SourceObj.ProviderList != null)
            {
                ProviderList = new List<string>();
                ProviderList.AddRange(SourceObj.ProviderList);
            }
            else
            {
                ProviderList = null;
            }
            // ID is not copied from the source. Every copy starts with an empty ID.
            ID = string.Empty;
            ModifiedProperty = SourceObj.ModifiedProperty;
            FXIView = SourceObj.FXIView;
            MarketDataViewType = SourceObj.MarketDataViewType;
            ExcludeFromPanelLinking = SourceObj.ExcludeFromPanelLinking;
        }
    }
}
