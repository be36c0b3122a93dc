/*
 * Keeps a Socket.IO session to the grid server for the logged-in user and exposes it through the
 * WebSocketManager overrides. Initialize opens the socket on a background thread, and the connect
 * handler sends an authrequest; only a SUCCESS authresponse marks the manager connected, starts
 * the heartbeat thread and reports the login. SendRequest adds the user to a subscription request,
 * stores it in a locked map keyed by its first clientReferenceId, starts a thread-pool timeout and
 * emits it. Whichever of the matching response or the timeout comes first removes the map entry
 * and reports it through NotifyWebResponse. Incoming deal messages are split into an
 * acknowledgement id and a JSON array for Process.
 */
namespace BrameVan.Common.GridAPI
{
    using BrameVan.Portable.GridAPI;
    using BrameVan.Portable.Utils;
    using Newtonsoft.Json.Linq;
    using Quobject.SocketIoClientDotNet.Client;
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// This class is responsible for making the web call.
    /// </summary>
    public class SocketIOManager : WebSocketManager
    {
        /// <summary>
        /// Handler delegates are built once in the constructor and kept in fields so each new
        /// socket in InitalizeSocket registers the same instances.
        /// </summary>
        Action<object> errorAction;
        Action<object> connectErrorAction;
        Action disconnectAction;
        Action<object> authResponseAction;
        Action connectAction;
        Action<object> messageAction;
        Action<object> dealMessageAction;
        Action<object> ackDealMessageAction;
        Action<object> testResponseAction;
        Action<object> tickerSubscribeResponseAction;
        Action<object> fxBenchmarkSubscribeResponseAction;
        Action<object> tickerUnSubscribeResponseAction;
        Action<object> reconnectAction;
        Action<object> reconnectFailedAction;
        /// <summary>
        /// Send time of the latest testrequest, read by the heartbeat loop to space requests at
        /// least GetHeartbeatInterval apart; it starts at construction time, so the first heartbeat
        /// waits out whatever is left of the interval since then.
        /// </summary>
        DateTime timeLastHeartbeatRequestSent = DateTime.UtcNow;
        Socket socket;
        /// <summary>
        /// The heartbeat thread and its event are replaced on each successful authresponse;
        /// OnTestReponseReceived and ReleaseResources set the event to wake the loop.
        /// </summary>
        Thread heardBeatThread;
        AutoResetEvent autoResetEvent;

        /// <summary>
        /// Set only by a SUCCESS authresponse and cleared by disconnect, connect-error and error
        /// events; SendRequest refuses to send while it is false.
        /// </summary>
        bool isConnected;
        /// <summary>
        /// Pending requests keyed by clientReferenceId; the timer callbacks run on pool threads and
        /// the responses on socket threads, so every access takes lockObj.
        /// </summary>
        Dictionary<string, RequestState> requests = new Dictionary<string, RequestState>();
        object lockObj = new object();

        /// <summary>
        /// Only binds the callback methods to delegates; no connection is made until Initialize.
        /// </summary>
        public SocketIOManager(ConnectionProperties ConProps,
                string OrgName,
                string UserName,
                HttpManager HttpManagerObj)
            : base(ConProps, OrgName, UserName, HttpManagerObj)
        {
            connectAction = new Action(OnSocketConnect);
            authResponseAction = new Action<object>(OnAuthResponse);
            disconnectAction = new Action(OnSocketDisconnect);
            errorAction = new Action<object>(OnSocketError);
            connectErrorAction = new Action<object>(OnSocketConnectError);
            messageAction = new Action<object>(OnMessageReceived);
            // Both the deal and ackDeal events go to the same handler, so both payload kinds are
            // parsed and acknowledged the same way.
            dealMessageAction = new Action<object>(OnAckMessageReceived);
            ackDealMessageAction = new Action<object>(OnAckMessageReceived);
            testResponseAction = new Action<object>(OnTestReponseReceived);
            tickerSubscribeResponseAction = new Action<object>(OnTickerSubscribeResponse);
            fxBenchmarkSubscribeResponseAction = new Action<object>(OnBenchmarkSubscribeResponse);
            tickerUnSubscribeResponseAction = new Action<object>(OnTickerUnSubscribeResponse);
            reconnectAction = new Action<object>(OnReconnect);
            reconnectFailedAction = new Action<object>(OnReconnectFailed);
        }

        /// <summary>
        /// Returns true at once, before any connection exists; the connect and login outcome
        /// arrives later through the socket callbacks.
        /// </summary>
        public override bool Initialize()
        {
            ThreadStart StartConnect = new ThreadStart(InitalizeSocket);
            Thread ConnectThread = new Thread(StartConnect);
            ConnectThread.Start();
            return true;
        }

        /// <summary>
        /// Returns false without sending when the socket is not connected, not yet authenticated or
        /// the session is invalid. PostData must be a JSON object whose requestList has a first
        /// element with clientReferenceId, because GetRequestId has no null checks and other shapes
        /// throw here.
        /// </summary>
        public override bool SendRequest(RequestState RequestStateObj)
        {
            if (RequestStateObj == null) return false;
            if (!isConnected) return false;
            if (socket == null) return false;
            if (!isValidSession) return false;

            JObject JObj = JObject.Parse(RequestStateObj.PostData);
            // The stored user and organisation overwrite any values already in PostData before the
            // request is emitted.
            JObj["userName"] = loggedInUserName;
            JObj["userOrg"] = loggedInUserOrgName;

            string RequestRefernceId = GetRequestId(JObj);
            if (string.IsNullOrEmpty(RequestRefernceId))
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.WEBSOCKET, "Request is not sent to Unity server. Not able to retrive ClientReference Id for Message " + RequestStateObj.PostData);
                return false;
            }

            // The event is never set, so the registered wait runs OnRequestTimeOut exactly once
            // with TimeOut true after Timeout ms. If a response has already taken the entry, that
            // callback finds nothing and returns.
            AutoResetEvent ar = new AutoResetEvent(false);
            ThreadPool.RegisterWaitForSingleObject(ar, OnRequestTimeOut, RequestRefernceId, TimeSpan.FromMilliseconds(RequestStateObj.Timeout), true);
            // A second request with the same reference id replaces the first in the map, and the
            // first response or timer for that id takes whichever entry is stored then.
            lock (lockObj)
            {
                requests[RequestRefernceId] = RequestStateObj;
            }

            // Request types with no case here are still stored and timed, but nothing is emitted,
            // and the method still returns true.
            switch (RequestStateObj.Type)
            {
                case RequestType.TICK_SUBSCRIBED:
                    MessageLogger.Instance.LogMessage(MessageLogTypes.WEBSOCKET, "Websocket: Sending Trade tick subscription: " + JObj.ToString(Newtonsoft.Json.Formatting.None));
                    socket.Emit("tickerSubscribe", JObj);
                    break;
                case RequestType.FX_BECHMARK_TICK_SUBSCRIBED:
                    MessageLogger.Instance.LogMessage(MessageLogTypes.WEBSOCKET, "Websocket: Sending FX Benchmark subscription request: " + JObj.ToString(Newtonsoft.Json.Formatting.None));
                    socket.Emit("fxBenchmarkSubscribe", JObj);
                    break;
                case RequestType.TICK_CANCEL_SUBSCRIPTION:
                    MessageLogger.Instance.LogMessage(MessageLogTypes.WEBSOCKET, "Websocket: Sending trade tick subscription cancellation request: " + JObj.ToString(Newtonsoft.Json.Formatting.None));
                    socket.Emit("tickerUnSubscribe", JObj);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Removes the handlers by event name, closes the socket and stops the heartbeat. Every
        /// exception is swallowed and socket always ends up null, so calling it again, or when no
        /// socket exists, does nothing.
        /// </summary>
        public override void ReleaseResources()
        {
            if (socket != null)
            {
                try
                {
                    socket.Off(Socket.EVENT_CONNECT);
                    socket.Off("authresponse");
                    socket.Off(Socket.EVENT_DISCONNECT);
                    socket.Off("connect_error");
                    socket.Off("error");
                    socket.Off(Socket.EVENT_MESSAGE);
                    socket.Off("deal");
                    socket.Off("ackDeal");
                    socket.Off("testresponse");
                    socket.Off("tickerSubscribeResponse");
                    socket.Off("fxBenchmarkSubscribeResponse");
                    socket.Off("tickerUnSubscribeResponse");
                    socket.Close();
                    try
                    {
                        if (heardBeatThread != null && heardBeatThread.IsAlive)
                        {
                            // Setting the event first releases the heartbeat loop from its wait
                            // before the thread is aborted.
                            if (autoResetEvent != null) autoResetEvent.Set();
                            heardBeatThread.Abort();
                        }
                    }
                    catch (ThreadAbortException) { }
                }
                catch (Exception) { }
                finally { socket = null; }
            }
        }

        /// <summary>
        /// Sends the same identity and SSO token as the authrequest. Any failure, including having
        /// no socket, is logged and not thrown.
        /// </summary>
        public override void Logout()
        {
            try
            {
                JObject obj = new JObject();
                obj.Add("userName", loggedInUserName);
                obj.Add("userOrg", loggedInUserOrgName);
                obj.Add("authToken", httpManagerObj.GetSSOToken());
                MessageLogger.Instance.LogMessage(MessageLogTypes.WEBSOCKET, "Websocket: Sending  logout: " + GetLoggableRequest(obj));
                socket.Emit("logout", obj);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.WEBSOCKET, "Exception at SocketIOManager.Logout", ex);
            }
        }

        #region Callback Methods

        /// <summary>
        /// Socket.IO - connect callback
        /// </summary>
        private void OnSocketConnect()
        {
            // The transport is open, but isConnected stays false until the server accepts this
            // authrequest.
            MessageLogger.Instance.LogMessage(MessageLogTypes.WEBSOCKET, "Websocket: Connection opened.");
            JObject obj = new JObject();
            obj.Add("userName", loggedInUserName);
            obj.Add("userOrg", loggedInUserOrgName);
            obj.Add("authToken", httpManagerObj.GetSSOToken());
            // The log copy from GetLoggableRequest omits authToken, while the emitted obj keeps
            // it.
            MessageLogger.Instance.LogMessage(MessageLogTypes.WEBSOCKET, "Websocket: Sending  authrequest." + GetLoggableRequest(obj));
            socket.Emit("authrequest", obj);
        }

        private void OnAuthResponse(object e)
        {
            string Response = e.ToString();
            // Only the exact text SUCCESS counts as a login; any other payload is reported as a
            // failed login.
            if (Response == "SUCCESS")
            {
                isConnected = true;
                MessageLogger.Instance.LogMessage(MessageLogTypes.WEBSOCKET, "Websocket: Authrequest successfull.");

                // A reconnect can produce a second SUCCESS, so an older heartbeat thread is
                // stopped before a new thread and event are created.
                if (heardBeatThread != null && heardBeatThread.IsAlive)
                {
                    try { heardBeatThread.Abort(); }
                    catch (ThreadAbortException) { }
                }
                autoResetEvent = new AutoResetEvent(false);
                heardBeatThread = new Thread(StartHeartbeatRequests);
                heardBeatThread.Start();

                NotifyLoginStatus(true);
            }
            else
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.WEBSOCKET, "Websocket: Authrequest failed.");
                NotifyLoginStatus(false);
            }
        }

        /// <summary>
        /// Socket.IO - disconnect callback
        /// </summary>
        private void OnSocketDisconnect()
        {
            // Clears the connected flag so SendRequest refuses new requests until the next
            // successful authresponse.
            isConnected = false;
            MessageLogger.Instance.LogMessage(MessageLogTypes.WEBSOCKET, "Websocket: Disconnected. ");
            NotifySessionDisconnected();
        }

        /// <summary>
        /// A null error is logged with empty text; the session is reported disconnected in either
        /// case.
        /// </summary>
        private void OnSocketConnectError(object Error)
        {
            isConnected = false;
            string ErrorMsg = string.Empty;
            if (Error != null)
            {
                ErrorMsg = Error.ToString();
            }
            MessageLogger.Instance.LogMessage(MessageLogTypes.WEBSOCKET, "Websocket: Connection Error. " + ErrorMsg);
            NotifySessionDisconnected();
        }

        private void OnSocketError(object Error)
        {
            isConnected = false;
            string ErrorMsg = string.Empty;
            if (Error != null)
            {
                ErrorMsg = Error.ToString();
            }
            MessageLogger.Instance.LogMessage(MessageLogTypes.WEBSOCKET, "Websocket: Error occurred. " + ErrorMsg);
            NotifySessionDisconnected();
        }

        /// <summary>
        /// Only non-empty string payloads are passed to Process; payloads of any other type are
        /// dropped without logging.
        /// </summary>
        private void OnMessageReceived(object Message)
        {
            if (Message == null) return;
            if (!(Message is string)) return;

            string MessageStr = Message as string;
            if (string.IsNullOrEmpty(MessageStr)) return;

            MessageLogger.Instance.LogMessage(MessageLogTypes.WEBSOCKET, LogLevels.NormalMsg, "Websocket: message received: " + Environment.NewLine + MessageStr);

            if (string.IsNullOrEmpty(MessageStr)) return;
            Process(MessageStr);
        }

        /// <summary>
        /// The payload text is an acknowledgement id, one separator character and a JSON array. For
        /// "42,[{...}]" the '[' is at index 3, so AckId is the first two characters, "42", and
        /// "[{...}]" goes to Process. For "[...]" or "x[...]" the id is empty and no ack is sent.
        /// Text with no '[' is ignored entirely.
        /// </summary>
        private void OnAckMessageReceived(object Message)
        {
            if (Message == null) return;

            string MessageStr = Message.ToString();
            if (string.IsNullOrEmpty(MessageStr)) return;

            MessageLogger.Instance.LogMessage(MessageLogTypes.WEBSOCKET, LogLevels.DetailedMsg, "Websocket: message received: " + Environment.NewLine + MessageStr);

            int ArrayStartPos = MessageStr.IndexOf('[');
            if (ArrayStartPos != -1)
            {
                string AckId = ArrayStartPos > 0 ? MessageStr.Substring(0, ArrayStartPos - 1) : string.Empty;
                MessageStr = MessageStr.Substring(ArrayStartPos);
                // The ack is emitted on its own task so Process is not held up by the emit, which
                // means the ack may go out before or after processing finishes.
                Task t1 = new Task(() => AcknowledgeMessage(AckId));
                t1.Start();
                Process(MessageStr);
            }
        }

        private void OnTestReponseReceived(object Message)
        {
            // The event is set before the type check, so even a malformed testresponse lets the
            // heartbeat loop carry on.
            if (autoResetEvent != null) autoResetEvent.Set();

            if (!(Message is JObject)) return;
            JObject json = Message as JObject;

            long currentTimeMillisec = GetCurrentUTCTime();
            MessageLogger.Instance.LogMessage(MessageLogTypes.WEBSOCKET, "Websocket: testresponse received: " + json.ToString(Newtonsoft.Json.Formatting.None));

            // Latency is the local GetCurrentUTCTime value minus the response's time field, both
            // in milliseconds; a response time of 1000 read at 1250 reports 250.
            long responseTime = Converter.ConvertToInt64(((JValue)json["time"]).ToString(Converter.GetDefaultCultureInfo()));
            long latency = currentTimeMillisec - responseTime;

            NotifyLatency(latency);
        }

        /// <summary>
        /// Logs the attempt only and changes no connection state.
        /// </summary>
        private void OnReconnect(object Message)
        {
            string Text = string.Empty;
            if (Message != null)
            {
                Text = Message.ToString();
            }
            MessageLogger.Instance.LogMessage(MessageLogTypes.WEBSOCKET, "Websocket:   Reconnect Attempt..." + Text);
        }

        private void OnReconnectFailed(object Message)
        {
            string Text = string.Empty;
            if (Message != null)
            {
                Text = Message.ToString();
            }
            MessageLogger.Instance.LogMessage(MessageLogTypes.WEBSOCKET, "Websocket: Reconnect failed..." + Text);
        }

        /// <summary>
        /// The response text has the form referenceId:result and is matched to its pending request
        /// in ProcessResponse.
        /// </summary>
        private void OnTickerSubscribeResponse(object Response)
        {
            if (Response == null) return;
            string ResposeStr = Response.ToString();
            MessageLogger.Instance.LogMessage(MessageLogTypes.WEBSOCKET, "Websocket: Ticker subscription response received " + ResposeStr);
            ProcessResponse(ResposeStr);
        }

        private void OnBenchmarkSubscribeResponse(object Response)
        {
            if (Response == null) return;
            MessageLogger.Instance.LogMessage(MessageLogTypes.WEBSOCKET, "Websocket: Benchmark subscription response received " + Response.ToString());
            ProcessResponse(Response.ToString());
        }

        /// <summary>
        /// Logs only and does not call ProcessResponse, so any pending entry for this id stays in
        /// the map.
        /// </summary>
        private void OnTickerUnSubscribeResponse(object Response)
        {
            if (Response == null) return;
            MessageLogger.Instance.LogMessage(MessageLogTypes.WEBSOCKET, "Websocket:  ticker cancel subscription response received " + Response.ToString());
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Removes authToken from a deep copy, so the object that is sent still carries the token.
        /// </summary>
        private string GetLoggableRequest(JObject RequestObj)
        {
            JObject LogObj = (JObject)RequestObj.DeepClone();
            LogObj.Remove("authToken");
            return LogObj.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        /// Expects text such as "abc:SUCCESS", which yields status OK and a null errorCode, or
        /// "abc:INVALID", which yields status Error and errorCode INVALID. Because the text is
        /// split on every colon, only the part after the first colon and before the next one
        /// becomes the error text. Text with no known id is dropped, as is text that arrives after
        /// the timeout took the entry.
        /// </summary>
        private void ProcessResponse(string Response)
        {
            try
            {
                if (string.IsNullOrEmpty(Response)) return;
                string[] Arr = Response.Split(':');
                if (Arr.Length < 2 || string.IsNullOrEmpty(Arr[0])) return;
                RequestState RequestStateObj = GetRequestState(Arr[0]);
                if (RequestStateObj == null) return;

                bool Success = Arr[1] == "SUCCESS";
                JObject tickRequestJsonObj = JObject.Parse(RequestStateObj.PostData);

                JObject obj = new JObject();
                string Status = "OK";
                string ErrorMessage = string.Empty;
                if (!Success)
                {
                    Status = "Error";
                    ErrorMessage = Arr[1];
                }
                obj["status"] = Status;
                // The same status and errorCode are copied onto every item of the original
                // requestList, and each item's clientReferenceId is echoed as its
                // subscriptionRequestId.
                obj["errorCode"] = Success ? null : ErrorMessage;

                JArray jArrayResponseList = new JArray();
                JArray arrayRequestList = (tickRequestJsonObj["requestList"] as JArray);
                foreach (JToken jj in arrayRequestList)
                {
                    jj["status"] = Status;
                    jj["errorCode"] = Success ? null : ErrorMessage;
                    jj["subscriptionRequestId"] = jj["clientReferenceId"].ToString();
                    jArrayResponseList.Add(jj);
                }
                obj["responseList"] = jArrayResponseList;

                RequestStateObj.ResposeText = obj.ToString(Newtonsoft.Json.Formatting.None);

                // IsSuccessful means a response arrived; the server's verdict is carried only by
                // status and errorCode inside ResposeText.
                RequestStateObj.IsSuccessful = true;
                MessageLogger.Instance.LogMessage(MessageLogTypes.WEBSOCKET, "Websocket: Response publishing to GridAPIClient " + RequestStateObj.ResposeText);
                NotifyWebResponse(RequestStateObj);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.WEBSOCKET, "Exception occured at SocketIOManager.ProcessResponse ", ex);
            }
        }

        /// <summary>
        /// Only the first requestList item's clientReferenceId keys the request, so a multi-item
        /// request is tracked under one id.
        /// </summary>
        private string GetRequestId(JObject RequestObj)
        {
            JArray ReqListArray = (RequestObj["requestList"] as JArray);
            JObject ReqobjItem = (ReqListArray.First as JObject);
            JValue valueObj = (ReqobjItem["clientReferenceId"] as JValue);
            string ReferncId = valueObj.ToString();
            return ReferncId;
        }

        /// <summary>
        /// Removes the entry as it is read, so of the response path and the timeout path only the
        /// first to call this sees the request.
        /// </summary>
        private RequestState GetRequestState(string ReferenceId)
        {
            RequestState RequestStateObj = null;
            if (string.IsNullOrEmpty(ReferenceId)) return RequestStateObj;
            lock (lockObj)
            {
                if (requests.ContainsKey(ReferenceId))
                {
                    RequestStateObj = requests[ReferenceId];
                    requests.Remove(ReferenceId);
                }
            }
            return RequestStateObj;
        }

        /// <summary>
        /// The map lookup runs even when TimeOut is false, but a notification is sent only on a
        /// real timeout.
        /// </summary>
        private void OnRequestTimeOut(object ReferenceId, bool TimeOut)
        {
            string RequestRefernceId = (ReferenceId as string);
            try
            {
                RequestState RequestStateObj = GetRequestState(RequestRefernceId);
                if (RequestStateObj == null) return;

                if (TimeOut)
                {
                    RequestStateObj.IsSuccessful = false;
                    RequestStateObj.ErrorMsg = "Request Timed out";
                    NotifyWebResponse(RequestStateObj);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Heartbeat spacing in milliseconds.
        /// </summary>
        private int GetHeartbeatInterval()
        {
            return 10000;
        }

        /// <summary>
        /// Each pass waits until the interval since the last send has passed (or until the event is
        /// set), sends one testrequest, then blocks until testresponse or ReleaseResources sets the
        /// event. If a response arrives 300 ms after the send, the next pass waits a further 9700
        /// ms.
        /// </summary>
        private void StartHeartbeatRequests()
        {
            while (true)
            {
                var currenttime = GetCurrentUTCTime();
                TimeSpan ts = DateTime.UtcNow.Subtract(timeLastHeartbeatRequestSent);
                double diff = ts.TotalMilliseconds;

                if (diff < GetHeartbeatInterval())
                {
                    autoResetEvent.WaitOne(GetHeartbeatInterval() - (int)diff);
                }

                // After ReleaseResources the socket is null, so the loop sends nothing and waits
                // again.
                if (socket != null)
                {
                    JObject json = new JObject();
                    json["time"] = GetCurrentUTCTime();
                    MessageLogger.Instance.LogMessage(MessageLogTypes.WEBSOCKET, "Websocket: Sending testrequest: " + json.ToString(Newtonsoft.Json.Formatting.None));
                    timeLastHeartbeatRequestSent = DateTime.UtcNow;
                    socket.Emit("testrequest", json);
                }
                autoResetEvent.WaitOne();
            }
        }

        /// <summary>
        /// Counts milliseconds from DateTime's zero tick, not from the Unix epoch, so the value is
        /// comparable only with values produced the same way.
        /// </summary>
        private long GetCurrentUTCTime()
        {
            var timestamp = new TimeSpan(DateTime.UtcNow.Ticks);
            return (long)timestamp.TotalMilliseconds;
        }

        /// <summary>
        /// Sets the process-wide default proxy, attaching the configured credentials when both a
        /// proxy and credentials exist; with no proxy it sets the default to null.
        /// </summary>
        private void SetProxy()
        {
            WebProxy proxy = ProxyHelper.GetProxy();
            if (proxy != null && ConnectionProperties.Instance.GetProxyCredentials() != null)
            {
                proxy.Credentials = ConnectionProperties.Instance.GetProxyCredentials() as ICredentials;
            }
            WebRequest.DefaultWebProxy = proxy;
        }

        /// <summary>
        /// Runs on the thread started by Initialize, and any failure is only logged. Setting
        /// WebRequest.DefaultWebProxy affects every web request in the process.
        /// </summary>
        private void InitalizeSocket()
        {
            try
            {
                if (AppHttpManager.WebProxyObj != null) WebRequest.DefaultWebProxy = AppHttpManager.WebProxyObj;

                Quobject.SocketIoClientDotNet.Client.IO.Options options = new Quobject.SocketIoClientDotNet.Client.IO.Options();
                // Automatic reconnection is turned off, and the HTTP manager's cookies are sent
                // with the socket handshake.
                options.Upgrade = true;
                options.ReconnectionAttempts = 3;
                options.ReconnectionDelay = 500;
                options.Reconnection = false;
                options.Cookies = httpManagerObj.GetCookies();

                // An older socket is closed first so that two live sockets do not deliver events
                // to the same handlers.
                if (socket != null)
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.WEBSOCKET, "closing existing web scoket connection...");
                    socket.Close();
                    socket = null;
                }

                socket = IO.Socket(conProps.GetHTTPServerURL(), options);
                socket.On(Socket.EVENT_CONNECT, connectAction);
                socket.On("authresponse", authResponseAction);
                socket.On("disconnect", disconnectAction);
                socket.On("connect_error", connectErrorAction);
                socket.On("error", errorAction);
                socket.On(Socket.EVENT_MESSAGE, messageAction);
                socket.On("deal", dealMessageAction);
                socket.On("ackDeal", ackDealMessageAction);
                socket.On("testresponse", testResponseAction);
                socket.On("tickerSubscribeResponse", tickerSubscribeResponseAction);
                socket.On("fxBenchmarkSubscribeResponse", fxBenchmarkSubscribeResponseAction);
                socket.On("tickerUnSubscribeResponse", tickerUnSubscribeResponseAction);
                socket.On("reconnecting", reconnectAction);
                socket.On("reconnect_failed", reconnectFailedAction);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.WEBSOCKET, "Exception at SocketIOManager.Initialize", ex);
            }
        }

        /// <summary>
        /// Does nothing when the socket has been released or the id is empty, and emit failures are
        /// logged instead of thrown, since this runs on a detached task.
        /// </summary>
        private void AcknowledgeMessage(string AckId)
        {
            if (socket == null) return;
            if (string.IsNullOrEmpty(AckId)) return;
            try
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.WEBSOCKET, "Sending Ack Id: " + AckId);
                socket.Emit("ackDeal", AckId);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.WEBSOCKET, "Web Socket Error:  While sending Ack Id.", ex);
            }
        }

        #endregion
    }
}
