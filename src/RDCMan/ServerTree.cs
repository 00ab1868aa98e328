using System;
using System.Drawing;
using System.Windows.Forms;

namespace RDCMan
{
    /// <summary>
    /// The tree of groups and servers. Nodes are kept at their place in the sort order, selecting
    /// a node shows it in the client panel, and nodes can be dragged onto groups and servers.
    /// </summary>
    public class ServerTree : TreeView
    {
        /// <summary>
        /// Stands for the top level in the Parent combos.
        /// </summary>
        public const string RootName = "[Top level]";

        private ServerTreeSortOrder sortOrder = ServerTreeSortOrder.ByName;
        private int suspendSortCount = 0;
        // The node whose thumbnails or session the client panel shows.
        private RDCTreeNode shownNode;
        // Set while nodes are taken out and put back, so that the selection events show nothing.
        private bool moving = false;
        private RDCTreeNode draggedNode;

        public ServerTree()
        {
            Dock = DockStyle.Left;
            Width = 200;
            HideSelection = false;
            AllowDrop = true;
            ImageList = new ImageList();
            // A blank placeholder image for each ImageConstants value.
            foreach (ImageConstants index in Enum.GetValues(typeof(ImageConstants)))
                ImageList.Images.Add(new Bitmap(16, 16));
        }

        public ServerTreeSortOrder SortOrder
        {
            get { return sortOrder; }
            set
            {
                sortOrder = value;
                Sort(Nodes);
                DrawThumbnailsAgain();
            }
        }

        public void SuspendSort()
        {
            ++suspendSortCount;
        }

        public void ResumeSort()
        {
            if (--suspendSortCount == 0)
            {
                Sort(Nodes);
                DrawThumbnailsAgain();
            }
        }

        public void AddGroup(Group group, Group parent)
        {
            group.ChangeImageIndex(ImageConstants.Group);
            Place(parent == null ? Nodes : parent.Nodes, group);
            group.Invalidate();
        }

        public void AddServer(Group group, Server server)
        {
            server.ChangeImageIndex(ImageConstants.Disconnected);
            Place(group.Nodes, server);
            server.Invalidate();
            // Servers added while sorting is suspended are drawn when it resumes.
            if (suspendSortCount == 0)
                DrawThumbnailsAgain();
        }

        public Group FindGroupByName(string fullPath)
        {
            return FindGroupByName(Nodes, fullPath);
        }

        private Group FindGroupByName(TreeNodeCollection nodes, string fullPath)
        {
            foreach (TreeNode node in nodes)
            {
                Group group = node as Group;
                if (group == null)
                    continue;
                if (group.FullPath == fullPath)
                    return group;
                group = FindGroupByName(group.Nodes, fullPath);
                if (group != null)
                    return group;
            }
            return null;
        }

        public TreeNodeCollection FindParentCollectionByName(string fullPath)
        {
            if (fullPath == RootName)
                return Nodes;
            return FindGroupByName(fullPath).Nodes;
        }

        public void MoveNode(RDCTreeNode node, TreeNodeCollection newParent, bool isSelected)
        {
            Reposition(node, newParent);
            node.Invalidate();
        }

        /// <summary>
        /// The node takes its sort place again and the inherited settings of the whole tree are
        /// worked out anew. Entries of a renamed server take its text, and shown thumbnails are
        /// drawn again, as they are when a server is added.
        /// </summary>
        public void NodeChanged(RDCTreeNode node)
        {
            Reposition(node, ParentNodes(node));
            foreach (RDCTreeNode child in Nodes)
                child.Invalidate();

            Server server = node as Server;
            if (server != null)
            {
                foreach (Group group in new Group[] { Group.ConnectedGroup, Group.ReconnectGroup })
                {
                    foreach (ServerRef serverRef in group.Nodes)
                    {
                        if (serverRef.Server == server)
                            serverRef.Text = server.Text;
                    }
                }
            }

            DrawThumbnailsAgain();
        }

        private void DrawThumbnailsAgain()
        {
            Group shownGroup = shownNode as Group;
            if (shownGroup != null)
            {
                shownGroup.Hide();
                shownGroup.Show();
            }
        }

        public void ChangeImageIndex(RDCTreeNode node, ImageConstants index)
        {
            if (node.ChangeImageIndex(index) && sortOrder == ServerTreeSortOrder.ByTypeThenByName &&
                node.TreeView == this)
            {
                Reposition(node, ParentNodes(node));
            }
        }

        /// <summary>
        /// A node that can't be removed is asked too: it refuses and tells the user why. What the
        /// client panel shows of the node is hidden first, and shown again if it stays.
        /// </summary>
        public void DoRemove(RDCTreeNode node)
        {
            RDCTreeNode shown = null;
            for (TreeNode parent = shownNode; parent != null; parent = parent.Parent)
            {
                if (parent == node)
                    shown = shownNode;
            }
            if (shown != null)
                Deselect();
            if (!node.RequestRemove(ParentNodes(node)) && shown != null)
                SelectedNode = shown;
        }

        /// <summary>
        /// Selects nothing and hides what the client panel shows, before nodes leave the tree.
        /// </summary>
        public void Deselect()
        {
            SelectedNode = null;
            ShowNode(null);
        }

        private void ShowNode(RDCTreeNode node)
        {
            if (node == shownNode)
                return;
            if (shownNode != null)
                shownNode.Hide();
            shownNode = node;
            if (node != null)
                node.Show();
        }

        private TreeNodeCollection ParentNodes(TreeNode node)
        {
            return node.Parent == null ? Nodes : node.Parent.Nodes;
        }

        /// <summary>
        /// Puts the node into the collection at its sort place, or at the end while sorting is
        /// suspended.
        /// </summary>
        private void Place(TreeNodeCollection nodes, RDCTreeNode node)
        {
            if (suspendSortCount > 0)
            {
                nodes.Add(node);
                return;
            }
            ServerTreeSortComparer comparer = new ServerTreeSortComparer(sortOrder);
            int index = 0;
            while (index < nodes.Count && comparer.Compare(nodes[index], node) <= 0)
                ++index;
            nodes.Insert(index, node);
        }

        private void Reposition(RDCTreeNode node, TreeNodeCollection newParent)
        {
            bool wasSelected = SelectedNode == node;
            moving = true;
            try
            {
                node.Remove();
                Place(newParent, node);
                if (wasSelected)
                    SelectedNode = node;
            }
            finally
            {
                moving = false;
            }
        }

        private void Sort(TreeNodeCollection nodes)
        {
            TreeNode[] sorted = new TreeNode[nodes.Count];
            nodes.CopyTo(sorted, 0);
            Array.Sort(sorted, new ServerTreeSortComparer(sortOrder));
            for (int i = 0; i < sorted.Length; i++)
            {
                if (nodes[i] != sorted[i])
                {
                    TreeNode selected = SelectedNode;
                    moving = true;
                    try
                    {
                        nodes.Clear();
                        nodes.AddRange(sorted);
                        SelectedNode = selected;
                    }
                    finally
                    {
                        moving = false;
                    }
                    break;
                }
            }
            foreach (TreeNode node in sorted)
                Sort(node.Nodes);
        }

        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            base.OnAfterSelect(e);
            if (!moving)
                ShowNode(SelectedNode as RDCTreeNode);
        }

        /// <summary>
        /// A node may be dropped where it allows it. Dropped on a server it goes into that
        /// server's group, so the group must take it too. A group is never dropped into itself.
        /// </summary>
        public bool CanDropOn(RDCTreeNode dragged, RDCTreeNode target)
        {
            if (dragged == null || target == null || target == dragged)
                return false;
            for (TreeNode node = target.Parent; node != null; node = node.Parent)
            {
                if (node == dragged)
                    return false;
            }
            if (!dragged.CanDrop(target))
                return false;
            return target is Group || dragged.CanDrop(target.Parent as RDCTreeNode);
        }

        /// <summary>
        /// Drops the node through the target group, or through the target server's group, and
        /// selects the node that group gives back.
        /// </summary>
        public void DropOn(RDCTreeNode dragged, RDCTreeNode target)
        {
            if (!CanDropOn(dragged, target))
                return;
            RDCTreeNode result;
            Group group = target as Group;
            if (group != null)
                result = group.DropAppend(dragged);
            else
                result = (target.Parent as Group).DropInsert(target.Index, dragged);
            NodeChanged(result);
            SelectedNode = result;
        }

        protected override void OnItemDrag(ItemDragEventArgs e)
        {
            base.OnItemDrag(e);
            draggedNode = e.Item as RDCTreeNode;
            if (draggedNode != null && draggedNode.CanDrag())
                DoDragDrop(draggedNode, DragDropEffects.Move);
            draggedNode = null;
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            e.Effect = CanDropOn(draggedNode, NodeAt(e)) ? DragDropEffects.Move : DragDropEffects.None;
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);
            DropOn(draggedNode, NodeAt(e));
        }

        private RDCTreeNode NodeAt(DragEventArgs e)
        {
            return GetNodeAt(PointToClient(new Point(e.X, e.Y))) as RDCTreeNode;
        }
    }
}
