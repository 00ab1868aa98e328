/*
 * Builds the dialog used to add a group or edit its properties. It has a Group Settings tab with
 * the name and parent, the logon, remote desktop and local resources tabs created by the base, and
 * a Display Settings tab with the inherit and thumbnail check boxes. NewAddDialog applies
 * defaults, while NewPropertiesDialog leaves the values for the caller to fill. The parent combo
 * lists the root plus the paths of groups that accept child groups, skipping the edited group's
 * subtree. IsValid rejects empty names and names containing the tree's path separator.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RDCMan
{
	public class GroupDialog : SettingsDialog
	{
		public System.Windows.Forms.Label GroupNameLabel;
		private System.Windows.Forms.GroupBox groupGroupBox;
		private System.Windows.Forms.Label groupLabel;
		public System.Windows.Forms.TextBox GroupNameTextBox;
		public System.Windows.Forms.ComboBox groupComboBox;
		public System.Windows.Forms.CheckBox InheritDisplayCheckBox;
		private System.Windows.Forms.GroupBox displayGroupBox;
		public System.Windows.Forms.CheckBox LiveThumbnailUpdatesCheckBox;
		public System.Windows.Forms.CheckBox ShowDisconnectedThumbnailsCheckBox;
		private System.Windows.Forms.TabPage groupSettingsTabPage;
		private System.Windows.Forms.TabPage displaySettingsTabPage;

		//---------------------------------------------------

		private GroupDialog(Group group)
			: base(group)
		{
			GroupNameLabel = new Label();
			GroupNameTextBox = new TextBox();
			groupLabel = new Label();
			groupComboBox = new ComboBox();
			groupGroupBox = new GroupBox();
			displayGroupBox = new GroupBox();
			InheritDisplayCheckBox = new CheckBox();
			LiveThumbnailUpdatesCheckBox = new CheckBox();
			ShowDisconnectedThumbnailsCheckBox = new CheckBox();
			// Layout is suspended while the controls are configured and resumed at the end with
			// ResumeLayout(false) followed by PerformLayout.
			SuspendLayout();

			this.groupSettingsTabPage = new System.Windows.Forms.TabPage();
			this.displaySettingsTabPage = new System.Windows.Forms.TabPage();

			// TabIndex counts up per control within a page and restarts at 0 for the display page.
			int tabIndex = 0;
			
			// GroupNameLabel

			GroupNameLabel.Location = FormTools.NewLocation(0, 0);
			GroupNameLabel.Size = new System.Drawing.Size(120, 20);
			GroupNameLabel.TabIndex = tabIndex++;
			GroupNameLabel.Text = "&Group name:";
			GroupNameLabel.TextAlign = ContentAlignment.MiddleRight;

			// GroupNameTextBox
			
			GroupNameTextBox.Location = FormTools.NewLocation(1, 0);
			GroupNameTextBox.Size = new System.Drawing.Size(180, 20);
			GroupNameTextBox.TabIndex = tabIndex++;

			// groupLabel

			groupLabel.Location = FormTools.NewLocation(0, 1);
			groupLabel.Size = new System.Drawing.Size(120, 20);
			groupLabel.TabIndex = tabIndex++;
			// The label is not a tab stop; its "&n" mnemonic moves focus to the next control in
			// tab order, the combo.
			groupLabel.TabStop = false;
			groupLabel.Text = "Pare&nt:";
			groupLabel.TextAlign = ContentAlignment.MiddleRight;

			// groupComboBox

			groupComboBox.Location = FormTools.NewLocation(1, 1);
			groupComboBox.Size = new System.Drawing.Size(180, 20);
			groupComboBox.TabIndex = tabIndex++;
			// DropDownList limits the user's choice to the paths PopulateGroupCombo added.
			groupComboBox.DropDownStyle = ComboBoxStyle.DropDownList;

			// groupSettingsTabPage

			groupSettingsTabPage.BackColor = System.Drawing.SystemColors.Control;
			groupSettingsTabPage.Controls.Add(GroupNameLabel);
			groupSettingsTabPage.Controls.Add(GroupNameTextBox);
			groupSettingsTabPage.Controls.Add(groupLabel);
			groupSettingsTabPage.Controls.Add(groupComboBox);

			int tabPageNum = 0;
			groupSettingsTabPage.Location = FormTools.TopLeftLocation();
			groupSettingsTabPage.Name = "GroupSettingsTabPage";
			groupSettingsTabPage.TabIndex = tabPageNum++;
			groupSettingsTabPage.Text = "Group Settings";
			this.TabControl.Controls.Add(this.groupSettingsTabPage);

			// Each Create*TabPage call takes the next page number and returns the one after it.
			tabPageNum = CreateLogonSettingsTabPage(tabPageNum);
			tabPageNum = CreateRemoteDesktopTabPage(tabPageNum);
			tabPageNum = CreateLocalResourcesTabPage(tabPageNum);

			// InheritDisplayCheckBox
			
			tabIndex = 0;

			InheritDisplayCheckBox.Location = FormTools.NewLocation(1, 0);
			InheritDisplayCheckBox.Size = new System.Drawing.Size(152, 20);
			InheritDisplayCheckBox.TabIndex = tabIndex++;
			InheritDisplayCheckBox.Text = "In&herit from parent";
			InheritDisplayCheckBox.CheckedChanged += new EventHandler(InheritDisplayCheckBox_CheckedChanged);

			// LiveThumbnailUpdatesCheckBox

			LiveThumbnailUpdatesCheckBox.Location = FormTools.NewLocation(1, 1);
			LiveThumbnailUpdatesCheckBox.Size = new System.Drawing.Size(152, 20);
			LiveThumbnailUpdatesCheckBox.TabIndex = tabIndex++;
			LiveThumbnailUpdatesCheckBox.Text = "&Live thumbnail updates";

			// ShowDisconnectedThumbnailsCheckBox

			ShowDisconnectedThumbnailsCheckBox.Location = FormTools.NewLocation(1, 2);
			ShowDisconnectedThumbnailsCheckBox.Size = new System.Drawing.Size(200, 20);
			ShowDisconnectedThumbnailsCheckBox.TabIndex = tabIndex++;
			ShowDisconnectedThumbnailsCheckBox.Text = "Show &disconnected thumbnails";

			// displaySettingsTabPage
			
			this.displaySettingsTabPage.BackColor = System.Drawing.SystemColors.Control;
			this.displaySettingsTabPage.Controls.Add(InheritDisplayCheckBox);
			this.displaySettingsTabPage.Controls.Add(LiveThumbnailUpdatesCheckBox);
			this.displaySettingsTabPage.Controls.Add(ShowDisconnectedThumbnailsCheckBox);
			this.displaySettingsTabPage.Location = FormTools.TopLeftLocation();
			this.displaySettingsTabPage.Name = "DisplaySettingsTabPage";
			// This page's TabIndex is fixed at 2 rather than taken from tabPageNum.
			this.displaySettingsTabPage.TabIndex = 2;
			this.displaySettingsTabPage.Text = "Display Settings";
			this.TabControl.Controls.Add(this.displaySettingsTabPage);

			// every tab page the size of the logon page

			groupSettingsTabPage.Size = LogonSettingsTabPage.Size;
			displaySettingsTabPage.Size = LogonSettingsTabPage.Size;

			// tabIndex here continues past the three display check boxes, so the buttons start at
			// 3.
			InitButtons(TabControl, tabIndex);

			ResumeLayout(false);
			PerformLayout();
		}

		//-------------------------------------------------

		private void InheritDisplayCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			InheritDisplayCheckChanged();
		}

		/// <summary>
		/// The two display check boxes are editable only while inheriting is off; this runs on each
		/// change to the inherit box.
		/// </summary>
		private void InheritDisplayCheckChanged()
		{
			 LiveThumbnailUpdatesCheckBox.Enabled = ! InheritDisplayCheckBox.Checked;
			 ShowDisconnectedThumbnailsCheckBox.Enabled = ! InheritDisplayCheckBox.Checked;
		}

		// fill in the "Parent" combo from the server tree
		public void PopulateGroupCombo(Group group)
		{
			ServerTree serverTree = MainForm.TheForm.ServerTree;
			// The root is the first entry, ahead of every group path.
			groupComboBox.Items.Add(ServerTree.RootName);
			PopulateGroupCombo(serverTree.Nodes, group);
		}

		// look for possible parents recursively,
		// disallow dropping "onto" ourself, or groups that don't allow it
		private void PopulateGroupCombo(
			TreeNodeCollection nodes, Group stopGroup)
		{
			// The recursion skips stopGroup and never enters it, so a group can't be made a child
			// of itself or of a descendant. Groups that refuse child groups are left out of the
			// list, but their children are still searched.
			foreach (TreeNode node in nodes)
			{
				Group group = node as Group;
				if (group != null && group != stopGroup)
				{
					if (group.CanAddGroups())
						groupComboBox.Items.Add(group.FullPath);

					PopulateGroupCombo(group.Nodes, stopGroup);
				}
			}
		}

		//---------------------------------------------------

		protected override void SetDefaults()
		{
			base.SetDefaults();

			// New groups default to inheriting display settings, with both thumbnail options on.
			InheritDisplayCheckBox.Checked = true;
			LiveThumbnailUpdatesCheckBox.Checked = true;
			ShowDisconnectedThumbnailsCheckBox.Checked = true;
		}

		//---------------------------------------------------

		public static GroupDialog NewAddDialog()
		{
			// A null group marks an add dialog, and SetDefaults checks all three display boxes.
			GroupDialog dlg = new GroupDialog(null);
			dlg.SetDefaults();
			dlg.acceptButton.Text = "Add";
			dlg.Text = "Add Group";
			return dlg;
		}

		//---------------------------------------------------

		public static GroupDialog NewPropertiesDialog(Group group)
		{
			// No defaults are applied here; the caller fills the controls from the group.
			GroupDialog dlg = new GroupDialog(group);
			dlg.acceptButton.Text = "OK";
			dlg.Text = "Group Properties";
			return dlg;
		}

		//---------------------------------------------------

		protected override bool IsValid()
		{
			// The checks run in order: empty name, then path separator, then the base checks. Each
			// failure shows a message and puts focus back on the name box.
			string groupName = GroupNameTextBox.Text;
			if (groupName.Length == 0)
			{
				MessageBox.Show("Please enter a group name", "RDCMan");
				GroupNameTextBox.Focus();
				return false;
			}

			string separator = MainForm.TheForm.ServerTree.PathSeparator;
			if (groupName.IndexOf(separator) != -1)
			{
				MessageBox.Show("Group name may not contain path seperator \"" +
					separator + "\"");
				GroupNameTextBox.Focus();
				return false;
			}

			return base.IsValid();
		}

	}
}
