/*
 * Declares the contract for a market book subscription manager: subscriptions are updated or
 * removed by request data or by a list of currency pairs, can be suspended and resumed, resources
 * are released, and responses arrive through an event.
 */
namespace BrameVan.Common.Subscriptions
{
    using BrameVan.Portable.GridAPI;
    using System.Collections.Generic;

    public interface IMarketBookSubscriptionManager
    {
        #region Event Handlers
        event MarketBookSubscriptionResponseEventHandler MarketBookSubscriptionResponseReceived;
        #endregion

        #region Public Methods
        void Update(SubscriptionRequestData[] SubscriptionRequestCollection);
        List<string> UpdateAll();
        void Remove(SubscriptionRequestData[] SubscriptionRequestCollection);
        void Remove(List<string> CcyPairCollection);
        void Suspend();
        void Resume();
        void ReleaseResources();
        #endregion
    }

    /// <summary>
    /// Being a struct, each copy carries its own field values, but ProviderList is a reference, so
    /// copies share the same list object.
    /// </summary>
    public struct SubscriptionRequestData
    {
        public string CcyPair;
        public string Tenor;
        public decimal DealtAmount;
        public decimal MinFillSize;
        public string DealtCcy;
        public List<string> ProviderList;
        public bool UseAllProviders;
        public string ViewId;
        public string RequestedView;
        public MarketDataViewTypes MarketDataViewType;
    }
}
