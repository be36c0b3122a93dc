/*
 * Drives a periodic heartbeat over HttpManager and turns its replies into latency figures,
 * disconnection alerts and SSO renewal logs. StartHeartbeatRequests blocks its thread in a loop
 * that sends requests through SendHeartbeatRequest. OnHttpResponseReceived, subscribed in the
 * constructor, clears the pending flag and wakes that loop through the shared AutoResetEvent.
 * Subclasses supply the interval, the URL and the reply parsing, and repeated failures over a
 * minimum time raise SessionDisconnected. Latency comes either from HTTP round trips or from
 * UpdateLatency(long), depending on IsWebSocketActive.
 */
using System;

using Newtonsoft.Json.Linq;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    public abstract class SessionManager
    {
        protected ConnectionProperties conProps;
        protected HttpManager httpManager;

        protected string loggedInUserOrgName;
        protected string loggedInUserName;

        object objLock;

        System.Threading.AutoResetEvent autoResetEvent;
        /// <summary>
        /// Both flags are written by the response handler or by Stop and read by the loop thread,
        /// hence volatile.
        /// </summary>
        volatile bool heartbeatRequestsStopped;
        volatile bool heartbeatResponsePending;

        protected int failedHeartbeats;
        protected DateTime timeFirstDisconnectionOccured;

        /// <summary>
        /// Set at construction time, so the first loop pass waits out the rest of an interval
        /// before sending the first heartbeat.
        /// </summary>
        DateTime timeLastHeartbeatRequestSent = DateTime.UtcNow;

        protected LatencyInfo latencyInfo;
        protected bool isWebSocketActive;
        public SessionManager(ConnectionProperties ConProps, HttpManager HttpManagerObj, string OrgName, string UserName)
        {
            conProps = ConProps;
            httpManager = HttpManagerObj;
            loggedInUserOrgName = OrgName;
            loggedInUserName = UserName;

            latencyInfo = new LatencyInfo();
            // Every response from this HttpManager reaches OnHttpResponseReceived, which
            // dispatches by request type.
            httpManager.HttpResponseReceived += new HttpResponseEventHandler(OnHttpResponseReceived);

            objLock = new object();

            autoResetEvent = new System.Threading.AutoResetEvent(false);
        }

        public abstract void Start();

        public void Stop()
        {
            // Stop does not signal the event, so the loop exits only once its current wait ends,
            // which can take up to about one interval.
            heartbeatRequestsStopped = true;
        }

        public event EventHandler SessionDisconnected;

        public bool IsWebSocketActive
        {
            get { return isWebSocketActive; }
            set { isWebSocketActive = value; }
        }

        protected abstract int GetHeartbeatInterval();

        public void StartHeartbeatRequests()
        {
            failedHeartbeats = 0;
            while (true)
            {
                // Measured before any wait in this pass; the pending check below still uses this
                // earlier value.
                double msSinceHbSent = DateTime.UtcNow.Subtract(timeLastHeartbeatRequestSent).TotalMilliseconds;

                if (msSinceHbSent < GetHeartbeatInterval())
                {
                    autoResetEvent.WaitOne(GetHeartbeatInterval() - (int)msSinceHbSent);
                }

                if (heartbeatRequestsStopped)
                {
                    break;
                }


                // While a reply is outstanding and less than 30000 ms had passed, the loop polls
                // every 30 ms. Past that, the pending request is given up and a new heartbeat is
                // sent.
                if (heartbeatResponsePending && msSinceHbSent < (60000 / 2))
                {
                    autoResetEvent.WaitOne(30);
                    continue;
                }
                else
                {
                    try
                    {
                        heartbeatResponsePending = true;
                        SendHeartbeatRequest();
                    }
                    catch
                    {
                        // If sending throws, the pending flag is cleared so the next pass can send
                        // again.
                        heartbeatResponsePending = false;
                    }

                    // A reply sets the event and ends this wait early; otherwise the wait lasts
                    // the interval plus 5 ms.
                    autoResetEvent.WaitOne(GetHeartbeatInterval() + 5);
                }
            }
        }

        protected abstract string GetHeartbeatURL();

        public void SendHeartbeatRequest()
        {
            // Stamped before the URL is built, so the interval is measured from the start of each
            // send.
            timeLastHeartbeatRequestSent = DateTime.UtcNow;

            RequestState RequestStateObj = new RequestState();

            RequestStateObj.Url = GetHeartbeatURL();

            RequestStateObj.Method = MethodType.GET;
            RequestStateObj.Type = RequestType.Heartbeat;
            // The 30000 ms timeout matches the loop's limit for a pending reply.
            RequestStateObj.Timeout = (60000 / 2);

            httpManager.SendRequest(RequestStateObj);
        }

        protected abstract void ProcessHeartbeatResponse(RequestState RequestStateObj);

        private void ProcessSSORenewTokenResponse(RequestState RequestStateObj)
        {
            if (!RequestStateObj.IsSuccessful)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG_LOG, LogLevels.SIMPLE, "FX Grid Client API: SSO token renewal failed due to http error. " + RequestStateObj.ErrorCode);
                return;
            }

            MessageLogger.Instance.LogMessage(MessageLogTypes.DEBUG_LOG, LogLevels.SIMPLE, "FX Grid Client API: SSO token renewal complete. Response received:\r\n" + RequestStateObj.ResposeText);
        }

        /// <summary>
        /// Raises SessionDisconnected synchronously, on the thread that delivered the heartbeat
        /// reply.
        /// </summary>
        void NotifySessionDisconnection()
        {
            EventHandler EvHandler = new EventHandler(NotifySessionDisconnection);
            EvHandler?.Invoke(this, new EventArgs());
        }

        void NotifySessionDisconnection(object sender, EventArgs e)
        {
            SessionDisconnected?.Invoke(sender, e);
        }

        /// <summary>
        /// Completes an asynchronous delegate call whose AsyncState is the EventHandler, and
        /// swallows any exception from EndInvoke.
        /// </summary>
        void SessionDisconnectionNotified(IAsyncResult Ar)
        {
            if (Ar == null)
            {
                return;
            }

            try
            {
                EventHandler EvHandler = Ar.AsyncState as EventHandler;
                EvHandler?.EndInvoke(Ar);
            }
            catch
            {

            }
        }

        protected void UpdateLatency(RequestState RequestStateObj)
        {
            // HTTP round trips feed latency only while the WebSocket is inactive, and
            // UpdateLatency(long) covers the active case, so exactly one source is used at a time.
            if (RequestStateObj == null || isWebSocketActive)
            {
                return;
            }
            try
            {
                long RequestSentTime = RequestStateObj.RequestTimeStamp;
                long ResponseReceivedTime = RequestStateObj.ResponseTimeStamp;

                latencyInfo.UpdateLatency(ResponseReceivedTime - RequestSentTime);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.DEBUG_LOG, "Exception at SessionManager.UpdateLatency.", ex);
            }
        }

        public void UpdateLatency(long Latency)
        {
            if (!isWebSocketActive)
            {
                return;
            }
            latencyInfo.UpdateLatency(Latency);
        }

        protected void OnHttpResponseReceived(object sender, RequestState RequestStateObj)
        {
            switch (RequestStateObj.Type)
            {
                case RequestType.Heartbeat:

                    // The flag is cleared and the event signalled before success is checked, so
                    // the loop also wakes on failures.
                    heartbeatResponsePending = false;
                    autoResetEvent.Set();
                    if (!RequestStateObj.IsSuccessful)
                    {
                        failedHeartbeats++;
                        if (failedHeartbeats == 1)
                        {
                            // Only the first failure of a run sets the start time; a success
                            // resets the count, and the next failure starts a new run.
                            timeFirstDisconnectionOccured = DateTime.Now;
                        }
                        try
                        {
                            TimeSpan TsFDT = new TimeSpan(timeFirstDisconnectionOccured.Ticks);
                            TimeSpan TsCT = new TimeSpan(DateTime.Now.Ticks);

                            double msSinceFirstDisconnection = TsCT.TotalMilliseconds - TsFDT.TotalMilliseconds;

                            // Notifies from the third consecutive failure once the time since the
                            // first reaches MinWaitTimeToDisconnectSession ms. For example, with a
                            // value of 10000, failures at 0, 5 and 12 s notify at the third, and
                            // every later failure notifies again until a success arrives.
                            if (failedHeartbeats > 2 && msSinceFirstDisconnection >= SessionControlParameters.MinWaitTimeToDisconnectSession)
                            {
                                NotifySessionDisconnection();
                            }
                        }
                        catch
                        {

                        }
                        return;
                    }
                    else
                    {
                        // Because the count is reset first, subclasses see a zero count when
                        // ProcessHeartbeatResponse runs.
                        failedHeartbeats = 0;
                        ProcessHeartbeatResponse(RequestStateObj);
                    }
                    break;

                case RequestType.SSORenewToken:
                    ProcessSSORenewTokenResponse(RequestStateObj);
                    break;
            }
        }
    }
}
