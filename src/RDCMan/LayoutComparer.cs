/*
 * Orders servers for the thumbnail grid: larger thumbnail scale first, then shallower tree depth,
 * then tree position. Tree position compares sibling indices under a shared parent, and otherwise
 * the ancestors' indices.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace RDCMan
{
    public class LayoutComparer : IComparer
    {
        public int Compare(Object obj1, Object obj2)
        {
            ServerBase c1 = obj1 as ServerBase;
            ServerBase c2 = obj2 as ServerBase;

            // Reversed operands put bigger scales first, e.g. c1 at scale 2 against c2 at scale 1
            // gives -1.
            int cmp = c2.GetThumbnailScale() - c1.GetThumbnailScale();
            if (cmp != 0)
            {
                return cmp;
            }
            cmp = c1.GetDepth() - c2.GetDepth();
            if (cmp != 0)
            {
                return cmp;
            }

            TreeNode node1 = c1.Parent;
            TreeNode node2 = c2.Parent;                      
            if (node1 == node2)
            {
                // Siblings keep their tree order; the result stays 0 only when no compared index
                // differs.
                cmp = c1.Index - c2.Index;
            }
            else
            {
                // Depths are equal here, so both ancestor chains reach null together. The level
                // nearest the root with a differing index decides the order.
                while (node1 != null)
                {
                    if (node1.Index != node2.Index)
                        cmp = node1.Index - node2.Index;             
                    node1 = node1.Parent;
                    node2 = node2.Parent;
                }
            }
            return cmp;
        }
    }
}
