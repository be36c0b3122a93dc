using System;
using System.Collections.Generic;
using System.Linq;

using BrameVan.Portable.Utils;
namespace BrameVan.Portable.GridAPI
{
  /// <summary>
  /// Abstract inheritance class for WebSocketManager.
  /// Keeping the inheritor from being entirely dependent on the .NET framework, since Mono doesn't support this.
  /// </summary>
  public abstract class WebSocketManager : IManager
  {
    #region Data members

    /// <summary>
    /// Connection properties such as login credentials.
    /// </summary>
    protected ConnectionProperties conProps;

    /// <summary>
    /// Stores the organisation name for the user logged in 
    /// </summary>
    protected string loggedInUserOrgName;

    /// <summary>
    /// Stores the username of the user who has logged in
    /// </summary>
    protected string loggedInUserName;

    /// <summary>
    /// Reference to the underlying HttpManager instance
    /// </summary>
    protected HttpManager httpManagerObj;

    /// <summary>
    /// Falg to indicate whether the seesion is validated or not
    /// </summary>
    protected bool isValidSession;

    /// <summary>
    /// Created once per manager and reused for every incoming message.
    /// </summary>
    private AsyncMessageResponseProcessor asyncMessageResponseProcessor;
    #endregion Data members

    #region Public Events

    public event HttpResponseEventHandler HttpResponseReceived;

    /// <summary>
    /// Fired when the session gets disconnected
    /// </summary>
    public event EventHandler SessionDisconnected;

    /// <summary>
    /// Fired in response to the successful authentication
    /// </summary>
    public event EventHandler<AuthenticatedEventArgs> Authenticated;

    /// <summary>
    /// Fired in response to a valid heartbeat<see cref="FxGridAPI.StartHeartbeat()"/>
    /// </summary>
    public event EventHandler<HeartbeatResponseEventArgs> HeartbeatResponseReceived;

    /// <summary>
    /// The dictionary maps each message channel to the data parsed for it from one incoming
    /// message.
    /// </summary>
    public delegate void PollingResponseEventHandler(object sender, IDictionary<AsyncMessageTypes, object> e);

    public event PollingResponseEventHandler PollingResponseReceived;

    #endregion Public Events

    #region Constructor

    /// <summary>
    /// Constructor - initializes the object with required parameters
    /// </summary>
    /// <param name="ConProps">Connection Properties</param>
    /// <param name="OrgName">Organisation for which the user is logging in</param>
    /// <param name="UserName">User name</param>
    /// <param name="HttpManagerObj">CSRF token would be used by web sockets in the form of a cookie</param>
    public WebSocketManager(ConnectionProperties ConProps, string OrgName, string UserName, HttpManager HttpManagerObj)
    {
      // Only stores the arguments; no connection is opened until Initialize.
      conProps = ConProps;
      loggedInUserOrgName = OrgName;
      loggedInUserName = UserName;
      httpManagerObj = HttpManagerObj;
      asyncMessageResponseProcessor = new AsyncMessageResponseProcessor();
    }
    #endregion Constructor

    #region Public methods

    /// <summary>
    /// Initializes the connection, with the required credentials
    /// </summary>
    /// <returns>true on success</returns>
    public abstract bool Initialize();

    /// <summary>
    /// Release the local resources
    /// </summary>
    public abstract void ReleaseResources();

    /// <summary>
    /// Sends the request to the server <see cref="RequestState" />
    /// </summary>
    /// <param name="RequestStateObj"></param>
    /// <returns>true on success</returns>
    public abstract bool SendRequest(RequestState RequestStateObj);

    /// <summary>
    /// Logs out of the GridAPI. Called by the API nodes. Ensure to dispose the object when done using it.
    /// </summary>
    public abstract void Logout();

    /// <summary>
    /// Notifies the response received. 
    /// </summary>
    /// <param name="RequestStateObj">Contains the response and misc. information</param>
    public void NotifyWebResponse(RequestState RequestStateObj)
    {
      //Avoid sending messages if the session is invalid.
      if (!isValidSession)
        return;

      // Reached only while the session is valid; responses that arrive after a disconnect are
      // dropped above.
      if (HttpResponseReceived != null)
      {
        HttpResponseReceived(this, RequestStateObj);
      }
    }
    #endregion Public methods

    #region Protected methods

    /// <summary>
    /// Notifies the client application that the session has got disconnected
    /// </summary>
    protected virtual void NotifySessionDisconnected()
    {
      // Cleared before the event is raised, so handlers already see the session as invalid and
      // later responses are suppressed.
      isValidSession = false;
      if (SessionDisconnected != null)
      {
        SessionDisconnected(this, new EventArgs());
      }
    }

    /// <summary>
    /// Notifying the Authentication result to the client
    /// </summary>
    /// <param name="Successful"></param>
    protected void NotifyLoginStatus(bool Successful)
    {
      //Hack to avoid sending the Heartbeat (& other polling messages). 
      //They should work as long as heartbeat responses are received.
      isValidSession = Successful;

      // isValidSession is set before this event fires, so handlers that send requests immediately
      // are not blocked.
      if (Authenticated != null)
      {
        Authenticated(this, new AuthenticatedEventArgs() { IsSuccessful = Successful });
      }
    }

    /// <summary>
    /// Parses one raw socket message and forwards the non-empty result to polling subscribers.
    /// </summary>
    protected void Process(string Message)
    {
      // Null or empty frames are ignored without parsing.
      if (string.IsNullOrEmpty(Message))
        return;
      IDictionary<AsyncMessageTypes, object> asyncMsgTypeToDataMap = asyncMessageResponseProcessor.Process(Message);
      // A null or empty parse result raises no event.
      if (asyncMsgTypeToDataMap != null && asyncMsgTypeToDataMap.Keys.Count > 0)
      {
        // The returned list is discarded; the call is kept for whatever it does inside the
        // processor.
        asyncMessageResponseProcessor.GetAckIdList();


        // The same dictionary instance is handed to every subscriber.
        if (PollingResponseReceived != null)
        {
          PollingResponseReceived(this, asyncMsgTypeToDataMap);
        }
      }
    }


    /// <summary>
    /// Notifying the latency for polling to the client
    /// </summary>
    /// <param name="Latency"></param>
    protected void NotifyLatency(long Latency)
    {
      if (HeartbeatResponseReceived != null)
      {
        HeartbeatResponseEventArgs lvHBRespEvArgs = new HeartbeatResponseEventArgs();
        lvHBRespEvArgs.Latency = Latency;

        HeartbeatResponseReceived(this, lvHBRespEvArgs);
      }
    }
    #endregion Protected Methods
  }


}
