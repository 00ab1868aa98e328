/*
 * Builds and runs the main window: a tree of groups and servers docked left, a splitter, and a
 * client panel filling the rest, with menus and a tray icon. Every menu brings itself up to date
 * as it opens. Menu_Popup refreshes the RDCMenuItem objects and enables Connect, Disconnect and
 * Full screen from the selected node, so the click handlers rely on those checks. OpenFile and
 * SaveFile turn the tree's top-level groups into XML and back, and remember the file name for
 * Save. GoFullScreenClient and LeaveFullScreenClient reshape the window around one client and work
 * as a pair: they share the saved border, window state and bounds, and only the client that
 * entered can leave.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.Serialization;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace RDCMan
{
    /// <summary>
    /// The main window: the server tree on the left, the client panel that shows sessions and
    /// thumbnails, the menus and the tray icon.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Set by the constructor, so it holds the last MainForm built and is null until one is.
        /// </summary>
        public static MainForm TheForm;

        public ServerTree ServerTree;
        public ClientPanel clientPanel;
        public FormatterConverter FmtCvrt = new FormatterConverter();

        // Thumbnail layout and session performance settings.
        public bool ThumbnailSizeInPixels = true;
        public RDCSize ThumbnailSize = new RDCSize(160, 120);
        public int ThumbnailHorzSpace = 8;
        public int ThumbnailVertSpace = 8;
        public int ThumbnailPercentage = 25;
        public int PerfFlags = Client.PerfDisableWallpaper;

        /// <summary>
        /// The window title when not null; SetTitle applies it.
        /// </summary>
        public string CustomTitleText;

        private const string DefaultTitle = "RDCMan";
        private const string FileFilter = "Server groups (*.rdg)|*.rdg|All files (*.*)|*.*";
        private Splitter splitter;
        private NotifyIcon notifyIcon;
        /// <summary>
        /// Null means no current file, which makes Save act as Save As. It is set only after a load
        /// or save gets through.
        /// </summary>
        private string fileName;
        private MenuItem addServerMenuItem;
        private MenuItem connectMenuItem;
        private MenuItem disconnectMenuItem;
        private MenuItem fullScreenMenuItem;
        /// <summary>
        /// The one client now in full screen, or null. The saved fields below hold meaningful
        /// values only while this is not null.
        /// </summary>
        private Client fullScreenClient;
        private FormBorderStyle savedBorderStyle;
        private FormWindowState savedWindowState;
        private Rectangle savedBounds;

        public MainForm()
        {
            TheForm = this;
            ServerLabel.Init();
            // Group.Init runs before the ShowConnectedGroup and ShowReconnectGroup setters below,
            // which use Group.ConnectedGroup and Group.ReconnectGroup.
            Group.Init();

            SuspendLayout();
            ServerTree = new ServerTree();
            splitter = new Splitter();
            splitter.Dock = DockStyle.Left;
            clientPanel = new ClientPanel();
            // The fill control goes first, so that it takes what the tree and splitter leave.
            Controls.Add(clientPanel);
            Controls.Add(splitter);
            Controls.Add(ServerTree);
            Menu = CreateMainMenu();
            // The client panel starts at 1024 x 768. If the tree is 200 wide and the splitter 3,
            // the window's client area is 1227 x 768.
            ClientSize = new Size(ServerTree.Width + splitter.Width + 1024, 768);
            ResumeLayout();

            // Each setter goes through ShowBuiltinGroup, which adds the built-in group to the tree
            // only if it is not there yet.
            ShowConnectedGroup = true;
            ShowReconnectGroup = true;

            notifyIcon = new NotifyIcon();
            notifyIcon.Icon = SystemIcons.Application;
            notifyIcon.Text = DefaultTitle;
            // The tray menu starts empty and is refilled on every Popup.
            notifyIcon.ContextMenu = new ContextMenu();
            notifyIcon.ContextMenu.Popup += SysTrayMenu_Popup;
            notifyIcon.Visible = true;
            FormClosed += MainForm_FormClosed;

            SetTitle();
        }

        private MainMenu CreateMainMenu()
        {
            MainMenu mainMenu = new MainMenu();

            MenuItem menu = AddMenu(mainMenu.MenuItems, "&File");
            AddItem(menu, "&Open...", FileOpen_Click);
            AddItem(menu, "&Save", FileSave_Click);
            AddItem(menu, "Save &As...", FileSaveAs_Click);
            menu.MenuItems.Add("-");
            AddItem(menu, "E&xit", FileExit_Click);

            menu = AddMenu(mainMenu.MenuItems, "&Edit");
            addServerMenuItem = AddItem(menu, "Add &server...", EditAddServer_Click);
            AddItem(menu, "Add &group...", EditAddGroup_Click);
            AddItem(menu, "&Remove server", new RemoveServerMenuItem());
            AddItem(menu, "Remove gr&oup", new RemoveGroupMenuItem());
            menu.MenuItems.Add("-");
            AddItem(menu, "&Properties...", new FilePropertiesMenuItem());

            menu = AddMenu(mainMenu.MenuItems, "&Session");
            connectMenuItem = AddItem(menu, "&Connect", SessionConnect_Click);
            disconnectMenuItem = AddItem(menu, "&Disconnect", SessionDisconnect_Click);
            fullScreenMenuItem = AddItem(menu, "&Full screen", SessionFullScreen_Click);

            menu = AddMenu(mainMenu.MenuItems, "&View");
            AddItem(menu, "&Connected group", new ConnectedGroupCheckedMenuItem());
            AddItem(menu, "&Reconnect group", new ReconnectGroupCheckedMenuItem());
            menu.MenuItems.Add("-");
            MenuItem subMenu = AddMenu(menu.MenuItems, "&Sort");
            AddItem(subMenu, "By &name", new SortCheckedMenuItem(ServerTreeSortOrder.ByName));
            AddItem(subMenu, "By &status then name", new SortCheckedMenuItem(ServerTreeSortOrder.ByTypeThenByName));
            subMenu = AddMenu(menu.MenuItems, "Client si&ze");
            // Height is width * 3 / 4 in integer arithmetic: 640 gives 480, 800 gives 600, 1024
            // gives 768 and 1280 gives 960.
            foreach (int width in new int[] { 640, 800, 1024, 1280 })
                AddItem(subMenu, width + " x " + (width * 3 / 4), new SizeCheckedMenuItem(width));
            AddItem(subMenu, "&Custom...", new CustomSizeCheckedMenuItem());
            AddItem(menu, "Custom &title text...", new CustomTitleTextMenuItem());

            return mainMenu;
        }

        private MenuItem AddMenu(Menu.MenuItemCollection items, string text)
        {
            MenuItem menu = new MenuItem(text);
            // Every top-level menu and submenu made here gets Menu_Popup, so each updates its own
            // items when it opens.
            menu.Popup += Menu_Popup;
            items.Add(menu);
            return menu;
        }

        private MenuItem AddItem(MenuItem menu, string text, EventHandler click)
        {
            MenuItem item = new MenuItem(text);
            item.Click += click;
            menu.MenuItems.Add(item);
            return item;
        }

        /// <summary>
        /// The RDCMenuItem brings its own click behaviour; only its text is set here.
        /// </summary>
        private MenuItem AddItem(MenuItem menu, string text, RDCMenuItem item)
        {
            item.Text = text;
            menu.MenuItems.Add(item);
            return item;
        }

        /// <summary>
        /// Each menu brings its items up to date when it opens.
        /// </summary>
        private void Menu_Popup(object sender, EventArgs e)
        {
            // The cast holds because AddMenu is the only place Menu_Popup is attached, always to a
            // MenuItem.
            foreach (MenuItem item in (sender as MenuItem).MenuItems)
            {
                RDCMenuItem rdcItem = item as RDCMenuItem;
                if (rdcItem != null)
                    rdcItem.Update();
            }

            Group group = SelectedGroup();
            // Add server is disabled with no group, or with a virtual group, selected.
            addServerMenuItem.Enabled = group != null && !group.IsVirtual;

            RDCTreeNode node = ServerTree.SelectedNode as RDCTreeNode;
            // A Connected group entry can't be connected, so a group is judged by its children.
            bool anyConnected = false;
            bool allConnected = true;
            // With nothing selected, anyConnected stays false and allConnected true, so both
            // Connect and Disconnect are disabled. For a group of two servers with one connected,
            // any is true and all is false, so both are enabled.
            if (node is Group)
                (node as Group).AnyOrAllConnected(out anyConnected, out allConnected);
            else if (node != null)
                allConnected = anyConnected = node.IsConnected();
            connectMenuItem.Enabled = !allConnected;
            disconnectMenuItem.Enabled = anyConnected;

            Client client = SelectedClient();
            // client is non-null only when the selected node is a ServerBase, so the cast then
            // gives that node. When client is null, the && stops before the cast.
            fullScreenMenuItem.Enabled = client != null && (node as ServerBase).IsConnected();
            fullScreenMenuItem.Checked = client != null && client.FullScreen;
        }

        /// <summary>
        /// The selected group, or the selected server's group.
        /// </summary>
        private Group SelectedGroup()
        {
            // No selection gives null, and a selected group gives itself. A server gives its
            // parent as a Group, which is null for a node whose parent is none or not a Group.
            TreeNode node = ServerTree.SelectedNode;
            if (node == null || node is Group)
                return node as Group;
            return node.Parent as Group;
        }

        private Client SelectedClient()
        {
            ServerBase server = ServerTree.SelectedNode as ServerBase;
            return server == null ? null : server.GetClient();
        }

        private void FileOpen_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = FileFilter;
            if (dlg.ShowDialog(this) == DialogResult.OK)
                OpenFile(dlg.FileName);
        }

        private void FileSave_Click(object sender, EventArgs e)
        {
            if (fileName == null)
                FileSaveAs_Click(sender, e);
            else
                SaveFile(fileName);
        }

        private void FileSaveAs_Click(object sender, EventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = FileFilter;
            dlg.DefaultExt = "rdg";
            if (dlg.ShowDialog(this) == DialogResult.OK)
                SaveFile(dlg.FileName);
        }

        private void FileExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Replaces the groups in the tree with the file's. A file the readers refuse stops the
        /// load with their message, and Save then asks for a name.
        /// </summary>
        public void OpenFile(string file)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                // The document is loaded before the tree is touched, so a file that cannot be read
                // or parsed throws here and leaves the current groups in place.
                doc.Load(file);

                ServerTree.Deselect();
                // The loop walks a copy, because it removes nodes from ServerTree.Nodes as it
                // goes.
                foreach (RDCTreeNode node in new ArrayList(ServerTree.Nodes))
                {
                    // Built-in groups stay in the tree; SaveFile writes nothing for them.
                    if (node is BuiltinVirtualGroup)
                        continue;
                    ServerTree.Nodes.Remove(node);
                    node.DoRemove();
                }

                // Cleared here because the old groups are already gone, so the old name no longer
                // matches the tree.
                fileName = null;
                // The finally block resumes sorting even when a group throws partway through. Each
                // new group is sorted with the tree's current order.
                ServerTree.SuspendSort();
                try
                {
                    foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                        new Group(node, null).Sort(new ServerTreeSortComparer(ServerTree.SortOrder));
                }
                finally
                {
                    ServerTree.ResumeSort();
                }
                fileName = file;
            }
            catch (Exception e)
            {
                // Any exception lands here, including ones from building a group. Groups read
                // before the failing one are not taken out again.
                MessageBox.Show(this, e.Message, "RDCMan", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Writes each top-level group; the built-in groups write nothing.
        /// </summary>
        public void SaveFile(string file)
        {
            // Encoding.UTF8 writes a byte order mark before the declaration.
            XmlTextWriter tw = new XmlTextWriter(file, Encoding.UTF8);
            tw.Formatting = Formatting.Indented;
            tw.WriteStartDocument();
            tw.WriteStartElement("groups");
            foreach (RDCTreeNode node in ServerTree.Nodes)
                node.WriteXml(tw);
            tw.WriteEndElement();
            tw.Close();
            // Set only after Close returns, so a write that throws keeps the previous name.
            fileName = file;
        }

        private void EditAddServer_Click(object sender, EventArgs e)
        {
            // Menu_Popup enables this item only when SelectedGroup() gives a non-virtual group, so
            // from the menu the group is not null here.
            SelectedGroup().AddServers();
        }

        private void EditAddGroup_Click(object sender, EventArgs e)
        {
            GroupDialog dlg = GroupDialog.NewAddDialog();
            dlg.PopulateGroupCombo(null);
            Group selected = ServerTree.SelectedNode as Group;
            // The combo starts on the selected group if it accepts subgroups, otherwise on the
            // root name.
            if (selected != null && selected.CanAddGroups())
                dlg.groupComboBox.Text = selected.FullPath;
            else
                dlg.groupComboBox.Text = ServerTree.RootName;
            if (dlg.ShowDialog(this) != DialogResult.OK)
                return;

            Group parent = null;
            // The root name maps to a null parent; any other text is looked up by name.
            if (dlg.groupComboBox.Text != ServerTree.RootName)
                parent = ServerTree.FindGroupByName(dlg.groupComboBox.Text);
            // Selecting the new group moves the tree to it.
            ServerTree.SelectedNode = new Group(dlg, parent);
        }

        /// <summary>
        /// With no node selected, Menu_Popup leaves Connect and Disconnect disabled, so from the
        /// menu a node is selected here.
        /// </summary>
        private void SessionConnect_Click(object sender, EventArgs e)
        {
            (ServerTree.SelectedNode as RDCTreeNode).Connect();
        }

        private void SessionDisconnect_Click(object sender, EventArgs e)
        {
            (ServerTree.SelectedNode as RDCTreeNode).Disconnect();
        }

        /// <summary>
        /// The session asks for full screen, or to leave it, through the client's events.
        /// </summary>
        private void SessionFullScreen_Click(object sender, EventArgs e)
        {
            // Menu_Popup enables Full screen only for a selected connected server with a client,
            // so client is set here when reached from the menu.
            Client client = SelectedClient();
            client.FullScreen = !client.FullScreen;
        }

        public void AddClient(Control control)
        {
            clientPanel.Controls.Add(control);
        }

        public void RemoveClient(Control control)
        {
            clientPanel.Controls.Remove(control);
        }

        public Size NewClientSize()
        {
            return clientPanel.Size;
        }

        /// <summary>
        /// Resizes the window so that the client panel is exactly width x height.
        /// </summary>
        public void SetClientSize(int width, int height)
        {
            // The window is restored first, so the new ClientSize takes effect on a maximized
            // window. Example: the window is 1227 x 768 with the panel at 1024 x 768, and 800 x
            // 600 is asked; the window becomes 1003 x 600.
            WindowState = FormWindowState.Normal;
            ClientSize = new Size(ClientSize.Width + width - clientPanel.Width,
                ClientSize.Height + height - clientPanel.Height);
        }

        public bool ShowConnectedGroup
        {
            // A built-in group counts as shown exactly when it belongs to a tree view.
            get { return Group.ConnectedGroup.TreeView != null; }
            set { ShowBuiltinGroup(Group.ConnectedGroup, value); }
        }

        public bool ShowReconnectGroup
        {
            get { return Group.ReconnectGroup.TreeView != null; }
            set { ShowBuiltinGroup(Group.ReconnectGroup, value); }
        }

        private void ShowBuiltinGroup(Group group, bool show)
        {
            // Does nothing when the group is already in the requested state, so the setters can be
            // called again freely.
            if (show == (group.TreeView != null))
                return;
            if (show)
            {
                ServerTree.AddGroup(group, null);
                return;
            }
            TreeNode selected = ServerTree.SelectedNode;
            // The selection is cleared first, so it never points at the removed group or one of
            // its direct children.
            if (selected == group || (selected != null && selected.Parent == group))
                ServerTree.Deselect();
            ServerTree.Nodes.Remove(group);
        }

        public void SetTitle()
        {
            // Any non-null CustomTitleText is used as it stands.
            Text = CustomTitleText == null ? DefaultTitle : CustomTitleText;
        }

        /// <summary>
        /// The session fills the screen: the window loses its border and covers the screen, and
        /// the tree is hidden. The menu stays, to leave full screen again.
        /// </summary>
        public void GoFullScreenClient(Client client)
        {
            // Only one client can be in full screen; a second call while one is there is ignored.
            if (fullScreenClient != null)
                return;
            fullScreenClient = client;
            savedBorderStyle = FormBorderStyle;
            savedWindowState = WindowState;
            // The window is restored before its bounds are saved, so savedBounds holds the normal
            // size and not the maximized one, and the screen bounds set below take effect.
            WindowState = FormWindowState.Normal;
            savedBounds = Bounds;
            ServerTree.Hide();
            splitter.Hide();
            FormBorderStyle = FormBorderStyle.None;
            // Screen.FromControl picks the screen that holds the largest part of the window.
            Bounds = Screen.FromControl(this).Bounds;
            client.GoFullScreen();
        }

        public void LeaveFullScreenClient(Client client)
        {
            // A call from any client other than the one in full screen is ignored.
            if (fullScreenClient != client)
                return;
            fullScreenClient = null;
            FormBorderStyle = savedBorderStyle;
            Bounds = savedBounds;
            // Border and bounds are restored while the window is still normal, then the state. A
            // window that was maximized comes back maximized, with its normal bounds as before.
            WindowState = savedWindowState;
            ServerTree.Show();
            splitter.Show();
            client.LeaveFullScreen();
            client.FullScreen = false;
        }

        /// <summary>
        /// The tray menu is built when it opens: one item for each group and server of the tree.
        /// </summary>
        private void SysTrayMenu_Popup(object sender, EventArgs e)
        {
            // Clearing and refilling on every opening keeps the menu in step with the tree as it
            // is now.
            notifyIcon.ContextMenu.MenuItems.Clear();
            AddSysTrayItems(ServerTree.Nodes);
        }

        private void AddSysTrayItems(TreeNodeCollection nodes)
        {
            // Depth first and flat, with no submenus. Group A holding servers s1 and s2, followed
            // by group B, gives the list A, s1, s2, B.
            foreach (RDCTreeNode node in nodes)
            {
                notifyIcon.ContextMenu.MenuItems.Add(new SysTrayMenuItem(node));
                AddSysTrayItems(node.Nodes);
            }
        }

        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Disposing the icon removes it from the tray along with the window.
            notifyIcon.Dispose();
        }
    }
}
