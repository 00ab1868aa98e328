/*
 * Declares the argument classes and handler delegates of the control's events. Each argument class
 * keeps, in public fields set once by its constructor, the values the client object passed to the
 * matching sink method. Each delegate pairs one argument class with the sender. The delegates for
 * reconnecting, the server's public key and close confirmation return an answer that goes back to
 * the client object; all others return void.
 */
namespace AxMSTSCLib
{
    /// <summary>
    /// The arguments and handler types of the control's events, as the event multicasters build
    /// them and the hosting code handles them.
    /// </summary>
    public class IMsTscAxEvents_OnAutoReconnectingEvent
    {
        /// <summary>
        /// Stored as passed, with no range check. Because the fields are public and not read-only,
        /// handlers can also change them.
        /// </summary>
        public int disconnectReason;
        public int attemptCount;

        public IMsTscAxEvents_OnAutoReconnectingEvent(int disconnectReason, int attemptCount)
        {
            this.disconnectReason = disconnectReason;
            this.attemptCount = attemptCount;
        }
    }

    public class IMsTscAxEvents_OnReceivedTSPublicKeyEvent
    {
        public string publicKey;

        public IMsTscAxEvents_OnReceivedTSPublicKeyEvent(string publicKey)
        {
            this.publicKey = publicKey;
        }
    }

    /// <summary>
    /// Carries no data: the handler answers only through its bool return value.
    /// </summary>
    public class IMsTscAxEvents_OnConfirmCloseEvent
    {
    }

    public class IMsTscAxEvents_OnRemoteDesktopSizeChangeEvent
    {
        public int width;
        public int height;

        public IMsTscAxEvents_OnRemoteDesktopSizeChangeEvent(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class IMsTscAxEvents_OnWarningEvent
    {
        public int warningCode;

        public IMsTscAxEvents_OnWarningEvent(int warningCode)
        {
            this.warningCode = warningCode;
        }
    }

    public class IMsTscAxEvents_OnFatalErrorEvent
    {
        public int errorCode;

        public IMsTscAxEvents_OnFatalErrorEvent(int errorCode)
        {
            this.errorCode = errorCode;
        }
    }

    public class IMsTscAxEvents_OnChannelReceivedDataEvent
    {
        /// <summary>
        /// Both strings are kept as given, with no check.
        /// </summary>
        public string chanName;
        public string data;

        public IMsTscAxEvents_OnChannelReceivedDataEvent(string chanName, string data)
        {
            this.chanName = chanName;
            this.data = data;
        }
    }

    public class IMsTscAxEvents_OnDisconnectedEvent
    {
        public int discReason;

        public IMsTscAxEvents_OnDisconnectedEvent(int discReason)
        {
            this.discReason = discReason;
        }
    }

    /// <summary>
    /// When no handler is attached, AxMsTscAx answers autoReconnectContinueAutomatic in this
    /// delegate's place.
    /// </summary>
    public delegate MSTSCLib.AutoReconnectContinueState IMsTscAxEvents_OnAutoReconnectingEventHandler(object sender, IMsTscAxEvents_OnAutoReconnectingEvent e);
    public delegate bool IMsTscAxEvents_OnReceivedTSPublicKeyEventHandler(object sender, IMsTscAxEvents_OnReceivedTSPublicKeyEvent e);
    public delegate bool IMsTscAxEvents_OnConfirmCloseEventHandler(object sender, IMsTscAxEvents_OnConfirmCloseEvent e);
    public delegate void IMsTscAxEvents_OnRemoteDesktopSizeChangeEventHandler(object sender, IMsTscAxEvents_OnRemoteDesktopSizeChangeEvent e);
    public delegate void IMsTscAxEvents_OnWarningEventHandler(object sender, IMsTscAxEvents_OnWarningEvent e);
    public delegate void IMsTscAxEvents_OnFatalErrorEventHandler(object sender, IMsTscAxEvents_OnFatalErrorEvent e);
    public delegate void IMsTscAxEvents_OnChannelReceivedDataEventHandler(object sender, IMsTscAxEvents_OnChannelReceivedDataEvent e);
    public delegate void IMsTscAxEvents_OnDisconnectedEventHandler(object sender, IMsTscAxEvents_OnDisconnectedEvent e);
}
