/*
 * Defines groups the user can't drag, edit or remove: a shared base that marks itself virtual, a
 * built-in layer that refuses those actions with messages and skips saving, and the Connected and
 * Reconnect groups. Reconnect accepts dragged servers by adding one reference per server instead
 * of moving the dragged node.
 */
using System.Windows.Forms;
namespace RDCMan
{
	public class VirtualGroup : Group
	{
		protected VirtualGroup()
		{
			IsVirtual = true;
			ChangeImageIndex(ImageConstants.Group);
		}

		/// <summary>
		/// Accepts either a Server or a ServerRef and returns the underlying server.
		/// </summary>
		protected Server GetServerFromBase(ServerBase serverBase)
		{
			Server server = serverBase as Server;
			if (server == null)
				server = ((ServerRef) serverBase).Server;
			return server;
		}

		/// <summary>
		/// Returns the child reference pointing at the given server, or null if there is none.
		/// </summary>
		protected ServerRef FindServer(Server server)
		{
			foreach (ServerRef node in Nodes)
				if (node.Server == server)
					return node;
			return null;
		}

	}
	
	public class BuiltinVirtualGroup : VirtualGroup
	{
		/// <summary>
		/// Removal is refused with a hint naming the group's View menu item.
		/// </summary>
		public override bool RequestRemove(TreeNodeCollection parentNodes)
		{
			string msg = 
				string.Format("Use the View.{0} Group menu item to hide the {0} group",
				Text);
			MessageBox.Show(MainForm.TheForm, msg, "RDCMan",
				MessageBoxButtons.OK, MessageBoxIcon.Information);
			return false;
		}

		public override bool CanDrag()
		{
			return false;
		}
		
		public override bool CanAddGroups()
		{
			return false;
		}
		
		public override bool CanDropGroups()
		{
			return false;
		}

		public override bool CanEditProperties()
		{
			return false;
		}

		public override bool CanRemove()
		{
			return false;
		}

		public override void DoPropertiesDialog()
		{
			string msg =
				string.Format("You can't edit the {0} group's properties", Text);
			MessageBox.Show(MainForm.TheForm, msg, "RDCMan",
				MessageBoxButtons.OK, MessageBoxIcon.Information);

		}

		public override void WriteXml(System.Xml.XmlTextWriter tw)
		{
			// don't save builtin groups in the .rdg file.
		}
	}

	
	public class ConnectedGroup : BuiltinVirtualGroup
	{
		public ConnectedGroup()
		{
			Text = "Connected";
		}

		public override bool CanDrop(RDCTreeNode targetNode)
		{
			return false;
		}

		public override bool CanAddServers()
		{
			return false;
		}
		
		public override bool CanDropServers()
		{
			return false;
		}

		/// <summary>
		/// Thumbnails are hidden before the question that follows, even if it is answered No.
		/// </summary>
		public override void Disconnect()
		{
			Hide();
			base.Disconnect();
		}

		/// <summary>
		/// Left empty so that a removal request does not remove the children.
		/// </summary>
		public override void DoRemove()
		{
		}
	}

	public class ReconnectGroup : BuiltinVirtualGroup
	{
		public ReconnectGroup()
		{
			Text = "Reconnect";
		}
		
		public override bool CanAddServers()
		{
			return false;
		}
		
		public override bool CanDropServers()
		{
			return true;
		}

		public override void DoRemove()
		{
		}

		/// <summary>
		/// A server already referenced here returns its existing reference, so each server appears
		/// at most once. Otherwise a new ServerReconnectRef is inserted at index, and the dragged
		/// node stays where it was.
		/// </summary>
		public override RDCTreeNode DropInsert(
							int index, RDCTreeNode draggedNode)
		{
			ServerBase serverBase = draggedNode as ServerBase;
			Server server = GetServerFromBase(serverBase);
			ServerRef existingRef = FindServer(server);
			if (existingRef != null)
				return existingRef;
			
			ServerRef reconnectRef =
				new ServerReconnectRef(server);
			Nodes.Insert(index, reconnectRef);
			return reconnectRef;
		}

		/// <summary>
		/// Same as DropInsert, but a new reference is appended at the end.
		/// </summary>
		public override RDCTreeNode DropAppend(
							RDCTreeNode draggedNode)
		{
			ServerBase serverBase = draggedNode as ServerBase;
			Server server = GetServerFromBase(serverBase);
			ServerRef existingRef = FindServer(server);
			if (existingRef != null)
				return existingRef;
			
			ServerRef reconnectRef =
				new ServerReconnectRef(server);
			Nodes.Add(reconnectRef);
			return reconnectRef;
		}
	}
}
