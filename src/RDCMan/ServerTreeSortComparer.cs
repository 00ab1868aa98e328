using System;
using System.Collections;
using System.Windows.Forms;

namespace RDCMan
{
    // Tree node comparer that sorts according to a ServerTreeSortOrder
    public class ServerTreeSortComparer : IComparer
    {
        /// <summary>
        /// Public and not read-only, so the order can be switched without making a new comparer.
        /// </summary>
        public ServerTreeSortOrder SortOrder;
        public ServerTreeSortComparer(ServerTreeSortOrder sortOrder)
        {
            this.SortOrder = sortOrder;
        }

        /// <summary>
        /// Both arguments are treated as TreeNode. Under the type-first order, a higher ImageIndex
        /// sorts first. Nodes with the same image, and every node in the name-only order, are
        /// compared by String.Compare on their text, using the current culture.
        /// </summary>
        public int Compare(Object obj1, Object obj2)
        {
            TreeNode node1 = obj1 as TreeNode;
            TreeNode node2 = obj2 as TreeNode;
            int result;
            if (this.SortOrder == ServerTreeSortOrder.ByTypeThenByName)
            {
                // Sort by type unless images are the same
                result = node2.ImageIndex - node1.ImageIndex;
                if (result != 0)
                {
                    return result;
                }
            }
            
            // Otherwise sort by name
            return String.Compare(node1.Text, node2.Text);
        }
    }
}
