/*
 * Represents a group node in the server tree. It can be built from a name, from the group dialog,
 * or from a "group" XML element, and the XML path recursively creates the child servers and
 * groups; WriteXml writes the same shape back out. Children are treated as all servers or all
 * groups, judged by the first child, and the Can* checks keep that split. When inheritDisplay is
 * set, InheritSettings copies the thumbnail display flags from the parent group, and it runs
 * before the properties dialog and before thumbnails are listed. Connect, Disconnect and removal
 * walk the children.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using System.Collections;
using System.Drawing;

namespace RDCMan
{
	public class Group : RDCTreeNode
	{
	
		/// <summary>
		/// Shared built-in virtual groups; they stay null until Init runs.
		/// </summary>
		public static ConnectedGroup ConnectedGroup;
		public static ReconnectGroup ReconnectGroup;

		/// <summary>
		/// Builds a node without registering it in the tree; the virtual group subclasses construct
		/// through this path.
		/// </summary>
		protected Group()
		{
		}

		/// <summary>
		/// Must run before the built-in groups are used; it creates one instance of each.
		/// </summary>
		public static void Init()
		{	
			ConnectedGroup = new ConnectedGroup();
			ReconnectGroup = new ReconnectGroup();
		}

		public Group(string name, Group parent)
		{
			Text = name;
			ServerTree.AddGroup(this, parent);
		}

		public Group(GroupDialog dlg, Group parent)
		{
			// Settings come from the dialog before AddGroup, so the node is registered already
			// carrying its name and display flags.
			UpdateSettings(dlg);
			Text = dlg.GroupNameTextBox.Text;
			inheritDisplay = dlg.InheritDisplayCheckBox.Checked;
			liveThumbnailUpdates = dlg.LiveThumbnailUpdatesCheckBox.Checked;
			showDisconnectedThumbnails = dlg.ShowDisconnectedThumbnailsCheckBox.Checked;
			ServerTree.AddGroup(this, parent);
		}
			
		public Group(XmlNode xmlNode, Group parent)
		{
			// The node is added to the tree before its XML is read, so child servers and groups
			// created in ReadXmlNodes can attach to it as their parent.
			ServerTree.AddGroup(this, parent);
			ReadXmlNodes(xmlNode);
		}

		private void ReadXmlNodes(XmlNode xmlNode)
		{
			// Each child element must be server, group or properties; any other name aborts the
			// load with an exception.
			foreach (XmlNode curNode in xmlNode.ChildNodes)
			{
				switch (curNode.Name)
				{
					case "server":
						new Server(curNode, this);
						break;

					case "group":
						new Group(curNode, this);
						break;

					case "properties":
						ReadXml(curNode);
						break;

					default: 	
                        throw new Exception
                            ("Unexpected Xml node '" + curNode.Name + "'");
				}
			}

			// Expansion is applied only after all children exist, using the value read from
			// properties, or true if no "expanded" element was given.
			if (xmlIsExpanded)
				this.Expand();
			else
				this.Collapse();
		}

		//--------------------------------------------------

		private bool inheritDisplay = true;
		/// <summary>
		/// When inheritDisplay is true, InheritSettings overwrites these two flags with the parent
		/// group's values.
		/// </summary>
		public bool liveThumbnailUpdates = true;
		public bool showDisconnectedThumbnails = true;
		public bool IsInThumbnailMode = false;
		/// <summary>
		/// Set to true by the VirtualGroup constructor.
		/// </summary>
		public bool IsVirtual = false;
		
		//--------------------------------------------------

		private bool xmlIsExpanded = true;

		/// <summary>
		/// Each property element's first child supplies the text. A boolean is true only when that
		/// text equals "true" ignoring case, so any other text gives false. Unknown element names
		/// are passed to the base class reader.
		/// </summary>
		public void ReadXml(XmlNode xmlNode)
		{
			foreach (XmlNode curNode in xmlNode.ChildNodes)
			{
				XmlNode curNodefc = curNode.FirstChild;

				switch (curNode.Name)
				{
					case "name":	
						Text = curNodefc.InnerText;	
						break;

					case "expanded":	
						xmlIsExpanded =
							(string.Compare(curNodefc.InnerText, "true", true) == 0);
						break;
	
					case "inheritDisplay":	
						inheritDisplay = 
							(string.Compare(curNodefc.InnerText, "true", true) == 0);	
						break;

					case "liveThumbnailUpdates":
					case "showLiveThumbnails":	  // earlier spelling
						liveThumbnailUpdates = 
							(string.Compare(curNodefc.InnerText, "true", true) == 0);	
						break;

					case "showDisconnectedThumbnails":
						showDisconnectedThumbnails = 
							(string.Compare(curNodefc.InnerText, "true", true) == 0);	
						break;

					default:	
						base.ReadXml(curNode);
						break;
				}
			}
		}
		
		/// <summary>
		/// Finds the first run of consecutive '#' characters and returns its length, with prefix
		/// set to the text before the run and suffix to the text after it. For example, "srv##x"
		/// gives prefix "srv", suffix "x" and returns 2. With no '#', it returns 0 and leaves
		/// prefix and suffix untouched.
		/// </summary>
		private int SplitName(string name, ref string prefix, ref string suffix)
		{
			int i = name.IndexOf("#");
			if (i == -1)
			{
				return 0;
			}

			int j;
			for (j = i; j < name.Length && name[j] == '#'; j++)
				;

			prefix = name.Substring(0, i);
			suffix = name.Substring(j);

			return j - i;
		}

		public void AddServers()
		{
			ServerDialog dlg = ServerDialog.NewAddDialog();

			// A group with child groups can't take servers, so the target defaults to the combo's
			// first entry instead of this group's path.
			if (HasGroups)
				dlg.groupComboBox.Text = dlg.groupComboBox.Items[0] as string;
			else
				dlg.groupComboBox.Text = this.FullPath;
			dlg.VisibleChanged += new EventHandler(dlg_VisibleChanged);

			DialogResult result = dlg.ShowDialog(MainForm.TheForm);
			if (result != DialogResult.OK)
				return;

			ServerTree tree = ServerTree;
			// The target is looked up by the path chosen in the dialog, which may differ from this
			// group.
			Group group = tree.FindGroupByName(dlg.groupComboBox.Text);

			string serverName = dlg.serverNameTextBox.Text;
			string displayName = dlg.displayNameTextBox.Text;

			string serverPrefix = null;
			string serverSuffix = null;
			string displayPrefix = null;
			string displaySuffix = null;
			// The number of '#' characters sets the zero-padded digit width for a range; zero
			// means a single server.
			int serverDigits = SplitName(serverName, ref serverPrefix, ref serverSuffix);

			if (serverDigits == 0)
			{
				// single server, not a range
				new Server(serverName, displayName, dlg, group);

			}
			else
			{
				// add range of servers
				bool expanded = IsExpanded;
				// The group stays collapsed while the range is added and is re-expanded afterward
				// only if it was expanded before.
				Collapse();

				// If the display name has no '#', its prefix and suffix stay null, and null
				// concatenates as empty, so each display name becomes just the number.
				SplitName(displayName, ref displayPrefix, ref displaySuffix);

				// Builds an all-zero custom format, one zero per '#'. With "000", n = 7 gives
				// "007", and 1234 still prints all four digits.
				string format = "";
				for (int i = 0;  i < serverDigits;  i++)
					format += "0";

				// Sorting is held off while the servers are created and is resumed after the loop.
				ServerTree.SuspendSort();

				int low = (int) dlg.rangeLowUpDown.Value;
				int high = (int) dlg.rangeHighUpDown.Value;

				// The range is inclusive: low 1, high 3 and "srv##" create srv01, srv02 and srv03.
				// If low exceeds high, nothing is added.
				for (int n = low;  n <= high;  n++)
				{
					string number = n.ToString(format);
					new Server(serverPrefix + number + serverSuffix,
						displayPrefix + number + displaySuffix, dlg, group);
				}

				if (expanded)
					Expand();

				ServerTree.ResumeSort();
			}

			// In both the single and range cases, the target group is selected and scrolled into
			// view.
			tree.SelectedNode = group;
			group.EnsureVisible();
		}

		/// <summary>
		/// InheritSettings runs first so the dialog shows the values the group currently inherits.
		/// After OK, each field is copied only if it differs from the dialog. Any difference,
		/// including one reported by UpdateSettings, leads to a single NodeChanged call.
		/// </summary>
		public override void DoPropertiesDialog()
		{
			ServerTree tree = ServerTree;
			GroupDialog dlg = GroupDialog.NewPropertiesDialog(this);
			InheritSettings();

			dlg.UpdateSettings(this);
			dlg.PopulateGroupCombo(this);
			dlg.GroupNameTextBox.Text = Text;
			dlg.InheritDisplayCheckBox.Checked = inheritDisplay;
			dlg.LiveThumbnailUpdatesCheckBox.Checked = liveThumbnailUpdates;
			dlg.ShowDisconnectedThumbnailsCheckBox.Checked = showDisconnectedThumbnails;
			dlg.groupComboBox.Text = ParentPath;
		
			dlg.GroupNameTextBox.Focus();

			DialogResult result = dlg.ShowDialog(MainForm.TheForm);

			if (result != DialogResult.OK)
				return;

			bool changed = this.UpdateSettings(dlg);

			if (Text != dlg.GroupNameTextBox.Text)
			{
				changed = true;
				Text = dlg.GroupNameTextBox.Text;
			}

			if (inheritDisplay != dlg.InheritDisplayCheckBox.Checked)
			{
				changed = true;
				inheritDisplay = dlg.InheritDisplayCheckBox.Checked;
			}

			if (liveThumbnailUpdates != dlg.LiveThumbnailUpdatesCheckBox.Checked)
			{
				changed = true;
				liveThumbnailUpdates = dlg.LiveThumbnailUpdatesCheckBox.Checked;
			}

			if (showDisconnectedThumbnails != dlg.ShowDisconnectedThumbnailsCheckBox.Checked)
			{
				changed = true;
				showDisconnectedThumbnails = dlg.ShowDisconnectedThumbnailsCheckBox.Checked;
				// Changing whether disconnected servers show also hides this group's current
				// thumbnails.
				this.Hide();
			}

			// A different parent path moves the node into the collection found for that path.
			if (ParentPath != dlg.groupComboBox.Text)
			{
				changed = true;
				TreeNodeCollection parent = tree.FindParentCollectionByName(
					dlg.groupComboBox.Text);
				tree.MoveNode(this, parent, false);
			}

			if (changed)	
				tree.NodeChanged(this);
		}

		public override bool CanDrag() 
		{ 
			return true; 
		}


		public override bool CanRemove() 
		{
			return true;
		}

		/// <summary>
		/// True if any child reports connected, with nested groups recursing; an empty group is not
		/// connected.
		/// </summary>
		public override bool IsConnected()
		{
			foreach (RDCTreeNode rdcTreeNode in Nodes)
			{
				if (rdcTreeNode.IsConnected())
					return true;
			}
			return false;
		}

		/// <summary>
		/// No child groups; all children are servers
		/// </summary>
		public bool HasServers
		{
			get { return Nodes.Count > 0 && Nodes[0] is ServerBase; }
		}

		/// <summary>
		/// Only the first child is checked, so an empty group has neither servers nor groups and
		/// passes all four of these checks.
		/// </summary>
		public virtual bool CanAddServers() 
		{ 
			return !HasGroups; 
		}

		public virtual bool CanDropServers() 
		{ 
			return !HasGroups;
		}

		public virtual bool CanAddGroups() 
		{ 
			return !HasServers; 
		}

		public virtual bool CanDropGroups()
		{ 
			return !HasServers; 
		}

		/// <summary>
		///  No child servers; all children are groups
		/// </summary>
		public bool HasGroups
		{
			get { return Nodes.Count > 0 && Nodes[0] is Group;	}
		}

		public Size Size
		{			
			// The assigned value is ignored; setting it only redraws the client panel's
			// thumbnails.
			set
			{		
				MainForm.TheForm.clientPanel.DrawThumbnails();
			}
		}

		public override void Show()
		{
			MainForm.TheForm.clientPanel.ShowThumbnails(this);
		}

		public override void Hide()
		{
			MainForm.TheForm.clientPanel.HideThumbnails(this);
		}

		public void Remove()
		{	
			DoRemove();
		}

		/// <summary>
		/// Descendants are removed depth-first through their own DoRemove before the child list is
		/// cleared.
		/// </summary>
		public override void DoRemove()
		{
			foreach (RDCTreeNode rdcTreeNode in Nodes)
				rdcTreeNode.DoRemove();

			Nodes.Clear();
		}

		public override void Connect()
		{
			Connect(true);
		}

		/// <summary>
		/// The question is asked only when question is true, and No stops the whole call. Nested
		/// groups get false so they don't ask again, while other children get their own Connect.
		/// </summary>
		private void Connect(bool question)
		{
			if (question && 
				MessageBox.Show(MainForm.TheForm, "Connect "  +
					Text + " group?", "RDCMan", 
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)
					== DialogResult.No)
			{
				return;
			}

			foreach(RDCTreeNode node in Nodes)
			{
				Group group = node as Group;

				if (group != null)
					group.Connect(false);
				else
					node.Connect();					
			}
		}

		public override void Disconnect()
		{
			Disconnect(true);
		}

		/// <summary>
		/// Mirrors Connect(bool): one question at the starting group, and nested groups are passed
		/// false.
		/// </summary>
		private void Disconnect(bool question)
		{
			if (question && 
				MessageBox.Show(MainForm.TheForm, "Disconnect " +
					Text + " group?", "RDCMan", 
					MessageBoxButtons.YesNo,
					MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) 
					== DialogResult.No)
			{
				return;
			}

			foreach(RDCTreeNode node in Nodes)
			{
				Group group = node as Group;

				if (group != null)
					group.Disconnect(false);
				else
					node.Disconnect();
			}
		}



		/// <summary>
		/// The properties element is written before the children, matching what ReadXmlNodes
		/// accepts. Booleans go out through bool.ToString as "True" or "False", which ReadXml's
		/// case-insensitive compare reads back as true or false.
		/// </summary>
		public override void WriteXml(XmlTextWriter tw)
		{
			tw.WriteStartElement("group");
			tw.WriteStartElement("properties");

			tw.WriteStartElement("name");
			tw.WriteString(Text);
			tw.WriteEndElement();

			tw.WriteStartElement("expanded");
			tw.WriteString(IsExpanded.ToString());
			tw.WriteEndElement();

			tw.WriteStartElement("inheritDisplay");
			tw.WriteString(inheritDisplay.ToString());
			tw.WriteEndElement();

			// The two display flags are written only when not inherited. On reload they start at
			// their default true until InheritSettings replaces them.
			if (!inheritDisplay)
			{
				tw.WriteStartElement("liveThumbnailUpdates");
				tw.WriteString(liveThumbnailUpdates.ToString());
				tw.WriteEndElement();

				tw.WriteStartElement("showDisconnectedThumbnails");
				tw.WriteString(showDisconnectedThumbnails.ToString());
				tw.WriteEndElement();
			}
			
			base.WriteXml(tw);
			tw.WriteEndElement();  // properties

			foreach(RDCTreeNode rdcTreeNode in Nodes)
				rdcTreeNode.WriteXml(tw);

			tw.WriteEndElement();  // group
		}

		// only used while loading from files, so don't care about efficiency:
		public void Sort(IComparer comparer)
		{
			// sort each child group:
			foreach (TreeNode node in Nodes)
			{				
				Group group = node as Group;
				if (group != null) 
				{
					group.Sort(comparer);
				}
			}

			// get all server children:
			ArrayList servers = new ArrayList(Nodes.Count);
			foreach (TreeNode node in Nodes)
			{				
				ServerBase server = node as ServerBase;
				if (server != null) 
				{
					servers.Add(server);
				}
			}
			// sort the server list:
			servers.Sort(comparer);

			// remove all server children:			
			foreach (TreeNode node in servers)
			{				
				Nodes.Remove(node);
			}

			// put them back in the right order:
			foreach (TreeNode node in servers)
			{									
				Nodes.Add(node);
			}

		}

		/// <summary>
		/// Dropping onto itself is allowed; otherwise the target must be a group that accepts child
		/// groups.
		/// </summary>
		public override bool  CanDrop(RDCTreeNode targetNode) 
		{
			if (targetNode == this)
				return true;

			Group targetGroup = targetNode as Group;
			return targetGroup != null && targetGroup.CanDropGroups();
		}

		/// <summary>
		/// An empty group is removed without asking, while a non-empty one needs Yes. The node
		/// leaves its parent collection before its children are removed.
		/// </summary>
		public override bool RequestRemove(TreeNodeCollection parentNodes)
		{
			if (Nodes.Count > 0)
			{				
				if (MessageBox.Show(MainForm.TheForm,
					"Remove " + Text + " group?", "RDCMan", 
					MessageBoxButtons.YesNo, 
					MessageBoxIcon.Question, MessageBoxDefaultButton.Button2)
					 != DialogResult.Yes)
				{
					return false;
				}
			}

			parentNodes.Remove(this);
			Remove();
			return true;
		}
		
		/// <summary>
		/// Settings are inherited first so showDisconnectedThumbnails reflects the parent. Children
		/// that are not Server instances are always passed on, and Server children only when
		/// connected or when disconnected ones are shown.
		/// </summary>
		public override void AddToThumbnailList(ArrayList list)
		{
			InheritSettings();

			foreach (RDCTreeNode node in Nodes)
			{
				Server s = node as Server;
				
				if (showDisconnectedThumbnails || s == null || s.IsConnected())	
					node.AddToThumbnailList(list);
			}
		}

		/// <summary>
		/// An empty group reports anyConnected false and allConnected true.
		/// </summary>
		public void AnyOrAllConnected(out bool anyConnected, out bool allConnected)
		{
			anyConnected = false;
			allConnected = true;

			foreach (RDCTreeNode node in Nodes)
			{
				if (node.IsConnected())
					anyConnected = true;
				else
					allConnected = false;
			}
		}

		/// <summary>
		/// Returns false as soon as the base refuses. Otherwise it copies the parent's display
		/// flags only when inheritDisplay is set and the parent is a Group, so a top-level group
		/// keeps its own values.
		/// </summary>
		public override bool InheritSettings()
		{
			if (! base.InheritSettings())
				return false;

			Group parentGroup = Parent as Group;
			if (parentGroup != null && inheritDisplay)
			{
				liveThumbnailUpdates = parentGroup.liveThumbnailUpdates;
				showDisconnectedThumbnails = parentGroup.showDisconnectedThumbnails;
			}
			return true;
		}

		// called by client to insert something in the middle like a normal group:
		public virtual RDCTreeNode DropInsert(int index, RDCTreeNode draggedNode)
		{
			// The dragged node is detached from its current place before being inserted at index;
			// subclasses override this to insert a reference instead.
			draggedNode.Remove();
			Nodes.Insert(index, draggedNode);
			return draggedNode;
		}

		// called by client to insert at the end like a normal group:
		public virtual RDCTreeNode DropAppend(RDCTreeNode draggedNode)
		{
			draggedNode.Remove();
			Nodes.Add(draggedNode);
			return draggedNode;
		}

		/// <summary>
		/// This handler is attached to the dialog's VisibleChanged event and puts focus on the server
		/// name.
		/// </summary>
		private void dlg_VisibleChanged(object sender, EventArgs e)
		{
			ServerDialog dlg = sender as ServerDialog;
			dlg.serverNameTextBox.Focus();
		}	
	}
}
