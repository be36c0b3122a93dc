/*
 * Handles the client's web-socket lifecycle and builds and processes login, password and
 * market-book requests. Each outgoing call fills a RequestState, stores an AutoResetEvent in
 * AdditionalData, hands it to httpManager and blocks on the event. The login and reference-data
 * response handlers store their results and set that event, so the waiting caller can continue.
 * Web-socket setup does an HTTP polling handshake, wires five manager events and waits briefly for
 * authentication. A disconnect tears the socket down, asks the server to disable streaming, and
 * then either resumes HTTP polling or ends the session.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BrameVan.Portable.GlobalData;
using BrameVan.Portable.Utils;

namespace BrameVan.Portable.GridAPI
{
    public abstract partial class GridAPIClientBase : IGridAPIClient
    {
        #region Private Methods

        /// <summary>
        /// Fetches AbsoluteUrl with a blocking GET and wraps the raw bytes in a FileDownloadData.
        /// The call does not return until the HTTP manager sets the event stored in AdditionalData.
        /// </summary>
        private FileDownloadData DownloadFileData(string AbsoluteUrl)
        {
            FileDownloadData response = null;
            byte[] responseData = null;
            string url = AbsoluteUrl;
            RequestState requestState = new RequestState();
            requestState.Method = MethodType.GET;
            requestState.Url = url;
            // The timeout is handed to the HTTP manager as is; the WaitOne below has no timeout of
            // its own, so it relies on the manager always signalling the event.
            requestState.Timeout = 30000;

            requestState.Type = RequestType.FileDownload;

            MessageLogger.Instance.LogMessage(MessageLogTypes.LOG_GRID_API, LogLevels.LOLO, "FX Grid Client API: Downloading file " + AbsoluteUrl + "...");

            MessageLogger.Instance.LogMessage(MessageLogTypes.LOG_GRID_API, LogLevels.LOLO, "FX Grid Client API: Download file request:\r\n" + url);

            // A new event is made per call, so concurrent downloads never wake each other's
            // waiter.
            System.Threading.AutoResetEvent ev = new System.Threading.AutoResetEvent(false);
            requestState.AdditionalData = ev;
            httpManager.SendRequest(requestState);
            ev.WaitOne();

            bool isSuccessful = false;
            bool isZipFile = false;
            responseData = requestState.ResponseBytes;

            // Success is judged only by payload size: a null body or one under 105 bytes counts as
            // failed, even when the request itself succeeded. For example, a 104-byte body gives
            // isSuccessful false, but the bytes are still returned.
            if (responseData != null && responseData.Length >= 105)
            {
                isSuccessful = true;
            }

            MessageLogger.Instance.LogMessage(MessageLogTypes.LOG_GRID_API, LogLevels.LOLO, "FX Grid Client API: File download response received for " + AbsoluteUrl);

            // The message is always empty and the bytes are passed through unchanged, whether or
            // not the download counted as successful.
            response = new FileDownloadData(isSuccessful, string.Empty, isZipFile, responseData);
            return (response);
        }

        /// <summary>
        /// Chooses the transport for later requests: the web-socket manager only while pollingType
        /// is WebSocket and a manager exists. After ReleaseWebSocketResources nulls the field, this
        /// falls back to httpManager even if pollingType has not been updated yet.
        /// </summary>
        private IManager GetManager()
        {
            if (pollingType == PollingTypes.WebSocket && webSocketManager != null)
                return webSocketManager;
            else
                return httpManager;
        }

        /// <summary>
        /// Sets up the web-socket session in three blocking stages: an HTTP GET to the Socket.IO
        /// polling endpoint, then creating and wiring the manager, then waiting up to 2 seconds for
        /// authentication.
        /// </summary>
        private void InitalizeWebSocket()
        {
            string url = conProps.GetHTTPServerURL() + "/socket.io/?EIO=3&transport=polling";
            RequestState state = new RequestState();

            state.Type = RequestType.WebSocketInitalize;
            state.Method = MethodType.GET;
            state.Url = url;
            System.Threading.AutoResetEvent ev = new System.Threading.AutoResetEvent(false);
            state.AdditionalData = ev;
            MessageLogger.Instance.LogMessage(MessageLogTypes.LOG_GRID_API, "FX Grid Client API: Sending Initialize Unity. URL: " + url);
            httpManager.SendRequest(state);
            // Unbounded wait; the handshake response handler must set this event, or
            // initialisation hangs here.
            ev.WaitOne();


            CreateWebSocket();
            try
            {
                // Removing each handler before adding it keeps it attached once when this method
                // runs again against the same manager. Any exception during removal is swallowed,
                // so the finally block always attempts the subscription.
                webSocketManager.Authenticated -= OnWebSocketAuthenticated;
                webSocketManager.HttpResponseReceived -= OnHttpResponseReceived;
                webSocketManager.PollingResponseReceived -= OnPollingResponseReceived;
                webSocketManager.SessionDisconnected -= OnWebSocketSessionDisconnected;
                webSocketManager.HeartbeatResponseReceived -= OnWebSocketHeartbeatResponseReceived;
            }
            catch (Exception)
            {

            }
            finally
            {
                webSocketManager.Authenticated += OnWebSocketAuthenticated;
                webSocketManager.HeartbeatResponseReceived += OnWebSocketHeartbeatResponseReceived;
                webSocketManager.HttpResponseReceived += OnHttpResponseReceived;
                webSocketManager.PollingResponseReceived += OnPollingResponseReceived;
                webSocketManager.SessionDisconnected += OnWebSocketSessionDisconnected;
            }

            // OnWebSocketAuthenticated and OnWebSocketSessionDisconnected both set
            // webSocketStarter, so this wait ends early on either outcome. After 2000 ms without
            // either, initialisation returns with whatever PollingType is current.
            webSocketStarter = new System.Threading.AutoResetEvent(false);
            webSocketManager.Initialize();
            webSocketStarter.WaitOne(2000);
        }

        /// <summary>
        /// Default answer is no; a derived client can override this to decide from the login
        /// response.
        /// </summary>
        protected virtual bool IsWebSocketEnabled(LoginResponse LoginResponseObj)
        {
            return (false);
        }

        /// <summary>
        /// Tears down the current web-socket manager and detaches all five handlers so a disposed
        /// manager can no longer call back into this client.
        /// </summary>
        protected virtual void ReleaseWebSocketResources()
        {
            try
            {
                if (webSocketManager != null)
                {
                   
                    webSocketManager.ReleaseResources();
                    webSocketManager.Authenticated -= OnWebSocketAuthenticated;
                    webSocketManager.HttpResponseReceived -= OnHttpResponseReceived;
                    webSocketManager.PollingResponseReceived -= OnPollingResponseReceived;
                    webSocketManager.SessionDisconnected -= OnWebSocketSessionDisconnected;
                    webSocketManager.HeartbeatResponseReceived -= OnWebSocketHeartbeatResponseReceived;
                }
            }
            finally
            {
                // Runs even if ReleaseResources throws, so the field is cleared and GetManager
                // falls back to HTTP; the exception itself still propagates to the caller.
                webSocketManager = null;
            }
        }

        /// <summary>
        /// Falls back from web socket to HTTP polling. The early return makes a second call after
        /// the manager was released a no-op.
        /// </summary>
        private void HandleWebSocketDisconnected()
        {
            if (webSocketManager == null)
                return;
            MessageLogger.Instance.LogMessage(MessageLogTypes.LOG_GRID_API, "FX Grid Client API: Switching polling from Websocket to HTTP.");
            ReleaseWebSocketResources();
            // This local event is never set by anything, so WaitOne always times out, giving a
            // fixed 2-second pause between releasing the socket and the disable call.
            System.Threading.AutoResetEvent ev = new System.Threading.AutoResetEvent(false);
            ev.WaitOne(2000);
            // The server must acknowledge the disable request before HTTP polling resumes. If it
            // refuses or the call fails, polling and heartbeats stop and sessionValid is set to
            // false.
            bool disabled = DisableWebSocketStreaming();
            if (disabled == true)
            {
                if (bu != null)
                    bu(this, new System.EventArgs());
                MessageLogger.Instance.LogMessage(MessageLogTypes.LOG_GRID_API, "FX Grid Client API:  Disable WebSocket call successful.... Starting HTTP Polling.");
                StartPrimaryPoller();
                StartSecondaryPoller();
            }
            else
            {
                MessageLogger.Instance.LogMessage(MessageLogTypes.LOG_GRID_API, "FX Grid Client API:  Disable WebSocket call failed....  Disconnecting Client.");
                StopPolling();
                StopHeartbeatRequests();
                sessionValid = false;
                if (bc != null)
                    bc(this, new System.EventArgs());
            }
        }

        /// <summary>
        /// Entry point for the manager's disconnect event. The flag makes repeated notifications
        /// return early while a disconnect is already being handled, and the finally block clears
        /// it even if handling throws.
        /// </summary>
        private void OnWebSocketSessionDisconnected(object sender, System.EventArgs e)
        {
            MessageLogger.Instance.LogMessage(MessageLogTypes.LOG_GRID_API, "FX Grid Client API:  WebSocket Session Disconnected received.");
            if (processingWebSocketDisconnect == true)
                return;

            try
            {
                lock (processingLockObj)
                {
                    processingWebSocketDisconnect = true;
                }
                // Switches to HTTP before anything else, so requests issued during the teardown
                // below go through httpManager.
                PollingType = PollingTypes.HttpPoller;
                // Releases InitalizeWebSocket if it is still waiting, so a disconnect during setup
                // does not cost the full 2-second wait.
                if (webSocketStarter != null)
                    webSocketStarter.Set();
                HandleWebSocketDisconnected();
            }
            catch (Exception)
            {
            }
            finally
            {
                lock (processingLockObj)
                {
                    processingWebSocketDisconnect = false;
                }
            }
        }

        /// <summary>
        /// Maps the authentication outcome onto the transport: failure keeps HTTP polling and
        /// success selects WebSocket. Both session managers are then told, and any waiting
        /// InitalizeWebSocket is released.
        /// </summary>
        private void OnWebSocketAuthenticated(object sender, AuthenticatedEventArgs e)
        {
            if (e.IsSuccessful == false)
                PollingType = PollingTypes.HttpPoller;
            else
                PollingType = PollingTypes.WebSocket;
            UpdateWebSocketStateInSessionManager();

            if (webSocketStarter != null)
                webSocketStarter.Set();
        }

        /// <summary>
        /// Forwards the latency measured by the web-socket heartbeat to each session manager that
        /// exists.
        /// </summary>
        private void OnWebSocketHeartbeatResponseReceived(object sender, HeartbeatResponseEventArgs e)
        {
            if (e == null)
                return;
            if (primarySessionManager != null)
                primarySessionManager.UpdateLatency(e.Latency);
            if (secondarySessionManager != null)
                secondarySessionManager.UpdateLatency(e.Latency);
        }

        /// <summary>
        /// Copies the web-socket state onto both session managers; each one is skipped while it is
        /// null.
        /// </summary>
        protected void UpdateWebSocketStateInSessionManager()
        {
            if (primarySessionManager != null)
                primarySessionManager.IsWebSocketActive = (pollingType == PollingTypes.WebSocket ? true : false);

            if (secondarySessionManager != null)
                secondarySessionManager.IsWebSocketActive = (pollingType == PollingTypes.WebSocket ? true : false);
        }
        #endregion Private Methods

        #region Web Service Calls

        /// <summary>
        /// Asks the server over HTTP to stop web-socket streaming, with a POST whose body is empty.
        /// Returns true only when both the HTTP call and the parsed response report success; any
        /// exception is logged and yields false.
        /// </summary>
        private bool DisableWebSocketStreaming()
        {
            bool isSuccessful = false;

            try
            {
                string url = conProps.GetHTTPServerURL() +
                    "/fxi/fxiapi/unity/disableWSStreaming";
                string requestData = string.Empty;
                RequestState state = new RequestState();

                state.Type = RequestType.DisableWebSocketStreaming;
                state.Method = MethodType.POST;
                state.Url = url;
                state.PostData = requestData;
                MessageLogger.Instance.LogMessage(MessageLogTypes.LOG_GRID_API, "FX Grid Client API: Disabling Websocket Streaming : " + url); 
                System.Threading.AutoResetEvent ev = new System.Threading.AutoResetEvent(false);
                state.AdditionalData = ev;
                httpManager.SendRequest(state);
                // Blocks until httpManager signals completion; there is no timeout here.
                ev.WaitOne();
                MessageLogger.Instance.LogMessage(MessageLogTypes.LOG_GRID_API, "FX Grid Client API: Disabling Websocket Streaming response: " + state.ResposeText + Environment.NewLine);

                if (state.IsSuccessful == false)
                {
                    MessageLogger.Instance.LogMessage(MessageLogTypes.LOG_GRID_API, "FX Grid Client API: Disabling Websocket Streaming failed due to http error. " + state.ErrorCode);
                }
                else
                {
                    BaseResponse lObj = MessageProcessor.Parse(state.ResposeText);
                    isSuccessful = lObj.IsSuccessful;
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.LOG_GRID_API, "Exception at GridAPIClient.DisableWebSocketStreaming", ex);
            }

            return (isSuccessful);
        }

        /// <summary>
        /// Builds the SSO login JSON. The template is chosen by authentication mode: the default
        /// sends the password, Otp swaps the password for the one-time code, and PasswordOtp sends
        /// both. Placeholders missing from the chosen template are left untouched by their Replace
        /// calls.
        /// </summary>
        private string CreateSSOLoginPostData(LoginRequest RequestData)
        {

            string postData = "{\"user\": \"$USER_NAME$\", \"pass\": \"$PASSWORD$\", \"org\": \"$ORG$\", \"apiVersion\": \"$API_VERSION$\"}";
            AuthenticationModes authenticationModes = ConnectionProperties.GetAuthenticationMode(RequestData.AuthenticationMode);

            switch (authenticationModes)
            {
                case AuthenticationModes.Otp:
                    postData = "{\"user\": \"$USER_NAME$\", \"org\": \"$ORG$\", \"apiVersion\": \"$API_VERSION$\", \"otp\": \"$OTP$\"}";
                    break;
                case AuthenticationModes.PasswordOtp:
                    postData = "{\"user\": \"$USER_NAME$\", \"pass\": \"$PASSWORD$\", \"org\": \"$ORG$\", \"apiVersion\": \"$API_VERSION$\",  \"otp\": \"$OTP$\"}";
                    break;
            }

            postData = postData.Replace("$USER_NAME$", RequestData.User);
            // The password goes out as the digest from MD5CryptoService, never as the text the
            // user typed.
            postData = postData.Replace("$PASSWORD$", MD5CryptoService.Instance.GetCryptoDigest(RequestData.Password));
            postData = postData.Replace("$ORG$", RequestData.Organization);
            postData = postData.Replace("$API_VERSION$", "1.5");
            postData = postData.Replace("$OTP$", RequestData.OneTimePassword);

            return (postData);
        }

        /// <summary>
        /// Builds the regular login JSON, using the same three authentication-mode templates as SSO
        /// plus client identification and a loginParams object. Optional values come from
        /// RequestData.AdditionalInfo and default to empty strings when a key is absent, except the
        /// client name, which has a fixed default.
        /// </summary>
        private string CreateLoginPostData(LoginRequest RequestData)
        {
            string loginData = "{\"user\": \"$USER_NAME$\", \"pass\": \"$PASSWORD$\", \"org\": \"$ORG$\"," +
                            " \"clientVersion\": \"$CLIENT_VER$\", \"clientType\": \"$CLIENT_TYPE$\", \"apiVersion\": \"$API_VERSION$\"," +
                            " \"clientName\": \"$CLIENT_NAME$\", \"clientMidMarkEnabled\":$CLIENT_MID_MARK_ENABLED$,\"loginParams\": $LOGIN_PARAMS$}";

            AuthenticationModes authenticationModes = ConnectionProperties.GetAuthenticationMode(RequestData.AuthenticationMode);

            switch (authenticationModes)
            {
                case AuthenticationModes.Otp:
                    loginData = "{\"user\": \"$USER_NAME$\", \"org\": \"$ORG$\", \"otp\": \"$OTP$\"," +
                            " \"clientVersion\": \"$CLIENT_VER$\", \"clientType\": \"$CLIENT_TYPE$\", \"apiVersion\": \"$API_VERSION$\"," +
                            " \"clientName\": \"$CLIENT_NAME$\", \"clientMidMarkEnabled\":$CLIENT_MID_MARK_ENABLED$,\"loginParams\": $LOGIN_PARAMS$}";
                    break;
                case AuthenticationModes.PasswordOtp:
                    loginData = "{\"user\": \"$USER_NAME$\", \"pass\": \"$PASSWORD$\", \"org\": \"$ORG$\", \"otp\": \"$OTP$\"," +
                            " \"clientVersion\": \"$CLIENT_VER$\", \"clientType\": \"$CLIENT_TYPE$\", \"apiVersion\": \"$API_VERSION$\"," +
                            " \"clientName\": \"$CLIENT_NAME$\", \"clientMidMarkEnabled\":$CLIENT_MID_MARK_ENABLED$,\"loginParams\": $LOGIN_PARAMS$}";
                    break;

            }

            loginData = loginData.Replace("$USER_NAME$", RequestData.User);
            loginData = loginData.Replace("$PASSWORD$", MD5CryptoService.Instance.GetCryptoDigest(RequestData.Password));
            loginData = loginData.Replace("$ORG$", RequestData.Organization);
            loginData = loginData.Replace("$OTP$", RequestData.OneTimePassword);


            string appVersion = string.Empty;

            if (RequestData.AdditionalInfo.ContainsKey("APP_VERSION"))
            {
                appVersion = RequestData.AdditionalInfo["APP_VERSION"];
            }

            loginData = loginData.Replace("$CLIENT_VER$", appVersion);
            loginData = loginData.Replace("$CLIENT_TYPE$", "WEBCLIENT");
            loginData = loginData.Replace("$API_VERSION$", "1.5");

            string clientName = "FXInside";

            if (RequestData.AdditionalInfo.ContainsKey("APP_NAME"))
            {
                clientName = RequestData.AdditionalInfo["APP_NAME"];
            }

            loginData = loginData.Replace("$CLIENT_NAME$", clientName);
            // Written without quotes, so the JSON carries a boolean true rather than a string.
            loginData = loginData.Replace("$CLIENT_MID_MARK_ENABLED$", "true");

            string cpuType = string.Empty;
            int cpuNumber = 0;
            int cpuSpeed = 0;
            long totalPhysicalMemory = 0;

            try
            {
                // Reads the static LoginRequest.SystemConfigData, not the RequestData argument;
                // when it is not a StaticSystemInfo, the CPU and memory fields stay empty and
                // zero.
                StaticSystemInfo systemInfoData = LoginRequest.SystemConfigData as StaticSystemInfo;

                if (systemInfoData != null)
                {
                    cpuType = systemInfoData.ProcessorName;
                    cpuNumber = systemInfoData.Processors;
                    cpuSpeed = systemInfoData.ProcessorClockSpeedMHz;
                    // Converts bytes to whole MiB by integer division, e.g. 8589934592 / 1048576 =
                    // 8192. An overflowing conversion throws under checked and is logged below;
                    // values assigned before the throw keep them, and memory stays 0.
                    totalPhysicalMemory = checked((long)systemInfoData.TotalPhysicalMemory / (long)1048576L);
                }
            }
            catch (Exception es)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.LOG_GRID_API, "Exception at FXGridClientAPI.CreateLoginPostData:", es);
            }
            string brand = string.Empty;

            if (RequestData.AdditionalInfo.ContainsKey("BRAND"))
            {
                brand = RequestData.AdditionalInfo["BRAND"];
            }

            // The brand version reuses the APP_VERSION value, so both fields always match.
            string brandVersion = appVersion;

            string ipAddress = string.Empty;

            if (RequestData.AdditionalInfo.ContainsKey("LIC_AGREEMENT_IP"))
            {
                ipAddress = RequestData.AdditionalInfo["LIC_AGREEMENT_IP"];
            }

            string coVer = string.Empty;

            if (RequestData.AdditionalInfo.ContainsKey("COVer"))
            {
                coVer = RequestData.AdditionalInfo["COVer"];
            }

            string coUrl = string.Empty;

            if (RequestData.AdditionalInfo.ContainsKey("COUrl"))
            {
                coUrl = RequestData.AdditionalInfo["COUrl"];
            }

            Dictionary<string, string> loginParams = new Dictionary<string, string>();
            loginParams["cpuType"] = cpuType;
            loginParams["cpuNumber"] = cpuNumber.ToString();
            loginParams["cpuSpeed"] = cpuSpeed.ToString();
            loginParams["memory"] = totalPhysicalMemory.ToString();
            loginParams["brand"] = brand;
            loginParams["brandVersion"] = brandVersion;
            loginParams["ipAddress"] = ipAddress;
            loginParams["coVer"] = coVer;
            loginParams["coUrl"] = coUrl;
            // Always sent as the string "false", whatever the client's web-socket settings are.
            loginParams["webSocketEnabled"] = "false";

            // Serialising the dictionary yields a JSON object that is spliced in without quotes,
            // so loginParams arrives as a nested object, e.g. {"cpuType":"","cpuNumber":"0",...}.
            string loginParamsString = Newtonsoft.Json.JsonConvert.SerializeObject(loginParams);
            string loginParamsValue = loginParamsString.ToString();

            loginData = loginData.Replace("$LOGIN_PARAMS$", loginParamsValue);

            return (loginData);
        }

        /// <summary>
        /// Completion handler for the SSO login request. It always leaves a LoginResponse in
        /// loginResponse and always sets the caller's event in finally, so the blocked login call
        /// wakes even on failure.
        /// </summary>
        private void ProcessSSOLoginResponse(RequestState RequestStateObj)
        {
            AutoResetEvent ev = RequestStateObj.AdditionalData as AutoResetEvent;
            try
            {
                if (RequestStateObj.IsSuccessful == false)
                {
                    // A proxy authentication failure skips body parsing and becomes the error code
                    // directly.
                    if (RequestStateObj.ErrorCode == "PROXY_AUTHENTICATION_FAILED")
                        throw new Exception(RequestStateObj.ErrorCode);
                    // A timed-out request or an empty body is not parsed, so the transport's own
                    // ErrorCode is kept; otherwise the server's error code replaces it.
                    if (RequestStateObj.ErrorCode != "Request Timed out" && String.IsNullOrEmpty(RequestStateObj.ResposeText) == false)
                    {
                        loginResponse = LoginResponseProcessor.Parse(RequestStateObj.ResposeText);
                        RequestStateObj.ErrorCode = loginResponse.ErrorCode;
                    }
                    MessageLogger.Instance.LogMessage(MessageLogTypes.LOG_GRID_API, "FX Grid Client API: SSO login failed due to http error. " + RequestStateObj.ErrorCode);
                    // Throwing sends every failure through the catch, which replaces any parsed
                    // response with a fresh LoginResponse carrying only ErrorCode.
                    throw new Exception(RequestStateObj.ErrorCode);

                }

                MessageLogger.Instance.LogMessage(MessageLogTypes.LOG_GRID_API, "FX Grid Client API: SSO login complete.");
                MessageLogger.Instance.LogMessage(MessageLogTypes.LOG_GRID_API, "FX Grid Client API: SSO login response: " + RequestStateObj.ResposeText + Environment.NewLine);
                loginResponse = LoginResponseProcessor.Parse(RequestStateObj.ResposeText);
            }
            catch (Exception ex)
            {
                loginResponse = new LoginResponse();
                loginResponse.ErrorCode = ex.Message;
                MessageLogger.Instance.LogException(MessageLogTypes.LOG_GRID_API, "FX Grid Client API: SSO login failed.", ex);
            }
            finally
            {
                if (ev != null)
                    ev.Set();
            }
        }

        /// <summary>
        /// Completion handler for the regular login request. On an HTTP failure the body is parsed
        /// only to extract the server's error code, which ends up as the ErrorCode of a fresh
        /// LoginResponse. On success the parsed parameters are also merged into
        /// loginRequest.AdditionalInfo.
        /// </summary>
        private void ProcessLoginResponse(RequestState RequestStateObj)
        {            
            AutoResetEvent ev = RequestStateObj.AdditionalData as AutoResetEvent;
            try
            {
                if (RequestStateObj.IsSuccessful == false)
                {
                    loginResponse = LoginResponseProcessor.Parse(RequestStateObj.ResposeText);
                    RequestStateObj.ErrorCode = loginResponse.ErrorCode;
                    MessageLogger.Instance.LogMessage(MessageLogTypes.LOG_GRID_API, "FX Grid Client API: Login failed due to http error. " + RequestStateObj.ErrorCode);
                    throw new Exception(RequestStateObj.ErrorCode);
                }
                MessageLogger.Instance.LogMessage(MessageLogTypes.LOG_GRID_API, "FX Grid Client API: Login complete.");
                MessageLogger.Instance.LogMessage(MessageLogTypes.LOG_GRID_API, "FX Grid Client API: Login response: " + RequestStateObj.ResposeText + Environment.NewLine);

                loginResponse = LoginResponseProcessor.Parse(RequestStateObj.ResposeText);

                // Each returned parameter is written into the request's AdditionalInfo,
                // overwriting any existing key of the same name, so later code reading
                // AdditionalInfo sees the server's values.
                if (loginRequest.AdditionalInfo != null && loginResponse.ParameterCollection != null)
                {
                    foreach (string key in loginResponse.ParameterCollection.Keys)
                    {
                        loginRequest.AdditionalInfo[key] = loginResponse.ParameterCollection[key];
                    }
                }      
            }
            catch (Exception ex)
            {
                loginResponse = new LoginResponse();
                loginResponse.ErrorCode = ex.Message;
                MessageLogger.Instance.LogException(MessageLogTypes.LOG_GRID_API, "FX Grid Client API: Login failed.", ex);
            }
            finally
            {
                // Set in finally so the waiting login call is released on every path, including
                // parse exceptions.
                if (ev != null)
                    ev.Set();
            }
        }

        /// <summary>
        /// Builds the change-password body; unlike the login builders, both values are JSON-escaped
        /// before being substituted.
        /// </summary>
        private string CreateChangePasswordPostData(string OldPassword, string NewPassword)
        {
            string postData = "{\"oldPassword\": \"$OLD_PWD$\", \"newPassword\": \"$NEW_PWD$\"}";

            postData = postData.Replace("$OLD_PWD$", EscapeJsonValue(OldPassword));
            postData = postData.Replace("$NEW_PWD$", EscapeJsonValue(NewPassword));
            return (postData);
        }

        /// <summary>
        /// Returns the JSON-escaped body of Value without its surrounding quotes. For example, a"b
        /// becomes "a\"b" via JsonConvert.ToString and then a\"b after trimming. Null passes
        /// through, and a Replace with null removes the placeholder.
        /// </summary>
        private static string EscapeJsonValue(string Value)
        {
            if (Value == null)
                return (Value);
            string quoted = Newtonsoft.Json.JsonConvert.ToString(Value);
            return (quoted.Substring(1, quoted.Length - 2));
        }

        /// <summary>
        /// Parses the body first, whatever the HTTP status, so the server's error code is
        /// available. Failure of either the transport or the parsed response marks RequestStateObj
        /// failed. The parsed object is still returned on failure, and null is returned only when
        /// parsing itself throws.
        /// </summary>
        private PasswordChangeResponse ProcessChangePasswordResponse(RequestState RequestStateObj)
        {

            PasswordChangeResponse responseObj = null;

            try
            {
                responseObj = PasswordMaintenanceResponseProcessor.Parse(RequestStateObj.ResposeText);

                if (RequestStateObj.IsSuccessful == false || responseObj.IsSuccessful == false)
                {
                    RequestStateObj.IsSuccessful = false;
                    RequestStateObj.ErrorCode = responseObj.ErrorCode;
                    MessageLogger.Instance.LogMessage(MessageLogTypes.LOG_GRID_API, "FX Grid Client API: Change password failed due to http error. " + RequestStateObj.ErrorCode);
                    throw new Exception(RequestStateObj.ErrorCode);
                }

                MessageLogger.Instance.LogMessage(MessageLogTypes.LOG_GRID_API, "FX Grid Client API: Change password response received:" + Environment.NewLine + RequestStateObj.ResposeText);
            }
            catch (Exception e)
            {
                RequestStateObj.IsSuccessful = false;
                RequestStateObj.ErrorCode = e.Message;
                MessageLogger.Instance.LogException(MessageLogTypes.LOG_GRID_API, "FX Grid Client API: Change password failed.", e);
            }

            return (responseObj);
        }

        /// <summary>
        /// On an HTTP failure this returns null without parsing and keeps the transport's
        /// ErrorCode. Otherwise it parses the body and copies the server's failure, if any, onto
        /// RequestStateObj, so callers should check RequestStateObj.IsSuccessful rather than only
        /// the return value.
        /// </summary>
        private ForgotPasswordResponse ProcessForgotPasswordResponse(RequestState RequestStateObj)
        {

            ForgotPasswordResponse responseObj = null;

            try
            {
                if (RequestStateObj.IsSuccessful == false) 
                {
                    RequestStateObj.IsSuccessful = false;
                    RequestStateObj.ErrorCode = RequestStateObj.ErrorCode;
                }
                else
                {
                    responseObj = ForgotPasswordResponseProcessor.Parse(RequestStateObj.ResposeText);

                    if (responseObj.IsSuccessful == false)
                    {
                        RequestStateObj.IsSuccessful = false;
                        RequestStateObj.ErrorCode = responseObj.ErrorCode;
                    }
                }
                // Logged on every non-throwing path, including failures.
                MessageLogger.Instance.LogMessage(MessageLogTypes.LOG_GRID_API, "FX Grid Client API: Forgot password response received:" + Environment.NewLine + RequestStateObj.ResposeText);
            }
            catch (Exception e)
            {
                RequestStateObj.IsSuccessful = false;
                RequestStateObj.ErrorCode = e.Message;
                MessageLogger.Instance.LogException(MessageLogTypes.LOG_GRID_API, "FX Grid Client API: Forgot password request failed.", e);
 
            }

            return (responseObj);
        }

        /// <summary>
        /// Only wakes the waiting caller; the response itself stays on the RequestState that the
        /// caller already holds.
        /// </summary>
        private void ProcessRefernceDataQueryResponse(RequestState RequestStateObj)
        {
            System.Threading.AutoResetEvent ev = RequestStateObj.AdditionalData as System.Threading.AutoResetEvent;
            if (ev != null)
            {
                ev.Set();
            }
        }

        /// <summary>
        /// Builds one JSON body holding every subscription in Subscriptions by filling a per-item
        /// template. VWAP and PriceAtSize views use a "sizes" array; all other views use a single
        /// "requestedSize". Any exception is logged and yields an empty string.
        /// </summary>
        private string CreateMarketBookSubscriptionRequest(MarketBookSubscriptionRequest[] Subscriptions, MarketDataRequestTypes SubscriptionRequestType)
        {
            string postData = string.Empty;
            string subscriptions = string.Empty;
            try
            {
                for (int idx = 0; idx < Subscriptions.Length; idx++)
                {
                    MarketBookSubscriptionRequest marketBookSubscription = Subscriptions[idx];
                    string subscription = "{\"reqID\" : \"$REQ_ID$\", \"view\" : $VIEW_TYPES$,  \"reqType\" : $REQUEST_TYPES$, \"depth\" : $MARKET_DEPTH$, \"updType\" : $UPDATE_TYPES$, \"entryType\" : $MKT_DATA_ENTRY_TYPE$, \"instrument\" : \"$CCY_PAIR$\", \"providers\" : [$PROVIDER_LIST$], \"minSize\" : $MIN_FILL_SIZE$, \"dealtInstrument\" : \"$DEALT_CCY$\", \"requestedSize\" : $SIZE$ $IS_ZERO_SIZED_PRICE_ENABLED$}";

                    if (marketBookSubscription.ViewType == MarketDataViewTypes.VWAP || marketBookSubscription.ViewType == MarketDataViewTypes.PriceAtSize)
                        subscription = "{\"reqID\" : \"$REQ_ID$\", \"view\" : $VIEW_TYPES$,  \"reqType\" : $REQUEST_TYPES$, \"depth\" : $MARKET_DEPTH$, \"updType\" : $UPDATE_TYPES$, \"entryType\" : $MKT_DATA_ENTRY_TYPE$, \"instrument\" : \"$CCY_PAIR$\", \"providers\" : [$PROVIDER_LIST$], \"minSize\" : $MIN_FILL_SIZE$, \"dealtInstrument\" : \"$DEALT_CCY$\", \"sizes\" : [$SIZE_LIST$] $IS_ZERO_SIZED_PRICE_ENABLED$}";

                    subscription = subscription.Replace("$REQ_ID$", marketBookSubscription.RequestId);
                    subscription = subscription.Replace("$VIEW_TYPES$", ((int)marketBookSubscription.ViewType).ToString());
                    subscription = subscription.Replace("$REQUEST_TYPES$", ((int)SubscriptionRequestType).ToString());

                    // The optional flag is spliced in with its leading comma, or removed entirely,
                    // so the closing brace stays valid JSON in both cases.
                    if (marketBookSubscription.IsZeroSizedPriceEnabled == true)
                        subscription = subscription.Replace("$IS_ZERO_SIZED_PRICE_ENABLED$", ", \"isZeroSizedPriceEnabled\" : 1");
                    else
                        subscription = subscription.Replace("$IS_ZERO_SIZED_PRICE_ENABLED$", string.Empty);

                    // Depth depends on the view: Aggregated and FullBook get 12, PriceAtSize gets
                    // 2, and every other view gets 1.
                    switch (marketBookSubscription.ViewType)
                    {
                        case MarketDataViewTypes.Aggregated:
                        case MarketDataViewTypes.FullBook:
                            subscription = subscription.Replace("$MARKET_DEPTH$", (12).ToString());
                            break;
                        case MarketDataViewTypes.PriceAtSize:
                            subscription = subscription.Replace("$MARKET_DEPTH$", (2).ToString());
                            break;
                        default:
                            subscription = subscription.Replace("$MARKET_DEPTH$", (1).ToString());
                            break;
                    }

                    subscription = subscription.Replace("$UPDATE_TYPES$", (0).ToString());
                    subscription = subscription.Replace("$MKT_DATA_ENTRY_TYPE$", (2).ToString());
                    subscription = subscription.Replace("$CCY_PAIR$", marketBookSubscription.CcyPair);
                    string providerList = string.Empty;
                    if (marketBookSubscription.ProviderList != null)
                    {

                        // Each provider is quoted and joined with commas, so ["A","B"] yields
                        // "A","B" inside the brackets. A null list leaves an empty array.
                        for (int jdx = 0; jdx < marketBookSubscription.ProviderList.Count; jdx++)
                        {
                            string data = "\"" + marketBookSubscription.ProviderList[jdx].ToString() + "\"";

                            if (providerList == string.Empty)
                                providerList = data;
                            else
                                providerList = providerList + "," + data;

                        }
                    }
                    subscription = subscription.Replace("$PROVIDER_LIST$", providerList);
                    subscription = subscription.Replace("$MIN_FILL_SIZE$", marketBookSubscription.MinFillSize.ToString());
                    subscription = subscription.Replace("$DEALT_CCY$", marketBookSubscription.DealtCcy);
                    subscription = subscription.Replace("$SIZE$", marketBookSubscription.Size.ToString());
                    // Only one of $SIZE$ or $SIZE_LIST$ exists in the chosen template, so the
                    // other Replace has no effect; for the sizes array, the single Size becomes
                    // its only element.
                    subscription = subscription.Replace("$SIZE_LIST$", marketBookSubscription.Size.ToString());


                    // Joins the objects with commas; with two subscriptions, the list wrapped
                    // below becomes [{...},{...}].
                    if (subscriptions != string.Empty)
                        subscriptions = subscriptions + "," + subscription;
                    else subscriptions = subscription;
                }

                subscriptions = "[" + subscriptions + "]";

                postData = "{\"async\": \"$ASYNC_FLAG$\", \"requestList\" : $SUBSCRIPTION_LIST$}";

                // Only SUBSCRIBE requests are marked async; every other request type sends the
                // string "false".
                if (SubscriptionRequestType == MarketDataRequestTypes.SUBSCRIBE)
                    postData = postData.Replace("$ASYNC_FLAG$", "true");
                else 
                    postData = postData.Replace("$ASYNC_FLAG$", "false");


                postData = postData.Replace("$SUBSCRIPTION_LIST$", subscriptions);

        }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.LOG_GRID_API, "Exception at GridAPIClient.CreateMarketBookSubscriptionRequest.", ex);
            }

            return (postData);
        }
        #endregion Web Service Calls
    }
}
