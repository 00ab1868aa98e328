using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RDCMan;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Sessions to a TCP listener on 127.0.0.1: connecting and disconnecting, thumbnails, the
    /// Connected and Reconnect groups and full screen.
    /// </summary>
    public class SessionTests : IDisposable
    {
        /// <summary>
        /// Accepts connections on one port; Drop closes them and stops listening until Start.
        /// </summary>
        class Listener
        {
            /// <summary>
            /// Fixed for the life of the object: Start listens on the same port again, so the
            /// servers in the tree keep reaching it.
            /// </summary>
            public readonly int Port;
            /// <summary>
            /// Replaced by Start; each accept thread holds on to the listener it began with.
            /// </summary>
            TcpListener listener;
            /// <summary>
            /// Accepted sockets are kept only to be closed by Drop; the lock guards the list
            /// between the accept thread and Drop.
            /// </summary>
            readonly List<Socket> sockets = new List<Socket>();

            public Listener()
            {
                listener = UI.Listen();
                Port = UI.Port(listener);
                Accept();
            }

            void Accept()
            {
                // Copied so this thread keeps using the listener current at its start. Once that
                // listener is stopped, AcceptSocket throws SocketException and the thread ends; a
                // later Start runs a new thread on the new listener.
                TcpListener current = listener;
                // A background thread, so a blocked accept never keeps the test process running.
                new Thread(() =>
                {
                    try { while (true) { Socket socket = current.AcceptSocket(); lock (sockets) sockets.Add(socket); } }
                    catch (SocketException) { }
                }) { IsBackground = true }.Start();
            }

            public void Drop()
            {
                listener.Stop();
                // Closing the accepted sockets ends the sessions from the far side, so connected
                // servers see the connection drop; stopping first keeps new ones from arriving.
                lock (sockets) { sockets.ForEach(s => s.Close()); sockets.Clear(); }
            }

            public void Start()
            {
                listener = new TcpListener(IPAddress.Loopback, Port);
                // ReuseAddress lets the same port be bound again right after Drop.
                listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                listener.Start();
                Accept();
            }
        }

        /// <summary>
        /// Created with the test instance, so it is listening before any test body runs.
        /// </summary>
        readonly Listener server = new Listener();

        public void Dispose()
        {
            server.Drop();
        }

        MainForm Open()
        {
            return UI.Open("<group><properties><name>Lab</name><logonSettings inherit=\"None\"><port>" + server.Port + "</port></logonSettings></properties>" +
                "<server><name>127.0.0.1</name><displayName>Alpha</displayName><thumbnailScale>2</thumbnailScale></server>" +
                "<server><name>127.0.0.1</name><displayName>Beta</displayName></server>" +
                "<server><name>127.0.0.1</name><displayName>Gamma</displayName></server></group>" +
                "<group><properties><name>Closed</name></properties><server><name>127.0.0.1</name><displayName>Nobody</displayName>" +
                "<logonSettings inherit=\"None\"><port>1</port></logonSettings></server></group>");
        }

        static bool Connected(Server server)
        {
            // UI.Pump returns whether the condition came true before it gave up.
            return UI.Pump(() => server.ImageIndex == (int)ImageConstants.Connected);
        }

        static bool Disconnected(Server server)
        {
            // Needs both the disconnected icon and IsConnected false.
            return UI.Pump(() => server.ImageIndex == (int)ImageConstants.Disconnected && !server.IsConnected());
        }

        static void LabelMenu(Server server, string text)
        {
            ContextMenu menu = server.GetLabel().ContextMenu;
            // The menu is never popped up: setting its private source-control field to the label
            // and calling OnPopup by reflection lets it set up its items as if opened over that
            // label. Item texts are compared with & removed, and the assertion names the item when
            // it is disabled.
            typeof(ContextMenu).GetField("src_control", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(menu, server.GetLabel());
            typeof(ContextMenu).GetMethod("OnPopup", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(menu, new object[] { EventArgs.Empty });
            MenuItem item = menu.MenuItems.Cast<MenuItem>().First(i => i.Text.Replace("&", "") == text);
            Assert.True(item.Enabled, text);
            item.PerformClick();
        }

        static ServerRef[] Entries(Group group, Server server)
        {
            // The Connected and Reconnect groups hold ServerRef nodes pointing at servers; the
            // cast expects every child of the group to be one.
            return group.Nodes.Cast<ServerRef>().Where(r => r.Server == server).ToArray();
        }

        [Fact]
        public void ServerConnectsAndDisconnects()
        {
            UI.Run(() =>
            {
                MainForm main = Open();
                Server alpha = UI.Node<Server>("Lab\\Alpha");
                main.ServerTree.SelectedNode = alpha;
                UI.Menu("Session", "Connect");
                // The connecting icon may pass too quickly to catch, so either icon counts.
                Assert.True(UI.Pump(() => alpha.ImageIndex == (int)ImageConstants.Connecting || alpha.ImageIndex == (int)ImageConstants.Connected));
                Assert.True(Connected(alpha));
                Assert.Single(Entries(Group.ConnectedGroup, alpha));
                // Connect is disabled for a server already connected.
                Assert.False(UI.Item("Session", "Connect").Enabled);
                UI.Menu("Session", "Disconnect");
                Assert.True(Disconnected(alpha));
                // Disconnecting removes the server's entry from the Connected group.
                Assert.Empty(Group.ConnectedGroup.Nodes);

                Server beta = UI.Node<Server>("Lab\\Beta");
                main.ServerTree.SelectedNode = UI.Node<Group>("Lab");
                // Clicking a thumbnail label selects its server and connects it.
                beta.GetLabel().PerformClick();
                Assert.Same(beta, main.ServerTree.SelectedNode);
                Assert.True(Connected(beta));
                LabelMenu(beta, "Disconnect server");
                Assert.True(Disconnected(beta));
                LabelMenu(beta, "Connect server");
                Assert.True(Connected(beta));

                Server nobody = UI.Node<Server>("Closed\\Nobody");
                nobody.Connect();
                // The attempt on port 1 ends without a session, and the icon returns to
                // disconnected.
                Assert.True(UI.Pump(() => !nobody.IsConnected()));
                Assert.Equal((int)ImageConstants.Disconnected, nobody.ImageIndex);
            });
        }

        [Fact]
        public void GroupConnectsAfterOneQuestion()
        {
            UI.Run(() =>
            {
                MainForm main = Open();
                main.ServerTree.SelectedNode = UI.Node<Group>("Lab");
                // One question covers the whole group, not one per server.
                Func<string> question = UI.AnswerMessage("Yes");
                UI.Menu("Session", "Connect");
                Assert.Equal("Connect Lab group?", question());
                Server[] servers = UI.Node<Group>("Lab").Nodes.Cast<Server>().ToArray();
                Assert.All(servers, s => Assert.True(Connected(s)));
                question = UI.AnswerMessage("Yes");
                UI.Menu("Session", "Disconnect");
                Assert.Equal("Disconnect Lab group?", question());
                Assert.All(servers, s => Assert.True(Disconnected(s)));
            });
        }

        [Fact]
        public void GroupShowsItsServersAsAGridOfThumbnails()
        {
            UI.Run(() =>
            {
                MainForm main = Open();
                main.SetClientSize(520, 600);
                Group lab = UI.Node<Group>("Lab");
                Server alpha = UI.Node<Server>("Lab\\Alpha"), beta = UI.Node<Server>("Lab\\Beta"), gamma = UI.Node<Server>("Lab\\Gamma");
                main.ServerTree.SelectedNode = lab;
                int labelHeight = alpha.GetLabel().Height;
                Assert.Equal(1, alpha.GetDepth());
                // Three columns of 160 x 120 with 8 px spaces: the scale-2 server takes two of them
                // and two rows, the others stack in the third column.
                Assert.Equal(new Rectangle(8, 8 + labelHeight, 328, 248 + labelHeight), alpha.client.Bounds);
                // Beta starts at x 344 = 8 + 328 + 8, to the right of Alpha's two columns.
                Assert.Equal(new Point(344, 8), beta.GetLabel().Location);
                // Gamma is one cell lower: 8 + label height + 120 + 8.
                Assert.Equal(new Point(344, 16 + 120 + labelHeight), gamma.GetLabel().Location);
                Assert.True(gamma.client.Visible && gamma.GetLabel().Visible);

                beta.Connect();
                Assert.True(Connected(beta));
                UI.Answer(form =>
                {
                    GroupDialog dlg = (GroupDialog)form;
                    // Clearing display inheritance lets the group's own thumbnail switches apply:
                    // disconnected thumbnails hidden and live updates off.
                    dlg.InheritDisplayCheckBox.Checked = false;
                    dlg.ShowDisconnectedThumbnailsCheckBox.Checked = false;
                    dlg.LiveThumbnailUpdatesCheckBox.Checked = false;
                    UI.Click(dlg, "OK");
                });
                UI.Menu("Edit", "Properties...");
                // Alpha is disconnected, so its thumbnail is hidden, and Beta moves up to the
                // first cell at 8, 8.
                Assert.False(alpha.GetLabel().Visible || alpha.client.Visible);
                Assert.Equal(new Point(8, 8), beta.GetLabel().Location);
                // With live updates off, the connected Beta is drawn as a thumbnail box reading
                // Connected, laid over the client's bounds while the client itself is hidden.
                Label box = main.clientPanel.Controls.OfType<ServerThumbnailBox>().Single(b => b.Visible);
                Assert.Equal("Connected", box.Text);
                Assert.Equal(beta.client.Bounds, box.Bounds);
                Assert.False(beta.client.Visible);

                // Expand selects Beta and gives its client the whole panel, hiding the label.
                LabelMenu(beta, "Expand");
                Assert.Same(beta, main.ServerTree.SelectedNode);
                Assert.Equal(new Rectangle(Point.Empty, main.clientPanel.Size), beta.client.Bounds);
                Assert.True(beta.client.Visible);
                Assert.False(beta.GetLabel().Visible);
            });
        }

        [Fact]
        public void ConnectedGroupListsTheConnectedServers()
        {
            UI.Run(() =>
            {
                MainForm main = Open();
                Server alpha = UI.Node<Server>("Lab\\Alpha");
                alpha.Connect();
                Assert.True(Connected(alpha));
                main.ServerTree.SelectedNode = Group.ConnectedGroup;
                // Selecting the Connected group shows its servers as thumbnails.
                Assert.True(alpha.GetLabel().Visible && alpha.GetIsThumbnail());

                main.ServerTree.SelectedNode = Entries(Group.ConnectedGroup, alpha)[0];
                // A server still connected cannot leave the Connected group; the refusal comes as
                // a message.
                Func<string> message = UI.AnswerMessage("OK");
                UI.Menu("Edit", "Remove server");
                Assert.Equal("Disconnect the server to remove it from the Connected group", message());
                Assert.Single(Entries(Group.ConnectedGroup, alpha));

                UI.Menu("Session", "Disconnect");
                Assert.True(Disconnected(alpha));
                Assert.Empty(Group.ConnectedGroup.Nodes);

                // The View menu item takes the group out of the tree and unchecks itself; a second
                // click puts it back.
                UI.Menu("View", "Connected group");
                Assert.Null(Group.ConnectedGroup.TreeView);
                Assert.False(UI.Item("View", "Connected group").Checked);
                UI.Menu("View", "Connected group");
                Assert.Same(main.ServerTree, Group.ConnectedGroup.TreeView);
            });
        }

        [Fact]
        public void ReconnectGroupConnectsDroppedSessionsAgain()
        {
            UI.Run(() =>
            {
                MainForm main = Open();
                Server alpha = UI.Node<Server>("Lab\\Alpha");
                alpha.Connect();
                Assert.True(Connected(alpha));
                // Dropping the server and then its Connected entry on the Reconnect group leaves a
                // single entry, as both drops name the same server.
                main.ServerTree.DropOn(alpha, Group.ReconnectGroup);
                main.ServerTree.DropOn(Entries(Group.ConnectedGroup, alpha)[0], Group.ReconnectGroup);
                ServerRef entry = Entries(Group.ReconnectGroup, alpha).Single();

                // Closing the listener's sockets drops Alpha's session.
                server.Drop();
                Assert.True(UI.Pump(() => !alpha.IsConnected()));
                // Pumps for the full timeout, as the condition never holds; Alpha is then still
                // trying, its icon on connecting.
                UI.Pump(() => false, 3500);
                Assert.Equal((int)ImageConstants.Connecting, alpha.ImageIndex);
                // Listening again on the same port lets the retry get through within the longer
                // wait.
                server.Start();
                Assert.True(UI.Pump(() => alpha.ImageIndex == (int)ImageConstants.Connected, 10000));
                Assert.Single(Entries(Group.ConnectedGroup, alpha));

                main.ServerTree.SelectedNode = entry;
                // Remove on a Reconnect entry takes it out with no question.
                UI.Menu("Edit", "Remove server");
                Assert.Empty(Group.ReconnectGroup.Nodes);
                // After this drop the test expects IsConnected still true with the connecting
                // icon, and only Disconnect ends the session.
                server.Drop();
                UI.Pump(() => false, 500);
                Assert.True(alpha.IsConnected());
                Assert.Equal((int)ImageConstants.Connecting, alpha.ImageIndex);
                alpha.Disconnect();
                Assert.True(Disconnected(alpha));

                // The View menu item takes the Reconnect group out of the tree; a second click
                // puts it back.
                UI.Menu("View", "Reconnect group");
                Assert.Null(Group.ReconnectGroup.TreeView);
                UI.Menu("View", "Reconnect group");
                Assert.Same(main.ServerTree, Group.ReconnectGroup.TreeView);
            });
        }

        [Fact]
        public void FullScreenFillsTheScreenUntilLeft()
        {
            UI.Run(() =>
            {
                MainForm main = Open();
                Rectangle bounds = main.Bounds;
                Server alpha = UI.Node<Server>("Lab\\Alpha");
                main.ServerTree.SelectedNode = alpha;
                alpha.Connect();
                Assert.True(Connected(alpha));
                UI.Menu("Session", "Full screen");
                // Full screen resizes the form to the bounds of its screen and hides the tree, and
                // the client fills the panel.
                Assert.True(UI.Pump(() => main.Bounds == Screen.FromControl(main).Bounds));
                Assert.False(main.ServerTree.Visible);
                Assert.True(UI.Item("Session", "Full screen").Checked);
                Assert.Equal(main.clientPanel.Size, alpha.client.Size);

                // Choosing the item again restores the earlier bounds and shows the tree.
                UI.Menu("Session", "Full screen");
                Assert.True(UI.Pump(() => main.Bounds == bounds));
                Assert.True(main.ServerTree.Visible);

                UI.Menu("Session", "Full screen");
                Assert.True(UI.Pump(() => main.Bounds != bounds));
                // Disconnecting while in full screen also restores the form and takes the client
                // out of full screen.
                UI.Menu("Session", "Disconnect");
                Assert.True(UI.Pump(() => main.Bounds == bounds && !alpha.client.FullScreen));
            });
        }
    }
}
