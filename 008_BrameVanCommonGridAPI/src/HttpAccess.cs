/*
 * Carries out HTTP requests over HttpWebRequest's Begin/End pattern and reports each outcome
 * through HttpResponseReceived. SendRequest and UploadFile build the request with the shared
 * cookie container and proxy, start the first asynchronous stage and register a timeout wait. For
 * POST, OnPostStreamCallback writes the body and starts the response stage with its own wait.
 * ResponseCallback reads the body into the RequestState according to the request type and copies
 * cookies for some types, while OnRequestTimedout aborts a stalled stage. The ErrorMsg value
 * "Request Timed out" is the marker that stops the stage callbacks from reporting a timed-out
 * request a second time.
 */
using System;
using System.Net;
using System.IO;
using BrameVan.Portable.GridAPI;
using BrameVan.Portable.Utils;
using System.Threading;
using System.Runtime.CompilerServices;

namespace BrameVan.Common.GridAPI
{
    internal class HttpAccess
    {
        /// <summary>
        /// Shared with other HttpAccess instances through AppHttpManager. Within this class, only
        /// ResponseCallback adds cookies to it directly.
        /// </summary>
        private CookieContainer cookieContainer;
        private WebProxy webProxy;

        public HttpAccess(CookieContainer CookieContainerObj, WebProxy WebProxyObj)
        {
            cookieContainer = CookieContainerObj;
            webProxy = WebProxyObj;
        }

        
        /// <summary>
        /// Synchronized locks on this instance. Each request gets its own HttpAccess, so this
        /// serialises the callbacks of one request rather than all traffic.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public bool SendRequest(RequestState RequestStateObj)
        {
            // Starts as a failure; only ResponseCallback sets it to true, after a body has been
            // read.
            RequestStateObj.IsSuccessful = false;
            try
            {
               
                Uri uriObject = new Uri(RequestStateObj.Url);
                
                HttpWebRequest webRequestObj = (HttpWebRequest)HttpWebRequest.Create(uriObject);
                webRequestObj.ContentType = "application/json; charset=UTF-8";
                webRequestObj.Proxy = webProxy;
                //// Set cookies
                webRequestObj.CookieContainer = cookieContainer;       
                webRequestObj.Headers.Add("Accept-Encoding", "gzip, compress");
                
                RequestStateObj.Request = webRequestObj;


                // POST goes through two asynchronous stages, body upload then response, while
                // other requests go straight to the response. Non-POST requests keep
                // HttpWebRequest's default GET method.
                if (RequestStateObj.Method == MethodType.POST)
                {
                    webRequestObj.Method = "POST";                        
                    IAsyncResult result = (IAsyncResult)webRequestObj.BeginGetRequestStream(new AsyncCallback(OnPostStreamCallback), RequestStateObj);
                    // The wait calls OnRequestTimedout once. TimedOut is true if the stage has not
                    // completed within RequestStateObj.Timeout milliseconds; TimedOut is false,
                    // and the call is ignored there, if the stage completes first.
                    ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, OnRequestTimedout, RequestStateObj, TimeSpan.FromMilliseconds(RequestStateObj.Timeout), true);
                }
                else
                {
                    IAsyncResult result = (IAsyncResult)webRequestObj.BeginGetResponse(new AsyncCallback(ResponseCallback), RequestStateObj);
                    ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, OnRequestTimedout, RequestStateObj, TimeSpan.FromMilliseconds(RequestStateObj.Timeout), true);                   
                }
              
            }
            catch (WebException WebEx)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.Both, "Exception at HttpAccess.SendRequest.", WebEx);
                // A false return means no callback will run, so the caller has to read the error
                // itself. ErrorCode and ErrorMsg both receive the exception message.
                RequestStateObj.ErrorCode = RequestStateObj.ErrorMsg = WebEx.Message;
                return false;
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.Both, "Exception at HttpAccess.SendRequest.", ex);
                RequestStateObj.ErrorCode = RequestStateObj.ErrorMsg = ex.Message;
                return false;
            }
            return true;
        }

        

        public bool UploadFile(RequestState RequestStateObj)
        {
            try
            {
                FileUploadRequest fileUploadRequest = RequestStateObj.AdditionalData as FileUploadRequest;

                Uri uriObject = new Uri(RequestStateObj.Url);



                HttpWebRequest webRequestObj = (HttpWebRequest)HttpWebRequest.Create(uriObject);

                // The boundary is a run of dashes followed by the current tick count in hex, so it
                // changes from call to call.
                string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
                webRequestObj.ContentType = "multipart/form-data; boundary=" + boundary;
                webRequestObj.Proxy = webProxy;
                //// Set cookies
                webRequestObj.CookieContainer = cookieContainer;
                RequestStateObj.Request = webRequestObj;

                webRequestObj.Method = "POST";
                webRequestObj.KeepAlive = true;
                // HttpWebRequest.Timeout governs synchronous calls; the asynchronous stages below
                // are bounded by the registered waits instead.
                webRequestObj.Timeout = RequestStateObj.Timeout;

                string userData = "\r\n--" + boundary + "\r\n";
                userData += "Content-Disposition: form-data; name=\"file1\"; filename=\"" + fileUploadRequest.FileName + "\"\r\n Content-Type: application/zip\r\n\r\n";
                byte[] userBytes = System.Text.Encoding.UTF8.GetBytes(userData);

                byte[] closingBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");

                // Body layout example: a 120-byte part header, a 1000-byte file and a 30-byte
                // closing boundary give totalSize 1150. The file is copied at offset 120 and the
                // closing boundary at 1120.
                long totalSize = userBytes.Length + fileUploadRequest.UploadContent.Length + closingBytes.Length;


                byte[] requestBuffer = new byte[totalSize];

                userBytes.CopyTo(requestBuffer, 0);
                fileUploadRequest.UploadContent.CopyTo(requestBuffer, userBytes.Length);
                closingBytes.CopyTo(requestBuffer, (userBytes.Length + fileUploadRequest.UploadContent.Length));


                // The prepared body travels in PostDataBytes, which OnPostStreamCallback writes
                // only when PostData is empty.
                RequestStateObj.PostDataBytes = requestBuffer;

                webRequestObj.ContentLength = totalSize;


                IAsyncResult result = (IAsyncResult)webRequestObj.BeginGetRequestStream(new AsyncCallback(OnPostStreamCallback), RequestStateObj);
                ThreadPool.RegisterWaitForSingleObject(result.AsyncWaitHandle, OnRequestTimedout, RequestStateObj, TimeSpan.FromMilliseconds(RequestStateObj.Timeout), true);
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.Both, "Exception at HttpAccess.UploadFile: ", ex);
                RequestStateObj.IsSuccessful = false;
                RequestStateObj.ErrorMsg = ex.Message;
                return false;
            }

            return true;
        }


        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnPostStreamCallback(IAsyncResult AsynchronousResult)
        {
            RequestState RequestStateObj = null;
            try
            {
                RequestStateObj = (RequestState)AsynchronousResult.AsyncState;
                HttpWebRequest WebRequestObj = RequestStateObj.Request;

                Stream Stream = WebRequestObj.EndGetRequestStream(AsynchronousResult);

                // PostData as text takes priority over PostDataBytes. Disposing the writer also
                // closes the request stream, which ends the body.
                if (!string.IsNullOrEmpty(RequestStateObj.PostData))
                {

                    using (StreamWriter StreamWriterObj = new StreamWriter(Stream))
                    {
                        StreamWriterObj.Write(RequestStateObj.PostData);
                    }
                }
                else
                {
                    if (RequestStateObj.PostDataBytes != null && RequestStateObj.PostDataBytes.Length > 0)
                    {
                        Stream.Write(RequestStateObj.PostDataBytes, 0, RequestStateObj.PostDataBytes.Length);
                        
                        Stream.Flush();
                        
                    }
                }

                // This is the second stage: waiting for the response under a fresh wait of the
                // same length, so a POST can take up to twice Timeout overall.
                IAsyncResult result1 = (IAsyncResult)WebRequestObj.BeginGetResponse(new AsyncCallback(ResponseCallback), RequestStateObj);

                ThreadPool.RegisterWaitForSingleObject(result1.AsyncWaitHandle, OnRequestTimedout, RequestStateObj, TimeSpan.FromMilliseconds(RequestStateObj.Timeout), true);
            }
            catch (WebException WebEx)
            {
                string errorMsg = WebEx.Message;

                try
                {
                    // A missing or non-HTTP response makes this cast throw. The empty catch then
                    // leaves the plain exception message as the error code.
                    HttpStatusCode st = ((HttpWebResponse)WebEx.Response).StatusCode;
                    if (st == HttpStatusCode.ProxyAuthenticationRequired)
                    {
                        // A 407 from the proxy raises the flag so that the next
                        // AppHttpManager.SendRequest reattaches the proxy credentials.
                        AppHttpManager.SetProxyCredentials = true;
                        errorMsg = "PROXY_AUTHENTICATION_FAILED";
                    }
                }
                catch 
                { 
                }

                MessageLogger.Instance.LogException(MessageLogTypes.Both, "Exception at HttpAccess.OnPostStreamCallback.", WebEx);
                RequestStateObj.ErrorCode = errorMsg;
                // An aborted timed-out request also ends here, but OnRequestTimedout has already
                // notified, so it is not reported twice.
                if (RequestStateObj.ErrorMsg != "Request Timed out")
                {
                    NotifyWebResponse(RequestStateObj);
                }

            }
            catch (Exception ex)       
            {                
                MessageLogger.Instance.LogException(MessageLogTypes.Both, "Exception at HttpAccess.OnPostStreamCallback.", ex);
                NotifyWebResponse(RequestStateObj);
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private void ResponseCallback(IAsyncResult AsynchronousResult)   
        {
            RequestState RequestStateObj = null;
            // Cleared only when the failure comes from a timeout abort, so the finally block
            // notifies once for every other outcome, success or error.
            bool WebResponseReceived = true;
            try
            {   
                RequestStateObj = (RequestState)AsynchronousResult.AsyncState;
                HttpWebRequest WebRequestObj = RequestStateObj.Request;
             
                HttpWebResponse WebResponseObj = (HttpWebResponse)WebRequestObj.EndGetResponse(AsynchronousResult);

                Stream stream = WebResponseObj.GetResponseStream();
                RequestStateObj.ResposeText = string.Empty;
                string contentEncoding = WebResponseObj.ContentEncoding.ToString();
                // ContentLength is -1 when the server sends no length; the value is passed on to
                // the decompressor as it is.
                int contentLength = (int)WebResponseObj.ContentLength;

                // Downloads keep raw bytes; every other request type becomes text, decompressed
                // when the server sent gzip.
                if (RequestStateObj.Type == Portable.GridAPI.RequestType.DOWNLOADFILE)
                {
                    if (contentEncoding == "gzip")
                    {
                        ZipHelper zipHelper = new ZipHelper();
                        byte[] decodedResult = zipHelper.Decompress(stream, contentLength);
                        RequestStateObj.ResponseBytes = decodedResult;
                    }
                    else
                    {
                        // Reads in 32 KB chunks until Read returns 0, collecting the whole body in
                        // memory.
                        byte[] buffer = new byte[32768];
                        MemoryStream mems = new MemoryStream();
                        int nReadSize = 0;


                        while (true)
                        {
                            nReadSize = stream.Read(buffer, 0, buffer.Length);
                            if (nReadSize > 0)
                            {
                                mems.Write(buffer, 0, nReadSize);
                                Thread.Sleep(0);
                                continue;
                            }
                            break;
                        }
                        mems.Flush();
                        RequestStateObj.ResponseBytes = mems.ToArray();
                    }
                }
                else if (contentEncoding == "gzip")
                {
                    RequestStateObj.ResposeText = DecodeContent(stream, contentLength);
                }
                else if (RequestStateObj.Type == Portable.GridAPI.RequestType.CONSILDATION)
                {
                    System.Text.StringBuilder responseBuilder = new System.Text.StringBuilder();
                    byte[] buffer = new byte[8192];
                    int bytes;

                    while (true)
                    {
                        bytes = stream.Read(buffer, 0, buffer.Length);
                        if (bytes == 0)
                        {
                            break;
                        }
                        // ISO-8859-1 maps each byte to one character, so decoding chunk by chunk
                        // cannot split a character across a chunk boundary.
                        responseBuilder.Append(System.Text.Encoding.GetEncoding("ISO-8859-1").GetString(buffer, 0, bytes));
                        Array.Clear(buffer, 0, bytes);
                    }
                    RequestStateObj.ResposeText = responseBuilder.ToString();
                }
                else
                {
                    // StreamReader reads UTF-8 unless a byte order mark says otherwise.
                    using (StreamReader streamReader = new StreamReader(stream))
                    {
                        RequestStateObj.ResposeText = streamReader.ReadToEnd();
                    }
                }

                RequestStateObj.IsSuccessful = true;

                // Only login, user-message and ping-pong responses copy their cookies into the
                // shared container. That container is what later requests and
                // AppHttpManager.GetSSOToken read.
                if (RequestStateObj.Type == Portable.GridAPI.RequestType.LOGIN ||
                       RequestStateObj.Type == Portable.GridAPI.RequestType.USERMESSAGES ||
                       RequestStateObj.Type == Portable.GridAPI.RequestType.PINGPONG)
                {
                    foreach (Cookie cookie in WebResponseObj.Cookies)
                    {
                        cookieContainer.Add(cookie);
                    }
                }
                WebResponseObj.Close();
                stream.Close();
                stream.Dispose();
                
            }
            catch (WebException wex)
            {
                string logMsg = "Exception at HttpAccess.ResponseCallback. ";
                string reqUri = null;
                try { reqUri = RequestStateObj.Request.RequestUri.AbsoluteUri; } catch { }
                if (!string.IsNullOrEmpty(reqUri)) { logMsg += "Request sent: " + reqUri; }
                MessageLogger.Instance.LogException(MessageLogTypes.Both, logMsg, wex);
                if (!string.IsNullOrEmpty(RequestStateObj.ErrorMsg) && RequestStateObj.ErrorMsg == "Request Timed out") 
                { 
                    WebResponseReceived = false; 
                }
                // For HTTP error statuses, the server's error body becomes ResposeText,
                // decompressed if it was gzip, while IsSuccessful stays false.
                if (wex.Response != null)
                {

                    HttpWebResponse errRes = wex.Response as HttpWebResponse;
                    if (errRes == null)
                    {
                        RequestStateObj.ResposeText = wex.Message;
                    }
                    else
                    {
                        // The encoding is compared upper-cased here, so "gzip" in any letter case
                        // counts as compressed.
                        string contentEncoding = errRes.ContentEncoding.ToUpperInvariant();
                        RequestStateObj.ResposeText = DecodeResponseText(wex.Response as HttpWebResponse, contentEncoding == "GZIP" ? true : false);
                        errRes.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                if (!string.IsNullOrEmpty(RequestStateObj.ErrorMsg) && RequestStateObj.ErrorMsg == "Request Timed out") { WebResponseReceived = false; }
                MessageLogger.Instance.LogException(MessageLogTypes.Both, "Exception at HttpAccess.ResponseCallback.", ex);
            }
            finally
            {
                if (WebResponseReceived)
                {
                    NotifyWebResponse(RequestStateObj);
                }
            }
        }

        private string DecodeContent(Stream stream, long contentLength)
        {
            string decodedResult = string.Empty;
            ZipHelper zipHelper = new ZipHelper();
            zipHelper.Decompress(stream, contentLength, ref decodedResult);

            return decodedResult;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        private void OnRequestTimedout(Object state, bool TimedOut)
        {
            RequestState RequestStateObj = null;
            try
            {
                // TimedOut is false when the stage finished in time, and nothing is done then.
                if (TimedOut)
                {

                    RequestStateObj = state as RequestState;
                    if (RequestStateObj.Request != null)
                    {
                        RequestStateObj.IsSuccessful = false;
                        // The message is set before Abort so that the stage callback triggered by
                        // the abort sees it and skips its own notification.
                        RequestStateObj.ErrorMsg = "Request Timed out";

                        // Abort makes the pending End call in the stage callback throw a
                        // WebException, which ends that callback's work.
                        RequestStateObj.Request.Abort();

                        MessageLogger.Instance.LogMessage(MessageLogTypes.Both, "Request timed out at HttpAcces.OnRequestTimedout. Request Id: " + RequestStateObj.ReqId);
                        NotifyWebResponse(RequestStateObj);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageLogger.Instance.LogException(MessageLogTypes.Both, "Exception at HttpAccess.OnRequestTimedout.", ex);
                NotifyWebResponse(RequestStateObj);
            }
        }

        /// <summary>
        /// Returns an empty string for a null response and the exception message if reading fails,
        /// so the caller always gets text.
        /// </summary>
        private string DecodeResponseText(HttpWebResponse WebContent, bool Compressed)
        {
            string str1 = string.Empty;
            if (WebContent == null)
            {
                return str1;
            }
            try
            {
                Stream responseStream = WebContent.GetResponseStream();
                if (Compressed)
                {
                    int len = (int)WebContent.ContentLength;
                    str1 = DecodeContent(responseStream, len);
                }
                else
                {
                    using (StreamReader StreamReaderObj = new StreamReader(responseStream))
                    {
                        str1 = StreamReaderObj.ReadToEnd();
                    }
                }
                responseStream.Close();
                responseStream.Dispose();

            }
            catch (Exception e)
            {
                str1 = e.Message;
            }
            return str1;
        }

     

        /// <summary>
        /// Raised on whichever thread-pool thread finished the stage or the timeout wait.
        /// </summary>
        protected void NotifyWebResponse(RequestState RequestStateObj)
        {
            if(HttpResponseReceived!= null)
            {
                HttpResponseReceived(this, RequestStateObj);
            }
        }

        public event HttpResponseEventHandler HttpResponseReceived;
    }
}
