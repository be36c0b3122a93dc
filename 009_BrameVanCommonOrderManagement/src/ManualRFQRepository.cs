/*
 * Holds manual RFQ requests keyed by id in one process-wide dictionary and merges incoming request
 * updates into it. HandlerRFQUpdate is the entry point: an unknown id goes through
 * HandleNewRequest, which adds the object under SyncRoot and formats it, and both paths then run
 * Update. Update raises NewRequestReceived on the caller's thread for a first arrival, queues a UI
 * refresh through the WPF application dispatcher when a known request reports changes, and
 * recounts active requests when a request is new or closed. Lookups and key snapshots written in
 * this class take SyncRoot, and events are raised outside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrameVan.Portable.GridAPI;
using Telerik.Windows;
using BrameVan.Portable.Utils;

namespace BrameVan.Common.OrderManagement
{
    /// <summary>
    /// Because this derives from Dictionary, the inherited members are reachable directly and do
    /// not take SyncRoot; only the methods written here lock it.
    /// </summary>
    public class ManualRFQRepository : Dictionary<string, ManualRFQRequest>
    {

        #region Events

        public event EventHandler<MRFQEventArgs> NewRequestReceived;
        public event EventHandler<ActiveMRFQCountChangedEventArg> ActiveRequestsCountChanged;

        #endregion Events

        #region private members

        /// <summary>
        /// Guards only the first creation of the shared instance inside Instance.
        /// </summary>
        protected static object createObjectLock = new object();
        /// <summary>
        /// Serializes single lookups, key snapshots and the check-then-add in HandleNewRequest.
        /// </summary>
        private object SyncRoot = new object();
        private static ManualRFQRepository requestsRespository = null;

        /// <summary>
        /// Created once in the constructor and reused for every dispatcher call, so each queued
        /// refresh runs UpdateOnUIThread.
        /// </summary>
        protected UpdateMRFQRequestDelegate updateDelegate;

        #endregion private members

        #region constructor
        /// <summary>
        /// Protected, so other code obtains the shared object through Instance.
        /// </summary>
        protected ManualRFQRepository()
        {
            updateDelegate = new UpdateMRFQRequestDelegate(UpdateOnUIThread);
        }

        #endregion constructor

        #region public methods

        /// <summary>
        /// Checks the field before and after taking createObjectLock, so the lock is taken only
        /// while no instance exists and two first callers still end up with the same object.
        /// </summary>
        public static ManualRFQRepository Instance
        {
            get
            {
                if (requestsRespository == null)
                {
                    lock (createObjectLock)
                    {
                        if (requestsRespository == null)
                        {
                            requestsRespository = new ManualRFQRepository();
                        }
                    }
                }
                return requestsRespository;
            }
        }

        /// <summary>
        /// Any exception is logged here and not rethrown, so the caller never sees a failed update.
        /// </summary>
        public void HandlerRFQUpdate(ManualRFQRequest ManualRFQRequestObj)
        {
            try
            {
                if ((ManualRFQRequestObj == null) || (String.IsNullOrEmpty(ManualRFQRequestObj.Id)))
                {
                    return;
                }

                // This lookup releases SyncRoot before the add, so HandleNewRequest repeats it
                // inside the lock before adding.
                ManualRFQRequest Request = GetRequestById(ManualRFQRequestObj.Id);

                if (Request == null)
                {
                    HandleNewRequest(ManualRFQRequestObj);
                    return;
                }

                // A known id is merged into the stored request; the incoming object itself is not
                // stored.
                Update(ManualRFQRequestObj, false);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at ManualRFQRepository.HandlerRFQUpdate ", ex);
            }
        }

        private void Update(ManualRFQRequest ManualRFQRequestObj, bool IsNew)
        {
            ManualRFQRequest Request = GetRequestById(ManualRFQRequestObj.Id);
            if (Request == null)
            {
                return;
            }
            // For a new request the stored object and the argument are the same instance, since
            // HandleNewRequest stores the argument. The returned list is what UpdateOnUIThread
            // later hands to UpdateUI; a null or empty list queues no refresh.
            List<String> PropertiesList = Request.Update(ManualRFQRequestObj, IsNew);

            if (IsNew)
            {
                if (NewRequestReceived != null)
                {
                    // Raised on the calling thread, not the dispatcher, and before any count
                    // change is reported.
                    NewRequestReceived(this, new MRFQEventArgs() { Id = Request.Id });
                }
            }

            if ((!IsNew) && (PropertiesList != null) && (PropertiesList.Count != 0))
            {
                System.Windows.Threading.Dispatcher PracticeViewDispatcher = System.Windows.Application.Current.Dispatcher;

                // BeginInvoke only queues the refresh, so this returns before the UI reads the
                // request's properties.
                PracticeViewDispatcher.BeginInvoke(updateDelegate, Request, PropertiesList);
            }

            // A closed request triggers a recount on every update that leaves it closed, not only
            // when it first closes, so listeners can receive the same count more than once.
            if (IsNew || Request.IsClosed)
            {
                NotifyActiveRequestsCountChanged();
            }
        }

        /// <summary>
        /// Runs later on the dispatcher thread and re-checks its arguments before touching the
        /// request.
        /// </summary>
        protected void UpdateOnUIThread(ManualRFQRequest RequestObj, List<String> PropertiesList)
        {
            if ((RequestObj == null) || (PropertiesList == null) || (PropertiesList.Count == 0))
            {
                return;
            }

            RequestObj.UpdateUI(PropertiesList);
        }

        private void HandleNewRequest(ManualRFQRequest ManualRFQRequestObj)
        {
            if ((ManualRFQRequestObj == null) || (String.IsNullOrEmpty(ManualRFQRequestObj.Id)))
            {
                return;
            }

            try
            {
                bool IsNew = false;

                // Lookup and add share one lock, so two threads handing in the same new id cannot
                // both add it; the later one falls through with IsNew false and is merged as an
                // ordinary update.
                lock (SyncRoot)
                {
                    ManualRFQRequest Request = GetRequestById(ManualRFQRequestObj.Id);

                    if (Request == null)
                    {
                        base.Add(ManualRFQRequestObj.Id, ManualRFQRequestObj);
                        // Formatting runs inside the lock, before any event or UI work sees the
                        // request.
                        ManualRFQRequestObj.ApplyFormatting();
                        IsNew = true;
                    }
                }

                // Called after SyncRoot is released, since Update takes it again and then raises
                // events.
                Update(ManualRFQRequestObj, IsNew);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception occured at ManualRFQRepository.HandleNewRequest", ex);
            }
        }

        /// <summary>
        /// Null or empty ids return null without locking; a missing id also returns null rather
        /// than throwing.
        /// </summary>
        public ManualRFQRequest GetRequestById(string Id)
        {
            if (String.IsNullOrEmpty(Id))
            {
                return null;
            }

            lock (SyncRoot)
            {
                if (!this.ContainsKey(Id))
                {
                    return null;
                }

                return this[Id];
            }
        }

        #endregion

        #region Events

        internal void NotifyActiveRequestsCountChanged()
        {
            try
            {
                // The count is computed even when nobody has subscribed.
                int ActiveRequestsCount = this.GetAllActiveRequests().Count;

                if (ActiveRequestsCountChanged != null)
                {
                    ActiveRequestsCountChanged(this, new ActiveMRFQCountChangedEventArg() { Count = ActiveRequestsCount });
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ERROR, "Exception at ManualRFQRepository.NotifyActiveRequestsCountChanged ", ex);
            }
        }

        #endregion

        #region Helpers

        public List<string> GetAllRequestIds()
        {
            // Copies the keys under SyncRoot so callers can iterate while the dictionary changes.
            lock (SyncRoot)
            {
                List<String> OrderIds = Keys.ToList();
                return OrderIds;
            }
        }

        /// <summary>
        /// Takes a key snapshot and then looks up each id separately, so each request's state is
        /// read at its own moment; an id whose lookup returns null is skipped.
        /// </summary>
        private List<ManualRFQRequest> GetAllActiveRequests()
        {
            List<ManualRFQRequest> ActiveRequestsList = new List<ManualRFQRequest>();

            List<String> RequestIdsList = this.GetAllRequestIds();

            for (int i = 0; i < RequestIdsList.Count; i++)
            {
                string Id = RequestIdsList[i];

                if (String.IsNullOrEmpty(Id))
                {
                    continue;
                }

                ManualRFQRequest RequestObj = GetRequestById(Id);

                if ((RequestObj != null) && (!RequestObj.IsClosed))
                {
                    ActiveRequestsList.Add(RequestObj);
                }
            }

            return ActiveRequestsList;
        }
        #endregion
    }
}
