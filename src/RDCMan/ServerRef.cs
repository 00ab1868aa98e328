#region Imported Types

using System;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace RDCMan
{


//
// A node that stands for a server somewhere else in the tree. Everything it
// shows and does acts on that server; the server tells it about its session
// through the On... notices.
//
public abstract class ServerRef : ServerBase
{
    protected Server server;

    protected ServerRef( Server server ) {
        this.server = server;
        Text = server.Text;
        ChangeImageIndex(( ImageConstants )server.ImageIndex);
    }

    public Server Server {
        get { return server; }
    }

    public virtual void OnConnecting() {
    }

    public virtual void OnConnected() {
    }

    public virtual void OnReconnecting() {
    }

    public virtual void OnDisconnected() {
    }

    public virtual void OnRemove() {
    }

    public override int GetThumbnailScale() {
        return server.GetThumbnailScale();
    }
    public override bool GetIsThumbnail() {
        return server.GetIsThumbnail();
    }
    public override void SetIsThumbnail( bool value ) {
        server.SetIsThumbnail(value);
    }
    public override Size GetSize() {
        return server.GetSize();
    }
    public override void SetSize( Size value ) {
        server.SetSize(value);
    }
    public override Point GetLocation() {
        return server.GetLocation();
    }
    public override void SetLocation( Point value ) {
        server.SetLocation(value);
    }
    public override ServerLabel GetLabel() {
        return server.GetLabel();
    }
    public override Client GetClient() {
        return server.GetClient();
    }
    public override void Show() {
        server.Show();
    }
    public override void Hide() {
        server.Hide();
    }
    public override void Connect() {
        server.Connect();
    }
    public override void Disconnect() {
        server.Disconnect();
    }
    public override void DoPropertiesDialog() {
        server.DoPropertiesDialog();
    }
    public override bool CanRemove() {
        return server.CanRemove();
    }
    public override bool IsConnected() {
        return server.IsConnected();
    }
    public override bool CanDrag() {
        return false;
    }
}


//
// Entry of a server in the Reconnect group: when the server's session drops,
// the session is ended and connected again, a few seconds apart, until the
// server answers.
//
public class ServerReconnectRef : ServerRef
{
    public const int RetryInterval = 3000;

    public bool NeedToReconnect = false;
    private Timer retryTimer;

    public ServerReconnectRef( Server server )
        : base(server)
    {
        retryTimer = new Timer();
        retryTimer.Interval = RetryInterval;
        retryTimer.Tick += OnRetry;
        this.server.AddServerRef(this);
    }

    public override void OnReconnecting() {
        NeedToReconnect = true;
        server.Disconnect();
    }

    public override void OnDisconnected() {
        if (NeedToReconnect) {
            retryTimer.Start();
        }
    }

    // Server walks its ref list here, so the ref stays registered.
    public override void OnConnected() {
        NeedToReconnect = false;
    }

    private void OnRetry( object sender, EventArgs e ) {
        retryTimer.Stop();
        if (NeedToReconnect) {
            server.Connect();
        }
    }

    /// <summary>
    /// Leaves the group and stops reconnecting. A server still waiting to reconnect shows that it
    /// is disconnected.
    /// </summary>
    public override Boolean RequestRemove( TreeNodeCollection parentNodes ) {
        parentNodes.Remove(this);
        DoRemove();
        return true;
    }

    public override void DoRemove() {
        StopReconnecting();
        server.RemoveServerRef(this);
    }

    // The server is going away and is walking its ref list: only leave the tree.
    public override void OnRemove() {
        retryTimer.Stop();
        NeedToReconnect = false;
        Group.ReconnectGroup.Nodes.Remove(this);
    }

    private void StopReconnecting() {
        retryTimer.Stop();
        if (NeedToReconnect && !server.IsConnected()) {
            ServerTree.ChangeImageIndex(server, ImageConstants.Disconnected);
        }
        NeedToReconnect = false;
    }
}


} // RDCMan
