/*
 * Subscribes to manual RFQ notifications after login and feeds every request received into
 * ManualRFQRepository. Dealer actions (decline, publish, withdraw, begin and end quote edit) are
 * sent back through GridAPIClient. InitializePostLogin has to run first: it clears the repository,
 * re-attaches the event handlers and subscribes if the user holds the permission. A successful
 * subscription response triggers a query for active RFQs, whose results are stored the same way as
 * live updates; failed responses are retried on a timer up to a limit. Each newly stored request
 * gets an expiry handler that re-queries the server and marks the request expired if no state
 * comes back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using BrameVan.Common.GridAPI;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using BrameVan.Portable.GlobalData;
using BrameVan.Common.Utils;
using BrameVan.Common.Data;
using BrameVan.Common.RefData;

namespace BrameVan.Common.OrderManagement
{
    /// <summary>
    /// This class is responsible for subscribing to the updates of the manual RFQ from the server.
    /// It will also save the manual RFQ received.
    /// </summary>
    public class ManualRFQManager
    {
        /// <summary>
        /// After this many retries, a further failed response stops retrying and queries active
        /// RFQs anyway.
        /// </summary>
        private const int MAX_RETRY_COUNT = 4;
        /// <summary>
        /// Delay in milliseconds before a failed subscription is retried.
        /// </summary>
        private const int SUBSCRIPTION_RETRY_INTERVAL = 5000;
        /// <summary>
        /// Delay in milliseconds after a request's expiry before its state is checked with the
        /// server.
        /// </summary>
        private const int MRFQ_STATUS_CHECK_INTERVAL = 2000;
        /// <summary>
        /// Reset by InitializePostLogin and incremented once per failed subscription response.
        /// </summary>
        private int retryCount = 0;


        public ManualRFQManager() { }

        #region Public methods

        /// <summary>
        /// Initializes the session. 
        /// </summary>
        public void InitializePostLogin()
        {
            // Clearing first keeps requests from an earlier session out of the new one.
            ManualRFQRepository.Instance.Clear();
            try
            {
                // Removing before adding keeps handlers from being attached twice when login
                // initialization runs again.
                GridAPIClient.Instance.ManualRFQUpdatesReceived -= OnManualRFQUpdatesReceived;
                GridAPIClient.Instance.ManualRFQSubscriptionResponseReceived -= OnManualRFQSubscriptionResponseReceived;
                GridAPIClient.Instance.ManualRFQActiveRequestsReceived -= OnManualRFQActiveRequestsReceived;
                ManualRFQRepository.Instance.NewRequestReceived -= OnNewManualRFQRequestReceived;
            }
            catch (Exception)
            { }
            finally
            {
                // In finally, so the handlers are attached even if a removal threw.
                GridAPIClient.Instance.ManualRFQUpdatesReceived += OnManualRFQUpdatesReceived;
                GridAPIClient.Instance.ManualRFQSubscriptionResponseReceived += OnManualRFQSubscriptionResponseReceived;
                GridAPIClient.Instance.ManualRFQActiveRequestsReceived += OnManualRFQActiveRequestsReceived;
                ManualRFQRepository.Instance.NewRequestReceived += OnNewManualRFQRequestReceived;
            }
            retryCount = 0;
            // Without the permission the handlers stay attached but no subscription is requested.
            if (AppData.UserPermissionsObj.AllowManualRFQ)
            {
                MakeSubscriptionForNotification();
            }
        }

        /// <summary>
        /// Matches the WaitOrTimerCallback shape used by the retry timer; both arguments are
        /// ignored.
        /// </summary>
        private void MakeSubscriptionForNotification(object Request, bool TimeOut)
        {
            MakeSubscriptionForNotification();
        }
        /// <summary>
        /// Declines the request specified.  
        /// </summary>
        /// <param name="RequestId">Requests identifier</param>
        public void DeclineRequest(string RequestId)
        {
            // Empty ids, unknown ids (which are logged) and closed requests send nothing. The
            // reject call runs on the caller's thread, unlike the other actions.
            if (string.IsNullOrEmpty(RequestId))
            {
                return;
            }
            ManualRFQRequest RequestObj = ManualRFQRepository.Instance.GetRequestById(RequestId);
            if (RequestObj == null)
            {
                MessageLogger.Instance.LogMessage("ManualRFQ: Decline request is not sent for Request Id: " + RequestId + ". Request not found");
                return;
            }
            if(RequestObj.IsClosed)
            {
                return;
            }
            GridAPIClient.Instance.RejectManualRFQRequest(RequestObj);
        }

        /// <summary>
        /// Withdraws the request specified.
        /// </summary>
        /// <param name="RequestId">Requests identifier</param>
        public void WithdrawPrice(string RequestId, bool EndRequestEdit)
        {
            if (string.IsNullOrEmpty(RequestId))
            {
                return;
            }
            ManualRFQRequest RequestObj = ManualRFQRepository.Instance.GetRequestById(RequestId);
            if (RequestObj == null)
            {
                return;
            }
            if (RequestObj.IsClosed)
            {
                return;
            }

            // Runs on a background task so the caller does not block. When editing also ends, the
            // end-edit call follows the withdraw by 500 ms.
            Action task = new Action(() =>
            {
                GridAPIClient.Instance.WithdrawManualRFQPrice(RequestObj);
                if (EndRequestEdit)
                {
                    Thread.Sleep(500);
                    GridAPIClient.Instance.EndManualRFQQuoteEdit(RequestObj);
                }
            });
            new Task(task).Start();
        }

        /// <summary>
        /// Publishes the price specified after making request state as price available.
        /// </summary>
        /// <param name="RequestId">Requests identifier</param>
        public void PublishPrice(string RequestId)
        {
            if (string.IsNullOrEmpty(RequestId))
            {
                return;
            }
            ManualRFQRequest RequestObj = ManualRFQRepository.Instance.GetRequestById(RequestId);
            if (RequestObj == null)
            {
                return;
            }
            if (RequestObj.IsClosed)
            {
                return;
            }

            Action task = new Action(() =>
            {
                // State is read when the task runs. A request still pending with the client is
                // first put into quote edit, and the price follows 500 ms later.
                if (RequestObj.State == MRFQRequestStates.PendingClient)
                {
                    GridAPIClient.Instance.BeginManualRFQQuoteEdit(RequestObj);
                    Thread.Sleep(500);
                }
                GridAPIClient.Instance.SendManualRFQPrice(RequestObj);
            });
            new Task(task).Start();
        }


        /// <summary>
        /// Ends the quote edit of the request specified when its price is available. 
        /// </summary>
        /// <param name="RequestId">Requests identifier</param>
        public void EndQuoteEdit(string RequestId)
        {
            if (string.IsNullOrEmpty(RequestId))
            {
                return;
            }
            ManualRFQRequest RequestObj = ManualRFQRepository.Instance.GetRequestById(RequestId);
            if (RequestObj == null)
            {
                return;
            }
            if (RequestObj.IsClosed)
            {
                return;
            }
            // Only a request in the QUOTED state has its edit ended; any other state does nothing.
            if (RequestObj.State == MRFQRequestStates.QUOTED)
            {
                Action task = new Action(() =>
                {
                    GridAPIClient.Instance.EndManualRFQQuoteEdit(RequestObj);
                });
                new Task(task).Start();
            }
        }

        /// <summary>
        /// Begins the quote edit of the request specified.
        /// </summary>
        /// <param name="RequestId">Requests identifier</param>
        public void StartQuoteEdit(string RequestId)
        {
            if (string.IsNullOrEmpty(RequestId))
            {
                return;
            }
            ManualRFQRequest RequestObj = ManualRFQRepository.Instance.GetRequestById(RequestId);
            if (RequestObj == null)
            {
                return;
            }
            if (RequestObj.IsClosed)
            {
                return;
            }

            Action task = new Action(() =>
            {
                // Quote edit starts only from PendingClient, checked on the background task at run
                // time.
                if (RequestObj.State == MRFQRequestStates.PendingClient)
                {
                    GridAPIClient.Instance.BeginManualRFQQuoteEdit(RequestObj);
                }
            });
            new Task(task).Start();
        }
        #endregion

        #region Private methods
        private void MakeSubscriptionForNotification()
        {
          
            // With no valid session nothing is sent, so no response arrives and a pending retry
            // chain stops here.
            if (!GridAPIClient.Instance.SessionValid)
            {
                return;
            }
            
            GridAPIClient.Instance.SubscribeForManualRFQUpdates();
        }

        private void OnManualRFQSubscriptionResponseReceived(object sender, ResponseEventArgs e)
        {
            if (e.Successful)
            {
                MessageLogger.Instance.LogMessage("Subscribe for Manual RFQ Notifications Successful.");
                GridAPIClient.Instance.QueryActiveManualRFQs();
            }
            else
            {
                // Worked case: failures one to four raise retryCount to 1–4 and each schedules
                // another attempt 5 s later. The fifth failure finds retryCount at 4, logs the
                // error and queries active RFQs without subscribing.
                if (retryCount >= MAX_RETRY_COUNT)
                {
                    MessageLogger.Instance.LogMessage("Error: Subscribe for Manual RFQ Notifications failed.");
                    GridAPIClient.Instance.QueryActiveManualRFQs();
                }
                else
                {
                    retryCount++;
                    MessageLogger.Instance.LogMessage("Error: Subscribe For Manual RFQ  Notifications failed. Retry Count: " + Converter.ConvertToString(retryCount));
                    // Nothing signals this handle, so the callback runs once on timeout after
                    // SUBSCRIPTION_RETRY_INTERVAL; the final true limits it to a single call.
                    AutoResetEvent _subscriptionRetryTimeOutWaitHandle = new AutoResetEvent(false);
                    ThreadPool.RegisterWaitForSingleObject(_subscriptionRetryTimeOutWaitHandle, this.MakeSubscriptionForNotification, null, SUBSCRIPTION_RETRY_INTERVAL, true);
                }
            }
        }

        /// <summary>
        /// Skips a null argument, a failed query and an empty list, as well as null entries. Each
        /// remaining request goes to HandlerRFQUpdate exactly as a live update would.
        /// </summary>
        void OnManualRFQActiveRequestsReceived(object sender, MRFQActiveRequestsEventArgs e)
        {
            if(e == null)
            {
                return;
            }
            if(!(e.Successful) || e.ActiveRequests == null)
            {
                MessageLogger.Instance.LogMessage("ManualRFQ: Get active requests query failed: ");
                return;
            }
            if (e.ActiveRequests.Count == 0)
            {
                return;
            }
            foreach(ManualRFQRequest RequestObj in e.ActiveRequests)
            {
                if(RequestObj == null)
                {
                    continue;
                }
                MessageLogger.Instance.LogMessage("ManualRFQ: Request retrived in active RFQ's query: " + RequestObj.Id + "|" + RequestObj.State);
                ManualRFQRepository.Instance.HandlerRFQUpdate(RequestObj);
            }
        }


        /// <summary>
        /// Re-applies formatting to every stored request and pushes the changed property names to
        /// the UI. An exception is logged and stops the loop for the remaining requests.
        /// </summary>
        public void ApplySettings()
        {
            try
            {
                var requestIds = ManualRFQRepository.Instance.GetAllRequestIds();
                ManualRFQRequest RequestObj;
                List<string> updatedProperies;
                foreach (var requestId in requestIds)
                {
                    RequestObj = ManualRFQRepository.Instance.GetRequestById(requestId);
                    if (RequestObj != null)
                    {
                        updatedProperies = RequestObj.ApplyFormatting();
                        UpdateOnUIThread(RequestObj, updatedProperies);
                    }                                        
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.ALL, "Exception at ManualRFQManager.ApplySettings ", ex);
            }
        }

        /// <summary>
        /// Detaches the three GridAPIClient handlers and empties the repository. The repository's
        /// NewRequestReceived handler stays attached until InitializePostLogin removes and re-adds
        /// it.
        /// </summary>
        public void ReleaseResources()
        {
            GridAPIClient.Instance.ManualRFQUpdatesReceived -= OnManualRFQUpdatesReceived;
            GridAPIClient.Instance.ManualRFQSubscriptionResponseReceived -= OnManualRFQSubscriptionResponseReceived;
            GridAPIClient.Instance.ManualRFQActiveRequestsReceived -= OnManualRFQActiveRequestsReceived;
            ManualRFQRepository.Instance.Clear();
        }

        /// <summary>
        /// Skips a null or empty batch and null entries; each request is logged and passed to the
        /// repository in order.
        /// </summary>
        private void OnManualRFQUpdatesReceived(object sender, ManualRFQUpdateEventArgs e)
        {
            if (e == null || e.ManualRFQUpdateCollection == null || e.ManualRFQUpdateCollection.Count == 0)
            {
                return;
            }

            for (int i = 0; i < e.ManualRFQUpdateCollection.Count; i++)
            {
                var RequestObj = e.ManualRFQUpdateCollection[i];
                if (RequestObj != null)
                {
                    MessageLogger.Instance.LogMessage("ManualRFQ: Update message received at MRFQManager.  Id: " + RequestObj.Id + " |" + RequestObj.State);
                    ManualRFQRepository.Instance.HandlerRFQUpdate(RequestObj);
                }
            }

        }
        /// <summary>
        /// Hooks the expiry event of each request once it is stored, provided the repository can
        /// still find it by id.
        /// </summary>
        private void OnNewManualRFQRequestReceived(object sender, MRFQEventArgs e)
        {
            if (e == null || string.IsNullOrEmpty(e.Id))
            {
                return;
            }

            ManualRFQRequest RequestObj = ManualRFQRepository.Instance.GetRequestById(e.Id);
            if (RequestObj == null)
            {
                return;
            }
            RequestObj.ExpiryTimeOut += OnRequestExpiryTimeOut;
        }

        /// <summary>
        /// Runs only for a sender that is a request still in the repository. After a 2 s wait on a
        /// pool thread, a request closed in the meantime is left alone. Otherwise the server is
        /// asked for its current state: failure, timeout or no request marks it EXPIRED locally,
        /// refreshes the UI and announces the changed active count. A successful answer goes
        /// through HandlerRFQUpdate like any update.
        /// </summary>
        private void OnRequestExpiryTimeOut(object sender, EventArgs e)
        {
            ManualRFQRequest ReqObj = sender as ManualRFQRequest;
            if (ReqObj == null)
            {
                return;
            }

           ManualRFQRequest RequestObj = ManualRFQRepository.Instance.GetRequestById(ReqObj.Id);            
           if (RequestObj == null)
           {
               return;
           }

            Action task = new Action(() =>
                {
                    System.Threading.Thread.Sleep(MRFQ_STATUS_CHECK_INTERVAL);
                    if (!RequestObj.IsClosed )
                    {
                        var request = GridAPIClient.Instance.GetManualRFQById(ReqObj.Id);                        
                        if (!request.Successful || request.RequestTimedOut || request.RequestObj == null)                        
                        {
                            MessageLogger.Instance.LogMessage("ManualRFQ: Unable to retrive latest state of the request. Setting state to Expired for request: " + RequestObj.Id + "|" + RequestObj.State);
                            List<string> updatedProperties = RequestObj.UpdateState(MRFQRequestStates.EXPIRED);                           
                            UpdateOnUIThread(RequestObj, updatedProperties);
                            ManualRFQRepository.Instance.NotifyActiveRequestsCountChanged();
                        }
                        else
                        {
                            MessageLogger.Instance.LogMessage("ManualRFQ: Latest state retrived message received at MRFQManager for Id: " + request.RequestObj.Id + " |" + request.RequestObj.State);
                            ManualRFQRepository.Instance.HandlerRFQUpdate(request.RequestObj);
                        }
                    }
                });
            Task.Run(task);
        }
     
        /// <summary>
        /// Null arguments are ignored. A background task queues UpdateUI on the application's
        /// dispatcher with BeginInvoke, so the caller never waits for the UI thread.
        /// </summary>
        private void UpdateOnUIThread(ManualRFQRequest RequestObj, List<string>  UpdatedProperties)
        {
            if(RequestObj == null || UpdatedProperties == null)
            {
                return;
            }

            Action updateTask = new Action(() =>
            {
                RequestObj.UpdateUI(UpdatedProperties);
            });

            new Task(() =>
            {
                Dispatcher dispatcher = Application.Current.Dispatcher;
                dispatcher.BeginInvoke(updateTask, new object[0]);
            }).Start();
        }
	    #endregion
    }
}
