/*
 * Polls a server over HTTP on a background loop and turns each polling response into typed async
 * messages for subscribers. StartPolling sends a GET request through the shared HttpManager, then
 * waits on an AutoResetEvent that the response handler sets, so a reply ends the wait early. A
 * volatile pending flag keeps a second request from going out while one is outstanding. Responses
 * are parsed by an AsyncMessageResponseProcessor, whose ack id list is sent with the next request.
 * Consecutive failures are counted and raise SessionDisconnected once they have lasted long
 * enough. Subclasses supply the URL and interval.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BrameVan.Portable.GlobalData;
using Newtonsoft.Json;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    public abstract class Poller
    {
        #region Events

        public delegate void PollingResponseEventHandler(object sender, IDictionary<AsyncMessageTypes, Object> e);

        public event PollingResponseEventHandler PollingResponseReceived;
        public event EventHandler SessionDisconnected;

        #endregion Events

        #region ValueObjects

        /// <summary>
        /// Set at construction, so the first loop pass waits until one interval has passed since
        /// the poller was created.
        /// </summary>
        private DateTime timeLastPollingRequestSent = DateTime.UtcNow;
        protected ConnectionProperties conProps;
        protected HttpManager httpManager;
        protected string loggedInUserOrgName;
        protected string loggedInUserName;
        private object objLock;

        private AutoResetEvent autoResetEvent;
        private AsyncMessageResponseProcessor asyncMessageResponseProcessor = null;
        /// <summary>
        /// Volatile because Stop and the response handler may run on threads other than the polling
        /// loop.
        /// </summary>
        private volatile bool pollingStopped = false;
        private volatile bool pollingResponsePending = false;
        protected int failedPollingRequests;
        protected DateTime timeFirstDisconnectionOccured;

        #endregion ValueObjects

        #region Constructor

        public Poller(ConnectionProperties ConProps, HttpManager HttpManagerObj, string OrgName, String UserName)
        {
            try
            {
                conProps = ConProps;
                httpManager = HttpManagerObj;
                loggedInUserOrgName = OrgName;
                loggedInUserName = UserName;
                // The handler receives every response the HttpManager reports, so it filters for
                // polling requests itself.
                httpManager.HttpResponseReceived += new HttpResponseEventHandler(OnPollingResponseReceived);
                asyncMessageResponseProcessor = new AsyncMessageResponseProcessor();
                objLock = new object();
                autoResetEvent = new AutoResetEvent(false);
            }
            catch (Exception ex)
            {
                // A failure here is only logged, so later fields may stay null and the poller is
                // left partly built.
                MessageLogger.Instance.LogException(MessageLogTypes.SESSION, "FX Grid Client API: Exception at Poller.Poller:", ex);
            }
        }

        #endregion Constructor

        #region Implementable Methods

        public abstract void Start();
        protected abstract int GetPollingInterval();
        protected abstract string GetPollingURL();

        #endregion Implementable Methods

        #region Polling Business Logic

        /// <summary>
        /// The flag is read only after the loop's current wait ends, so StartPolling returns on its
        /// next check.
        /// </summary>
        public void Stop()
        {
            pollingStopped = true;
        }

        /// <summary>
        /// Blocks the calling thread until Stop is called. Example with interval 200: if the last
        /// send was 120 ms ago, waitTime is 120 and the loop waits 80 ms or until a response sets
        /// the event.
        /// </summary>
        public void StartPolling()
        {
            int waitTime;

            failedPollingRequests = 0;
            while (true)
            {
                waitTime = (int)(DateTime.UtcNow - timeLastPollingRequestSent).TotalMilliseconds;
                if (waitTime < this.GetPollingInterval())
                {
                    autoResetEvent.WaitOne(this.GetPollingInterval() - waitTime);
                }

                if (pollingStopped)
                    return;

                // While a response is outstanding and fewer than 7000 ms (the request timeout)
                // have passed, the loop rechecks every 30 ms instead of sending. After that it
                // sends again even if no response has come.
                if ((pollingResponsePending == true) && (waitTime < 7000))
                {
                    autoResetEvent.WaitOne(30);
                    continue;
                }

                try
                {
                    // Marked pending before sending so that a reply arriving during SendRequest
                    // can clear it without being overwritten afterward.
                    pollingResponsePending = true;
                    this.SendPollingRequest();
                }
                catch
                {
                    // If sending throws, no response will clear the flag, so it is cleared here.
                    pollingResponsePending = false;
                }
                // Waits one interval plus 5 ms, or less if a response sets the event.
                autoResetEvent.WaitOne(this.GetPollingInterval() + 5);
            }
        }

        protected void SendPollingRequest()
        {
            // Stamped before the request goes out, so the loop's interval is measured from the
            // send and not from the reply.
            timeLastPollingRequestSent = DateTime.UtcNow;
            RequestState RequestStateObj = new RequestState();
            string PollingUrl = this.GetPollingURL();
            // Ids held by the processor ride along as the ackIdList query parameter; nothing is
            // appended when the list is null or empty.
            String AckIdList = asyncMessageResponseProcessor.GetAckIdList();
            if (!String.IsNullOrEmpty(AckIdList))
            {
                PollingUrl = PollingUrl + "&ackIdList=" + AckIdList;
            }
            RequestStateObj.Url = PollingUrl;
            RequestStateObj.Method = MethodType.GET;
            RequestStateObj.Type = RequestType.Polling;
            // Matches the 7000 ms limit that the loop uses before it gives up waiting on a pending
            // response.
            RequestStateObj.Timeout = 7000;

            MessageLogger.Instance.LogMessage(MessageLogTypes.SESSION, LogLevels.VERBOSE, "FX Grid Client API: Sending polling request. " + RequestStateObj.Url);
            httpManager.SendRequest(RequestStateObj);
        }

        protected void OnPollingResponseReceived(object sender, RequestState RequestStateObj)
        {
            if (RequestStateObj == null || RequestStateObj.Type != RequestType.Polling)
                return;

            // Clearing the flag and setting the event wake StartPolling at once, so the next poll
            // is not delayed by the rest of this handler.
            pollingResponsePending = false;
            autoResetEvent.Set();

            CheckPollingFailure(RequestStateObj);

            if (RequestStateObj.IsSuccessful == false)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.SESSION, LogLevels.INFORMATION, "FX Grid Client API: Polling request failed." + RequestStateObj.ResposeText);
            }
            else
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.SESSION, LogLevels.VERBOSE, "FX Grid Client API: Polling response received.\r\n" + RequestStateObj.ResposeText);
            }

            // Failed responses are still passed to the processor; subscribers are called only when
            // it yields at least one message.
            IDictionary<AsyncMessageTypes, Object> _responses = asyncMessageResponseProcessor.Process(RequestStateObj.ResposeText);

            if (_responses == null || _responses.Keys.Count == 0)
                return;

            if (PollingResponseReceived != null)
            {
                PollingResponseReceived(this, _responses);
            }
        }

        /// <summary>
        /// failedPollingRequests counts consecutive failures and any success resets it to 0. On the
        /// third and later failures, once the time since the first failure reaches
        /// MinWaitTimeToDisconnectSession in milliseconds, SessionDisconnected is raised on every
        /// further failure until a success.
        /// </summary>
        protected void CheckPollingFailure(RequestState RequestStateObj)
        {
            if (RequestStateObj.IsSuccessful == false)
            {
                failedPollingRequests++;
                if (failedPollingRequests == 1)
                {
                    timeFirstDisconnectionOccured = DateTime.Now;
                }
                try
                {
                    // Both times are converted through ticks, so the gap is in milliseconds of
                    // local time.
                    TimeSpan ts1 = new TimeSpan(timeFirstDisconnectionOccured.Ticks);
                    TimeSpan ts2 = new TimeSpan(DateTime.Now.Ticks);
                    double _timeGap = ts2.TotalMilliseconds - ts1.TotalMilliseconds;
                    if (this.failedPollingRequests > 2 &&
                        _timeGap >= SessionControlParameters.MinWaitTimeToDisconnectSession)
                    {
                        NotifySessionDisconnection();
                    }
                }
                catch { }
            }
            else
            {
                failedPollingRequests = 0;
            }
        }

        private void NotifySessionDisconnection()
        {
            EventHandler _eventHandler = new EventHandler(NotifySessionDisconnection);
            if (_eventHandler != null)
            {
                _eventHandler.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Raises SessionDisconnected synchronously on the caller's thread, which is the
        /// HttpManager's response thread.
        /// </summary>
        private void NotifySessionDisconnection(Object sender, EventArgs e)
        {
            if (SessionDisconnected != null)
            {
                SessionDisconnected(sender, e);
            }
        }

        private void SessionDisconnectionNotified(IAsyncResult Ar)
        {
            if (Ar == null)
                return;
            try
            {
                EventHandler _eventHandler = Ar.AsyncState as EventHandler;
                if (_eventHandler != null)
                {
                    _eventHandler.EndInvoke(Ar);
                }
            }
            catch { }
        }

        #endregion Polling Business Logic
    }

    /// <summary>
    /// Remains abstract because Start is left to a further subclass.
    /// </summary>
    public abstract class PrimaryPoller : Poller
    {
        #region Static Declarations

        private const string SHORT_POLL_WAIT_TIME = "50";
        private const string NORMAL_POLL_WAIT_TIME = "1000";
        /// <summary>
        /// For the first 150 URLs the wMs parameter is 50; from the 151st URL onward it is 1000.
        /// </summary>
        private const Int64 MAX_POLL_COUNT_TO_INCREASE_WAIT_TIME = 150;

        #endregion Static Deaclarations

        #region ValueObjects

        private Int64 pollCount;

        #endregion ValueObjects

        #region Constructor

        public PrimaryPoller(ConnectionProperties ConProps, HttpManager HttpManagerObj, string OrgName, String UserName)
            : base(ConProps, HttpManagerObj, OrgName, UserName)
        {
        }


        #endregion Constructor

        #region Polling Business Logic

        protected override int GetPollingInterval()
        {
            return 200;
        }

        protected override string GetPollingURL()
        {
            // Counted per URL built, so every send advances it, including sends that fail.
            pollCount++;
            String _url = this.conProps.GetHTTPServerURL() + "/jmsproxy?cmd=P&f=4&wMs=$POLL_WAIT_TIME$&ts=$TIME_STAMP$&lmc=0&un=$USER_ORG$";
            // Ticks of the current local time give each request a different ts value.
            _url = _url.Replace("$TIME_STAMP$", DateTime.Now.Ticks.ToString());
            // The un parameter is the user name and the organisation name joined by an underscore,
            // for example "alice_acme".
            _url = _url.Replace("$USER_ORG$", this.loggedInUserName + "_" + this.loggedInUserOrgName);
            if (pollCount <= MAX_POLL_COUNT_TO_INCREASE_WAIT_TIME)
            {
                _url = _url.Replace("$POLL_WAIT_TIME$", SHORT_POLL_WAIT_TIME);
            }
            else
            {
                _url = _url.Replace("$POLL_WAIT_TIME$", NORMAL_POLL_WAIT_TIME);
            }

            return _url;
        }

        #endregion Polling Business Logic
    }

    public abstract class SecondaryPoller : Poller
    {
        #region Constructor

        public SecondaryPoller(ConnectionProperties ConProps, HttpManager HttpManagerObj, string OrgName, String UserName)
            : base(ConProps, HttpManagerObj, OrgName, UserName)
        {
        }

        #endregion Constructor

        #region Polling Business Logic

        protected override int GetPollingInterval()
        {
            return 200;
        }

        protected override string GetPollingURL()
        {
            // Unlike the primary poller, this path always sends wMs=1000 and keeps no poll count.
            String _url = this.conProps.GetHTTPServerURL() + "/ss/jmsproxy?cmd=P&f=4&wMs=1000&ts=$TIME_STAMP$&lmc=0&un=$USER_ORG$";
            _url = _url.Replace("$TIME_STAMP$", DateTime.Now.Ticks.ToString());
            _url = _url.Replace("$USER_ORG$", this.loggedInUserName + "_" + this.loggedInUserOrgName);

            return _url;
        }

        #endregion Polling Business Logic
    }
}
