/*
 * Models one remote server as a tree node that owns three controls: the Remote Desktop client, a
 * label button shown with it in thumbnail mode, and a plain box that stands in for the client when
 * a group does not update thumbnails live. A server is built either from a settings dialog or from
 * a saved XML element. Both paths set the name and display text before InitCommon creates the
 * controls, wires the client's events and starts in full-size mode. Connection events update the
 * tree icon, the box text and every registered ServerRef, and DoRemove notifies those refs before
 * it disposes the controls.
 */
#region Imported Types

using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using AxMSTSCLib;
using MSTSCLib;

#endregion

namespace RDCMan
{

public abstract class ServerBase : RDCTreeNode
{
    public int ThumbnailListIndex;

    /// <summary>
    /// Thumbnail views work through these size, location, label and client accessors; Server
    /// forwards them to its client control.
    /// </summary>
    public abstract int GetThumbnailScale();

    public abstract bool GetIsThumbnail();

    public abstract void SetIsThumbnail( bool value );

    public abstract Size GetSize();

    public abstract void SetSize( Size value ); 

    public abstract Point GetLocation();

    public abstract void SetLocation( Point value );

    public abstract ServerLabel GetLabel();

    public abstract Client GetClient();

    /// <summary>
    /// Record the index (list.Count), because we don't plan
    /// to remove anything.   Later, we can create an array
    /// and go directly to our array element, saving the loop.
    /// </summary>
    public override void AddToThumbnailList( ArrayList list ) {
        // With 3 entries already in the list, ThumbnailListIndex becomes 3 and this server is
        // list[3].
        ThumbnailListIndex = list.Count;
        list.Add( this );
    }
}

public class Server : ServerBase
{
    /// <summary>
    /// Created in InitCommon and set to null in DoRemove, like label and thumbnailBox; every member
    /// that uses them depends on that lifetime.
    /// </summary>
    public Client                   client;
    private ServerLabel             label;
    private ServerThumbnailBox      thumbnailBox;
    public  string                  serverName;
    protected int                   thumbnailScale;
    /// <summary>
    /// Tree entries that mirror this server elsewhere, such as its entry in the Connected group.
    /// They are told about connection changes, icon changes and removal.
    /// </summary>
    private ArrayList               ServerRefList;
    private bool                    isThumbnail;
    /// <summary>
    /// Set to true as soon as connecting starts and to false on disconnect, so IsConnected also
    /// counts a connection that is still in progress.
    /// </summary>
    private bool                    isConnected;
    /// <summary>
    /// At most one reconnect entry is tracked. While it reports NeedToReconnect, a disconnect keeps
    /// the current icon and box text.
    /// </summary>
    private ServerReconnectRef      ReconnectRef = null;
    /// <summary>
    /// When true, Connect and Disconnect call the event handlers directly instead of the control,
    /// so the display can be exercised without a session.
    /// </summary>
    private static bool             DebugMode = false;

    public override int GetThumbnailScale() {
        return thumbnailScale;
    }
    public override bool GetIsThumbnail() {
        return isThumbnail;
    }
    public override void SetIsThumbnail( bool value ) {
        // Leaving thumbnail mode hides the controls, makes the client reachable by Tab, and sizes
        // it to fill the client area from its top-left corner.
        if (!value) {
            Hide();
            client.TabIndex = 1;
            client.TabStop = true;
            SetLocation(new Point(0,0));
            SetSize(MainForm.TheForm.NewClientSize());
        }
        else {
            client.TabStop = false;
        }

        // Smart sizing scales the remote desktop into the control, which a thumbnail needs.
        // SetText then picks the short or the full captions for the new mode.
        client.AdvancedSettings2.SmartSizing = value;
        isThumbnail = value;
        client.SetText();
    }
    public override Size GetSize() {
        return client.Size;
    }
    public override void SetSize( Size value ) {
        client.Size = value;
    }
    public override Point GetLocation() {
        return client.Location;
    }
    public override void SetLocation( Point value ) {
        client.Location = value;
    }
    public override ServerLabel GetLabel() {
        return label;
    }
    public override Client GetClient() {
        return client;
    }
    /// <summary>
    /// Hide needs all three controls, so they are created before it is called. ServerLabel copies
    /// Text when it is built, so both constructors set Text before calling this.
    /// </summary>
    private void InitCommon() {
        client = new Client(this);
        label = new ServerLabel(this);
        thumbnailBox = new ServerThumbnailBox(this);
        Hide();
        MainForm.TheForm.AddClient(label);
        MainForm.TheForm.AddClient(thumbnailBox);

        // The full-screen request handlers pass control to the main form; together with
        // ContainerHandledFullScreen below, this keeps full-screen switching in the container.
        client.OnConnected += OnConnected;
        client.OnConnecting += OnConnecting;
        client.OnAutoReconnecting += OnReconnecting;
        client.OnDisconnected += OnDisconnected;
        client.OnRequestGoFullScreen += OnRequestGoFullScreen;
        client.OnRequestLeaveFullScreen += OnRequestLeaveFullScreen;
        client.OnRequestContainerMinimize += OnRequestContainerMinimize;

        // We always take full control of the window.
        client.AdvancedSettings2.ContainerHandledFullScreen = 1;

        UpdateClientSettings();
        SetIsThumbnail(false);
        // Every later call into the event handlers or AddServerRef needs this list.
        ServerRefList = new ArrayList(0);
    }
    private void SetDefaults() {
        // Only the XML constructor calls this, so a server read without a thumbnailScale element
        // gets scale 1.
        thumbnailScale = 1;
    }
    public Server( string serverName, string displayName, 
                   ServerDialog dlg, Group group ) {

        this.serverName = serverName;
        Text = displayName;

        // Runs before InitCommon, so no control exists yet; the Server part only copies the
        // thumbnail scale from the dialog's up-down control.
        UpdateSettings(dlg);
        InitCommon();
        ServerTree.AddServer(group,this);
    }
    public Server( XmlNode xmlNode, Group group ) {

        SetDefaults();

        //
        // parse this serverNode
        //

        foreach (XmlNode xmlServerChild in xmlNode.ChildNodes) {
            // Names take the element's text, empty for an empty element, and the scale its first
            // child node. Any other element goes to ReadXml for the shared settings.
            XmlNode childValue = xmlServerChild.FirstChild;
            // Element names are matched case-sensitively; only the display name accepts two
            // spellings.
            switch (xmlServerChild.Name) {
                case "displayName":
                case "displayname":
                    Text = xmlServerChild.InnerText;
                    break;
                case "name":
                    serverName = xmlServerChild.InnerText;
                    break;
                case "thumbnailScale":
                    thumbnailScale = MainForm.TheForm.FmtCvrt.ToInt32(
                                                childValue.InnerText);
                    break;
                default:
                    this.ReadXml(xmlServerChild);
                    break;
            }
        }

        // The controls are created after parsing, so the label and the captions see the loaded
        // name and display text.
        InitCommon();
        ServerTree.AddServer(group,this);
    }
    public void Remove() {
        // tell all serverRefs of this server the server is leaving
        DoRemove();
    }
    public override void DoRemove() {
        // Refs are notified before the controls are disposed. Afterwards client, label and
        // thumbnail box are null, so no member that touches them can run on this server.
        foreach (ServerRef r in ServerRefList) {
            r.OnRemove();
        }
        Hide();
        MainForm.TheForm.RemoveClient(client);
        MainForm.TheForm.RemoveClient(label);
        MainForm.TheForm.RemoveClient(thumbnailBox);
        client.Dispose();
        label.Dispose();
        thumbnailBox.Dispose();
        client = null;
        label = null;
        thumbnailBox = null;
    }
    /// <summary>
    /// Reports a change only when a value really differs. For example, with scale 1 in the field
    /// and 2 in the dialog, the scale is updated and changed is true; an equal scale leaves changed
    /// as the base call set it. A null dlg skips the Server part.
    /// </summary>
    protected override bool UpdateSettings(SettingsDialog dlg) {
        bool changed = base.UpdateSettings(dlg);
        if (dlg != null) {
            ServerDialog serverDlg = dlg as ServerDialog;
            if (thumbnailScale != ( int )serverDlg.thumbnailScaleUpDown.Value) {
                changed = true;
                thumbnailScale = ( int )serverDlg.thumbnailScaleUpDown.Value;
            }
        }

        return changed;
    }
    private void UpdateClientSettings() {
        client.SetText();
    }
    /// <summary>
    /// In full-size mode the client is resized to the current client area and brought to the front.
    /// In thumbnail mode the label is shown; if the parent group has live updates turned off, the
    /// white box takes the client's exact size and place and the client stays hidden.
    /// </summary>
    public override void Show() {
        if (!GetIsThumbnail()) {
            client.Size = MainForm.TheForm.NewClientSize();
        }
        else {
            label.Show();

            Group group = Parent as Group;
            if (!group.liveThumbnailUpdates) {
                client.Hide();
                thumbnailBox.Size = client.Size;
                thumbnailBox.Location = client.Location;
                thumbnailBox.Show();
                return;
            }
        }
        client.BringToFront();
        client.Show();
    }
    public override void Hide() {
        label.Hide();
        thumbnailBox.Hide();
        client.Hide();
    }
    /// <summary>
    /// Returns at once while connected or still connecting. InheritSettings runs first, so the
    /// credential, redirection and port fields read below hold their effective values.
    /// </summary>
    public override void Connect() {
        if (IsConnected()) {
            return;
        }
        client.Server = serverName;
        InheritSettings();
        if (userName != null) {
            client.UserName = userName;
        }
        // The password is set only when an encrypted form exists and it yields a clear text;
        // otherwise this code passes no password to the control.
        if (encryptedPassword != null) {
            String s = clearTextPassword;
            if (s != null) {
                client.AdvancedSettings2.ClearTextPassword = s;
            }
        }
        if (domain != null) {
            client.Domain = domain;
        }
        client.AdvancedSettings2.EnableWindowsKey = 1;
        client.SecuredSettings2.AudioRedirectionMode =
            ( int )AudioRedirectionMode;
        client.SecuredSettings2.KeyboardHookMode = ( int )KeyboardHookMode;
        client.AdvancedSettings2.RedirectDrives = RedirectDrives;
        client.AdvancedSettings2.RedirectPorts = RedirectPorts;
        client.AdvancedSettings2.RedirectPrinters = RedirectPrinters;
        client.AdvancedSettings2.RedirectSmartCards = RedirectSmartCards;
        client.AdvancedSettings2.PerformanceFlags = MainForm.TheForm.PerfFlags;
        client.AdvancedSettings2.RDPPort = port;
        client.AdvancedSettings2.ConnectToServerConsole = connectToConsole;
        // Example: with the option on and a 1280 by 800 client area, the remote desktop is
        // requested at 1280 by 800; with it off, the stored RemoteDesktopSize is used.
        if (RemoteDesktopSizeSameAsClientAreaSize) {
            Size s = MainForm.TheForm.NewClientSize();
            client.DesktopHeight = s.Height;
            client.DesktopWidth  = s.Width;
        }
        else {
            RDCSize s = RemoteDesktopSize;
            client.DesktopHeight = s.Height;
            client.DesktopWidth  = s.Width;
        }
       
        // A failing Connect is reported in a message box and changes no connection state, because
        // isConnected is set only by OnConnecting.
        try {
            if (GetIsThumbnail()) {
                if (!DebugMode) {
                    client.Connect();
                }
                else {
                    // Use to debug thumbnail connection display.
                    OnConnected(null,null);
                }
            }
            else {
                if (!DebugMode) {
                    client.Connect();
                }
                else {
                    // Use to debug connecting video.
                    OnConnected(null,null);
                }
            }
        }
        catch (Exception e) {
            MessageBox.Show(MainForm.TheForm,e.Message,
                "Connection error",MessageBoxButtons.OK,MessageBoxIcon.Error);
        }
    }
    public override void Disconnect() {
        if (!IsConnected()) {
            return;
        }
        // The state change is left to OnDisconnected, which the control's disconnect event
        // reaches; the debug path calls it directly.
        if (!DebugMode) {
            client.Disconnect();
            return;
        }
        // Use to debug disconnected display.
        OnDisconnected(null,null);
    }
    public override Boolean CanRemove() {
        return true;
    }
    public override bool IsConnected() {
        return isConnected;
    }
    /// <summary>
    /// Setting isConnected here makes Connect return early while this connection is in progress.
    /// </summary>
    private void OnConnecting( object sender, EventArgs e ) {
        thumbnailBox.Text = "Connecting";
        isConnected = true;
        ServerTree.ChangeImageIndex(this, ImageConstants.Connecting);
        foreach (ServerRef r in ServerRefList) {
            r.OnConnecting();
        }
    }
    private void OnConnected( object sender, EventArgs e ) {
        thumbnailBox.Text = "Connected";
        // The new entry adds itself to the Connected group and to ServerRefList in its
        // constructor, so the loop below already includes it.
        new ServerConnectedRef(this);
        ServerTree.ChangeImageIndex(this, ImageConstants.Connected);
        foreach (ServerRef serverRef in ServerRefList) {
            serverRef.OnConnected();
        }
    }
    private MSTSCLib.AutoReconnectContinueState OnReconnecting( object sender,
      IMsTscAxEvents_OnAutoReconnectingEvent e ) {
        thumbnailBox.Text = "Reconnecting";
        ServerTree.ChangeImageIndex(this, ImageConstants.Connecting);
        foreach (ServerRef r in ServerRefList) {
            r.OnReconnecting();
        }
        // This value is handed back to the control as the answer to its auto-reconnect event.
        return AutoReconnectContinueState.autoReconnectContinueManual;
    }
    private void OnDisconnected( object sender, IMsTscAxEvents_OnDisconnectedEvent e ) {

        int reason = client.ExtendedDisconnectReason;

        // leave fullScreen if we need to
        if (client.FullScreen) {
            MainForm.TheForm.LeaveFullScreenClient(client);
        }
        isConnected = false;
        // If a reconnect entry still needs to reconnect, the Connecting icon and box text stay in
        // place of Disconnected.
        if ((ReconnectRef == null) ||!ReconnectRef.NeedToReconnect) {
            ServerTree.ChangeImageIndex(this, ImageConstants.Disconnected);
            thumbnailBox.Text = "Disconnected";
        }
        // Refs such as ServerConnectedRef remove themselves from ServerRefList in OnDisconnected.
        // Looping over a copy avoids changing the ArrayList while it is being enumerated, which
        // would throw.
        ArrayList refs = ServerRefList.Clone() as ArrayList;
        foreach (ServerRef r in refs) {
            r.OnDisconnected();
        }
    }
    private void OnRequestContainerMinimize( object sender, EventArgs e ) {
        client.FullScreen = false;
    }
    private void OnRequestGoFullScreen( object sender, EventArgs e ) {
        MainForm.TheForm.GoFullScreenClient(client);
    }
    private void OnRequestLeaveFullScreen( object sender, EventArgs e ) {
        MainForm.TheForm.LeaveFullScreenClient(client);
    }
    /// <summary>
    /// Adding a second ServerReconnectRef replaces the tracked one, while both stay in the list.
    /// </summary>
    public void AddServerRef( ServerRef serverRef ) {
        if (serverRef is ServerReconnectRef) {
            ReconnectRef = serverRef as ServerReconnectRef;
        }
        ServerRefList.Add(serverRef);
    }
    public void RemoveServerRef( ServerRef serverRef ) {
        // Removing any ServerReconnectRef clears the tracked reference.
        if (serverRef is ServerReconnectRef) {
            ReconnectRef = null;
        }
        ServerRefList.Remove(serverRef);
    }
    /// <summary>
    /// Each ref receives the same index, so the mirror entries show the server's current icon.
    /// </summary>
    public override bool ChangeImageIndex( ImageConstants index ) {
        bool changed = base.ChangeImageIndex(index);
        foreach (ServerRef serverRef in ServerRefList) {
            serverRef.ChangeImageIndex(index);
        }
        return changed;
    }
    public override void DoPropertiesDialog() {
        ServerDialog dlg = ServerDialog.NewPropertiesDialog(this);
        // Inherited values are resolved before the dialog copies them, so the dialog shows the
        // settings that would actually apply.
        InheritSettings();
        dlg.UpdateSettings(this);
        dlg.serverNameTextBox.Text = serverName;
        dlg.displayNameTextBox.Text = Text;
        dlg.thumbnailScaleUpDown.Value = thumbnailScale;
        dlg.groupComboBox.Text = Parent.FullPath;
        bool changed;
        DialogResult result = dlg.ShowDialog(MainForm.TheForm);
        // Any result other than OK leaves the server unchanged.
        if (result != DialogResult.OK) {
            return;
        }
        
        //
        // user hit OK, update all fields
        //

        // update fields from dialog [all are under one plate of settings]
        changed = UpdateSettings(dlg);

        // update from other info in dlg
        if (serverName != dlg.serverNameTextBox.Text) {
            changed = true;
            serverName = dlg.serverNameTextBox.Text;
        }
        if (Text != dlg.displayNameTextBox.Text) {
            changed = true;
            Text = dlg.displayNameTextBox.Text;
        }
        // The label is compared against the possibly new Text, so a label that had fallen out of
        // step is also corrected.
        if (label.Text != Text) {
            changed = true;
            label.Text = Text;
        }

        ServerTree tree = ServerTree;

        if (ParentPath != dlg.groupComboBox.Text) {
            TreeNode oldSelectedNode = tree.SelectedNode;
            changed = true;

            // moved to a group.
            // Tell it about any changes.
            Group newParentGroup =
                tree.FindGroupByName(dlg.groupComboBox.Text);
            // The thumbnail state is set to the destination group's mode before the move, so the
            // client takes that group's display mode.
            SetIsThumbnail(newParentGroup.IsInThumbnailMode);
            tree.MoveNode(this, newParentGroup.Nodes,
                            oldSelectedNode == this);

            // Need to keep the select node on the selected node.
            if (oldSelectedNode == this) {
                tree.SelectedNode = this;
            }
        }
        
        //
        // if anything changed update client control.
        //
        if (changed) {
            // Update the settings any changes to the client.
            UpdateClientSettings();
            // Update all serverRef changes to the tree.
            tree.NodeChanged(this);
        }
    }

    /// <summary>
    /// Writes name, displayName and thumbnailScale before the inherited settings; the XML
    /// constructor reads these element names back and passes the rest to ReadXml.
    /// </summary>
    public override void WriteXml( XmlTextWriter tw ) {
        tw.WriteStartElement("server");

        tw.WriteStartElement("name");
        tw.WriteString(serverName);
        tw.WriteEndElement();

        tw.WriteStartElement("displayName");
        tw.WriteString(Text);
        tw.WriteEndElement();

        tw.WriteStartElement("thumbnailScale");
        tw.WriteString(thumbnailScale.ToString());
        tw.WriteEndElement();

        base.WriteXml(tw);

        tw.WriteEndElement();
    }
    public override bool CanDrag() {
        return true;
    }
    /// <summary>
    /// Any target that is not a group is accepted; a group decides through CanDropServers.
    /// </summary>
    public override bool CanDrop( RDCTreeNode targetNode ) {
        Group group = targetNode as Group;
        return group == null ? true : group.CanDropServers();
    }
    public override bool RequestRemove( TreeNodeCollection parentNodes ) {
        // No is the default button, so pressing Enter keeps the server.
        DialogResult result = MessageBox.Show(MainForm.TheForm,
            "Remove " + Text + " server?",
            "RDCMan",MessageBoxButtons.YesNo,
            MessageBoxIcon.Question,MessageBoxDefaultButton.Button2);
        if (result != DialogResult.Yes) {
            return false;
        }
        // The node leaves the tree before Remove notifies the refs and disposes the controls.
        parentNodes.Remove(this);
        Remove();
        return true;
    }
}

} // RDCMan
