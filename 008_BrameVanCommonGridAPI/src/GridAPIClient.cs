/*
 * Holds the single client instance and builds its transport pieces: one AppHttpManager for
 * ordinary calls, plus a separate AppHttpManager for each heartbeat session manager and
 * long-polling poller. The base class calls the overrides that start the primary and secondary
 * sessions. The primary poller is started on its own thread after a wait and a further delay.
 */
using System;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using BrameVan.Portable.Finance;
using System.Threading;
namespace BrameVan.Common.GridAPI
{
    public class GridAPIClient : GridAPIClientBase
    {
        static GridAPIClient gridAPIClient;

        private GridAPIClient(ConnectionProperties ConProps)
        {
            httpManager = new AppHttpManager();
            conProps  = ConProps;
            asyncMessagePublisher = new CommonAsyncMessagePublisher(this);     
            httpManager.HttpResponseReceived += new HttpResponseEventHandler(OnHttpResponseReceived);

        }

        /// <summary>
        /// Only the first call creates the client. Later calls keep the existing instance and
        /// ignore their ConnectionProperties.
        /// </summary>
        public static void Initialize(ConnectionProperties ConProps)
        {
            if (gridAPIClient == null)
            {
                gridAPIClient = new GridAPIClient(ConProps);
            }
        }

        /// <summary>
        /// Throws until Initialize has run.
        /// </summary>
        public static GridAPIClient Instance
        {
            get
            {
                if (gridAPIClient == null)
                {
                    throw new Exception("Not initialized");
                }
                return gridAPIClient;
            }
        }         
    
        protected override void StartPrimarytHeartbeatRequests()
        {
            primarySessionManager = new CommonPrimarySessionManager(conProps, new AppHttpManager(), loginRequest.Organization, loginRequest.User);
            primarySessionManager.SessionDisconnected += new EventHandler(OnPrimarySessionDisconnected);
            primarySessionManager.Start();
        }

        protected override void StartSecondaryHeartbeatRequests()
        {
            secondarySessionManager = new CommonSecondarySessionManager(conProps, new AppHttpManager(), loginRequest.Organization, loginRequest.User);
            secondarySessionManager.SessionDisconnected += new EventHandler(OnSecondarySessionDisconnected);
            secondarySessionManager.Start();
        }

        protected override void StartPrimaryPoller()
        {          
            // Pollers exist only for long polling; with any other polling type nothing is started
            // here.
            if (PollingType != PollingTypes.LongPolling)
            {
                return;
            }
            subscriptionStarter = new AutoResetEvent(false);
            ThreadStart PollerStarter = new ThreadStart(StartPrimaryPollerAsync);
            Thread poller = new Thread(PollerStarter);
            poller.Start();
        }

        private void StartPrimaryPollerAsync()
        {
            // Waits until subscriptionStarter is signalled or 3000 ms pass, whichever comes first,
            // so the poller is built even if no signal arrives.
            subscriptionStarter.WaitOne(3000);
            primaryPoller = new CommonPrimaryPoller(conProps, new AppHttpManager(), loginRequest.Organization, loginRequest.User);
            primaryPoller.PollingResponseReceived += new Portable.GridAPI.Poller.PollingResponseEventHandler(OnPollingResponseReceived);
            primaryPoller.SessionDisconnected += new EventHandler(OnPrimarySessionDisconnected);
            // The poller starts on a task after another 1000 ms, so with no signal it begins about
            // 4 s after StartPrimaryPoller. The websocket state update below does not wait for
            // that start.
            Action pollerStart = new Action(() => { DelayedStartPrimaryPoller(); });
            new System.Threading.Tasks.Task(pollerStart).Start();
            UpdateWebSocketStateInSessionManager();
        }
        
        protected override void StartSecondaryPoller()
        {
            // Nothing is started for the secondary session unless the current session is valid.
            if (!sessionValid)
            {
                return;
            }
            if (PollingType != PollingTypes.LongPolling)
            {
                return;
            }

            // The poller is created only once; later calls reuse it and start heartbeats only if
            // they are still missing.
            if (secondaryPoller == null)
            {
                secondaryPoller = new CommonSecondaryPoller(conProps, new AppHttpManager(), loginRequest.Organization, loginRequest.User);
                secondaryPoller.PollingResponseReceived += new Portable.GridAPI.Poller.PollingResponseEventHandler(OnPollingResponseReceived);
                secondaryPoller.SessionDisconnected += new EventHandler(OnSecondarySessionDisconnected);
                secondaryPoller.Start();
            }
            if (secondarySessionManager == null)
            {
                StartSecondaryHeartbeatRequests();
            }
            UpdateWebSocketStateInSessionManager();
        }

        protected override bool IsWebSocketEnabled(LoginResponse LoginResponseObj)
        {         
          return base.IsWebSocketEnabled(LoginResponseObj); 
        }       

        protected override void CreateWebSocket()
        {
            // The websocket shares the client's main AppHttpManager instead of a new one.
            webSocketManager = new SocketIOManager(conProps, loginRequest.Organization, loginRequest.User, httpManager);         
        }

        private void DelayedStartPrimaryPoller()
        {
            Thread.Sleep(1000);
            primaryPoller.Start();
        }
      
    }
}
