/*
 * Wraps one MSTSCLib client object in a Windows Forms control. The constructor creates the client
 * object and, before any other member can reach it, gives it as its event sink the object that
 * CreateSink builds with this control. Properties, Connect and Disconnect pass straight through to
 * the client object and keep no state of their own. Events come back through the sink to the
 * internal RaiseOn methods. Those methods repaint where the connection state changes, then call
 * the public events, and give a default answer where the client object expects one and no handler
 * is attached. OnPaint reads the client object's Connected value at paint time to choose the text
 * it draws.
 */
namespace AxMSTSCLib
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Hosts the remote desktop client object. Mono hosts no ActiveX, so this is a plain control:
    /// it creates the MSTSCLib client object, hands it the event multicaster as its sink, forwards
    /// the properties and methods the program uses and raises the object's events as its own, with
    /// itself as the sender.
    /// </summary>
    public class AxMsTscAx : System.Windows.Forms.Control, ISupportInitialize
    {
        /// <summary>
        /// This control owns the client object from construction until Dispose, which disposes it.
        /// The forwarding members below read and write it directly on every call, with nothing
        /// cached here.
        /// </summary>
        protected MSTSCLib.MsRdpClient ocx;

        public AxMsTscAx()
        {
            this.ocx = new MSTSCLib.MsRdpClient();
            this.ocx.EventSink = this.CreateSink();
            this.BackColor = SystemColors.AppWorkspace;
            this.ForeColor = Color.White;
        }

        /// <summary>
        /// Called from the constructor, so an override runs before the body of a derived class's
        /// constructor and cannot rely on fields that body sets.
        /// </summary>
        protected virtual MSTSCLib.IMsTscAxEvents CreateSink()
        {
            return new AxMsTscAxEventMulticaster(this);
        }

        /// <summary>
        /// BeginInit and EndInit do nothing, so properties set between them reach the client object
        /// at once rather than when EndInit runs.
        /// </summary>
        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }

        /// <summary>
        /// Also the text OnPaint shows while connected.
        /// </summary>
        public string Server
        {
            get { return this.ocx.Server; }
            set { this.ocx.Server = value; }
        }

        public string UserName
        {
            get { return this.ocx.UserName; }
            set { this.ocx.UserName = value; }
        }

        public string Domain
        {
            get { return this.ocx.Domain; }
            set { this.ocx.Domain = value; }
        }

        public int DesktopWidth
        {
            get { return this.ocx.DesktopWidth; }
            set { this.ocx.DesktopWidth = value; }
        }

        public int DesktopHeight
        {
            get { return this.ocx.DesktopHeight; }
            set { this.ocx.DesktopHeight = value; }
        }

        public bool FullScreen
        {
            get { return this.ocx.FullScreen; }
            set { this.ocx.FullScreen = value; }
        }

        public string ConnectingText
        {
            get { return this.ocx.ConnectingText; }
            // Invalidate queues a repaint, so a new text appears at once if it is the one for the
            // current state.
            set { this.ocx.ConnectingText = value; this.Invalidate(); }
        }

        public string DisconnectedText
        {
            get { return this.ocx.DisconnectedText; }
            set { this.ocx.DisconnectedText = value; this.Invalidate(); }
        }

        /// <summary>
        /// Read-only here: callers change the returned object's properties rather than replace it.
        /// </summary>
        public MSTSCLib.AdvancedSettings AdvancedSettings2
        {
            get { return this.ocx.AdvancedSettings2; }
        }

        public MSTSCLib.SecuredSettings SecuredSettings2
        {
            get { return this.ocx.SecuredSettings2; }
        }

        /// <summary>
        /// There is no try here, so whatever the client object throws reaches the caller unchanged.
        /// The control repaints only when the connecting event comes back.
        /// </summary>
        public void Connect()
        {
            this.ocx.Connect();
        }

        public void Disconnect()
        {
            this.ocx.Disconnect();
        }

        /// <summary>
        /// The client object draws no desktop; the control shows the state text in its place.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Connected 2 shows ConnectingText, 1 shows the server name, and 0 or any other value
            // shows DisconnectedText. For example, once Connected reads 0, the next paint draws
            // DisconnectedText.
            string text = this.ocx.Connected == 2 ? this.ConnectingText :
                this.ocx.Connected == 1 ? this.Server : this.DisconnectedText;
            TextRenderer.DrawText(e.Graphics, text, this.Font, this.ClientRectangle, this.ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
        }

        protected override void Dispose(bool disposing)
        {
            // The client object is disposed only on an explicit Dispose and never from a
            // finalizer, as the usual dispose pattern requires for managed objects.
            if (disposing)
            {
                this.ocx.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Three handler types return a value that goes back to the client object through the
        /// RaiseOn methods; the rest return nothing.
        /// </summary>
        public event IMsTscAxEvents_OnAutoReconnectingEventHandler OnAutoReconnecting;
        public event IMsTscAxEvents_OnReceivedTSPublicKeyEventHandler OnReceivedTSPublicKey;
        public event IMsTscAxEvents_OnConfirmCloseEventHandler OnConfirmClose;
        public event EventHandler OnRequestContainerMinimize;
        public event EventHandler OnIdleTimeoutNotification;
        public event IMsTscAxEvents_OnRemoteDesktopSizeChangeEventHandler OnRemoteDesktopSizeChange;
        public event IMsTscAxEvents_OnWarningEventHandler OnWarning;
        public event IMsTscAxEvents_OnFatalErrorEventHandler OnFatalError;
        public event EventHandler OnRequestLeaveFullScreen;
        public event EventHandler OnRequestGoFullScreen;
        public event IMsTscAxEvents_OnChannelReceivedDataEventHandler OnChannelReceivedData;
        public event EventHandler OnLeaveFullScreenMode;
        public event EventHandler OnEnterFullScreenMode;
        public event IMsTscAxEvents_OnDisconnectedEventHandler OnDisconnected;
        public event EventHandler OnLoginComplete;
        public event EventHandler OnConnected;
        public event EventHandler OnConnecting;

        /// <summary>
        /// With no handler the control goes on reconnecting by itself.
        /// </summary>
        internal MSTSCLib.AutoReconnectContinueState RaiseOnOnAutoReconnecting(object sender, IMsTscAxEvents_OnAutoReconnectingEvent e)
        {
            // Invalidate only queues the repaint, so the handlers run before it is drawn. With
            // several handlers attached, the multicast call returns only the last one's answer.
            this.Invalidate();
            if (this.OnAutoReconnecting != null)
            {
                return this.OnAutoReconnecting(sender, e);
            }
            return MSTSCLib.AutoReconnectContinueState.autoReconnectContinueAutomatic;
        }

        internal bool RaiseOnOnReceivedTSPublicKey(object sender, IMsTscAxEvents_OnReceivedTSPublicKeyEvent e)
        {
            // With no handler the public key is accepted; with handlers, the last one's return
            // value decides.
            return this.OnReceivedTSPublicKey == null || this.OnReceivedTSPublicKey(sender, e);
        }

        internal bool RaiseOnOnConfirmClose(object sender, IMsTscAxEvents_OnConfirmCloseEvent e)
        {
            // Likewise, a close counts as confirmed when nothing is attached.
            return this.OnConfirmClose == null || this.OnConfirmClose(sender, e);
        }

        internal void RaiseOnOnRequestContainerMinimize(object sender, EventArgs e)
        {
            if (this.OnRequestContainerMinimize != null) this.OnRequestContainerMinimize(sender, e);
        }

        internal void RaiseOnOnIdleTimeoutNotification(object sender, EventArgs e)
        {
            if (this.OnIdleTimeoutNotification != null) this.OnIdleTimeoutNotification(sender, e);
        }

        internal void RaiseOnOnRemoteDesktopSizeChange(object sender, IMsTscAxEvents_OnRemoteDesktopSizeChangeEvent e)
        {
            if (this.OnRemoteDesktopSizeChange != null) this.OnRemoteDesktopSizeChange(sender, e);
        }

        internal void RaiseOnOnWarning(object sender, IMsTscAxEvents_OnWarningEvent e)
        {
            if (this.OnWarning != null) this.OnWarning(sender, e);
        }

        internal void RaiseOnOnFatalError(object sender, IMsTscAxEvents_OnFatalErrorEvent e)
        {
            if (this.OnFatalError != null) this.OnFatalError(sender, e);
        }

        internal void RaiseOnOnRequestLeaveFullScreen(object sender, EventArgs e)
        {
            if (this.OnRequestLeaveFullScreen != null) this.OnRequestLeaveFullScreen(sender, e);
        }

        internal void RaiseOnOnRequestGoFullScreen(object sender, EventArgs e)
        {
            if (this.OnRequestGoFullScreen != null) this.OnRequestGoFullScreen(sender, e);
        }

        internal void RaiseOnOnChannelReceivedData(object sender, IMsTscAxEvents_OnChannelReceivedDataEvent e)
        {
            if (this.OnChannelReceivedData != null) this.OnChannelReceivedData(sender, e);
        }

        internal void RaiseOnOnLeaveFullScreenMode(object sender, EventArgs e)
        {
            if (this.OnLeaveFullScreenMode != null) this.OnLeaveFullScreenMode(sender, e);
        }

        internal void RaiseOnOnEnterFullScreenMode(object sender, EventArgs e)
        {
            if (this.OnEnterFullScreenMode != null) this.OnEnterFullScreenMode(sender, e);
        }

        internal void RaiseOnOnDisconnected(object sender, IMsTscAxEvents_OnDisconnectedEvent e)
        {
            // The repaint lets the shown text follow the new state.
            this.Invalidate();
            if (this.OnDisconnected != null) this.OnDisconnected(sender, e);
        }

        internal void RaiseOnOnLoginComplete(object sender, EventArgs e)
        {
            if (this.OnLoginComplete != null) this.OnLoginComplete(sender, e);
        }

        internal void RaiseOnOnConnected(object sender, EventArgs e)
        {
            // Only the events that go with a change of Connected repaint: reconnecting,
            // disconnected, connected and connecting. The others pass straight through.
            this.Invalidate();
            if (this.OnConnected != null) this.OnConnected(sender, e);
        }

        internal void RaiseOnOnConnecting(object sender, EventArgs e)
        {
            this.Invalidate();
            if (this.OnConnecting != null) this.OnConnecting(sender, e);
        }
    }
}
