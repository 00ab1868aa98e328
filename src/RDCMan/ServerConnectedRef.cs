/*
 * Gives a connected server an entry in the Connected group for the length of its session.
 * Server.OnConnected creates the entry, the constructor registers it with both the group and the
 * server, and OnDisconnected undoes both registrations.
 */
#region Imported Types

using System;
using System.Windows.Forms;

#endregion

namespace RDCMan
{


//
// Entry of a connected server in the Connected group.
//
public class ServerConnectedRef : ServerRef
{
    public ServerConnectedRef( Server server )
        : base(server)
    {
        Group.ConnectedGroup.Nodes.Add(this);
        this.server.AddServerRef(this);
    }

    public override Boolean CanDrag() {
        return true;
    }

    /// <summary>
    /// The entry may be dropped only on the Reconnect group or on a node inside it.
    /// </summary>
    public override Boolean CanDrop( RDCTreeNode targetNode ) {
        if (targetNode is Group) {
            return targetNode == Group.ReconnectGroup;
        }
        else {
            return targetNode.Parent == Group.ReconnectGroup;
        }
    }

    /// <summary>
    /// Connect and DoRemove are not expected to reach this entry, and both throw if called.
    /// </summary>
    public override void Connect() {
        throw new Exception("ServerConnectedRef.Connect called");
    }

    public override void OnDisconnected() {
        Group.ConnectedGroup.Nodes.Remove(this);
        server.RemoveServerRef(this);
        // Refresh list if select.
        if (MainForm.TheForm.ServerTree.SelectedNode == Group.ConnectedGroup) {
            Group.ConnectedGroup.Hide();
            Group.ConnectedGroup.Show();
        }
    }

    // A connected server can't be removed from the Connected group;
    // tell the user to disconnect it instead.
    public override Boolean RequestRemove( TreeNodeCollection parentNodes ) {
        MessageBox.Show(MainForm.TheForm,
           "Disconnect the server to remove it from the Connected group",
           "RDCMan",MessageBoxButtons.OK,MessageBoxIcon.Information);
        return false;
    }

    public override void DoRemove() {
        throw new Exception("ServerConnectedRef.DoRemove called");
    }

    /// <summary>
    /// Runs while the server itself is being removed; only the tree entry is taken out here.
    /// </summary>
    public override void OnRemove() {
        Group.ConnectedGroup.Nodes.Remove(this);
    }
}


} // RDCMan
