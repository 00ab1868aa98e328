// Stand-in for MSTSCLib, the type library of the remote desktop ActiveX control, a Windows
// component that cannot be had here. It only opens a TCP connection to the server's port: no
// remote desktop protocol, no picture, no sign-in. Its events are raised afterwards on the
// synchronization context current at the Connect or Disconnect call, never from inside them.
namespace MSTSCLib
{
    using System;
    using System.Net.Sockets;
    using System.Threading;

    public enum AutoReconnectContinueState
    {
        autoReconnectContinueAutomatic,
        autoReconnectContinueStop,
        autoReconnectContinueManual
    }

    public interface IMsTscAxEvents
    {
        AutoReconnectContinueState OnAutoReconnecting(int disconnectReason, int attemptCount);
        bool OnReceivedTSPublicKey(string publicKey);
        bool OnConfirmClose();
        void OnRequestContainerMinimize();
        void OnIdleTimeoutNotification();
        void OnRemoteDesktopSizeChange(int width, int height);
        void OnWarning(int warningCode);
        void OnFatalError(int errorCode);
        void OnRequestLeaveFullScreen();
        void OnRequestGoFullScreen();
        void OnChannelReceivedData(string chanName, string data);
        void OnLeaveFullScreenMode();
        void OnEnterFullScreenMode();
        void OnDisconnected(int discReason);
        void OnLoginComplete();
        void OnConnected();
        void OnConnecting();
    }

    public class AdvancedSettings
    {
        public bool SmartSizing { get; set; }
        public int ContainerHandledFullScreen { get; set; }
        public string ClearTextPassword { get; set; }
        public int EnableWindowsKey { get; set; }
        public bool RedirectDrives { get; set; }
        public bool RedirectPorts { get; set; }
        public bool RedirectPrinters { get; set; }
        public bool RedirectSmartCards { get; set; }
        public int PerformanceFlags { get; set; }
        /// <summary>
        /// RDPPort starts at 0 in this stub, unlike the real control, whose default port is 3389.
        /// Connect here passes it to TcpClient.Connect as it stands.
        /// </summary>
        public int RDPPort { get; set; }
        public bool ConnectToServerConsole { get; set; }
    }

    public class SecuredSettings
    {
        public int AudioRedirectionMode { get; set; }
        public int KeyboardHookMode { get; set; }
    }

    /// <summary>
    /// The client object. Connected is 0 when disconnected, 1 when connected and 2 while
    /// connecting; a session that the far end dropped stays 1 until the container reconnects or
    /// disconnects it.
    /// </summary>
    public class MsRdpClient : IDisposable
    {
        public const int DisconnectLocal = 1;
        public const int DisconnectByServer = 3;
        public const int SocketConnectFailed = 516;

        public string Server { get; set; }
        public string UserName { get; set; }
        public string Domain { get; set; }
        public int DesktopWidth { get; set; }
        public int DesktopHeight { get; set; }
        public string ConnectingText { get; set; }
        public string DisconnectedText { get; set; }
        public int ExtendedDisconnectReason { get; private set; }
        public AdvancedSettings AdvancedSettings2 { get; private set; }
        public SecuredSettings SecuredSettings2 { get; private set; }
        public IMsTscAxEvents EventSink { get; set; }
        public short Connected { get; private set; }

        private TcpClient tcp;
        // Each connection attempt gets a number; results of an older attempt are dropped.
        private int attempt;
        private int reconnectCount;
        private bool fullScreen;
        private SynchronizationContext context;

        public MsRdpClient()
        {
            AdvancedSettings2 = new AdvancedSettings();
            SecuredSettings2 = new SecuredSettings();
        }

        public bool FullScreen
        {
            get { return fullScreen; }
            set
            {
                if (fullScreen == value)
                {
                    return;
                }
                fullScreen = value;
                if (AdvancedSettings2.ContainerHandledFullScreen != 0)
                {
                    Post(delegate(IMsTscAxEvents sink)
                    {
                        if (value) sink.OnRequestGoFullScreen(); else sink.OnRequestLeaveFullScreen();
                    });
                }
            }
        }

        public void Connect()
        {
            if (Connected == 2 || (Connected == 1 && tcp != null))
            {
                throw new InvalidOperationException("Already connected");
            }
            int current = ++attempt;
            Connected = 2;
            Post(delegate(IMsTscAxEvents sink) { sink.OnConnecting(); });
            string server = Server;
            int port = AdvancedSettings2.RDPPort;
            ThreadPool.QueueUserWorkItem(delegate
            {
                TcpClient client = new TcpClient();
                try
                {
                    client.Connect(server, port);
                }
                catch (Exception)
                {
                    client.Close();
                    client = null;
                }
                Post(delegate(IMsTscAxEvents sink) { Opened(current, client, sink); });
            });
        }

        private void Opened(int current, TcpClient client, IMsTscAxEvents sink)
        {
            if (current != attempt)
            {
                if (client != null) client.Close();
                return;
            }
            if (client == null)
            {
                Connected = 0;
                sink.OnDisconnected(SocketConnectFailed);
                return;
            }
            tcp = client;
            Connected = 1;
            reconnectCount = 0;
            ThreadPool.QueueUserWorkItem(delegate
            {
                byte[] buffer = new byte[4096];
                try
                {
                    NetworkStream stream = client.GetStream();
                    while (stream.Read(buffer, 0, buffer.Length) > 0)
                    {
                    }
                }
                catch (Exception)
                {
                }
                Post(delegate(IMsTscAxEvents s) { Dropped(current, s); });
            });
            sink.OnConnected();
            sink.OnLoginComplete();
        }

        /// <summary>
        /// The far end closed the session. The container decides: Stop ends it, any other answer
        /// leaves it waiting for Connect or Disconnect.
        /// </summary>
        private void Dropped(int current, IMsTscAxEvents sink)
        {
            if (current != attempt)
            {
                return;
            }
            CloseConnection();
            AutoReconnectContinueState answer = sink.OnAutoReconnecting(DisconnectByServer, ++reconnectCount);
            // The real control goes on reconnecting by itself after an
            // autoReconnectContinueAutomatic answer; this stub never reconnects.
            if (answer == AutoReconnectContinueState.autoReconnectContinueStop && current == attempt)
            {
                ++attempt;
                Connected = 0;
                sink.OnDisconnected(DisconnectByServer);
            }
        }

        public void Disconnect()
        {
            if (Connected == 0)
            {
                return;
            }
            ++attempt;
            CloseConnection();
            Connected = 0;
            Post(delegate(IMsTscAxEvents sink) { sink.OnDisconnected(DisconnectLocal); });
        }

        private void CloseConnection()
        {
            if (tcp != null)
            {
                tcp.Close();
                tcp = null;
            }
        }

        /// <summary>
        /// Drops the event sink, so that nothing is raised any more, and closes the connection.
        /// </summary>
        public void Dispose()
        {
            EventSink = null;
            ++attempt;
            CloseConnection();
            Connected = 0;
        }

        private void Post(Action<IMsTscAxEvents> raise)
        {
            if (context == null)
            {
                context = SynchronizationContext.Current ?? new SynchronizationContext();
            }
            context.Post(delegate
            {
                IMsTscAxEvents sink = EventSink;
                if (sink != null)
                {
                    raise(sink);
                }
            }, null);
        }
    }
}
