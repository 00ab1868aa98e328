/*
 * Bridges callbacks on the MSTSCLib.IMsTscAxEvents interface to events on an AxMsTscAx control.
 * Each callback packs its arguments into an event-arguments object, or a fresh System.EventArgs
 * when it has none. It then hands that object to the parent's matching RaiseOn method, with the
 * parent as sender. Three callbacks return the parent's result to their caller, and the rest
 * return nothing. The only state is the parent reference fixed at construction.
 */
namespace AxMSTSCLib
{
    public class AxMsTscAxEventMulticaster : MSTSCLib.IMsTscAxEvents
    {
        /// <summary>
        /// Set only by the constructor, and used by every callback as both the raise target and the
        /// sender. If it is null, each callback throws NullReferenceException when it dereferences
        /// it.
        /// </summary>
        private AxMSTSCLib.AxMsTscAx parent;

        public AxMsTscAxEventMulticaster(AxMSTSCLib.AxMsTscAx parent)
        {
            this.parent = parent;
        }

        /// <summary>
        /// Whatever the parent's raise method returns goes straight back to the caller of this
        /// callback unchanged. This lets the parent's side supply the AutoReconnectContinueState
        /// for this attempt.
        /// </summary>
        public virtual MSTSCLib.AutoReconnectContinueState OnAutoReconnecting(int disconnectReason, int attemptCount)
        {
            AxMSTSCLib.IMsTscAxEvents_OnAutoReconnectingEvent e = new AxMSTSCLib.IMsTscAxEvents_OnAutoReconnectingEvent(disconnectReason, attemptCount);
            return this.parent.RaiseOnOnAutoReconnecting(this.parent, e);
        }

        /// <summary>
        /// The key string is wrapped and forwarded as received, and the parent's bool result is
        /// returned unchanged to the caller.
        /// </summary>
        public virtual bool OnReceivedTSPublicKey(string publicKey)
        {
            AxMSTSCLib.IMsTscAxEvents_OnReceivedTSPublicKeyEvent e = new AxMSTSCLib.IMsTscAxEvents_OnReceivedTSPublicKeyEvent(publicKey);
            return this.parent.RaiseOnOnReceivedTSPublicKey(this.parent, e);
        }

        /// <summary>
        /// Takes no inputs, but the parent's bool result is passed back to the caller, unlike the
        /// void callbacks below.
        /// </summary>
        public virtual bool OnConfirmClose()
        {
            AxMSTSCLib.IMsTscAxEvents_OnConfirmCloseEvent e = new AxMSTSCLib.IMsTscAxEvents_OnConfirmCloseEvent();
            return this.parent.RaiseOnOnConfirmClose(this.parent, e);
        }

        /// <summary>
        /// Callbacks without arguments allocate a new System.EventArgs on each call instead of
        /// sharing one instance.
        /// </summary>
        public virtual void OnRequestContainerMinimize()
        {
            System.EventArgs e = new System.EventArgs();
            this.parent.RaiseOnOnRequestContainerMinimize(this.parent, e);
        }

        public virtual void OnIdleTimeoutNotification()
        {
            System.EventArgs e = new System.EventArgs();
            this.parent.RaiseOnOnIdleTimeoutNotification(this.parent, e);
        }

        /// <summary>
        /// Width and height are forwarded without any range or sign checks.
        /// </summary>
        public virtual void OnRemoteDesktopSizeChange(int width, int height)
        {
            AxMSTSCLib.IMsTscAxEvents_OnRemoteDesktopSizeChangeEvent e = new AxMSTSCLib.IMsTscAxEvents_OnRemoteDesktopSizeChangeEvent(width, height);
            this.parent.RaiseOnOnRemoteDesktopSizeChange(this.parent, e);
        }

        public virtual void OnWarning(int warningCode)
        {
            AxMSTSCLib.IMsTscAxEvents_OnWarningEvent e = new AxMSTSCLib.IMsTscAxEvents_OnWarningEvent(warningCode);
            this.parent.RaiseOnOnWarning(this.parent, e);
        }

        public virtual void OnFatalError(int errorCode)
        {
            AxMSTSCLib.IMsTscAxEvents_OnFatalErrorEvent e = new AxMSTSCLib.IMsTscAxEvents_OnFatalErrorEvent(errorCode);
            this.parent.RaiseOnOnFatalError(this.parent, e);
        }

        public virtual void OnRequestLeaveFullScreen()
        {
            System.EventArgs e = new System.EventArgs();
            this.parent.RaiseOnOnRequestLeaveFullScreen(this.parent, e);
        }

        public virtual void OnRequestGoFullScreen()
        {
            System.EventArgs e = new System.EventArgs();
            this.parent.RaiseOnOnRequestGoFullScreen(this.parent, e);
        }

        /// <summary>
        /// The channel name and data strings are forwarded exactly as given, including null or
        /// empty values.
        /// </summary>
        public virtual void OnChannelReceivedData(string chanName, string data)
        {
            AxMSTSCLib.IMsTscAxEvents_OnChannelReceivedDataEvent e = new AxMSTSCLib.IMsTscAxEvents_OnChannelReceivedDataEvent(chanName, data);
            this.parent.RaiseOnOnChannelReceivedData(this.parent, e);
        }

        public virtual void OnLeaveFullScreenMode()
        {
            System.EventArgs e = new System.EventArgs();
            this.parent.RaiseOnOnLeaveFullScreenMode(this.parent, e);
        }

        public virtual void OnEnterFullScreenMode()
        {
            System.EventArgs e = new System.EventArgs();
            this.parent.RaiseOnOnEnterFullScreenMode(this.parent, e);
        }

        /// <summary>
        /// The disconnect reason code is passed through as a raw int and is not interpreted here.
        /// </summary>
        public virtual void OnDisconnected(int discReason)
        {
            AxMSTSCLib.IMsTscAxEvents_OnDisconnectedEvent e = new AxMSTSCLib.IMsTscAxEvents_OnDisconnectedEvent(discReason);
            this.parent.RaiseOnOnDisconnected(this.parent, e);
        }

        public virtual void OnLoginComplete()
        {
            System.EventArgs e = new System.EventArgs();
            this.parent.RaiseOnOnLoginComplete(this.parent, e);
        }

        public virtual void OnConnected()
        {
            System.EventArgs e = new System.EventArgs();
            this.parent.RaiseOnOnConnected(this.parent, e);
        }

        public virtual void OnConnecting()
        {
            System.EventArgs e = new System.EventArgs();
            this.parent.RaiseOnOnConnecting(this.parent, e);
        }
    }
}
