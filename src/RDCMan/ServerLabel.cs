/*
 * Provides the clickable caption shown for a server in thumbnail mode, drawn in the active or
 * inactive caption colours depending on focus. All labels share one context menu that Init builds;
 * the constructor assigns it, so Init must run before any label is created. The menu handlers find
 * the clicked label through the menu's SourceControl and act on its server. The Popup handler
 * enables Connect or Disconnect according to the server's current state.
 */
#region Imported Types

using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

#endregion

namespace RDCMan
{
#region ServerLabel

//
// A label that goes with a client.
//
public class ServerLabel : Button {

    private Server               server;
    private static ContextMenu   menu;
    private static MenuItem      connectMenuItem;
    private static MenuItem      disconnectMenuItem;

    public static void Init() {

        // Create ContextMenu for server
        menu = new ContextMenu();
        menu.Popup += menu_Popup;

        MenuItem m = new MenuItem("E&xpand");
        m.Click += ContextMenu_Expand;
        menu.MenuItems.Add(m);

        m = new MenuItem("-");
        menu.MenuItems.Add(m);

        connectMenuItem = new MenuItem("&Connect server");
        connectMenuItem.Click += ContextMenu_Connect;
        menu.MenuItems.Add(connectMenuItem);

        disconnectMenuItem = new MenuItem("&Disconnect server");
        disconnectMenuItem.Click += ContextMenu_Disconnect;
        menu.MenuItems.Add(disconnectMenuItem);

        m = new MenuItem("-");
        menu.MenuItems.Add(m);

        m = new MenuItem("P&roperties");
        menu.MenuItems.Add(m);
        m.Click += ContextMenu_Properties;
    }


    public ServerLabel( Server server ) {
        this.server = server;
        this.Text = server.Text;
        Enabled = true;
        TabStop = true;
        this.ContextMenu = menu;
        TextAlign = ContentAlignment.MiddleCenter;

        Font = new Font(server.ServerTree.Font,FontStyle.Bold);
        Click += new EventHandler(ServerLabel_Click);
        Hide();
        // Only the inactive colours are set here. Activate would also need a ClientPanel parent,
        // and the label has no parent while it is being constructed.
        Deactivate();
    }

    protected override void OnPaint( PaintEventArgs e ) {
        if (Focused) {
            SetStyle(ControlStyles.Opaque, true);
        } else {
            SetStyle(ControlStyles.Opaque, false);
        }
        base.OnPaint(e);
    }

    // Capture double-click in thumbnail mode.
    protected override void OnMouseDown( MouseEventArgs e ) {
        // A single left click only focuses the label, which turns on the active colours through
        // OnGotFocus. A double click selects the server in the tree and connects. base.OnMouseDown
        // is not called.
        if (e.Button == System.Windows.Forms.MouseButtons.Left) {
            if (e.Clicks == 1) {
                Focus();
            }
            else {
                server.TreeView.SelectedNode = server;
                server.Connect();
            }
        }
    }

    private static void ContextMenu_Expand( object sender, EventArgs e ) {
        // The handlers are static and shared by every label, so the target is found from the
        // menu's SourceControl, which is the label that was right-clicked.
        ServerLabel label = ((sender as MenuItem).Parent as
                                  ContextMenu).SourceControl as ServerLabel;
        MainForm.TheForm.ServerTree.SelectedNode = label.server;
    }

    private static void ContextMenu_Connect( object sender, EventArgs e ) {
        ServerLabel label = ((sender as MenuItem).Parent as
                                  ContextMenu).SourceControl as ServerLabel;
        label.server.Connect();
    }

    private static void ContextMenu_Disconnect( object sender, EventArgs e ) {
        ServerLabel label = ((sender as MenuItem).Parent as
                                  ContextMenu).SourceControl as ServerLabel;
        label.server.Disconnect();
    }

    private static void ContextMenu_Properties( object sender, EventArgs e ) {
        ServerLabel label = ((sender as MenuItem).Parent as
                                  ContextMenu).SourceControl as ServerLabel;
        label.server.DoPropertiesDialog();
    }

    private static void menu_Popup( object sender, EventArgs e ) {
        ServerLabel label = (sender as ContextMenu).SourceControl as ServerLabel;
        // Exactly one of the two items is enabled, decided each time the menu opens.
        connectMenuItem.Enabled = ! label.server.IsConnected();
        disconnectMenuItem.Enabled = label.server.IsConnected();
    }

    /// <summary>
    /// Focus on the label and focus on the client, through Client.OnGotFocus, both end in Activate.
    /// </summary>
    protected override void OnGotFocus( EventArgs e ) {
        Activate();
    }
    
    protected override void OnLostFocus( EventArgs e ) {
        Deactivate();
    }

    public void Activate() {
        // Layout is suspended while both colours change, so they are applied together.
        SuspendLayout();
        ForeColor = SystemColors.ActiveCaptionText;
        BackColor = SystemColors.ActiveCaption;

        // Keep the activated serverLabel in view in the MainForm.ClientPanel.
        (this.Parent as ClientPanel).ScrollControlIntoView(this);
        ResumeLayout();
    }

    public void Deactivate() {
        SuspendLayout();
        ForeColor = SystemColors.InactiveCaptionText;
        BackColor = SystemColors.InactiveCaption;
        ResumeLayout();
    }

    /// <summary>
    /// A click selects the server's node in the tree and then connects; Connect returns at once if
    /// the server is already connected.
    /// </summary>
    private void ServerLabel_Click( object sender, EventArgs e ) {
        MainForm.TheForm.ServerTree.SelectedNode = server;
        server.Connect();
    }
}
#endregion

} // RDCMan
