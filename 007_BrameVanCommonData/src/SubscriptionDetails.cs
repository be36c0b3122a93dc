/*
 * Tracks market book subscriptions in three dictionaries under one lock: requests by request id,
 * the live request of each view, and the requests of views being removed. Add registers a view.
 * MoveToPendingList sets it aside while its removal runs, and Remove(ViewId, SubscriptionId) drops
 * it, while Remove(SubscriptionId) drops the request itself. GetViewIds turns a set of updated
 * subscription ids into the view ids that ESPMarketDataBookCollection announces, and it returns
 * only live views, not pending ones.
 */
using System;
using System.Collections.Generic;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.GlobalData;

namespace BrameVan.Common.Data
{
    public class SubscriptionDetails
    {
        //Holds mapping between requestId and subscriptionRequest Objects
        static Dictionary<string, MarketBookSubscriptionRequest> subscriptionCollection = new Dictionary<string, MarketBookSubscriptionRequest>();

        //Holds mapping between viewId and subscriptionRequest Objects
        static Dictionary<string, MarketBookSubscriptionRequest> viewIdToSubscriptionIdMap = new Dictionary<string, MarketBookSubscriptionRequest>();

        //Holds pending list of active subscriptions before view removal completes
        static Dictionary<string, MarketBookSubscriptionRequest> pendingList = new Dictionary<string, MarketBookSubscriptionRequest>();

        static object collectionLock = new Object();

        public static void Add(string ViewId, MarketBookSubscriptionRequest SubscriptionRequest, bool PublishPrices)
        {
            lock (collectionLock)
            {
                // Each view maps to one request at a time, so adding again for the same view
                // replaces its mapping, and a repeated request id replaces the stored request.
                subscriptionCollection[SubscriptionRequest.RequestId] = SubscriptionRequest;
                viewIdToSubscriptionIdMap[ViewId] = SubscriptionRequest;
            }

            // The event is raised after the lock is released, so listeners do not run while
            // collectionLock is held.
            if(PublishPrices)
                ESPMarketDataBookCollection.NotifyUpdate(SubscriptionRequest.RequestId);
        }

        /// <summary>
        /// Move to pending list before removal
        /// </summary>
        /// <param name="ViewId"></param>
        public static void MoveToPendingList(string ViewId)
        {
            lock (collectionLock)
            {
                // Once moved, the view is no longer found by GetViewIds, but
                // GetSubscriptionIdPendingRemoval can still return its request id.
                if (viewIdToSubscriptionIdMap.ContainsKey(ViewId))
                {
                    pendingList[ViewId] = viewIdToSubscriptionIdMap[ViewId];
                    viewIdToSubscriptionIdMap.Remove(ViewId);
                }
            }
        }

        /// <summary>
        /// Remove after removal
        /// </summary>
        /// <param name="ViewId"></param>
        public static void RemoveFromPendingList(string ViewId)
        {
            lock (collectionLock)
            {
                if (pendingList.ContainsKey(ViewId))
                {
                    pendingList.Remove(ViewId);
                }
            }
        }


        public static void Remove(string ViewId, string SubscriptionId)
        {
            lock (collectionLock)
            {
                if (viewIdToSubscriptionIdMap.ContainsKey(ViewId))
                {
                    MarketBookSubscriptionRequest recentRequest = viewIdToSubscriptionIdMap[ViewId];
                    // The mapping is dropped only when the view still points at this request, so
                    // removing an older subscription does not unmap a view that has since
                    // subscribed again.
                    if (recentRequest != null && recentRequest.RequestId == SubscriptionId)
                    {
                        viewIdToSubscriptionIdMap.Remove(ViewId);
                    }
                }
            }

            // The pending entry is cleared in every case, even when the live mapping was kept.
            RemoveFromPendingList(ViewId);
        }

        /// <summary>
        ///  Change for unsubscription
        /// </summary>
        public static void Remove(string SubscriptionId)
        {
            lock (collectionLock)
            {
                // Only the request id entry is dropped; a view still mapped to this request stays
                // mapped and can still be returned by GetViewIds.
                if (subscriptionCollection.ContainsKey(SubscriptionId))
                {
                    subscriptionCollection.Remove(SubscriptionId);
                }
            }
        }

        /// <summary>
        /// Returns the stream subscription id for the spot view id
        /// </summary>
        internal static string GetSubscriptionId(string ViewId)
        {
            // An empty string means the view has no live request.
            string SubscriptionId = string.Empty;

            lock (collectionLock)
            {
                if (!viewIdToSubscriptionIdMap.ContainsKey(ViewId))
                    return SubscriptionId;

                MarketBookSubscriptionRequest Request = viewIdToSubscriptionIdMap[ViewId];
                if (Request == null)
                    return SubscriptionId;

                SubscriptionId = Request.RequestId;
                return SubscriptionId;
            }
        }

        /// <summary>
        /// Returns the stream subscription id for the spot view id in the pending removal list
        /// </summary>
        internal static string GetSubscriptionIdPendingRemoval(string ViewId)
        {
            // An empty string means the view is not pending removal.
            string SubscriptionId = string.Empty;
            MarketBookSubscriptionRequest Request = null;

            lock (collectionLock)
            {
                if (pendingList.ContainsKey(ViewId))
                    Request = pendingList[ViewId];
            }

            if (Request == null)
                return SubscriptionId;

            SubscriptionId = Request.RequestId;
            return SubscriptionId;
        }

        internal static MarketBookSubscriptionRequest GetSubscriptionRequest(string SubscriptionId)
        {
            // Stays null when the id is unknown.
            MarketBookSubscriptionRequest MarketBookSubRequest = null;
            lock (collectionLock)
            {
                if (subscriptionCollection.ContainsKey(SubscriptionId))
                {
                    MarketBookSubRequest = subscriptionCollection[SubscriptionId];
                }
            }
            return MarketBookSubRequest;
        }

        internal static Dictionary<string, MarketBookSubscriptionRequest> GetSubscriptionCollection()
        {
            // Returns the stored dictionary itself, not a copy, without taking collectionLock.
            return subscriptionCollection;
        }

        internal static Dictionary<string, MarketBookSubscriptionRequest> GetSubscriptionCollection(string CcyPair)
        {
            Dictionary<string, MarketBookSubscriptionRequest> SubscriptionIds = new Dictionary<string, MarketBookSubscriptionRequest>();
            lock (collectionLock)
            {
                foreach (var SubscriptionId in subscriptionCollection.Keys)
                {
                    var subReq = subscriptionCollection[SubscriptionId];
                    // Pairs match by exact, case-sensitive string equality.
                    if (subReq.CcyPair == CcyPair)
                    {
                        SubscriptionIds[SubscriptionId] = subReq;
                    }
                }
            }

            return SubscriptionIds;
        }

        public static Dictionary<string, int> GetViewIds(Dictionary<string, int> SubscriptionIds)
        {
            Dictionary<string, int> UpdateViewIds = new Dictionary<string, int>();
            lock (collectionLock)
            {
                // Every live view is checked. Example: views V1 and V2 on R1 and V3 on R2, with
                // updates {R1}, give {V1, V2}.
                foreach (var viewId in viewIdToSubscriptionIdMap.Keys)
                {
                    var subReq = viewIdToSubscriptionIdMap[viewId];
                    if (SubscriptionIds.ContainsKey(subReq.RequestId))
                    {
                        UpdateViewIds[viewId] = 0;
                    }
                }
            }

            return UpdateViewIds;
        }

        /// <summary>
        /// Performs the same lookup keyed by the ids of a quote book dictionary, as passed on from
        /// AggregateCcyPair.
        /// </summary>
        public static Dictionary<string, int> GetViewIds(Dictionary<string, ESPQuoteBook> SubscriptionIds)
        {
            Dictionary<string, int> UpdateViewIds = new Dictionary<string, int>();
            lock (collectionLock)
            {
                foreach (var viewId in viewIdToSubscriptionIdMap.Keys)
                {
                    var subReq = viewIdToSubscriptionIdMap[viewId];
                    if (SubscriptionIds.ContainsKey(subReq.RequestId))
                    {
                        UpdateViewIds[viewId] = 0;
                    }
                }
            }

            return UpdateViewIds;
        }
    }
}
