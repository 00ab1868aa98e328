/*
 * Checks reading and writing of group files, the add and properties dialogs for groups and
 * servers, removal, and how inherited settings reach a connection, all through the running main
 * form. UI.Open loads an XML fragment of groups, and UI.Node finds a node by its backslash path of
 * display texts. A dialog's handler is registered with UI.Answer, or with UI.AnswerMessage for a
 * message box, before the menu item or call that opens it. That call returns only once the handler
 * has closed the dialog, so assertions follow straight after it. AnswerMessage returns a function
 * that later yields the message text.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using RDCMan;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Opening and saving .rdg files, adding, editing and removing groups and servers, inherited
    /// settings and the stored password.
    /// </summary>
    public class GroupTests
    {
        /// <summary>
        /// Shared fixture: Lab keeps its own logon, remote desktop and local-resource settings
        /// (user ops, domain LAB, port 3391, console, 800 x 600) and holds Alpha with thumbnail
        /// scale 2 and Beta, while Other holds an empty Sub. Other and Sub carry no settings of
        /// their own, so they inherit. The text 3391 appears only once, which lets a test swap in a
        /// listener's port with a plain string replace.
        /// </summary>
        const string Lab =
            "<group><properties><name>Lab</name>" +
            "<logonSettings inherit=\"None\"><userName>ops</userName><domain>LAB</domain><port>3391</port><connectToConsole>True</connectToConsole></logonSettings>" +
            "<remoteDesktop inherit=\"None\"><sameSizeAsClientArea>False</sameSizeAsClientArea><size>800 x 600</size></remoteDesktop>" +
            "<localResources inherit=\"None\"><audioRedirection>2</audioRedirection><keyboardHook>1</keyboardHook><redirectDrives>True</redirectDrives>" +
            "<redirectPorts>False</redirectPorts><redirectPrinters>True</redirectPrinters><redirectSmartCards>False</redirectSmartCards></localResources>" +
            "</properties>" +
            "<server><name>alpha.lab</name><displayName>Alpha</displayName><thumbnailScale>2</thumbnailScale></server>" +
            "<server><name>beta.lab</name><displayName>Beta</displayName></server></group>" +
            "<group><properties><name>Other</name></properties>" +
            "<group><properties><name>Sub</name></properties></group></group>";

        [Fact]
        public void OpenReadsEveryAcceptedSpelling()
        {
            UI.Run(() =>
            {
                // Mixes the current element names with other spellings the reader accepts:
                // lowercase displayname and username, inheritLogon with a lowercase false, flat
                // logon elements directly under server, and expanded, inheritDisplay and thumbnail
                // flags under properties.
                UI.Open("<group><properties><name>Lab</name></properties><server><name>l</name></server></group>" +
                    "<group><properties><name>Old</name><expanded>False</expanded><inheritDisplay>False</inheritDisplay>" +
                    "<showLiveThumbnails>False</showLiveThumbnails><showDisconnectedThumbnails>False</showDisconnectedThumbnails></properties>" +
                    "<server><name>old.lab</name><displayname>Old server</displayname><thumbnailScale>3</thumbnailScale>" +
                    "<inheritLogon>false</inheritLogon><username>admin</username><domain>D</domain><port>4000</port><connectToConsole>true</connectToConsole>" +
                    "<remoteDesktop inherit=\"FromGroup\"><groupName>Old</groupName></remoteDesktop></server></group>" +
                    "<group><properties><name>Other</name><expanded>False</expanded></properties>" +
                    "<group><properties><name>Sub</name></properties><server><name>s</name></server></group></group>");
                // One row each: Connected, Lab, Lab's server, Old, Other, Reconnect.
                TreeView tree = MainForm.TheForm.ServerTree;
                // Each top-level node's row is its vertical offset from the first node divided by
                // the item height. Lab is expanded, so its server takes row 2 and Old lands on 3.
                // Old and Other are both read collapsed, so their children take no rows, and Other
                // and Reconnect follow on 4 and 5.
                Assert.Equal(new[] { 0, 1, 3, 4, 5 }, tree.Nodes.Cast<TreeNode>().Select(n => (n.Bounds.Y - tree.Nodes[0].Bounds.Y) / tree.ItemHeight));
                Group group = UI.Node<Group>("Old");
                // The server is found by the display name read from lowercase displayname, while
                // its host name stays in serverName.
                Server server = UI.Node<Server>("Old\\Old server");
                Assert.False(group.liveThumbnailUpdates);
                Assert.False(group.showDisconnectedThumbnails);
                Assert.False(group.IsExpanded);
                Assert.Equal("old.lab", server.serverName);
                Assert.Equal(3, server.GetThumbnailScale());
                // inheritLogon false is read as InheritType.None, and the flat username, domain,
                // port and console elements become the server's own logon values.
                Assert.Equal(InheritType.None, server.InheritLogonSettings.Kind);
                Assert.Equal(new object[] { "admin", "D", 4000, true }, new object[] { server.userName, server.domain, server.port, server.connectToConsole });
                // The remote desktop element names its source group by groupName, which is kept
                // with the inheritance kind.
                Assert.Equal(InheritType.FromGroup, server.InheritRemoteDesktop.Kind);
                Assert.Equal("Old", server.InheritRemoteDesktop.GroupName);
            });
        }

        [Fact]
        public void OpenStopsAtAnElementTheReadersRefuse()
        {
            UI.Run(() =>
            {
                MainForm form = UI.NewForm();
                // A full file has a groups root element, unlike the fragments given to UI.Open.
                // The first server has empty name and display name elements; the second carries
                // bogus, an element the reader refuses.
                string file = UI.TempFile(), text = "<groups><group><properties><name>Bad</name></properties><server><name /><displayName /></server><server><name>x</name><bogus>1</bogus></server></group></groups>";
                File.WriteAllText(file, text);
                // Registered before OpenFile because the error is shown while the file is being
                // read.
                Func<string> message = UI.AnswerMessage("OK");
                form.OpenFile(file);
                Assert.Equal("Unexpected Xml node 'bogus'", message());
                // What was read before the refusal stays in the tree: Bad is there with a single
                // node.
                Assert.Single(UI.Node<Group>("Bad").Nodes);

                // Save asks for a name, and the part that was read doesn't replace the file.
                bool asked = false;
                // After a refused element, Save has to ask for a file name rather than write to
                // the opened path; the handler records that the dialog came up and cancels it.
                UI.Answer(dlg =>
                {
                    // Mono's dialog lists the folder on a thread of its own, which fails the run
                    // when the dialog closes first.
                    ListView files = UI.Find<ListView>(dlg, list => list.GetType().Name == "MWFFileView");
                    // The file view and its folder-listing worker are reached through private
                    // fields of the dialog's list view by reflection.
                    object folders = files.GetType().GetField("vfs", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(files);
                    FieldInfo worker = folders.GetType().GetField("worker", BindingFlags.NonPublic | BindingFlags.Instance);
                    // The condition stays false while the worker field is still null, so the pump
                    // waits until a thread has been set and has finished.
                    UI.Pump(() => worker.GetValue(folders) is Thread thread && !thread.IsAlive);
                    asked = true;
                    UI.Click(dlg, "Cancel");
                });
                UI.Menu("File", "Save");
                Assert.True(asked);
                // Compared with the exact text written above, so the cancelled save must leave the
                // file byte for byte as it was.
                Assert.Equal(text, File.ReadAllText(file));
            });
        }

        [Fact]
        public void SaveWritesTheTreeThatOpensAgainTheSame()
        {
            UI.Run(() =>
            {
                // Adds a Refs group that inherits logon from Lab by name, remote desktop from its
                // parent and local resources from Other, with one server whose logon and remote
                // desktop settings are its own, password included.
                MainForm form = UI.Open(Lab + "<group><properties><name>Refs</name>" +
                    "<logonSettings inherit=\"FromGroup\"><groupName>Lab</groupName></logonSettings>" +
                    "<remoteDesktop inherit=\"FromParent\" /><localResources inherit=\"FromGroup\"><groupName>Other</groupName></localResources></properties>" +
                    "<server><name>c.lab</name><displayName>C</displayName><logonSettings inherit=\"None\"><userName>u</userName>" +
                    "<password>cGFzcw==</password><domain>d</domain><port>1</port><connectToConsole>False</connectToConsole></logonSettings>" +
                    "<remoteDesktop inherit=\"None\"><sameSizeAsClientArea>True</sameSizeAsClientArea></remoteDesktop></server></group>");
                string first = UI.TempFile(), second = UI.TempFile();
                form.SaveFile(first);
                // The saved file wraps the groups in a groups root; the split keeps the text after
                // the opening tag and the replace drops the closing one, leaving a fragment that
                // UI.Open accepts. Saving that reopened tree must give the same text as the first
                // save.
                UI.Open(File.ReadAllText(first).Split(new[] { "<groups>" }, 0)[1].Replace("</groups>", ""));
                form.SaveFile(second);
                Assert.Equal(File.ReadAllText(first), File.ReadAllText(second));
                // The built-in Connected and Reconnect groups are never written to the file.
                Assert.DoesNotContain("Connected", File.ReadAllText(first));
                Assert.DoesNotContain("Reconnect", File.ReadAllText(first));
                // These nodes come from the reopened tree, so they show the settings came through
                // the round trip.
                Server alpha = UI.Node<Server>("Lab\\Alpha");
                Assert.Equal(2, alpha.GetThumbnailScale());
                Assert.Equal(InheritType.FromGroup, UI.Node<Group>("Refs").InheritLocalResources.Kind);
                Assert.True(UI.Node<Server>("Refs\\C").RemoteDesktopSizeSameAsClientAreaSize);
            });
        }

        [Fact]
        public void AddGroupKeepsItsDialogsValues()
        {
            UI.Run(() =>
            {
                UI.Open(Lab);
                UI.Answer(form =>
                {
                    GroupDialog dlg = (GroupDialog)form;
                    dlg.GroupNameTextBox.Text = "Web";
                    // The group combo box picks the parent, so the new group is created under
                    // Other.
                    dlg.groupComboBox.Text = "Other";
                    dlg.InheritDisplayCheckBox.Checked = false;
                    dlg.LiveThumbnailUpdatesCheckBox.Checked = false;
                    dlg.ShowDisconnectedThumbnailsCheckBox.Checked = false;
                    // Clearing the logon inherit box makes the group keep the user name typed next
                    // instead of taking one from Other.
                    dlg.InheritLogonSettings.FromParentCheck.Checked = false;
                    dlg.userNameTextBox.Text = "web";
                    UI.Click(dlg, "Add");
                });
                UI.Menu("Edit", "Add group...");
                Group web = UI.Node<Group>("Other\\Web");
                Assert.False(web.liveThumbnailUpdates);
                Assert.False(web.showDisconnectedThumbnails);
                // Remote desktop settings were left to inheritance, and the group reports the
                // same-size-as-client-area setting.
                Assert.True(web.RemoteDesktopSizeSameAsClientAreaSize);
                Assert.Equal("web", web.userName);
                // The added group becomes the selected node.
                Assert.Same(web, MainForm.TheForm.ServerTree.SelectedNode);
            });
        }

        [Fact]
        public void AddGroupRefusesEmptyNamesAndSeparators()
        {
            UI.Run(() =>
            {
                UI.Open(Lab);
                string[] messages = new string[2];
                // The dialog stays open after each refused Add, so one handler tries both names,
                // reading each message box in turn, and finally cancels.
                UI.Answer(form =>
                {
                    GroupDialog dlg = (GroupDialog)form;
                    Func<string> message = UI.AnswerMessage("OK");
                    // First attempt, with the name box still empty.
                    UI.Click(dlg, "Add");
                    messages[0] = message();
                    dlg.GroupNameTextBox.Text = "a\\b";
                    message = UI.AnswerMessage("OK");
                    UI.Click(dlg, "Add");
                    messages[1] = message();
                    UI.Click(dlg, "Cancel");
                });
                UI.Menu("Edit", "Add group...");
                Assert.Equal("Please enter a group name", messages[0]);
                Assert.Equal("Group name may not contain path seperator \"\\\"", messages[1]);
                // Five groups: Connected, Lab, Other, Sub and Reconnect, the same as before, so
                // neither refused name was added.
                Assert.Equal(5, UI.Nodes(MainForm.TheForm.ServerTree.Nodes).OfType<Group>().Count());
            });
        }

        [Fact]
        public void AddServerRangeNamesAndPadsEachServer()
        {
            UI.Run(() =>
            {
                MainForm main = UI.Open(Lab);
                main.ServerTree.SelectedNode = UI.Node<Group>("Lab");
                // The # run in the server name is replaced by the range number padded to the run's
                // length, and the display name takes the same width: 1 to 3 gives web01.lab to
                // web03.lab shown as Web 01 to Web 03. With a single #, 9 and 10 give db9 and db10
                // unpadded.
                AddServers("web##.lab", "Web #", 1, 3);
                AddServers("db#", "Db #", 9, 10);
                Group lab = UI.Node<Group>("Lab");
                // Children are ordered by their text, not by number, so Db 10 sorts before Db 9.
                Assert.Equal(new[] { "Alpha", "Beta", "Db 10", "Db 9", "Web 01", "Web 02", "Web 03" }, lab.Nodes.Cast<TreeNode>().Select(n => n.Text));
                Assert.Equal("web02.lab", UI.Node<Server>("Lab\\Web 02").serverName);
                // Lab is the selected group, so each new server gets a visible thumbnail label at
                // once.
                Assert.True(UI.Node<Server>("Lab\\Web 02").GetLabel().Visible);
                Assert.Equal("db10", UI.Node<Server>("Lab\\Db 10").serverName);
            });
        }

        /// <summary>
        /// Adds a range of servers through the server dialog. The servers go into the group the
        /// dialog starts with, so callers select that group first; low must not exceed high, which
        /// AddServerDialogRefusesBadNames shows is refused.
        /// </summary>
        internal static void AddServers(string serverName, string displayName, int low, int high)
        {
            UI.Answer(form =>
            {
                ServerDialog dlg = (ServerDialog)form;
                dlg.serverNameTextBox.Text = serverName;
                dlg.displayNameTextBox.Text = displayName;
                dlg.rangeLowUpDown.Value = low;
                dlg.rangeHighUpDown.Value = high;
                UI.Click(dlg, "Add");
            });
            UI.Menu("Edit", "Add server...");
        }

        [Fact]
        public void AddServerDialogRefusesBadNames()
        {
            UI.Run(() =>
            {
                MainForm main = UI.Open(Lab);
                main.ServerTree.SelectedNode = UI.Node<Group>("Lab");
                // Each row is a server name, a display name and the message expected when Add is
                // clicked with them.
                string[][] cases =
                {
                    new[] { "", "x", "Please enter a server name" },
                    new[] { "a b", "x", "Spaces not permitted in a server name" },
                    new[] { "a/b", "x", "Slashes not permitted in a server name" },
                    new[] { "a#b#", "x#", "Only a single '#' range is permitted" },
                    new[] { "a#", "x", "Both server and display name should be ranged" },
                    new[] { "a", "x#", "Both server and display name should be ranged" },
                    new[] { "a", "", "Please enter a display name" },
                };
                // One slot more than the cases, for the range check made after the loop.
                string[] messages = new string[cases.Length + 1];
                UI.Answer(form =>
                {
                    ServerDialog dlg = (ServerDialog)form;
                    for (int i = 0; i < cases.Length; i++)
                    {
                        dlg.serverNameTextBox.Text = cases[i][0];
                        dlg.displayNameTextBox.Text = cases[i][1];
                        Func<string> message = UI.AnswerMessage("OK");
                        UI.Click(dlg, "Add");
                        messages[i] = message();
                    }
                    // Both names are ranged correctly, but with low 5 above high 4 the range
                    // itself is refused.
                    dlg.serverNameTextBox.Text = "a#";
                    dlg.displayNameTextBox.Text = "x#";
                    dlg.rangeLowUpDown.Value = 5;
                    dlg.rangeHighUpDown.Value = 4;
                    Func<string> last = UI.AnswerMessage("OK");
                    UI.Click(dlg, "Add");
                    messages[cases.Length] = last();
                    UI.Click(dlg, "Cancel");
                });
                UI.Menu("Edit", "Add server...");
                Assert.Equal(cases.Select(c => c[2]).Concat(new[] { "Range low must be less than\nor equal to range high" }), messages);
                // Lab still holds only Alpha and Beta, so no attempt added a server.
                Assert.Equal(2, UI.Node<Group>("Lab").Nodes.Count);
            });
        }

        [Fact]
        public void ServerPropertiesKeepEachChange()
        {
            UI.Run(() =>
            {
                MainForm main = UI.Open(Lab);
                main.ServerTree.SelectedNode = UI.Node<Server>("Lab\\Beta");
                UI.Answer(form =>
                {
                    ServerDialog dlg = (ServerDialog)form;
                    dlg.serverNameTextBox.Text = "gamma.lab";
                    dlg.displayNameTextBox.Text = "Gamma";
                    // Naming another group in the combo box moves the server there; it is found
                    // afterwards as Other\Sub\Gamma.
                    dlg.groupComboBox.Text = "Other\\Sub";
                    dlg.thumbnailScaleUpDown.Value = 3;
                    // Each inherit box is cleared before its tab's fields are set, so the values
                    // become the server's own.
                    dlg.InheritLogonSettings.FromParentCheck.Checked = false;
                    dlg.userNameTextBox.Text = "g";
                    dlg.portUpDown.Value = 4000;
                    dlg.InheritRemoteDesktop.FromParentCheck.Checked = false;
                    dlg.rds1280x1024radio.Checked = true;
                    dlg.InheritLocalResources.FromParentCheck.Checked = false;
                    dlg.RedirectPortsCheckBox.Checked = true;
                    UI.Click(dlg, "OK");
                });
                UI.Menu("Edit", "Properties...");
                Server server = UI.Node<Server>("Other\\Sub\\Gamma");
                Assert.Same(server, main.ServerTree.SelectedNode);
                Assert.Equal("Gamma", server.GetLabel().Text);
                // RedirectDrives is true though only the ports box was ticked: Beta inherited
                // Lab's local resources, and the fields keep those values once inheritance is
                // cleared.
                Assert.Equal(new object[] { "gamma.lab", 3, "g", 4000, "1280 x 1024", true, true },
                    new object[] { server.serverName, server.GetThumbnailScale(), server.userName, server.port, server.RemoteDesktopSize.ToString(), server.RedirectPorts, server.RedirectDrives });
                Assert.Equal(InheritType.None, server.InheritRemoteDesktop.Kind);
                // Alpha, left alone, still inherits remote desktop settings from its parent.
                Assert.Equal(InheritType.FromParent, UI.Node<Server>("Lab\\Alpha").InheritRemoteDesktop.Kind);
            });
        }

        [Fact]
        public void GroupPropertiesRenameAndMoveTheGroup()
        {
            UI.Run(() =>
            {
                MainForm main = UI.Open(Lab);
                main.ServerTree.SelectedNode = UI.Node<Group>("Lab");
                UI.Answer(form =>
                {
                    GroupDialog dlg = (GroupDialog)form;
                    // A top-level group shows the root name as its parent.
                    Assert.Equal(ServerTree.RootName, dlg.groupComboBox.Text);
                    Assert.Equal("ops", dlg.userNameTextBox.Text);
                    // Lab's logon settings are its own, so the user field must not be enabled
                    // while the inherit box is checked.
                    Assert.False(dlg.userNameTextBox.Enabled && dlg.InheritLogonSettings.FromParentCheck.Checked);
                    dlg.GroupNameTextBox.Text = "Lab2";
                    dlg.groupComboBox.Text = "Other";
                    dlg.InheritDisplayCheckBox.Checked = false;
                    dlg.ShowDisconnectedThumbnailsCheckBox.Checked = false;
                    dlg.domainTextBox.Text = "NEW";
                    UI.Click(dlg, "OK");
                });
                UI.Menu("Edit", "Properties...");
                Group group = UI.Node<Group>("Other\\Lab2");
                Assert.Equal("NEW", group.domain);
                Assert.False(group.showDisconnectedThumbnails);
                // Both servers move with the renamed group.
                Assert.Equal(2, group.Nodes.Count);
            });
        }

        [Fact]
        public void PasswordSurvivesAnUntouchedPropertiesDialog()
        {
            UI.Run(() =>
            {
                MainForm main = UI.Open(Lab);
                Group lab = UI.Node<Group>("Lab");
                // The password is set on the group directly, with no file or dialog involved.
                lab.clearTextPassword = "secret";
                main.ServerTree.SelectedNode = lab;
                UI.Answer(form =>
                {
                    // With a password stored, the box shows this fixed text instead of the
                    // password.
                    Assert.Equal("1234567890", ((GroupDialog)form).passwordTextBox.Text);
                    UI.Click(form, "OK");
                });
                UI.Menu("Edit", "Properties...");
                // The box was not modified, so OK leaves the stored password unchanged.
                Assert.Equal("secret", lab.clearTextPassword);
            });
        }

        [Fact]
        public void CustomSizeButtonOfAnAddDialogSetsTheSize()
        {
            UI.Run(() =>
            {
                MainForm main = UI.Open(Lab);
                main.ServerTree.SelectedNode = UI.Node<Group>("Other\\Sub");
                UI.Answer(form =>
                {
                    ServerDialog dlg = (ServerDialog)form;
                    // Only a server name is typed; the node is found later as wide, so the display
                    // name is taken from it.
                    dlg.serverNameTextBox.Text = "wide";
                    dlg.InheritRemoteDesktop.FromParentCheck.Checked = false;
                    // Registered inside the server dialog's handler to meet the custom size dialog
                    // that the button opens over it, and before the button is clicked.
                    UI.Answer(size =>
                    {
                        CustomSizeDialog sizeDialog = (CustomSizeDialog)size;
                        // The custom dialog opens with the current width, 1024.
                        Assert.Equal("1024", sizeDialog.widthTextBox.Text);
                        sizeDialog.widthTextBox.Text = "1600";
                        sizeDialog.heightTextBox.Text = "900";
                        UI.Click(sizeDialog, "OK");
                    });
                    // Button.PerformClick does nothing unless the button can be selected, which
                    // needs its tab page on show, so the remote desktop tab is selected first.
                    dlg.TabControl.SelectedTab = dlg.RemoteDesktopTabPage;
                    dlg.rdsCustomButton.PerformClick();
                    // Accepting a custom size also checks the custom radio button.
                    Assert.True(dlg.rdsCustomRadio.Checked);
                    UI.Click(dlg, "Add");
                });
                UI.Menu("Edit", "Add server...");
                Assert.Equal("1600 x 900", UI.Node<Server>("Other\\Sub\\wide").RemoteDesktopSize.ToString());
            });
        }

        [Fact]
        public void RemoveAsksAndBuiltinGroupsRefuse()
        {
            UI.Run(() =>
            {
                MainForm main = UI.Open(Lab);
                main.ServerTree.SelectedNode = UI.Node<Server>("Lab\\Beta");
                // No keeps the server and Yes removes it; both questions come from the same menu
                // item.
                Func<string> question = UI.AnswerMessage("No");
                UI.Menu("Edit", "Remove server");
                Assert.Equal("Remove Beta server?", question());
                Assert.Equal(2, UI.Node<Group>("Lab").Nodes.Count);
                UI.AnswerMessage("Yes");
                UI.Menu("Edit", "Remove server");
                Assert.Equal(1, UI.Node<Group>("Lab").Nodes.Count);

                main.ServerTree.SelectedNode = UI.Node<Group>("Lab");
                question = UI.AnswerMessage("Yes");
                UI.Menu("Edit", "Remove group");
                Assert.Equal("Remove Lab group?", question());
                // Removing Lab takes the group out, so it can no longer be found by name.
                Assert.Null(main.ServerTree.FindGroupByName("Lab"));

                // The Reconnect group refuses removal with a message pointing to the View menu,
                // and stays in the tree.
                main.ServerTree.SelectedNode = Group.ReconnectGroup;
                question = UI.AnswerMessage("OK");
                UI.Menu("Edit", "Remove group");
                Assert.Equal("Use the View.Reconnect Group menu item to hide the Reconnect group", question());
                Assert.Same(main.ServerTree, Group.ReconnectGroup.TreeView);
            });
        }
        [Fact]
        public void ConnectionTakesInheritedSettings()
        {
            // UI.Listen gives a listener on a local port, created outside UI.Run so it can be
            // stopped after the run.
            System.Net.Sockets.TcpListener listener = UI.Listen();
            UI.Run(() =>
            {
                // Lab's port text is swapped for the listener's port. Server C has no settings;
                // Sub inherits from its parent Refs, which takes logon and remote desktop from Lab
                // by name, so the connection resolves along that chain to Lab's user ops, domain
                // LAB, console flag and 800 x 600.
                MainForm main = UI.Open(Lab.Replace("3391", UI.Port(listener).ToString()) +
                    "<group><properties><name>Refs</name><logonSettings inherit=\"FromGroup\"><groupName>Lab</groupName></logonSettings>" +
                    "<remoteDesktop inherit=\"FromGroup\"><groupName>Lab</groupName></remoteDesktop></properties>" +
                    "<group><properties><name>Sub</name></properties><server><name>127.0.0.1</name><displayName>C</displayName></server></group></group>");
                Server server = UI.Node<Server>("Refs\\Sub\\C");
                server.Connect();
                // The connected icon shows the session reached the listener before the client's
                // settings are compared.
                Assert.True(UI.Pump(() => server.ImageIndex == (int)ImageConstants.Connected));
                Assert.Equal(new object[] { "ops", "LAB", UI.Port(listener), true, 800, 600 },
                    new object[] { server.client.UserName, server.client.Domain, server.client.AdvancedSettings2.RDPPort,
                        server.client.AdvancedSettings2.ConnectToServerConsole, server.client.DesktopWidth, server.client.DesktopHeight });

                main.ServerTree.SelectedNode = UI.Node<Group>("Lab");
                // Only Lab's user name changes; the server is then disconnected and connected
                // again.
                UI.Answer(form =>
                {
                    ((GroupDialog)form).userNameTextBox.Text = "changed";
                    UI.Click(form, "OK");
                });
                UI.Menu("Edit", "Properties...");
                server.Disconnect();
                Assert.True(UI.Pump(() => !server.IsConnected()));
                server.Connect();
                // The new name is read without pumping, so the settings are resolved inside
                // Connect, each time it is called.
                Assert.Equal("changed", server.client.UserName);

                Group other = UI.Node<Group>("Other");
                // Other has no settings of its own, so InheritSettings leaves it with the
                // defaults: port 3389, 1024 x 768 and the full-screen keyboard hook mode.
                other.InheritSettings();
                Assert.Equal(new object[] { 3389, "1024 x 768", Client.KeyboardHookMode.FullScreenClient },
                    new object[] { other.port, other.RemoteDesktopSize.ToString(), other.KeyboardHookMode });
            });
            listener.Stop();
        }

        [Fact]
        public void PropertiesRefuseInheritingFromAGroupThatIsGone()
        {
            UI.Run(() =>
            {
                // Refs inherits its logon settings from a group named Gone that is not in the
                // file.
                MainForm main = UI.Open("<group><properties><name>Refs</name><logonSettings inherit=\"FromGroup\"><groupName>Gone</groupName></logonSettings></properties></group>");
                main.ServerTree.SelectedNode = UI.Node<Group>("Refs");
                string message = null;
                UI.Answer(form =>
                {
                    GroupDialog dlg = (GroupDialog)form;
                    // The check box names the source group; & mnemonic markers are stripped before
                    // comparing.
                    Assert.Equal("Inherit from group Gone", dlg.InheritLogonSettings.FromParentCheck.Text.Replace("&", ""));
                    Func<string> text = UI.AnswerMessage("OK");
                    // The first OK is refused with a message and the dialog stays open; after the
                    // inherit box is cleared, the second OK closes it.
                    UI.Click(dlg, "OK");
                    message = text();
                    dlg.InheritLogonSettings.FromParentCheck.Checked = false;
                    UI.Click(dlg, "OK");
                });
                UI.Menu("Edit", "Properties...");
                Assert.Equal("Logon Settings inherit from group \"Gone\", which no longer exists", message);
                // With the box cleared, the group now keeps its own logon settings.
                Assert.Equal(InheritType.None, UI.Node<Group>("Refs").InheritLogonSettings.Kind);
            });
        }

        [Fact]
        public void PasswordIsStoredEncryptedAndConnectsInClear()
        {
            System.Net.Sockets.TcpListener listener = UI.Listen();
            UI.Run(() =>
            {
                MainForm main = UI.Open(Lab);
                main.ServerTree.SelectedNode = UI.Node<Group>("Lab");
                UI.Answer(form =>
                {
                    GroupDialog dlg = (GroupDialog)form;
                    dlg.passwordTextBox.Text = "pass word";
                    // Setting Text in code clears a text box's Modified flag, and an unmodified
                    // box leaves the password alone, as
                    // PasswordSurvivesAnUntouchedPropertiesDialog shows, so the flag is set by
                    // hand.
                    dlg.passwordTextBox.Modified = true;
                    // Lab's port now points at the listener, so Alpha, which inherits it, can
                    // connect.
                    dlg.portUpDown.Value = UI.Port(listener);
                    UI.Click(dlg, "OK");
                });
                UI.Menu("Edit", "Properties...");
                string file = UI.TempFile();
                main.SaveFile(file);
                // The file holds the password in a form other than its clear text.
                Assert.DoesNotContain("pass word", File.ReadAllText(file));
                main.OpenFile(file);
                // Reopening the saved file gives back the clear text on the group.
                Assert.Equal("pass word", UI.Node<Group>("Lab").clearTextPassword);
                Server server = UI.Node<Server>("Lab\\Alpha");
                server.Connect();
                // Alpha inherits its logon from Lab, and Connect hands the clear password to the
                // client.
                Assert.Equal("pass word", server.client.AdvancedSettings2.ClearTextPassword);
            });
            listener.Stop();
        }
    }
}
