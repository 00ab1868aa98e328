/*
 * Defines menu items that split their work into Update and OnClick. Update refreshes Checked or
 * Enabled from the state of MainForm.TheForm. OnClick is wired to the Click event by the base
 * constructor. Some checked items keep a value in Tag, set in their constructor and cast back
 * later: a sort order, a width or a tree node. A click changes the tree's sort order, the client
 * size, the title text, group visibility or the selected node, or opens a dialog. A click never
 * sets Checked itself; Checked changes only when Update runs.
 */
using System;
using System.Windows.Forms;

namespace RDCMan
{
    public abstract class RDCMenuItem : MenuItem
    {
        public abstract void Update();
        protected abstract void OnClick();

        public RDCMenuItem() : base() 
        {
            // Wiring in the base constructor gives every subclass click handling through its
            // OnClick override alone.
            Click += new EventHandler(ClickEvent);
        }

        private void ClickEvent(object sender, EventArgs e) 
        {
            OnClick();
        }
    }

    public abstract class CheckedMenuItem : RDCMenuItem
    {        
        protected object Tag;
    }

    public class SortCheckedMenuItem: CheckedMenuItem
    {
        public SortCheckedMenuItem(ServerTreeSortOrder order)
        {
            Tag = order;
        }
        
        protected override void OnClick()
        {
            // Tag holds the boxed sort order passed to the constructor, so the cast back always
            // matches.
            MainForm.TheForm.ServerTree.SortOrder = (ServerTreeSortOrder)Tag;
        }
        
        public override void Update()
        {
            if((ServerTreeSortOrder)Tag == MainForm.TheForm.ServerTree.SortOrder)
            {
                Checked = true;
            }
            else 
            {
                Checked = false;
            }
        }
    }

    public class SizeCheckedMenuItem: CheckedMenuItem
    {
        public SizeCheckedMenuItem(int width)
        {
            Tag = width;
        }
        
        protected override void OnClick()
        {
            int width = (int)Tag;
            // Height follows 4:3 with integer division: a width of 800 gives 600, and 1366 gives
            // 4098/4 = 1024, truncated.
            int height = width * 3 / 4;
            MainForm.TheForm.SetClientSize(width, height);
        }
        
        public override void Update()
        {
          int width = (int)Tag;
          int height = width * 3 / 4;
          // Checked only when the panel is exactly this width and its derived 4:3 height.
          Checked = (MainForm.TheForm.clientPanel.Bounds.Width == width &&
                     MainForm.TheForm.clientPanel.Bounds.Height == height);
        }
    }

    public class CustomSizeCheckedMenuItem: CheckedMenuItem
    {
        protected override void OnClick()
        {
            CustomSizeDialog dialog = new CustomSizeDialog();
            dialog.widthTextBox.Text = MainForm.TheForm.clientPanel.Bounds.Width.ToString();
            dialog.heightTextBox.Text = MainForm.TheForm.clientPanel.Bounds.Height.ToString();
            DialogResult result = dialog.ShowDialog();
            if(result != DialogResult.OK)
            {
                dialog.Dispose();
                return;
            }
            
            // A null size leaves the client size as it was. The text is read before the dialog is
            // disposed.
            RDCSize size = RDCSize.FromString(dialog.widthTextBox.Text, dialog.heightTextBox.Text);
            dialog.Dispose();
            if(size != null)
            {
                MainForm.TheForm.SetClientSize(size.Width, size.Height);
            }
        }
        
        /// <summary>
        /// Checked for any panel that is not one of the four listed 4:3 sizes. For example,
        /// 1024x700 fails the height test (1024*3/4 = 768) and is checked, while 800x600 passes it,
        /// matches a listed width and is unchecked.
        /// </summary>
        public override void Update()
        {
          int width = MainForm.TheForm.clientPanel.Bounds.Width;
          int height = width * 3 / 4;
          if(height != MainForm.TheForm.clientPanel.Bounds.Height)
          {
              Checked = true;
              return;
          }
          
          switch(width)
          {
              case 640:
              case 800:
              case 1024:
              case 1280:
                  Checked = false;
                  break;
                  
              default:
                  Checked = true;
                  break;
          }
        }
    }

    public class ConnectedGroupCheckedMenuItem: CheckedMenuItem
    {
        protected override void OnClick()
        {
            // Checked still holds the value from the last Update, so the click flips the setting.
            MainForm.TheForm.ShowConnectedGroup = !Checked;
        }
        
        public override void Update()
        {
            Checked = MainForm.TheForm.ShowConnectedGroup;
        }
    }
    
    public class ReconnectGroupCheckedMenuItem: CheckedMenuItem
    {
        protected override void OnClick()
        {
            MainForm.TheForm.ShowReconnectGroup = !Checked;
        }
        
        public override void Update()
        {
            Checked = MainForm.TheForm.ShowReconnectGroup;
        }
    }
    
    public class CustomTitleTextMenuItem: RDCMenuItem
    {
        public override void Update()
        {}
        
        protected override void OnClick()
        {
            CustomTitleTextDialog dialog = new CustomTitleTextDialog();
            // Seeds the box with the current title so the user edits it rather than retyping it.
            if(MainForm.TheForm.CustomTitleText != null)
            {
              dialog.textBox.Text = MainForm.TheForm.CustomTitleText;
            }
            DialogResult result = dialog.ShowDialog();
            if(result != DialogResult.OK)
            {
                dialog.Dispose();
                return;
            }
            
            // An empty entry clears the custom title to null rather than storing an empty string.
            if(dialog.textBox.Text.Length > 0)
            {
              MainForm.TheForm.CustomTitleText = dialog.textBox.Text;
            }
            else
            {
              MainForm.TheForm.CustomTitleText = null;
            }
            dialog.Dispose();
            // The title is rebuilt only after the new text is stored, so it reflects the change.
            MainForm.TheForm.SetTitle();
        }
    }

    public class RemoveServerMenuItem: RDCMenuItem
    {
        public override void Update()
        {
            ServerTree tree = MainForm.TheForm.ServerTree;
            TreeNode node = tree.SelectedNode;
            // Enabled only for a selected ServerBase node, so a click reaches DoRemove with a
            // server.
            Enabled = ((node != null) && (node is ServerBase));
        }
    
        protected override void OnClick()
        {
            ServerTree tree = MainForm.TheForm.ServerTree;
            RDCTreeNode node = tree.SelectedNode as RDCTreeNode;
            tree.DoRemove(node);
        }        
    }
    
    public class RemoveGroupMenuItem: RDCMenuItem
    {
        public override void Update()
        {
            ServerTree tree = MainForm.TheForm.ServerTree;
            TreeNode node = tree.SelectedNode;
            // Enabled only for a selected Group, mirroring the server item above.
            Enabled = ((node != null) && (node is Group));
        }
    
        protected override void OnClick()
        {
            ServerTree tree = MainForm.TheForm.ServerTree;
            RDCTreeNode node = tree.SelectedNode as RDCTreeNode;
            tree.DoRemove(node);
        }        
    }

    public class FilePropertiesMenuItem: RDCMenuItem
    {
        public override void Update()
        {
            ServerTree tree = MainForm.TheForm.ServerTree;
            RDCTreeNode node = tree.SelectedNode as RDCTreeNode;
            // Delegates to the node whether its properties can be edited.
            Enabled = (node != null && node.CanEditProperties());
        }
    
        protected override void OnClick()
        {
            ServerTree tree = MainForm.TheForm.ServerTree;
            RDCTreeNode node = tree.SelectedNode as RDCTreeNode;
            node.DoPropertiesDialog();
        }
    }
    
    public class SysTrayMenuItem: CheckedMenuItem
    {
        public SysTrayMenuItem(RDCTreeNode node)
        {
            Tag = node;
            // The caption is copied from the node once; Update is empty, so it does not follow
            // later renames.
            Text = node.Text;
        }
        
        public override void Update()
        {}
        
        protected override void OnClick()
        {
            // Selecting the stored node in the server tree is the whole action of this tray item.
            MainForm.TheForm.ServerTree.SelectedNode = (RDCTreeNode)Tag;
        }
    }
}
