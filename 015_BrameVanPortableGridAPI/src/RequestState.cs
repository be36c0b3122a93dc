using System;
using System.Net;
using System.Text;

using BrameVan.Portable.Utils;


namespace BrameVan.Portable.GridAPI
{
    /// <summary>
    /// Class to cache misc. information relevant to the request for future use in asynchronous communications
    /// </summary>
    public class RequestState
    {
        /// <summary>
        /// Milliseconds from DateTime ticks, fixed when the object is constructed.
        /// </summary>
        private long requestTimeStamp;
        /// <summary>
        /// Stays 0 until ResposeText is first set.
        /// </summary>
        private long responseTimeStamp;

        // Request Attributes 
        private string reqId;
        private string msgBody;
        private RequestType type;
        private bool isSuccess;
		public byte[] BufferRead;
		private StringBuilder requestData;
        private object additionalData;
        /// <summary>
        /// Size of BufferRead, allocated anew for each request.
        /// </summary>
        public const int BUFFER_SIZE = 1024;

        private HttpWebRequest request = null;
        private string url;
        private string postData;
		private MethodType method;

		// Response Attributes
		private string authType = "DEFAULT";
		private string resposeText;
        private byte[] responseBytes;
		
		// Misc
		private bool isAsync;
        private int timeout;
        private string errorMsg;
        private string errorCode;

		// Static counter for request id generation, to be used in case the client fails to specify any.
		private static int requestId;
		private int authRetries;

		/// <summary>
		/// Time taken to receive the response for the post request
		/// </summary>
		private double ttfb;

		/// <summary>
		/// Indicates whether the response should be expanded
		/// </summary>
		private bool expandResponseText;
        private byte[] postDataBytes;
        

        /// <summary>
        /// RequestState constructor
        /// </summary>
        public RequestState()
        {
            // The generated id can be overwritten through ReqId.
            this.reqId = GetNextRequestId();
            // Requests start out marked successful; handlers must clear this flag on failure.
            this.isSuccess = true;
            this.BufferRead = new byte[BUFFER_SIZE];
            this.requestData = new StringBuilder("");
            this.additionalData = new object();
            this.request = null;
            // Default timeout of 30000, which is 30 seconds if the value is read as milliseconds.
            this.timeout = 30000;

            // Taken at construction rather than at send, so the time spent queued counts toward
            // any measured latency.
            this.requestTimeStamp = GetCurrentUTCTime();

            this.postDataBytes = null;
            this.responseBytes = null;
        }			

		/// <summary>
		/// Retrieves the timestamp of the moment when the request was created
		/// </summary>
		public long RequestTimeStamp
		{
			get
			{
				return this.requestTimeStamp;
			}
		}

		/// <summary>
		/// Retrieves the timestamp of the moment when the response was set
		/// </summary>
		public long ResponseTimeStamp
		{
			get
			{
				return this.responseTimeStamp;
			}
		}

		/// <summary>
		/// Uniquely identifies the request
		/// </summary>
		public string ReqId
        {
            get { return this.reqId; }
            set { this.reqId = value; }
        }

        /// <summary>
        /// Message body, if any
        /// </summary>
        public string MsgBody
        {
            get { return this.msgBody; }
            set { this.msgBody = value; }
        }

        /// <summary>
        /// Attribute to identify whether the request has succeeded or not
        /// </summary>
        public bool IsSuccessful
        {
            get { return this.isSuccess; }
            set { this.isSuccess = value; }
        }


        /// <summary>
        /// Type of the request
        /// </summary>
        public RequestType Type
        {
            get { return this.type; }
            set { this.type = value; }
        }

        /// <summary>
        /// Request data stored in the underlying string builder
        /// </summary>
		public StringBuilder RequestData
		{
			get
			{
				return this.requestData;
			}
		}

        /// <summary>
        /// The additional info that will be passed to the response handler
        /// </summary>
        public object AdditionalData
        {
            get { return this.additionalData; }
            set { this.additionalData = value; }
        }

        /// <summary>
        /// Reference to the underlying native request object
        /// </summary>
        public HttpWebRequest Request
        {
            get { return this.request; }
            set { this.request = value; }
        }

        /// <summary>
        /// URL associated with this request
        /// </summary>
        public string Url
        {
            get { return this.url; }
            set { this.url = value; }
        }

        /// <summary>
        /// Data to be posted in the request
        /// </summary>
        public string PostData
        {
            get { return this.postData; }
            set { this.postData = value; }
        }

        /// <summary>
        /// HTTP method GET  or POST
        /// </summary>
        public MethodType Method
        {
            get { return this.method; }
            set { this.method = value; }
        }

        /// <summary>
        /// Response received for this request
        /// </summary>
        public string ResposeText
        {
            get { return this.resposeText; }
            set
            {
                this.resposeText = value;
                // Setting the response text also stamps the response time, so ResponseTimeStamp -
                // RequestTimeStamp gives the elapsed ms.
                this.responseTimeStamp = GetCurrentUTCTime();
            }
        }

        /// <summary>
        /// Timeout value for this request
        /// </summary>
        public int Timeout
        {
            get { return this.timeout; }
            set { this.timeout = value; }
        }

        /// <summary>
        /// Error, if any, while processing the request
        /// </summary>
        public string ErrorMsg
        {
            get { return this.errorMsg; }
            set { this.errorMsg = value; }
        }

        /// <summary>
        /// Attribute to identify the error code (if any)
        /// </summary>
        public string ErrorCode
        {
            get
            {
                // When no explicit code was set, the error message becomes the code and is cached
                // in the field.
                if ((this.errorCode == null) || (this.errorCode == ""))
                {
                    this.errorCode = this.ErrorMsg;
                }

                return this.errorCode;
            }
            set { this.errorCode = value; }
        }

		/// <summary>
		/// Retry attempts for this particular request, to re-try authentication.
		/// </summary>
		public int AuthRetries
		{
			get
			{
				return this.authRetries;
			}

			set
			{
				this.authRetries = value;
			}
		}

		/// <summary>
		/// Property to store the time taken for first byte of the response (including the headers)
		/// </summary>
		public double TTFB
		{
			get
			{
				return this.ttfb;
			}

			set
			{
				this.ttfb = value;
			}
		}

		/// <summary>
		/// Property to indicate whether to expand the response text
		/// </summary>
		public bool ExpandResponseText
		{
			get
			{
				return this.expandResponseText;
			}

			set
			{
				this.expandResponseText = value;
			}
		}

    /// <summary>
    /// Post data in bytes
    /// </summary>
    public byte[] PostDataBytes
    {
      get { return postDataBytes; }
      set
      {
        postDataBytes = value;
      }
    }

    /// <summary>
    /// Response bytes
    /// </summary>
    public byte[] ResponseBytes
    {
      get { return responseBytes; }
      set { responseBytes = value; }
    }

		/// <summary>
		/// Method to retreive the current UTC TimeStamp in milliseconds
		/// </summary>
		/// <returns>milliseconds since the base date</returns>
		private long GetCurrentUTCTime()
		{
			// Ticks are counted from 0001-01-01, so the result is milliseconds since that date,
			// not the Unix epoch; 1 tick = 100 ns, so 10,000 ticks = 1 ms.
			TimeSpan ts = new TimeSpan(DateTime.UtcNow.Ticks);

			return (long)ts.TotalMilliseconds;
		}

		private string GetNextRequestId()
		{
			// The first request gets "REQ1"; after int.MaxValue the counter wraps to negative
			// numbers.
			requestId++;

			string lvUid = "REQ" + Converter.ConvertToString(requestId);

			return lvUid;
		}
    }
}
