/*
 * Lays out a group's servers as a grid of thumbnails in a scrolling panel. ShowThumbnails switches
 * the group into thumbnail mode, collects its servers and sorts them with LayoutComparer.
 * DrawThumbnails then gives each server a square block of cells, whose side is its thumbnail
 * scale, and walks that grid row by row to size and place each label and client once.
 * HideThumbnails turns the same saved list back off. Resizing the panel resizes the selected
 * server or thumbnail-mode group.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace RDCMan
{
    public class ClientPanel : Panel
    {
        public int thumbnailWidth;
        public int thumbnailHeight;
        public int thumbnailHorzSpace;
        public int thumbnailVertSpace;
        public bool thumbnailSizeInPixels = true;
        /// <summary>
        /// Column count of the last layout; in pixel mode DrawThumbnails skips relayout when the
        /// new count equals it, so 0 forces a full layout.
        /// </summary>
        int numThumbnailAcross = 0;
        int thumbnailLabelHeight;
        ArrayList thumbnailList;

        public ClientPanel()
        {
            Dock = DockStyle.Fill;
            thumbnailList = new ArrayList(0);
            SizeChanged += ClientPanel_SizeChanged;
        }

        public void ShowThumbnails(Group group)
        {
            // Reset so the column-count shortcut in DrawThumbnails cannot skip laying out the new
            // list.
            numThumbnailAcross = 0;
            if (!group.IsInThumbnailMode)
            {
                group.Hide();
                group.IsInThumbnailMode = true;
            }

            LayoutComparer comp = new LayoutComparer();
            thumbnailList = new ArrayList(group.Nodes.Count);
            group.AddToThumbnailList(thumbnailList);
            thumbnailList.Sort(comp);
            
            DrawThumbnails();
        }

        public void DrawThumbnails ()
        {
            int x, y, i, j;
            int tabIndex = 1;
            int nsize = thumbnailList.Count;
            // It's possible that all the servers were deleted w/o exiting
            // thumbnail mode.
            if (nsize == 0)
            {
                return;
            }
            AutoScroll = false;

            MainForm form = MainForm.TheForm;
            RDCSize size;
            if (form.ThumbnailSizeInPixels)
            {
                size = form.ThumbnailSize;
                thumbnailWidth = size.Width;
                thumbnailHeight = size.Height;
                thumbnailHorzSpace = form.ThumbnailHorzSpace;
                thumbnailVertSpace = form.ThumbnailVertSpace;
            }
            else
            {
                // Percentage mode scales with the panel, e.g. width 1000 at 20 percent gives 200,
                // and the result is written back as the form's thumbnail size.
                thumbnailWidth = this.Width * form.ThumbnailPercentage / 100;
                thumbnailHeight = this.Height * form.ThumbnailPercentage / 100;
                thumbnailHorzSpace = form.ThumbnailHorzSpace;
                thumbnailVertSpace = form.ThumbnailVertSpace;
                form.ThumbnailSize = new RDCSize(thumbnailWidth, thumbnailHeight);
            }

            // Each column takes its width plus one space, and one more space is kept at the edge,
            // e.g. client width 1000, thumbnail 200, space 10 gives 990 / 210 = 4.
            int newNumThumbnailAcross =
                (this.ClientRectangle.Width - thumbnailHorzSpace) /
                (thumbnailWidth + thumbnailHorzSpace);


            // In pixel mode the thumbnail size is fixed, so an unchanged column count means the
            // current placement still holds and only scrolling is restored.
            if (form.ThumbnailSizeInPixels && newNumThumbnailAcross == numThumbnailAcross)
            {
                AutoScroll = true;
                return;
            }
            ServerLabel label =
                (thumbnailList[0] as ServerBase).GetLabel();
            thumbnailLabelHeight = label.Font.Height * 2 - 4;
            SuspendLayout();
            numThumbnailAcross = newNumThumbnailAcross;
            // The list is sorted largest scale first, so this is the largest scale. The grid gets
            // enough rows for every server at that scale and at least that many columns, so an
            // oversized block still fits.
            int maxSize = (thumbnailList[0] as ServerBase).GetThumbnailScale();
            ServerBase[,] layout = 
                new ServerBase[nsize * maxSize, Math.Max(newNumThumbnailAcross, maxSize)];
            
            foreach (ServerBase server in thumbnailList)
            {
                i = 0;
                j = 0;
                while (true)
                {
                    // For each server the scan starts at the origin and runs left to right, top to
                    // bottom. A free cell takes the block if it fits within the columns, and a
                    // row's first cell always takes it, so an oversized block starts a row.
                    if (layout[j, i] == null)
                    {
                        maxSize= server.GetThumbnailScale();
                        if (i + maxSize  <= newNumThumbnailAcross || i == 0)
                        {
                            // "size" is the thumbnail scale factor as an integer
                            for (int r = 0; r < maxSize; r++)
                            {
                                for (int s = 0; s < maxSize; s++)
                                {
                                    // Every cell of the block points at the same server, e.g.
                                    // scale 2 at row 0, column 1 fills rows 0 to 1 and columns 1
                                    // to 2.
                                    layout[j + s, i + r] = server;
                                }
                            }
                            break; // found a place to put it
                        }
                        else
                        {
                            i = 0;
                            j++;
                            // drop thru and try again
                        }
                    }
                    else
                    {
                        // try the next place
                        if (++i >= newNumThumbnailAcross)
                        {
                            i = 0;
                            j++;
                        }
                    }
                }
            }
            // Marks servers already placed, indexed by ThumbnailListIndex, which must be distinct
            // for each server and below nsize.
            BitArray done = new BitArray(nsize);
            // now layout servers, row by row
            int numDone = 0;
            i = j = 0;

            // iterate until all done
            while (numDone < nsize)
            {
                // An empty cell ends the current row; the loop stops once each server has been
                // placed.
                ServerBase server = layout[j, i];
                if (server == null)
                {
                    i = 0;
                    j++;

                    continue;
                }
                int index = server.ThumbnailListIndex;
                // A server of scale 2 or more fills several cells, so the done flag keeps it from
                // being sized and positioned more than once.
                if (!done[index])
                {
                    done[index] = true;
                    maxSize = server.GetThumbnailScale();
                    // The block absorbs the gaps it covers, e.g. scale 2, width 200, space 10
                    // gives 410; its height likewise takes in the label and vertical space of the
                    // rows it spans.
                    int newWidth = thumbnailWidth * maxSize + thumbnailHorzSpace * (maxSize - 1);
                    int newHeight = thumbnailHeight * maxSize + (thumbnailLabelHeight + thumbnailVertSpace) * (maxSize - 1);

                    server.SetIsThumbnail(true);
                    label = server.GetLabel();
                    label.TabIndex = tabIndex++;
                    server.GetClient().TabIndex = tabIndex++;
                    label.SuspendLayout();
                    Size labelSize = new Size(newWidth, thumbnailLabelHeight);
                    label.Size = labelSize;
                    label.SendToBack();
                    // Cell origin, e.g. column 2 with width 200 and space 10 gives x = 3*10 +
                    // 2*200 = 430; each row's height also includes one label.
                    x = (i + 1) * thumbnailHorzSpace + i * thumbnailWidth;
                    y = (j + 1) * thumbnailVertSpace + j * (thumbnailHeight + thumbnailLabelHeight);
                    // NOTE:  Use this to ensure no gap between label and client
                    Point location = new Point(x, y);
                    label.Location = location;
                    label.ResumeLayout();
                    location.Y = y + thumbnailLabelHeight;
                    labelSize.Height = newHeight;
                    server.SetSize(labelSize);
                    server.SetLocation(location);
                    server.Show();
                    numDone++;
                }
                // Skip this server's remaining cells in the row, e.g. a scale-2 server at column 0
                // moves the scan to column 2.
                i += layout[j, i].GetThumbnailScale();
                if (i >= newNumThumbnailAcross)
                {
                    i = 0;
                    j++;
                }
            }
            ResumeLayout();
            AutoScroll = true;
        }

        public void HideThumbnails (Group group)
        {
            if (!group.IsInThumbnailMode)
            {
                return;
            }
            // turn off inplace scrolling
            AutoScroll = false;
             group.IsInThumbnailMode = false;
            SuspendLayout();
            foreach (ServerBase server in thumbnailList)
            {
                server.SetIsThumbnail(false);
            }
            ResumeLayout();
        }

        void ClientPanel_SizeChanged(object sender, EventArgs e)
        {
            TreeNode node = MainForm.TheForm.ServerTree.SelectedNode;
            if (node == null)
            {
                // Can happen when adding the app to the layout.
                return;
            }
            // A selected server takes the full panel size unless it is showing as a thumbnail. Any
            // other node is taken as a Group, which is resized only while it is in thumbnail mode.
            ServerBase server = node as ServerBase;
            if (server != null)
            {
                // resize this one
                if (!server.GetIsThumbnail())
                {
                    server.SetSize(Size);
                }
            }
            else
            {
                Group group = node as Group;
                if (group.IsInThumbnailMode)
                {
                    group.Size = Size;
                }
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Speed up the mouse wheel by changing the delta.
            //
            e = new MouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta * 5);
            // A standard 120 notch becomes 600 before the base panel scrolls.
            base.OnMouseWheel(e);
        }
    }
}
