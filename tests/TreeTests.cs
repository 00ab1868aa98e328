/*
 * Exercises the server tree through the real main window, each test running its body through
 * UI.Run on the window thread and loading groups from the shared Tree markup. The markup gives two
 * groups, Lab and Web, their own logon user names so that a server's inherited user name shows
 * which group it sits in, and gives Lab two servers whose display names sort opposite to their
 * host names. The tests then drag nodes, switch the sort mode, pick client sizes and titles from
 * the View menu and read the tray menu, checking the tree, the selection and the menu check marks
 * after each step.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using RDCMan;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Drag and drop in the tree, the sort order, the client size, the title and the tray menu.
    /// </summary>
    public class TreeTests
    {
        const string Tree =
            "<group><properties><name>Lab</name><logonSettings inherit=\"None\"><userName>lab</userName></logonSettings></properties>" +
            "<server><name>b</name><displayName>Beta</displayName></server><server><name>a</name><displayName>Alpha</displayName></server></group>" +
            "<group><properties><name>Other</name></properties><group><properties><name>Sub</name></properties></group></group>" +
            "<group><properties><name>Web</name><logonSettings inherit=\"None\"><userName>web</userName></logonSettings></properties></group>";

        /// <summary>
        /// Collects the direct children's display texts in their current tree order, so that order
        /// assertions compare plain string arrays.
        /// </summary>
        static string[] Texts(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
        }

        [Fact]
        public void DropsMoveNodesWhereTheyAreAllowed()
        {
            // Refused drops come first: a server onto Other, whose child is the group Sub; a group
            // onto its own child; anything onto the built-in Connected group; and neither built-in
            // group can be dragged at all.
            UI.Run(() =>
            {
                ServerTree tree = UI.Open(Tree).ServerTree;
                Server alpha = UI.Node<Server>("Lab\\Alpha"), beta = UI.Node<Server>("Lab\\Beta");
                Group other = UI.Node<Group>("Other"), web = UI.Node<Group>("Web");
                Assert.False(tree.CanDropOn(alpha, other));
                Assert.False(tree.CanDropOn(other, UI.Node<Group>("Other\\Sub")));
                Assert.False(tree.CanDropOn(other, Group.ConnectedGroup));
                Assert.False(Group.ConnectedGroup.CanDrag() || Group.ReconnectGroup.CanDrag());

                // Before the move Alpha inherits Lab's user name; after dropping onto Web the same
                // call yields Web's, which proves the parent really changed and inheritance
                // follows it.
                alpha.InheritSettings();
                Assert.Equal("lab", alpha.userName);
                tree.DropOn(alpha, web);
                Assert.Same(web, alpha.Parent);
                Assert.Same(alpha, tree.SelectedNode);
                alpha.InheritSettings();
                Assert.Equal("web", alpha.userName);

                // Dropping a server onto another server places it in that server's group, so Beta
                // lands in Web beside Alpha.
                tree.DropOn(beta, alpha);
                Assert.Same(web, beta.Parent);
                // Moving Web carries its servers along, and Other's children come out sorted by
                // name as Sub, Web.
                tree.DropOn(web, other);
                Assert.Same(beta, UI.Node<Server>("Other\\Web\\Beta"));
                Assert.Equal(new[] { "Sub", "Web" }, Texts(other.Nodes));
            });
        }

        [Fact]
        public void SortOrdersByNameOrByStatusThenName()
        {
            System.Net.Sockets.TcpListener listener = UI.Listen();
            UI.Run(() =>
            {
                MainForm main = UI.Open(Tree.Replace("<userName>lab</userName>", "<port>" + UI.Port(listener) + "</port>")
                    .Replace("<name>b</name>", "<name>127.0.0.1</name>"));
                Group lab = UI.Node<Group>("Lab");
                Assert.Equal(new[] { "Alpha", "Beta" }, Texts(lab.Nodes));
                // The built-in Connected and Reconnect groups sort by name among the file's
                // groups.
                Assert.Equal(new[] { "Connected", "Lab", "Other", "Reconnect", "Web" }, Texts(main.ServerTree.Nodes));
                Assert.True(UI.Item("View", "Sort", "By name").Checked);

                UI.Menu("View", "Sort", "By status then name");
                Assert.True(UI.Item("View", "Sort", "By status then name").Checked);
                Assert.False(UI.Item("View", "Sort", "By name").Checked);
                Server beta = UI.Node<Server>("Lab\\Beta");
                beta.Connect();
                // The connection completes asynchronously, so messages are pumped until Beta's
                // icon shows it connected; only then does status ordering move it ahead of Alpha.
                Assert.True(UI.Pump(() => beta.ImageIndex == (int)ImageConstants.Connected));
                Assert.Equal(new[] { "Beta", "Alpha" }, Texts(lab.Nodes));
                main.ServerTree.SelectedNode = lab;
                // Lab is selected before the server is added; the new Aaa, not connected, then
                // sorts after connected Beta but ahead of Alpha by name.
                GroupTests.AddServers("aa", "Aaa", 0, 0);
                Assert.Equal(new[] { "Beta", "Aaa", "Alpha" }, Texts(lab.Nodes));

                UI.Menu("View", "Sort", "By name");
                // Switching back to name order puts Aaa, Alpha, Beta alphabetically regardless of
                // status.
                Assert.Equal(new[] { "Aaa", "Alpha", "Beta" }, Texts(lab.Nodes));
                // The shown thumbnails, one row, follow the new order.
                Assert.Equal(Texts(lab.Nodes), lab.Nodes.Cast<Server>().OrderBy(s => s.GetLabel().Left).Select(s => s.Text));
            });
            listener.Stop();
        }

        [Fact]
        public void ClientSizeMenuSizesTheClientPanel()
        {
            // Picking a preset size sets the client panel to exactly that size and moves the check
            // mark to the preset.
            UI.Run(() =>
            {
                MainForm main = UI.NewForm();
                UI.Menu("View", "Client size", "800 x 600");
                Assert.Equal(new System.Drawing.Size(800, 600), main.clientPanel.Size);
                Assert.True(UI.Item("View", "Client size", "800 x 600").Checked);
                Assert.False(UI.Item("View", "Client size", "Custom...").Checked);

                // The answer has to be queued before the menu click, because the custom dialog is
                // modal and the click does not return until it closes.
                UI.Answer(form =>
                {
                    CustomSizeDialog dlg = (CustomSizeDialog)form;
                    Assert.Equal("800", dlg.widthTextBox.Text);
                    // ProcessCmdKey is looked up on TextBox but invoked on the dialog's box, so
                    // reflection dispatches to its override; true means the key was swallowed, so
                    // letters and Shift+5 are refused while the plain digit 5 passes.
                    MethodInfo key = typeof(TextBox).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance);
                    Message message = new Message();
                    Assert.True((bool)key.Invoke(dlg.widthTextBox, new object[] { message, Keys.A }));
                    Assert.True((bool)key.Invoke(dlg.widthTextBox, new object[] { message, Keys.D5 | Keys.Shift }));
                    Assert.False((bool)key.Invoke(dlg.widthTextBox, new object[] { message, Keys.D5 }));
                    dlg.widthTextBox.Text = "900";
                    dlg.heightTextBox.Text = "500";
                    UI.Click(dlg, "OK");
                });
                UI.Menu("View", "Client size", "Custom...");
                // The typed 900 by 500 becomes the panel size, and the check moves from the preset
                // to Custom.
                Assert.Equal(new System.Drawing.Size(900, 500), main.clientPanel.Size);
                Assert.True(UI.Item("View", "Client size", "Custom...").Checked);
                Assert.False(UI.Item("View", "Client size", "800 x 600").Checked);
            });
        }

        [Fact]
        public void CustomTitleTextSetsAndClearsTheTitle()
        {
            UI.Run(() =>
            {
                MainForm main = UI.NewForm();
                // The starting title is kept so the test can show that an empty custom title
                // restores it.
                string title = main.Text;
                UI.Answer(form =>
                {
                    ((CustomTitleTextDialog)form).textBox.Text = "Lab view";
                    UI.Click(form, "OK");
                });
                UI.Menu("View", "Custom title text...");
                Assert.Equal("Lab view", main.Text);
                UI.Answer(form =>
                {
                    ((CustomTitleTextDialog)form).textBox.Text = "";
                    UI.Click(form, "OK");
                });
                UI.Menu("View", "Custom title text...");
                Assert.Equal(title, main.Text);
            });
        }

        [Fact]
        public void TrayMenuListsAndSelectsTheTreesNodes()
        {
            UI.Run(() =>
            {
                MainForm main = UI.Open(Tree);
                // The tray icon is a private field of MainForm, and raising OnPopup by reflection
                // fills its menu as opening it would.
                NotifyIcon icon = (NotifyIcon)typeof(MainForm).GetField("notifyIcon", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
                typeof(ContextMenu).GetMethod("OnPopup", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(icon.ContextMenu, new object[] { EventArgs.Empty });
                // The menu lists every node depth first, each group followed by its servers and
                // subgroups, in the tree's sorted order.
                Assert.Equal(new[] { "Connected", "Lab", "Alpha", "Beta", "Other", "Sub", "Reconnect", "Web" },
                    icon.ContextMenu.MenuItems.Cast<MenuItem>().Select(i => i.Text));
                // Clicking a server's tray item selects that server's node in the tree.
                icon.ContextMenu.MenuItems.Cast<MenuItem>().First(i => i.Text == "Beta").PerformClick();
                Assert.Same(UI.Node<Server>("Lab\\Beta"), main.ServerTree.SelectedNode);
            });
        }
    }
}
