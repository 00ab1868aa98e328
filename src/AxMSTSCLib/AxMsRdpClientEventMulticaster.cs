/*
 * Receives the remote desktop control's event callbacks through IMsTscAxEvents and forwards each
 * one to the owning AxMsRdpClient. Each callback packs its arguments into an event-arguments
 * object, or a fresh EventArgs when it has none. It then calls the matching RaiseOnOn method on
 * the parent, passing the parent as sender. The three callbacks that return a value hand back
 * whatever that raise method returns.
 */
namespace AxMSTSCLib
{
	using System;
	using MSTSCLib;
	using System.Windows.Forms;

	public class AxMsRdpClientEventMulticaster:IMsTscAxEvents
	{
		/// <summary>
		/// The parent given here is both the target and the sender of every forwarded event.
		/// </summary>
		public AxMsRdpClientEventMulticaster(AxMsRdpClient parent)
		{
			this.parent = parent;
		}


		/// <summary>
		/// The AutoReconnectContinueState produced by the parent's raise method becomes this
		/// callback's result to the control; disconnectReason and attemptCount pass through
		/// unchanged.
		/// </summary>
		public virtual AutoReconnectContinueState OnAutoReconnecting(System.Int32 disconnectReason, System.Int32 attemptCount)
		{
			IMsTscAxEvents_OnAutoReconnectingEvent e = new IMsTscAxEvents_OnAutoReconnectingEvent(disconnectReason, attemptCount);
			return parent.RaiseOnOnAutoReconnecting(parent, e);
		}

		/// <summary>
		/// Unlike the notification callbacks, this one returns the parent's bool result to the
		/// control, with the public key string forwarded as given.
		/// </summary>
		public virtual bool OnReceivedTSPublicKey(System.String publicKey)
		{
			IMsTscAxEvents_OnReceivedTSPublicKeyEvent e = new IMsTscAxEvents_OnReceivedTSPublicKeyEvent(publicKey);
			return parent.RaiseOnOnReceivedTSPublicKey(parent, e);
		}

		public virtual bool OnConfirmClose()
		{
			IMsTscAxEvents_OnConfirmCloseEvent e = new IMsTscAxEvents_OnConfirmCloseEvent();
			return parent.RaiseOnOnConfirmClose(parent, e);
		}

		/// <summary>
		/// Events without data get a new EventArgs on every call, and nothing is returned to the
		/// control.
		/// </summary>
		public virtual void OnRequestContainerMinimize()
		{
			System.EventArgs e = new System.EventArgs();
			parent.RaiseOnOnRequestContainerMinimize(parent, e);
		}

		public virtual void OnIdleTimeoutNotification()
		{
			System.EventArgs e = new System.EventArgs();
			parent.RaiseOnOnIdleTimeoutNotification(parent, e);
		}

		public virtual void OnRemoteDesktopSizeChange(System.Int32 width, System.Int32 height)
		{
			IMsTscAxEvents_OnRemoteDesktopSizeChangeEvent e = new IMsTscAxEvents_OnRemoteDesktopSizeChangeEvent(width, height);
			parent.RaiseOnOnRemoteDesktopSizeChange(parent, e);
		}

		public virtual void OnWarning(System.Int32 warningCode)
		{
			IMsTscAxEvents_OnWarningEvent e = new IMsTscAxEvents_OnWarningEvent(warningCode);
			parent.RaiseOnOnWarning(parent, e);
		}

		public virtual void OnFatalError(System.Int32 errorCode)
		{
			IMsTscAxEvents_OnFatalErrorEvent e = new IMsTscAxEvents_OnFatalErrorEvent(errorCode);
			parent.RaiseOnOnFatalError(parent, e);
		}

		public virtual void OnRequestLeaveFullScreen()
		{
			System.EventArgs e = new System.EventArgs();
			parent.RaiseOnOnRequestLeaveFullScreen(parent, e);
		}

		public virtual void OnRequestGoFullScreen()
		{
			System.EventArgs e = new System.EventArgs();
			parent.RaiseOnOnRequestGoFullScreen(parent, e);
		}

		public virtual void OnChannelReceivedData(System.String chanName, System.String data)
		{
			IMsTscAxEvents_OnChannelReceivedDataEvent e = new IMsTscAxEvents_OnChannelReceivedDataEvent(chanName, data);
			parent.RaiseOnOnChannelReceivedData(parent, e);
		}

		public virtual void OnLeaveFullScreenMode()
		{
			System.EventArgs e = new System.EventArgs();
			parent.RaiseOnOnLeaveFullScreenMode(parent, e);
		}

		public virtual void OnEnterFullScreenMode()
		{
			System.EventArgs e = new System.EventArgs();
			parent.RaiseOnOnEnterFullScreenMode(parent, e);
		}

		public virtual void OnDisconnected(System.Int32 discReason)
		{
			IMsTscAxEvents_OnDisconnectedEvent e = new IMsTscAxEvents_OnDisconnectedEvent(discReason);
			parent.RaiseOnOnDisconnected(parent, e);
		}

		public virtual void OnLoginComplete()
		{
			System.EventArgs e = new System.EventArgs();
			parent.RaiseOnOnLoginComplete(parent, e);
		}

		public virtual void OnConnected()
		{
			System.EventArgs e = new System.EventArgs();
			parent.RaiseOnOnConnected(parent, e);
		}

		public virtual void OnConnecting()
		{
			System.EventArgs e = new System.EventArgs();
			parent.RaiseOnOnConnecting(parent, e);
		}

		/// <summary>
		/// The owner whose RaiseOnOn methods receive every event; only the constructor sets it.
		/// </summary>
		AxMsRdpClient parent;    
	}
}
