/*
 * Client-side gateway that signs a user in to the grid's HTTP server, keeps the session flags the
 * other calls depend on, and wraps each server operation as a RequestState handed to a manager.
 * Most calls follow one pattern: build a URL from conProps.GetHTTPServerURL plus a fixed path,
 * fill a RequestState, attach an AutoResetEvent as AdditionalData, send through httpManager, block
 * on WaitOne, then read ResposeText, ResponseBytes or IsSuccessful. The market book, trade tick
 * and asynchronous benchmark subscriptions instead attach their request objects and return as soon
 * as the send call does, so their outcome is not part of any return value. Login must succeed
 * first, since several calls return early while sessionValid is false; Login also starts
 * heartbeats and polling through abstract hooks that a derived class supplies, and Logout stops
 * them and clears sessionValid.
 */
using System;
using System.Text;
using System.Net;
using System.IO;
using System.Threading;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Gateway for comunication with the grid
    /// </summary>
    public abstract partial class GridAPIClientBase : IGridAPIClient
    {
        #region Events

        private CcyPairSupportDataEventHandler i;

        private MarketBookSubscriptionResponseEventHandler j;
        private MarketBookSubscriptionResponseEventHandler MarketBookSubscriptionResponseReceivedForNonSession;
        private MarketBookUpdateEventHandler l;

        private TradeTickSubscriptionResponseEventHandler m;
        private TradeTickSubscriptionResponseEventHandler TradeTickSubscriptionResponseReceivedForNonSession;
        private TradeTickUpdateEventHandler o;

        private FXBenchmarkPriceSubscriptionResponseEventHandler p;
        private FXBenchmarkPriceUpdateEventHandler FXBenchmarkPriceUpdated;

        private PositionSubscriptionResponseEventHandler r;
        private PositionSubscriptionResponseEventHandler PositionSubscriptionResponseReceivedForBulkSubs;
        private PositionsUpdateEventHandler PositionsUpdated;

        private OrderBookUpdateEventHandler OrderBookUpdated;
        private ChiefDealerNotificationEventHandler ChiefDealerNotificationReceived;
        private TradeUpdateEventHandler ChiefDealerTradeNotificationReceived;
        private TradeUpdateEventHandler TradeBlotterTradeNotificationReceived;
        private AccountDetailsUpdateEventHandler y;

        private SwapPointsSubscriptionResponseEventHandler z;
        private SwapPointsUpdateEventHandler aa;
        
        private OrderSubmissionAckEventHandler OrderSubmissionAckReceived;
        private OrderBatchSubmissionAckEventHandler OrderBatchSubmissionAckReceive;
        private OrderUpdateEventHandler OrderUpdated;
        private TradeUpdateEventHandler TradeUpdated;
        private ActiveOrderQueryEventHandler ActiveOrderQueryResponseReceived;
        private TradeHistoryDownloadEventHandler ag;
        private OrderCancellationAckEventHandler OrderCancellationAckReceived;
        private OrderBatchCancellationAckEventHandler OrderBatchCancellationAckReceived;
        private SuspendResumeOrderAckEventHandler OrderSuspensionAckReceived;
        private SuspendResumeOrderAckEventHandler OrderResumptionAckReceived;
        private OrderAmendmentAckEventHandler OrderAmendmentAckReceived;

        private TradeAckEventHandler TradeAckReceived;
        
        private RFSResponseEventHandler RFSRequestResponseReceived;
		private RFSResponseEventHandler RFSRequestResponseReceivedForRFSSubscribers;
		private RFSResponseEventHandler RFSRequestResponseReceivedForApiIntegrator;
        private RFSPriceUpdateEventHandler RFSPriceUpdated;
        private RFSTradeNotificationEventHandler ar;
        private RFSRequestStateEventHandler RFSRequestStateChanged;

        private TradeDateUpdateEventHandler TradeDateUpdated;
        private ValueDateUpdateEventHandler ValueDateUpdated;

        private OrderExecutionChangedEventHandler aw;
        private BroadcastAlertMessageEventHandler ax;

        private RiskWarehouseSettingsEventHandler ay;
        private RiskPolicyRulesEventHandler az;
        private RiskWarehouseDataUpdatesEventHandler RiskWarehouseDataUpdated;
        private EventHandler<RiskWarehouseRiskModeUpdateEventArgs> RiskModeUpdated;
        private EventHandler RiskModeConfirmationReceived;
        private EventHandler RiskCcyUpdateAckReceived;
        private EventHandler RiskWarehouseResetReceived;

        private SessionDisconnectionEventHandler SessionDisconnectionReceived;
        private ResponseEventHandler LogoutReceived;

        private MarketMakerCorePriceUpdateEventHandler MMCorePriceUpdateReceived;
        private MarketMakerTierPricesEventHandler MMTierPricesReceived;
        private MarketMakerCcyPairUpdateEventHandler MMCcyPairsReceived;
        private MarketMakerProviderDataUpdateEventHandler MMProviderDataReceived;
        private MarketMakerCorePriceSettingsUpdateEventHandler MMCorePriceSettingsUpdateReceived;
        private MarketMakerTieredPricesUpdateEventHandler MMTieredPricesUpdateReceived;
        private MarketMakerCustomerSpreadsUpdateEventHandler MMCustomerSpreadsUpdateReceived;
        private MarketMakerChannelUpdateEventHandler MMChannelUpdateReceived;

        private ManualRFQUpdateEventHandler MRFQUpdateReceived;
        private ResponseEventHandler ManualRFQListSubscriptionReceived;
        private MRFQResponseEventHandler MRFQReceived;
        private MRFQActiveRequestsResponseEventHandler MRFQActiveRequestsResponseReceived;

        // Backing fields of the public events (accessors in .8/.9/.10); the processors and the
        // publisher raise them.
        private MarketBookSubscriptionResponseEventHandler k;
        private TradeTickSubscriptionResponseEventHandler n;
        private FXBenchmarkPriceUpdateEventHandler q;
        private PositionSubscriptionResponseEventHandler s;
        private PositionsUpdateEventHandler t;
        private OrderBookUpdateEventHandler u;
        private ChiefDealerNotificationEventHandler v;
        private TradeUpdateEventHandler w;
        private TradeUpdateEventHandler x;
        private OrderSubmissionAckEventHandler ab;
        private OrderBatchSubmissionAckEventHandler ac;
        private OrderUpdateEventHandler ad;
        private TradeUpdateEventHandler ae;
        private ActiveOrderQueryEventHandler af;
        private OrderCancellationAckEventHandler ah;
        private OrderBatchCancellationAckEventHandler ai;
        private SuspendResumeOrderAckEventHandler aj;
        private SuspendResumeOrderAckEventHandler ak;
        private OrderAmendmentAckEventHandler al;
        private TradeAckEventHandler am;
        private RFSResponseEventHandler an;
        private RFSResponseEventHandler ao;
        private RFSResponseEventHandler ap;
        private RFSPriceUpdateEventHandler aq;
        private RFSRequestStateEventHandler at;
        private TradeDateUpdateEventHandler au;
        private ValueDateUpdateEventHandler av;
        private RiskWarehouseDataUpdatesEventHandler ba;
        private EventHandler<RiskWarehouseRiskModeUpdateEventArgs> bb;
        private EventHandler bc;
        private EventHandler bd;
        private EventHandler be;
        private SessionDisconnectionEventHandler bf;
        private ResponseEventHandler bg;
        private MarketMakerCorePriceUpdateEventHandler bh;
        private MarketMakerTierPricesEventHandler bi;
        private MarketMakerCcyPairUpdateEventHandler bj;
        private MarketMakerProviderDataUpdateEventHandler bk;
        private MarketMakerCorePriceSettingsUpdateEventHandler bl;
        private MarketMakerTieredPricesUpdateEventHandler bm;
        private MarketMakerCustomerSpreadsUpdateEventHandler bn;
        private MarketMakerChannelUpdateEventHandler bo;
        private ManualRFQUpdateEventHandler bp;
        private ResponseEventHandler bq;
        private MRFQResponseEventHandler br;
        private MRFQActiveRequestsResponseEventHandler bs;
        private EventHandler bt;
        private EventHandler bu;

        #endregion

        #region Private Members

        /// <summary>
        /// Static, so a single flag is shared by every instance of every derived client rather than
        /// one per connection.
        /// </summary>
        private static bool initialized;

        /// <summary>
        /// Thirty minutes, built as hours, minutes, seconds; it is an instance field, so each
        /// client carries its own copy.
        /// </summary>
        private TimeSpan TRADE_HISTORY_QUERY_TIMEOUT_INTERVAL = new TimeSpan(0, 30, 0);
        private const int MARKET_MAKER_UPDATE_QUERY_TIMEOUT = 3000;
        /// <summary>
        /// Login clears this flag before it does anything else, so a query left marked in progress
        /// by an earlier session cannot carry over into a new login.
        /// </summary>
        private bool tradeHistoryQueryInProgress = false;
        /// <summary>
        /// Reset to false on each successful Login, after the secondary server is initialised and
        /// before heartbeats start.
        /// </summary>
        private bool subscriptionStarted = false;

        private EventHandler TerminalDisconnectionReceived;
        private EventHandler SendTerminalLogoutRequestForcefully;

        /// <summary>
        /// Created in the constructor with an infinite due time and period, so it stays idle until
        /// something changes its schedule; when it fires it calls OnTradeHistoryQueryTimeout on a
        /// thread pool thread.
        /// </summary>
        private Timer tradeHistoryQueryTimer;
        private PollingTypes pollingType;
        private AutoResetEvent webSocketStarter;
        private bool processingWebSocketDisconnect;
        private object processingLockObj = new object();
        #endregion

        #region Protected Members

        /// <summary>
        /// Source of the base server URL; every request URL in this class is built by appending a
        /// fixed path to GetHTTPServerURL, so a wrong base affects all calls at once.
        /// </summary>
        protected ConnectionProperties conProps;

        /// <summary>
        /// Carries every blocking request in this class; the trade tick and benchmark subscriptions
        /// go through GetManager instead, and the market book subscription goes through this
        /// manager without waiting.
        /// </summary>
        protected HttpManager httpManager;

        protected Poller primaryPoller;
        protected Poller secondaryPoller;

        protected LoginRequest loginRequest;
        /// <summary>
        /// Read by UpdateLicenseAgreementStatus to copy an error code onto a failed request.
        /// </summary>
        protected LoginResponse loginResponse;

        protected AsyncMessagePublisher asyncMessagePublisher;

        protected SessionManager primarySessionManager;
        protected SessionManager secondarySessionManager;

        /// <summary>
        /// Set to true only as the last step of a successful Login and set to false by Logout;
        /// GetConnectionState returns it, and Logout, UploadFile, SubscribeForTradeTicks and both
        /// SubscribeForFXBenchmarkPrices overloads return early while it is false.
        /// </summary>
        protected bool sessionValid;

        protected AutoResetEvent subscriptionStarter;

        protected WebSocketManager webSocketManager;

        #endregion

        /// <summary>
        /// Login calls this right after a successful dealing server login and before the poller
        /// starts, so a derived class can rely on the session cookie already being set.
        /// </summary>
        protected abstract void StartPrimarytHeartbeatRequests();

        protected abstract void StartSecondaryHeartbeatRequests();

        /// <summary>
        /// Login calls this after the polling type is set and after any web socket is initialised,
        /// and just before sessionValid becomes true.
        /// </summary>
        protected abstract void StartPrimaryPoller();

        protected abstract void StartSecondaryPoller();

        protected abstract void CreateWebSocket();

        /// <summary>
        /// Default constructor; creates the trade history query timer.
        /// </summary>        
        public GridAPIClientBase()
        {
            // Passing Timeout.Infinite for both the due time and the period creates the timer
            // stopped, so building a client never triggers a trade history timeout by itself.
            tradeHistoryQueryTimer = new Timer(OnTradeHistoryQueryTimeout, null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Reports only the cached flag and sends nothing to the server, so a connection dropped by
        /// the server still reads as true until Logout or some other code clears the flag.
        /// </summary>
        public bool GetConnectionState()
        {
            return sessionValid;
        }

        /// <summary>
        /// Looks up the JSESSIONID cookie that the shared cookie container holds for the "/fxi/"
        /// path of the server URL, and returns an empty string when there is no container or the
        /// lookup fails.
        /// </summary>
        public string GetSessionId()
        {
            string sessionId = string.Empty;

            // Read through the HttpManager type, not through the httpManager field, so the
            // container is not tied to this instance.
            CookieContainer cookieContainer = HttpManager.CookieCollection;

            if (cookieContainer != null)
            {
                try
                {
                    // Cookies are matched by domain and path, so the URI must point at "/fxi/"
                    // under the same base URL that the login requests used, or the session cookie
                    // will not be found.
                    CookieCollection cookieCollection = cookieContainer.GetCookies(new Uri(conProps.GetHTTPServerURL() + "/fxi/"));

                    // CookieCollection's name indexer returns null for a missing cookie, so
                    // reading Value then throws; the empty catch below turns that, and any
                    // malformed URI, into the empty default.
                    sessionId = cookieCollection["JSESSIONID"].Value;
                }
                catch { }
            }

            return sessionId;
        }

        /// <summary>
        /// Enable the user to sign in
        /// </summary>
        /// <param name="RequestData">username and password</param>
        /// <returns>
        /// LoginResponse object
        /// </returns>
        public LoginResponse Login(LoginRequest RequestData)
        {
            // Clearing the flag and stopping heartbeats and polling first means a reconnect never
            // runs two heartbeat or polling loops at the same time.
            tradeHistoryQueryInProgress = false;
            StopHeartbeatRequests();
            StopPolling();

            // Proxy settings are applied before any login request so that both the SSO and the
            // dealing server calls use them.
            httpManager.SetProxyInfo();

            loginRequest = RequestData;
            LoginResponse lgr = null;
            // The mode string from the request is mapped to an enum, and the branch below reads
            // only that enum and the IsReconnecting flag.
            GlobalData.AuthenticationModes authMode = ConnectionProperties.GetAuthenticationMode(RequestData.AuthenticationMode);

            // SSO is skipped only when reconnecting with a mode other than NONE; with mode NONE,
            // or on a first login whatever the mode, SSO runs first, so a reconnect under mode
            // NONE still performs the full SSO step.
            if (authMode == GlobalData.AuthenticationModes.NONE || !loginRequest.IsReconnecting)
            {
                lgr = SSOLogin(RequestData);

                // A failed SSO response is returned at once, so the dealing server is never
                // contacted and sessionValid, the pollers and the heartbeats keep whatever state
                // they had.
                if (!lgr.IsSuccessful)
                {
                    return lgr;
                }
            }

            // This login always runs when control reaches it; its response, not the SSO one, is
            // what the caller receives.
            lgr = LoginToDealingServer(RequestData);

            if (lgr.IsSuccessful)
            {
                // Order matters on success: secondary server set up, subscription flag reset,
                // heartbeats started, transport chosen, poller started, and only then sessionValid
                // set.
                InitializeSecondaryServer();
                subscriptionStarted = false;

                StartPrimarytHeartbeatRequests();

                // The HTTP poller is the default transport; only if the response says web sockets
                // are enabled does InitalizeWebSocket run, and the HTTP poller default is set
                // again before that check on every login.
                PollingType = PollingTypes.HttpPoller;
                if (IsWebSocketEnabled(lgr))
                {
                    InitalizeWebSocket();
                }

                // The primary poller is started whether or not a web socket was initialised.
                StartPrimaryPoller();

                // Setting the flag last means calls guarded by sessionValid keep returning early
                // until every start-up step above has run; a failed dealing login leaves the flag
                // unchanged.
                sessionValid = true;
            }

            return lgr;
        }
        
        /// <summary>
        /// Send forgot password request
        /// </summary>
        /// <param name="RequestData"></param>
        /// <returns>ForgotPasswordResponse object</returns>
        public ForgotPasswordResponse SendForgotPasswordRequest(ForgotPasswordRequest RequestData)
        {
            // This call does not check sessionValid, so it can be made before any login.
            string reqURL = conProps.GetHTTPServerURL() + "/fxi/fxiapi/auth/forgotPassword";
            // The body comes from RequestMessageBuilder, while ChangePassword builds its body with
            // a method of this class.
            string postData = RequestMessageBuilder.CreateForgotPasswordRequest(RequestData);

            RequestState reqForgotPassword = new RequestState();
            reqForgotPassword.Type = RequestType.ForgotPassword;
            reqForgotPassword.Method = MethodType.POST;
            reqForgotPassword.Url = reqURL;
            reqForgotPassword.PostData = postData;

            // The event travels inside the request as AdditionalData; WaitOne below has no
            // timeout, so the caller stays blocked until that event is signalled.
            AutoResetEvent resetEvent = new AutoResetEvent(false);
            reqForgotPassword.AdditionalData = resetEvent;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, LogLevels.INFO, "FX Grid Client API: Sending forgot password request...");
            MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, LogLevels.DEBUG, "FX Grid Client API: Forgot password data: " + reqURL + Environment.NewLine + postData);
            

            this.httpManager.SendRequest(reqForgotPassword);

            // After the wait returns, the request object holds the server's answer, which the
            // processor below turns into the returned response.
            resetEvent.WaitOne();

            ForgotPasswordResponse frgtResponse = this.ProcessForgotPasswordResponse(reqForgotPassword);

            return frgtResponse;
        }

        /// <summary>
        /// Send change password request
        /// </summary>
        /// <param name="RequestData"></param>
        /// <returns>PasswordChangeResponse object</returns>
        public PasswordChangeResponse ChangePassword(ChangePasswordRequest RequestData)
        {
            string reqURL = conProps.GetHTTPServerURL() + "/fxi/fxiapi/auth/resetPassword";
            // Only the old and new passwords from the request are used to build the body.
            string postData = CreateChangePasswordPostData(RequestData.OldPassword, RequestData.NewPassword);
            
            RequestState reqAccountPasswordChange = new RequestState();
            reqAccountPasswordChange.Type = RequestType.ChangePassword;
            reqAccountPasswordChange.Method = MethodType.POST;
            reqAccountPasswordChange.Url = reqURL;
            reqAccountPasswordChange.PostData = postData;

            AutoResetEvent resetEvent = new AutoResetEvent(false);
            reqAccountPasswordChange.AdditionalData = resetEvent;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, LogLevels.INFO, "FX Grid Client API: Sending password change request...");
            MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, LogLevels.DEBUG, "FX Grid Client API: Change password request: " + reqURL);

            this.httpManager.SendRequest(reqAccountPasswordChange);
            // Blocks without a timeout, in the same way as the forgot password call.
            resetEvent.WaitOne();

            PasswordChangeResponse changePasswordResponse = this.ProcessChangePasswordResponse(reqAccountPasswordChange);            

            return changePasswordResponse;
        }

        /// <summary>
        /// This function enable the user to logout from the server
        /// </summary>
        public void Logout()
        {
            // A second call, or a call after a failed login, returns here and sends nothing, since
            // only a successful Login sets the flag.
            if (!this.sessionValid)
                return;

            // Heartbeats and polling stop before the flag is cleared and before any logout message
            // goes out.
            StopHeartbeatRequests();
            StopPolling();

            // Cleared before the server call, so guarded methods called from other threads return
            // early even while logout is still waiting for the server.
            sessionValid = false;
            
            // The web socket session is closed before the dealing service is terminated and before
            // the HTTP logout.
            if (this.webSocketManager != null)
            {
                this.webSocketManager.Logout();
            }

            // Terminating the dealing service comes before the HTTP logout request below.
            TerminateDealingService();

            string reqURL = conProps.GetHTTPServerURL() + "/fxi/fxiapi/auth/logout";

            // With SSO enabled globally, the SSO logout path replaces the standard auth logout
            // path; only one of the two is ever called.
            if (Globals.SSO_ENABLED)
            {
                reqURL = conProps.GetHTTPServerURL() + "/fxi/fxiapi/sso/logout";
            }

            RequestState reqLogout = new RequestState();
            reqLogout.Type = RequestType.Logout;
            reqLogout.Method = MethodType.POST;            
            reqLogout.PostData = string.Empty;
            reqLogout.Url = reqURL;

            AutoResetEvent resetEvent = new AutoResetEvent(false);
            reqLogout.AdditionalData = resetEvent;
            

            MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, LogLevels.INFO, "FX Grid Client API: Sending logout request...  URL: " + reqURL);
            this.httpManager.SendRequest(reqLogout);            
            // Blocks without a timeout; web socket resources are released only after this wait
            // returns.
            resetEvent.WaitOne();

            // ReleaseWebSocketResources runs first and webSocketManager.ReleaseResources second;
            // the manager reference itself is kept.
            if (this.webSocketManager != null)
            {
                ReleaseWebSocketResources();
                this.webSocketManager.ReleaseResources();
            }
        }

        /// <summary>
        /// Uploads a configuration or log file to the server
        /// </summary>
        /// <param name="FileUploadRequestObj">FileUploadRequest object</param>
        /// <returns>true if upload is successful else false</returns>
        public bool UploadFile(FileUploadRequest FileUploadRequestObj)
        {
            // Without a valid session the method returns false at once and no request is made.
            if (!this.sessionValid)
                return false;

            // Both query values are filled in by plain text replacement; a config upload carries
            // the file name and the time stamp.
            String reqURL = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/config/upload?fileName=$FILE_NAME$&timeStamp=$TIME_STAMP$";            
            // The log upload URL has no time stamp placeholder, so the second Replace below
            // changes nothing for log files.
            if (FileUploadRequestObj.FileType == FileTypes.Log)
            {
                reqURL = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/log/upload?fileName=$FILE_NAME$";
            }

            // For example, FileName "a.zip" and TimeStamp "123" on a config upload give
            // ".../config/upload?fileName=a.zip&timeStamp=123".
            reqURL = reqURL.Replace("$FILE_NAME$", FileUploadRequestObj.FileName);
            reqURL = reqURL.Replace("$TIME_STAMP$", FileUploadRequestObj.TimeStamp);
        
            RequestState reqUploadFile = new RequestState();
            // Uploads get 30000 ms, more than the 5000 or 10000 ms set on the subscription
            // requests in this class.
            reqUploadFile.Timeout = 30000;
            reqUploadFile.Type = RequestType.FileUpload;
            reqUploadFile.Method = MethodType.POST;
            reqUploadFile.Url = reqURL;
            // Unlike the other blocking calls, AdditionalData holds the upload request itself, and
            // the wait handle hangs off that object instead.
            reqUploadFile.AdditionalData = FileUploadRequestObj;

            // A fresh event is made for each call, so a reused FileUploadRequest never starts out
            // already signalled from an earlier upload.
            FileUploadRequestObj.AutoResetEventObj = new AutoResetEvent(false);

            MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, LogLevels.INFO, "FX Grid Client API: Uploading file " + FileUploadRequestObj.FileName);
            MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, LogLevels.INFO, "FX Grid Client API: Upload file request:\r\n" + reqURL);

            this.httpManager.UploadFile(reqUploadFile);
            // Waits without a timeout for the event on the upload object, then reads the result
            // from the RequestState.
            FileUploadRequestObj.AutoResetEventObj.WaitOne();
            if (!reqUploadFile.IsSuccessful)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, "File Upload failed. for Client Reference Id:" + FileUploadRequestObj.ClientReferenceId+", FileName:"+ FileUploadRequestObj.FileName+", Error Message"+reqUploadFile.ErrorMsg);
            }
            else
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, "File Upload sucessfull for Client Reference Id:" + FileUploadRequestObj.ClientReferenceId+", FileName:"+FileUploadRequestObj.FileName);
            }
            // The boolean comes only from the request's success flag; any error text is written to
            // the log and not returned.
            return reqUploadFile.IsSuccessful;           
        }

        public FileDownloadData DownloadFile(FileTypes FileType, string TimeStamp)
        {
            FileDownloadData objFileDownloadData = null;
            byte[] fileData = null;

            // Only configuration files can be downloaded here; a log type returns a failed result
            // with a message and no data, and no request is sent.
            if (FileType == FileTypes.Log)
            {
                objFileDownloadData = new FileDownloadData(false, "File type not supported",false, fileData);
                return objFileDownloadData;
            }

            // The file name is fixed, so every call asks for the same configuration archive,
            // optionally at a given time stamp.
            string fileName = "ConfigFile.zip";
            string reqURL = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/config/download?fileName=$FILE_NAME$&timeStamp=$TIME_STAMP$&ts=$CURRENT_TIME_STAMP$";
            reqURL = reqURL.Replace("$FILE_NAME$", fileName);
           
            // A non-empty stamp fills its placeholder; a null or empty one removes the whole
            // "&timeStamp=..." part, leaving only fileName and ts.
            if (!string.IsNullOrEmpty(TimeStamp))
            {
                reqURL = reqURL.Replace("$TIME_STAMP$", TimeStamp);   
            }
            else
            {
                reqURL = reqURL.Replace("&timeStamp=$TIME_STAMP$", string.Empty); 
            }

            // The current tick count makes each request URL different, so two calls a moment apart
            // never send the same query string.
            reqURL = reqURL.Replace("$CURRENT_TIME_STAMP$", DateTime.Now.Ticks.ToString());
                                    
            RequestState reqFileDownload = new RequestState();
            reqFileDownload.Method = MethodType.GET;
            reqFileDownload.Url = reqURL;
            reqFileDownload.Timeout = 30000;
            reqFileDownload.Type = RequestType.FileDownload;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, LogLevels.INFO, "FX Grid Client API: Downloading file " + fileName + "...");
            MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, LogLevels.INFO, "FX Grid Client API: Download file request:\r\n" + reqURL);
                        
            AutoResetEvent resetEvent = new AutoResetEvent(false);
            reqFileDownload.AdditionalData = resetEvent;
            this.httpManager.SendRequest(reqFileDownload);
            
            resetEvent.WaitOne();
            // Both flags start false; a null response, or one shorter than 105 bytes, leaves
            // isFileRequired false and returns fileData unchanged, so a 50-byte answer comes back
            // as 50 bytes with isFileRequired false.
            bool isFileRequired = false;
            bool isAccountUpdateSkipped = false;
            fileData = reqFileDownload.ResponseBytes;
            // Only responses of at least 105 bytes are inspected, and only their first 105 bytes
            // are decoded, so a marker that begins further into the data is not seen.
            if(fileData != null && fileData.Length >= 105)
            {
                isFileRequired = true;
                // Decoding is limited to that leading slice to look for the JSON marker without
                // converting a whole archive to text.
                string fileDataContent = Encoding.UTF8.GetString(fileData, 0, 105);
                string filterString = "\"fileRequired\":false";
                // When the marker is found, isFileRequired stays true, isAccountUpdateSkipped
                // becomes true and the bytes are dropped, so callers must check the skip flag
                // before they use the data.
                if(fileDataContent.IndexOf(filterString) != -1)
                {
                    isAccountUpdateSkipped = true;
                    fileData = null;
                }
                
            }
            

            MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, LogLevels.INFO, "FX Grid Client API: File download response received for " + fileName);
            // The error text is always empty on this path; failure shows up only as isFileRequired
            // being false or fileData being null.
            objFileDownloadData = new FileDownloadData(isFileRequired, String.Empty, isAccountUpdateSkipped, fileData);
            return objFileDownloadData;
        }

        public FileDownloadData DownloadTradeHistoryFile(string FileName)
        {
            FileDownloadData objFileDownloadData = null;
            // Any exception between building the URL and building the result is logged and leaves
            // the return value null, so callers must handle a null result as well as an
            // unsuccessful one.
            try
            {
                byte[] fileData = null;
                string reqURL = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/trade/downloadFile?tradeDetailFileName=$FILE_NAME$&ts=$CURRENT_TIME_STAMP$";
                reqURL = reqURL.Replace("$FILE_NAME$", FileName);
    
                reqURL = reqURL.Replace("$CURRENT_TIME_STAMP$", DateTime.Now.Ticks.ToString());

                RequestState reqFileDownload = new RequestState();
                reqFileDownload.Method = MethodType.GET;
                reqFileDownload.Url = reqURL;
                // Trade history downloads get 60000 ms, twice the 30000 ms used for configuration
                // files.
                reqFileDownload.Timeout = 60000;
                reqFileDownload.Type = RequestType.FileDownload;
                MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, LogLevels.INFO, "FX Grid Client API: Downloading trade history file " + reqURL);

            
                AutoResetEvent resetEvent = new AutoResetEvent(false);
                reqFileDownload.AdditionalData = resetEvent;
                this.httpManager.SendRequest(reqFileDownload);

                resetEvent.WaitOne();

                fileData = reqFileDownload.ResponseBytes;
                // Non-null bytes give a result whose success flag comes from the request; null
                // bytes always give an unsuccessful result with null data.
                if (fileData != null)
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, LogLevels.INFO, "FX Grid Client API: File download response received for " + FileName);
                    objFileDownloadData = new FileDownloadData(reqFileDownload.IsSuccessful, string.Empty,false, fileData);
                }
                else
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, LogLevels.INFO, "FX Grid Client API: File download response received for " + FileName + " is null.");
                    objFileDownloadData = new FileDownloadData(false, string.Empty, false, fileData);
                }                
            }
            catch (Exception ex)
            {
                // Logged under the DownloadFile name, although the failure comes from the trade
                // history download.
                MessageLogger.Instance.LogException(MessageLogTypes.DETAIL_FILE_ONLY, "FX Grid Client API: Exception at FXGridClientAPI.DownloadFile. FileName: " + FileName, ex);
            }

            // Null when an exception was caught; otherwise one of the two results built above.
            return objFileDownloadData;
        }

        /// <summary>
        /// Downloads trade history file data.
        /// </summary>
        /// <param name="RelativeUrl">Complete relative url of the file.</param>
        /// <returns>File download data.</returns>
        public FileDownloadData DownloadFile(string RelativeUrl)
        {
            // The parameter is relative; prefixing the base server URL gives the full address
            // handed to DownloadFileData, so "/x/y.csv" becomes the base URL followed by
            // "/x/y.csv".
            string fileName = this.conProps.GetHTTPServerURL() + RelativeUrl;

            return DownloadFileData(fileName);
        }

        /// <summary>
        /// Downloads file data.
        /// </summary>
        /// <param name="DownloadUrl">Complete relative url of the file if isAbsoluteUrl is false else 
        /// complete absolute url of file will be accepted.</param>
        /// <param name="IsAbsoluteURL">true : If passed url is absolute url else false</param>
        /// <returns>File download data.</returns>
        public FileDownloadData DownloadFile(string DownloadUrl, bool IsAbsoluteURL)
        {
            string fileName = DownloadUrl;
            // Only a relative URL gets the server prefix; an absolute one goes to DownloadFileData
            // unchanged.
            if (!IsAbsoluteURL)
            {
                fileName = this.conProps.GetHTTPServerURL() + DownloadUrl;
            }

            return DownloadFileData(fileName);
        }

        /// <summary>
        /// Downloads license agreement
        /// </summary>
        /// <returns>License agreement response.</returns>
        public LicenseAgreementResponse GetLicenseAgreement()
        {
            String reqURL = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/auth/legalAgreement";

            RequestState reqRetrieveLicenseAgreement = new RequestState();
            reqRetrieveLicenseAgreement.Type = RequestType.RetrieveLicenseAgreement;
            reqRetrieveLicenseAgreement.Method = MethodType.GET;
            reqRetrieveLicenseAgreement.Url = reqURL;

            AutoResetEvent resetEvent = new AutoResetEvent(false);
            reqRetrieveLicenseAgreement.AdditionalData = resetEvent;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, "FX Grid Client API: Sending request to retrieve legal agreement... URL: " + reqURL);
            this.httpManager.SendRequest(reqRetrieveLicenseAgreement);
            resetEvent.WaitOne();
            MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, "FX Grid Client API: legal agreement response received: " + reqRetrieveLicenseAgreement.ResposeText);
            // The response text is parsed whether or not the request succeeded; what the result
            // holds on failure depends on LicenseAgreementResponseProcessor.
            LicenseAgreementResponse LegalAgreementResponse = LicenseAgreementResponseProcessor.Parse(reqRetrieveLicenseAgreement.ResposeText);

            return LegalAgreementResponse;
        }

        public bool UpdateLicenseAgreementStatus()
        {
            String reqURL = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/auth/legalAgreement/accept";

            RequestState reqUpdateLicenseAgreementStatus = new RequestState();
            reqUpdateLicenseAgreementStatus.Type = RequestType.AcceptLicenseAgreement;
            reqUpdateLicenseAgreementStatus.Method = MethodType.GET;
            reqUpdateLicenseAgreementStatus.Url = reqURL;

            AutoResetEvent resetEvent = new AutoResetEvent(false);
            reqUpdateLicenseAgreementStatus.AdditionalData = resetEvent;
            MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, "FX Grid Client API: Sending request to update legal agreement acceptance... URL: " + reqURL);

            this.httpManager.SendRequest(reqUpdateLicenseAgreementStatus);
            resetEvent.WaitOne();
            MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, "FX Grid Client API:  update  legal agreement acceptance response received... " + reqURL);
            // The body is parsed before the success check, and the return value comes from this
            // parsed body, not from the request's IsSuccessful flag.
            BaseResponse response = new BaseResponse(reqUpdateLicenseAgreementStatus.ResposeText);
            if (!reqUpdateLicenseAgreementStatus.IsSuccessful)
            {
                // On an HTTP failure the error code from the login response is copied onto the
                // request so that the log line below shows it.
                reqUpdateLicenseAgreementStatus.ErrorCode = this.loginResponse.ErrorCode;
                MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, LogLevels.INFO, "FX Grid Client API:  update legal agreement  acceptance failed due to http error. " + reqUpdateLicenseAgreementStatus.ErrorCode);
            }
            // The method reports success only when the parsed response says so.
            return response.IsSuccessful;
        }

        public void SubscribeForMarketBookUpdates(MarketBookSubscriptionRequest[] Subscriptions)
        {
            String reqURL = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/marketdata/subscribeBatch";

            // All subscriptions in the array go out in one batch request; the same array is also
            // stored on the request below.
            string postData = this.CreateMarketBookSubscriptionRequest(Subscriptions, MarketDataRequestTypes.SUBSCRIBE);

            RequestState reqSubscribeForMarketBook = new RequestState();
            reqSubscribeForMarketBook.Type = RequestType.MarketBookSubscription;
            reqSubscribeForMarketBook.Method = MethodType.POST;
            reqSubscribeForMarketBook.Url = reqURL;
            reqSubscribeForMarketBook.PostData = postData;
            // No wait handle is attached and nothing is read back, so the method returns as soon
            // as SendRequest does and gives the caller no result.
            reqSubscribeForMarketBook.AdditionalData = Subscriptions;
            reqSubscribeForMarketBook.Timeout = 10000;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, LogLevels.INFO, "FX GridAPI Client API: Sending market book subscription request... Request Id: " + reqSubscribeForMarketBook.ReqId + " No. of subscriptions: " + Subscriptions.Length.ToString());
            MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, LogLevels.INFO, "FX Grid Client API: Market book subscription request: " + reqURL + Environment.NewLine + postData);
            
            // Unlike trade ticks and benchmark prices, this request always goes through
            // httpManager, whatever the polling type, and the method does not check sessionValid.
            this.httpManager.SendRequest(reqSubscribeForMarketBook);

        }

        public void Unsubscribe(MarketBookSubscriptionRequest[] Subscriptions)
        {
        }

        public bool SubscribeForOrderBookUpdates()
        {
            String reqURL = conProps.GetHTTPServerURL() + "/fxi/fxiapi/orderbook/view/subscribe";
            string postData = string.Empty;

            RequestState reqSubscribeForOrderBookUpdates = new RequestState();
            reqSubscribeForOrderBookUpdates.Type = RequestType.OrderBookUpdateSubscription;
            reqSubscribeForOrderBookUpdates.Method = MethodType.POST;
            reqSubscribeForOrderBookUpdates.Url = reqURL;
            reqSubscribeForOrderBookUpdates.PostData = postData;
            reqSubscribeForOrderBookUpdates.Timeout = 10000;

            AutoResetEvent resetEvent = new AutoResetEvent(false);
            reqSubscribeForOrderBookUpdates.AdditionalData = resetEvent;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, LogLevels.INFO, "FX Grid Client API: Sending subscription request for order book updates... Request Id: " + reqSubscribeForOrderBookUpdates.ReqId);
            MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, LogLevels.INFO, "FX Grid Client API: Order book subscription request: " + reqURL);

            this.httpManager.SendRequest(reqSubscribeForOrderBookUpdates);
            resetEvent.WaitOne();

            string responseMessage = reqSubscribeForOrderBookUpdates.ResposeText;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, LogLevels.DEBUG, "FX Grid Client API: Order book subscription response received." + Environment.NewLine + responseMessage);

            // False unless both the HTTP request and the parsed response report success, so a
            // transport error never reaches the parser.
            bool isSuccessful = false;

            if (reqSubscribeForOrderBookUpdates.IsSuccessful)
            {
                // A failed request is never parsed, so an error page in ResposeText is not read as
                // a server reply.
                BaseResponse baseResponse = MessageProcessor.Parse(responseMessage);
                isSuccessful = baseResponse.IsSuccessful;
            }

            // The same two-step check is used by UnSubscribeOrderBookUpdates below.
            return isSuccessful;
        }

        public bool UnSubscribeOrderBookUpdates()
        {
            String reqURL = conProps.GetHTTPServerURL() + "/fxi/fxiapi/orderbook/view/unsubscribe";
            string postData = string.Empty;

            RequestState reqCancelOrderBookUpdatesSubscription = new RequestState();
            reqCancelOrderBookUpdatesSubscription.Type = RequestType.CancelOrderBookUpdateSubscription;
            reqCancelOrderBookUpdatesSubscription.Method = MethodType.POST;
            reqCancelOrderBookUpdatesSubscription.Url = reqURL;
            reqCancelOrderBookUpdatesSubscription.PostData = postData;
            reqCancelOrderBookUpdatesSubscription.Timeout = 10000;

            AutoResetEvent resetEvent = new AutoResetEvent(false);
            reqCancelOrderBookUpdatesSubscription.AdditionalData = resetEvent;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, LogLevels.INFO, "FX Grid Client API: Sending subscription cancellation request for order book updates... Request Id: " + reqCancelOrderBookUpdatesSubscription.ReqId);
            MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, LogLevels.INFO, "FX Grid Client API: Order book subscription cancellation request: " + reqURL);

            this.httpManager.SendRequest(reqCancelOrderBookUpdatesSubscription);
            resetEvent.WaitOne();

            string responseMessage = reqCancelOrderBookUpdatesSubscription.ResposeText;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, LogLevels.DEBUG, "FX Grid Client API: Order book subscription cancellation response received." + Environment.NewLine + responseMessage);

            // As in the subscribe call, true needs both HTTP success and a successful parsed
            // response.
            bool isSuccessful = false;

            if (reqCancelOrderBookUpdatesSubscription.IsSuccessful)
            {
                BaseResponse baseResponse = MessageProcessor.Parse(responseMessage);
                isSuccessful = baseResponse.IsSuccessful;
            }

            return isSuccessful;
        }

        /// <summary>
        /// Enable the user to subscribe for trade tick update of the specified currency pair
        /// </summary>
        /// <param name="Subscription">Subscription request state</param>
        public void SubscribeForTradeTicks(TradeTickSubscriptionRequest Subscription)
        {
            // Returns silently without a valid session; the caller gets no sign that nothing was
            // sent.
            if (!this.sessionValid)
                return;

            String reqURL = conProps.GetHTTPServerURL() + "/fxi/fxiapi/trade/ticker/subscribe";

            // The pair and request id are inserted verbatim into a JSON template; for example
            // "EUR/USD" and "r1" give {"currencyPair": "EUR/USD", "clientReferenceId" : "r1"}.
            string reqParam = "{\"currencyPair\": \"$CCY_PAIR$\", \"clientReferenceId\" : \"$REQ_ID$\"}";
            reqParam = reqParam.Replace("$CCY_PAIR$", Subscription.CcyPair);
            reqParam = reqParam.Replace("$REQ_ID$", Subscription.RequestId);

            // The single entry becomes the only element of requestList, and sendLatestSnapshot is
            // sent as the string "false", not as a JSON boolean.
            string postData = "{\"requestList\": [$REQ_LIST$], \"sendLatestSnapshot\" : \"false\"}";
            postData = postData.Replace("$REQ_LIST$", reqParam);

            RequestState reqSubscribeForTradeTickUpdates = new RequestState();
            reqSubscribeForTradeTickUpdates.Type = RequestType.TradeTickSubscription;
            reqSubscribeForTradeTickUpdates.Method = MethodType.POST;
            reqSubscribeForTradeTickUpdates.Url = reqURL;
            reqSubscribeForTradeTickUpdates.PostData = postData;
            reqSubscribeForTradeTickUpdates.AdditionalData = Subscription;
            reqSubscribeForTradeTickUpdates.Timeout = 5000;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, LogLevels.INFO, "FX Grid Client API: Sending trade tick subscription request... Request Id: " + reqSubscribeForTradeTickUpdates.ReqId + " Ccy Pair: " + Subscription.CcyPair);
            
            // The full URL and body are logged only when the HTTP poller is active.
            if (this.pollingType == PollingTypes.HttpPoller)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, LogLevels.INFO, "FX Grid Client API: Trade tick subscription request: " + reqURL + Environment.NewLine + postData);
            }

            // The request goes through whatever GetManager returns, not directly through
            // httpManager, so the current transport decides how it is sent.
            IManager manager = GetManager();
            manager.SendRequest(reqSubscribeForTradeTickUpdates);
        }

        /// <summary>
        /// Unsubscribe trade tick update for the specified currency pair
        /// </summary>
        /// <param name="Subscription">Subscription request</param>
        public void CancelTradeTickSubscription(TradeTickSubscriptionRequest Subscription)
        {
            String reqURL = conProps.GetHTTPServerURL() + "/fxi/fxiapi/trade/ticker/unsubscribe";

            // The cancellation body is built with the current polling type, so the same
            // subscription can produce a different body under each transport.
            string postData = RequestMessageBuilder.CreateCancelTradeTickSubscriptionRequest(Subscription, this.pollingType);

            RequestState reqCancelTradeTickSubscription = new RequestState();
            reqCancelTradeTickSubscription.Type = RequestType.CancelTradeTickSubscription;
            reqCancelTradeTickSubscription.Method = MethodType.POST;
            reqCancelTradeTickSubscription.Url = reqURL;
            reqCancelTradeTickSubscription.PostData = postData;
            reqCancelTradeTickSubscription.AdditionalData = Subscription;
            reqCancelTradeTickSubscription.Timeout = 5000;

            MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, LogLevels.INFO, "FX Grid Client API: Sending trade tick subscription cancellation request... Request Id: " + reqCancelTradeTickSubscription.ReqId + " Ccy Pair: " + Subscription.CcyPair);
            
            if (this.pollingType == PollingTypes.HttpPoller)
            {

                MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, LogLevels.INFO, "FX Grid Client API: Trade tick subscription cancellation request: " + reqURL + Environment.NewLine + postData);
            }

            // As with the subscribe call, GetManager picks the transport; this method does not
            // check sessionValid first.
            IManager manager = GetManager();
            manager.SendRequest(reqCancelTradeTickSubscription);
        }

        /// <summary>
        /// Enable the user to subscribe for benchmark price update of the specified currency pair
        /// </summary>
        /// <param name="SubscriptionRequests">collection of Subscription request",</param>
        /// <param name="AsyncRequest"></param>
        public void SubscribeForFXBenchmarkPrices(FXBenchmarkPriceSubscriptionRequestCollection SubscriptionRequests, bool AsyncRequest)
        {
            if (!this.sessionValid)
                return;

            // With AsyncRequest true, the send-and-return overload below handles the request and
            // this method returns without waiting or processing a response.
            if (AsyncRequest)
            {
                this.SubscribeForFXBenchmarkPrices(SubscriptionRequests);
                return;
            }

            String reqURL = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/fxbenchmark/subscribe";
            // Both overloads build the same body from the collection; they differ in what they
            // attach to the request and whether they wait.
            string postData = RequestMessageBuilder.CreateFXBenchmarkPriceSubscriptionRequest(SubscriptionRequests);

            RequestState reqSubscribeForFXBenchmarkPriceUpdates = new RequestState();
            reqSubscribeForFXBenchmarkPriceUpdates.Type = RequestType.SecondaryServerLogin;
            reqSubscribeForFXBenchmarkPriceUpdates.Method = MethodType.POST;
            reqSubscribeForFXBenchmarkPriceUpdates.Url = reqURL;
            reqSubscribeForFXBenchmarkPriceUpdates.PostData = postData;
            reqSubscribeForFXBenchmarkPriceUpdates.Timeout = 5000;

            AutoResetEvent resetEvent = new AutoResetEvent(false);
            reqSubscribeForFXBenchmarkPriceUpdates.AdditionalData = resetEvent;

            if (this.pollingType == PollingTypes.HttpPoller)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, LogLevels.INFO, "FX Grid Client API: Sending FX Benchmark subscription request: " + reqURL + Environment.NewLine + postData);
            }

            IManager manager = GetManager();
            manager.SendRequest(reqSubscribeForFXBenchmarkPriceUpdates);
            // The wait outlasts the request's own timeout, so the response processor sees the
            // final state of the request; it stays bounded because a request the manager refuses
            // is never signalled.
            resetEvent.WaitOne(reqSubscribeForFXBenchmarkPriceUpdates.Timeout + 2000);
            // The wait handle is replaced by the subscription collection before processing, so the
            // response processor gets the requests; this runs even when WaitOne timed out, since
            // its return value is ignored.
            reqSubscribeForFXBenchmarkPriceUpdates.AdditionalData = SubscriptionRequests;
            // Runs on the caller's thread once the wait is over, so any events it raises happen
            // before this method returns.
            this.ProcessFXBenchmarkPriceSubscriptionResponse(reqSubscribeForFXBenchmarkPriceUpdates);
        }

        /// <summary>
        /// Enable the user to subscribe for benchmark price update of the specified currency pair
        /// </summary>
        /// <param name="SubscriptionRequests">collection of Subscription request"</param>
        public void SubscribeForFXBenchmarkPrices(FXBenchmarkPriceSubscriptionRequestCollection SubscriptionRequests)
        {
            // Returns silently without a valid session, the same guard the synchronous overload
            // applies before it delegates here.
            if (!this.sessionValid)
                return;

            String reqURL = this.conProps.GetHTTPServerURL() + "/fxi/fxiapi/fxbenchmark/subscribe";
            string postData = RequestMessageBuilder.CreateFXBenchmarkPriceSubscriptionRequest(SubscriptionRequests);

            RequestState reqSubscribeForFXBenchmarkPriceUpdates = new RequestState();
            reqSubscribeForFXBenchmarkPriceUpdates.Type = RequestType.FXBenchmarkPriceSubscription;
            reqSubscribeForFXBenchmarkPriceUpdates.Method = MethodType.POST;
            reqSubscribeForFXBenchmarkPriceUpdates.Url = reqURL;
            reqSubscribeForFXBenchmarkPriceUpdates.PostData = postData;
            reqSubscribeForFXBenchmarkPriceUpdates.Timeout = 5000;
            // The collection is attached at once and there is no wait handle, so the method
            // returns right after sending and its response is not handled here.
            reqSubscribeForFXBenchmarkPriceUpdates.AdditionalData = SubscriptionRequests;

            if (this.pollingType == PollingTypes.HttpPoller)
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.DETAIL_FILE_ONLY, LogLevels.INFO, "FX Grid Client API: Sending FX Benchmark subscription request: " + reqURL + Environment.NewLine + postData);
            }

            // GetManager decides the transport, as in the synchronous overload.
            IManager manager = GetManager();
            manager.SendRequest(reqSubscribeForFXBenchmarkPriceUpdates);
        }
    }
}
