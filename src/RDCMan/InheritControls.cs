using System.Drawing;
using System.Windows.Forms;

namespace RDCMan
{
    /// <summary>
    /// The "inherit" row at the top of a settings page. While FromParentCheck is checked the page's
    /// other controls are disabled, since their values come from elsewhere.
    /// </summary>
    public class InheritControls
    {
        public CheckBox FromParentCheck;
        private TabPage page;
        // The kind the check box stands for when checked.
        private InheritType kind = InheritType.FromParent;

        /// <summary>
        /// Adds the row and returns the next one, where the page's own controls start.
        /// </summary>
        public int Create(TabPage page, int row)
        {
            this.page = page;
            FromParentCheck = new CheckBox();
            FromParentCheck.Location = FormTools.NewLocation(0, row);
            FromParentCheck.Size = new Size(300, 20);
            FromParentCheck.TabIndex = row;
            FromParentCheck.Text = "&Inherit from parent";
            FromParentCheck.CheckedChanged += FromParentCheck_CheckedChanged;
            page.Controls.Add(FromParentCheck);
            return row + 1;
        }

        private void FromParentCheck_CheckedChanged(object sender, System.EventArgs e)
        {
            EnableControls();
        }

        private void EnableControls()
        {
            foreach (Control control in page.Controls)
            {
                if (control != FromParentCheck)
                    control.Enabled = !FromParentCheck.Checked;
            }
        }

        /// <summary>
        /// Shows the setting's kind and where its values come from: the parent's path, or the
        /// group for FromGroup.
        /// </summary>
        public void UpdateSettings(InheritSettingsType settings, string parentPath)
        {
            kind = settings.Kind == InheritType.FromGroup ? InheritType.FromGroup : InheritType.FromParent;
            string source = kind == InheritType.FromGroup ? settings.GroupName : parentPath;
            FromParentCheck.Text = (kind == InheritType.FromGroup ? "&Inherit from group " : "&Inherit from parent ") + source;
            FromParentCheck.Checked = settings.Kind != InheritType.None;
            EnableControls();
        }

        public InheritType GetInheritType()
        {
            return FromParentCheck.Checked ? kind : InheritType.None;
        }

        /// <summary>
        /// A page that goes on inheriting from a group that is no longer in the tree is refused.
        /// An Add dialog has no node and is always valid.
        /// </summary>
        public bool IsValid(string description, RDCTreeNode node)
        {
            if (node == null || GetInheritType() != InheritType.FromGroup)
                return true;

            string groupName = node.GetInheritSettings(description).GroupName;
            if (MainForm.TheForm.ServerTree.FindGroupByName(groupName) != null)
                return true;

            MessageBox.Show(description + " inherit from group \"" + groupName +
                "\", which no longer exists", "RDCMan");
            return false;
        }
    }
}
