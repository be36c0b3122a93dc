using System.Threading;
using BrameVan.Portable.GridAPI;

namespace BrameVan.Common.GridAPI
{
    /// <summary>
    /// Primary heartbeat session of the desktop client: the heartbeat loop runs on its own
    /// background thread; an SSO token renewal is sent from the thread pool.
    /// </summary>
    public class CommonPrimarySessionManager : PrimarySessionManager
    {
        public CommonPrimarySessionManager(ConnectionProperties ConProps, HttpManager HttpManagerObj, string OrgName, string UserName)
            : base(ConProps, HttpManagerObj, OrgName, UserName)
        {
        }

        public override void Start()
        {
            Thread heartbeatThread = new Thread(StartHeartbeatRequests);
            heartbeatThread.IsBackground = true;
            heartbeatThread.Name = "PrimaryHeartbeat";
            heartbeatThread.Start();
        }

        protected override void RenewSSOToken()
        {
            ThreadPool.QueueUserWorkItem(delegate { RenewSSOTokenAsync(); });
        }
    }

    /// <summary>
    /// Secondary heartbeat session: the heartbeat loop runs on its own background thread.
    /// </summary>
    public class CommonSecondarySessionManager : SecondarySessionManager
    {
        public CommonSecondarySessionManager(ConnectionProperties ConProps, HttpManager HttpManagerObj, string OrgName, string UserName)
            : base(ConProps, HttpManagerObj, OrgName, UserName)
        {
        }

        public override void Start()
        {
            Thread heartbeatThread = new Thread(StartHeartbeatRequests);
            heartbeatThread.IsBackground = true;
            heartbeatThread.Name = "SecondaryHeartbeat";
            heartbeatThread.Start();
        }
    }

    /// <summary>
    /// Primary long-polling channel: the polling loop runs on its own background thread.
    /// </summary>
    public class CommonPrimaryPoller : PrimaryPoller
    {
        public CommonPrimaryPoller(ConnectionProperties ConProps, HttpManager HttpManagerObj, string OrgName, string UserName)
            : base(ConProps, HttpManagerObj, OrgName, UserName)
        {
        }

        public override void Start()
        {
            Thread pollingThread = new Thread(StartPolling);
            pollingThread.IsBackground = true;
            pollingThread.Name = "PrimaryPoller";
            pollingThread.Start();
        }
    }

    /// <summary>
    /// Secondary long-polling channel: the polling loop runs on its own background thread.
    /// </summary>
    public class CommonSecondaryPoller : SecondaryPoller
    {
        public CommonSecondaryPoller(ConnectionProperties ConProps, HttpManager HttpManagerObj, string OrgName, string UserName)
            : base(ConProps, HttpManagerObj, OrgName, UserName)
        {
        }

        public override void Start()
        {
            Thread pollingThread = new Thread(StartPolling);
            pollingThread.IsBackground = true;
            pollingThread.Name = "SecondaryPoller";
            pollingThread.Start();
        }
    }
}
