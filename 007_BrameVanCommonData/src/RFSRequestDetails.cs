/*
 * Registry of RFS requests, indexed both by reference id and by view id in two static maps guarded
 * by collectionLock. Add writes both maps and can ask RFSMarketDataBookCollection to announce
 * prices at once. Remove drops the view entry and the matching reference entry. The GetViewIds
 * overloads let the book collection turn a set of reference ids into the set of view ids to
 * notify.
 */
using BrameVan.Common.Data;
using BrameVan.Portable.GridAPI;
using System.Collections.Generic;

namespace BrameVan.Common.Data
{
    public class RFSRequestDetails
    {

        private static Dictionary<string, RFSRequest> requestCollection = new Dictionary<string, RFSRequest>();
        /// <summary>
        /// Maps a view id to its whole request, not just to the request's id.
        /// </summary>
        private static Dictionary<string, RFSRequest> viewIdToRequestIdMap = new Dictionary<string, RFSRequest>();
        private static object collectionLock = new object();

        public static void Add(RFSRequest RFSRequestObj, bool PublishPrices)
        {
            lock (collectionLock)
            {
                // Both writes overwrite silently. If a view id is registered again with a new
                // reference id, the entry under the old reference id stays in requestCollection.
                requestCollection[RFSRequestObj.ReferenceId] = RFSRequestObj;
                viewIdToRequestIdMap[RFSRequestObj.ViewId] = RFSRequestObj;   
            }

            // Runs outside the lock. NotifyUpdate calls GetViewIds, which takes collectionLock
            // again, and then raises the price event to its handlers.
            if (PublishPrices)
            {
                RFSMarketDataBookCollection.NotifyUpdate(RFSRequestObj.ReferenceId);
            }
        }

        public static void Remove(string ViewId)
        {
            lock (collectionLock)
            {
                if (viewIdToRequestIdMap.ContainsKey(ViewId))
                {
                    RFSRequest rfsRequestObj = viewIdToRequestIdMap[ViewId];
                    if (rfsRequestObj != null)
                    {
                        // collectionLock is already held here. Monitor locks are re-entrant, so
                        // the same thread enters these inner locks on the same object without
                        // blocking.
                        lock (collectionLock)
                        {
                            viewIdToRequestIdMap.Remove(ViewId);
                        }
                    }
                    // The reference entry is found through the reference id stored on the request
                    // taken from the view entry.
                    if (requestCollection.ContainsKey(rfsRequestObj.ReferenceId))
                    {
                        lock (collectionLock)
                        {
                            requestCollection.Remove(rfsRequestObj.ReferenceId);
                        }
                        DataSrcHolder.GetRFSInstance().GetMarkeDataBookByReferenceId(rfsRequestObj.ReferenceId);
                    }
                }
            }
        }

        public static RFSRequest GetRFSRequestByViewId(string ViewId)
        {
            RFSRequest rfsRequestObj = null;
            lock (collectionLock)
            {
                if (viewIdToRequestIdMap.ContainsKey(ViewId))
                {
                    rfsRequestObj = viewIdToRequestIdMap[ViewId];
                }
            }
            return rfsRequestObj;
        }

        internal static string GetReferenceId(string ViewId)
        {
            // An unknown view id gives an empty string, not null.
            string refId = string.Empty;
            RFSRequest rfsRequestObj = null;
            lock (collectionLock)
            {
                if (viewIdToRequestIdMap.ContainsKey(ViewId))
                {
                    rfsRequestObj = viewIdToRequestIdMap[ViewId];
                }
            }
            if (rfsRequestObj == null)
            {
                return refId;
            }
            refId = rfsRequestObj.ReferenceId;
            return refId;
        }

        internal static RFSRequest GetRFSRequest(string ReferenceId)
        {
            RFSRequest rfsRequestObj = null;
            lock (collectionLock)
            {
                if (requestCollection.ContainsKey(ReferenceId))
                {
                    rfsRequestObj = requestCollection[ReferenceId];
                }
            }
            return rfsRequestObj;
        }

        /// <summary>
        /// Returns the field itself rather than a copy, so later Adds and Removes show through it.
        /// </summary>
        internal static Dictionary<string, RFSRequest> GetRequestCollection()
        {
            return requestCollection;
        }

        /// <summary>
        /// Scans every registered view and keeps those whose request's reference id is in
        /// ReferenceIds; the input's values are ignored. For views {V1→R1, V2→R1, V3→R2} and input
        /// {R1}, the result is {V1:0, V2:0}, so one reference id can fan out to several views.
        /// </summary>
        public static Dictionary<string, int> GetViewIds(Dictionary<string, int> ReferenceIds)
        {
            Dictionary<string, int> viewIds = new Dictionary<string, int>();
            RFSRequest rfsRequest;
            lock (collectionLock)
            {
                foreach (string viewId in viewIdToRequestIdMap.Keys)
                {
                    rfsRequest = viewIdToRequestIdMap[viewId];
                    if (ReferenceIds.ContainsKey(rfsRequest.ReferenceId))
                    {
                        viewIds[viewId] = 0;
                    }
                }
            }
            return viewIds;
        }
        /// <summary>
        /// Same scan as the overload above, but it takes the keys of a map of quote books so such a
        /// map can be passed directly.
        /// </summary>
        public static Dictionary<string, int> GetViewIds(Dictionary<string, RFSQuoteBook> ReferenceIds)
        {
            Dictionary<string, int> viewIds = new Dictionary<string, int>();
            RFSRequest rfsRequest;
            lock (collectionLock)
            {
                foreach (string viewId in viewIdToRequestIdMap.Keys)
                {
                    rfsRequest = viewIdToRequestIdMap[viewId];
                    if (ReferenceIds.ContainsKey(rfsRequest.ReferenceId))
                    {
                        viewIds[viewId] = 0;
                    }
                }
            }
            return viewIds;
        }   
    }
}
