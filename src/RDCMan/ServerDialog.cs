/*
 * Builds and validates the dialog for adding a server or editing an existing server's properties.
 * The constructor lays out a server settings tab (server name, display name, '#' range bounds and
 * parent group) and a display settings tab (thumbnail scale), with the logon, remote desktop and
 * local resources tabs added between them by base-class helpers. The static factories construct
 * the dialog, call Init to fill the group list from the main form's server tree, and set the
 * caption and accept-button text. ShowDialog attaches text handlers that keep the display name
 * mirroring the server name while the two match. IsValid checks the range and both names before
 * deferring to the base checks.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RDCMan
{
    public class ServerDialog : SettingsDialog
    {
        public TextBox serverNameTextBox;  // hostname to connect to.  Can be a '#' range
        private Label serverNameLabel;
        private Label displayNameLabel;
        public TextBox displayNameTextBox; // friendly name in the tree control. Can be a '#' range
        private Label rangeLabel;          // '#' range
        private Label toLabel;
        public NumericUpDown rangeHighUpDown;
        public NumericUpDown rangeLowUpDown;
        private Label groupLabel;          // group combo
        public ComboBox groupComboBox;
        private Label thumbnailScaleLabel;
        public NumericUpDown thumbnailScaleUpDown;

        /// <summary>
        /// True while the server and display name boxes hold identical text; while it holds, edits
        /// to the server name are copied into the display name.
        /// </summary>
        private bool ServerNameMatchesDisplayName;

        private TabPage serverSettingsTabPage;
        private TabPage displaySettingsTabPage;

        /// <summary>
        /// Private, so instances come only from NewAddDialog (server is null) or
        /// NewPropertiesDialog, both of which run Init after construction.
        /// </summary>
        private ServerDialog(Server server)
            : base(server)
        {
            this.serverNameTextBox = new TextBox();
            this.serverNameLabel = new Label();
            this.groupLabel = new Label();
            this.groupComboBox = new ComboBox();
            this.thumbnailScaleLabel = new Label();
            this.thumbnailScaleUpDown = new NumericUpDown();

            this.SuspendLayout();

            //
            // Server settings tab
            //
            this.serverSettingsTabPage = new TabPage();
            this.displaySettingsTabPage = new TabPage();
            // Focus order counter for controls on the server settings tab; it is reset to zero
            // before the display tab is filled.
            int tabIndex = 0;
            this.serverNameLabel.Location = FormTools.NewLocation(0, 0);
            this.serverNameLabel.Size = new Size(120, 20);
            this.serverNameLabel.TabStop = false;
            this.serverNameLabel.Text = "&Server name:";
            this.serverNameLabel.TextAlign = ContentAlignment.MiddleRight;
            this.serverNameTextBox.Location = FormTools.NewLocation(1, 0);
            this.serverNameTextBox.Size = new Size(180, 20);
            this.serverNameTextBox.TabIndex = tabIndex++;
            this.displayNameLabel = new Label();
            this.displayNameTextBox = new TextBox();
            this.displayNameLabel.BorderStyle = BorderStyle.None;
            this.displayNameLabel.Location = FormTools.NewLocation(0, 1);
            this.displayNameLabel.Size = new Size(120, 13);
            this.displayNameLabel.TabStop = false;
            this.displayNameLabel.Text = "Display &name:";
            this.displayNameLabel.TextAlign = ContentAlignment.MiddleRight;
            this.displayNameTextBox.Location = FormTools.NewLocation(1, 1);
            this.displayNameTextBox.Size = new Size(180, 20);
            this.displayNameTextBox.TabIndex = tabIndex++;
            this.displayNameTextBox.Text = "";
            this.rangeLabel = new Label();
            this.rangeLowUpDown = new NumericUpDown();
            this.toLabel = new Label();
            this.rangeHighUpDown = new NumericUpDown();
            this.rangeLowUpDown.BeginInit();
            this.rangeHighUpDown.BeginInit();

            this.rangeLabel.BorderStyle = BorderStyle.None;
            this.rangeLabel.Location = FormTools.NewLocation(0, 2);
            this.rangeLabel.Size = new Size(120, 20);
            this.rangeLabel.TabStop = false;
            this.rangeLabel.Text = "'#' range:";
            this.rangeLabel.TextAlign = ContentAlignment.MiddleRight;
            // Both range boxes start disabled and are enabled only by OnServerNameChanged when the
            // name contains '#'; IsValid treats Enabled as meaning a range is in use.
            this.rangeLowUpDown.CausesValidation = false;
            this.rangeLowUpDown.Enabled = false;
            this.rangeLowUpDown.Location = FormTools.NewLocation(1, 2);
            this.rangeLowUpDown.Size = new Size(60, 20);
            this.rangeLowUpDown.TabIndex = tabIndex++;
            this.rangeLowUpDown.Value = 1;
            this.rangeHighUpDown.Size = new Size(60, 20);

            // align rangeHighUpDown right with the server name textbox
            int left = serverNameTextBox.Width + serverNameTextBox.Location.X - rangeHighUpDown.Width + 1;
            this.rangeHighUpDown.CausesValidation = false;
            this.rangeHighUpDown.Enabled = false;
            // With the name box at X and widths 180 and 60, left is X + 121, so this box spans X +
            // 121 to X + 181, ending one pixel past the name box's right edge at X + 180.
            this.rangeHighUpDown.Location = new Point(left, rangeLowUpDown.Location.Y);
            this.rangeHighUpDown.TabIndex = tabIndex++;
            this.rangeHighUpDown.Value = 1;

            this.rangeLowUpDown.EndInit();
            this.rangeHighUpDown.EndInit();

            // position the To label in the middle of the two
            toLabel.Size = new Size(32, 20);
            int rangeLowUpDownRight = rangeLowUpDown.Location.X + rangeLowUpDown.Width;
            this.toLabel.BorderStyle = BorderStyle.None;
            // Centres the 32-pixel label in the gap between the low box's right edge R and the
            // high box's left edge: R + (left - R) / 2 - 16, with integer division.
            this.toLabel.Location = new Point((left - rangeLowUpDownRight) / 2 + rangeLowUpDownRight - (toLabel.Width / 2),
                rangeLabel.Location.Y);
            this.toLabel.TabStop = false;
            this.toLabel.Text = "To";
            this.toLabel.TextAlign = ContentAlignment.MiddleCenter;

            this.groupLabel.Location = FormTools.NewLocation(0, 3);
            this.groupLabel.Size = new Size(120, 20);
            this.groupLabel.TabStop = false;
            this.groupLabel.Text = "Pare&nt:";
            this.groupLabel.TextAlign = ContentAlignment.MiddleRight;
            this.groupComboBox.Location = FormTools.NewLocation(1, 3);
            this.groupComboBox.Size = new Size(180, 20);
            this.groupComboBox.TabIndex = tabIndex++;
            // DropDownList restricts the choice to the group paths PopulateGroupCombo adds; free
            // text cannot be typed.
            this.groupComboBox.DropDownStyle = ComboBoxStyle.DropDownList;

            this.serverSettingsTabPage.BackColor = System.Drawing.SystemColors.Control;
            this.serverSettingsTabPage.Controls.Add(this.rangeLabel);
            this.serverSettingsTabPage.Controls.Add(this.rangeLowUpDown);
            this.serverSettingsTabPage.Controls.Add(this.toLabel);
            this.serverSettingsTabPage.Controls.Add(this.rangeHighUpDown);
            this.serverSettingsTabPage.Controls.Add(this.serverNameLabel);
            this.serverSettingsTabPage.Controls.Add(this.serverNameTextBox);
            this.serverSettingsTabPage.Controls.Add(this.displayNameLabel);
            this.serverSettingsTabPage.Controls.Add(this.displayNameTextBox);
            this.serverSettingsTabPage.Controls.Add(this.groupLabel);
            this.serverSettingsTabPage.Controls.Add(this.groupComboBox);

            // Page index threaded through each Create*TabPage call, each of which returns the next
            // index to use.
            int tabPageNum = 0;
            // just give them a place to start
            this.serverSettingsTabPage.Location = FormTools.TopLeftLocation();
            this.serverSettingsTabPage.Name = "ServerSettingsTabPage";
            this.serverSettingsTabPage.TabIndex = tabPageNum++;
            this.serverSettingsTabPage.Text = "Server Settings";

            this.TabControl.Controls.Add(this.serverSettingsTabPage);

            //
            // Logon settings
            //
            tabPageNum = this.CreateLogonSettingsTabPage(tabPageNum);
            
            //
            // Remote desktop tab
            //
            tabPageNum = this.CreateRemoteDesktopTabPage(tabPageNum);

            //
            // Local resources tab
            //
            tabPageNum = this.CreateLocalResourcesTabPage(tabPageNum);

            //
            // Display options tab
            //
            tabIndex = 0;
            this.thumbnailScaleLabel.Location = FormTools.NewLocation(0, 0);
            this.thumbnailScaleLabel.Size = new Size(120, 30);
            this.thumbnailScaleLabel.TabStop = false;
            this.thumbnailScaleLabel.Text = "&Thumbnail scale:";
            this.thumbnailScaleLabel.TextAlign = ContentAlignment.MiddleRight;
            this.thumbnailScaleUpDown.Location = FormTools.NewLocation(1, 0);
            // Thumbnail scale is limited to 1 through 5.
            this.thumbnailScaleUpDown.Minimum = 1;
            this.thumbnailScaleUpDown.Maximum = 5;
            this.thumbnailScaleUpDown.Size = new Size(40, 30);
            this.thumbnailScaleUpDown.TabIndex = tabIndex++;
            this.displaySettingsTabPage.Controls.Add(this.thumbnailScaleLabel);
            this.displaySettingsTabPage.Controls.Add(this.thumbnailScaleUpDown);
            this.displaySettingsTabPage.Text = "Display settings";

            this.TabControl.Controls.Add(this.displaySettingsTabPage);
            
            // LogonSettingsTabPage is available only after CreateLogonSettingsTabPage has run
            // above, so these size assignments must stay below that call.
            this.serverSettingsTabPage.Size = this.LogonSettingsTabPage.Size; // ensure all tab pages are same size
            this.displaySettingsTabPage.Size = this.LogonSettingsTabPage.Size;

            // Passes the display tab and the next unused focus index on that tab.
            this.InitButtons(this.displaySettingsTabPage, tabIndex);
        }

        void Init()
        {
            // Starts at the root nodes of the main form's server tree, so MainForm.TheForm must
            // already exist when a dialog is created.
            this.PopulateGroupCombo(MainForm.TheForm.ServerTree.Nodes);
        }
        /// <summary>
        /// Recursive depth-first walk: only Group nodes are descended into, so a non-group node's
        /// children are never visited. A group that cannot take servers is left out of the list,
        /// but its subgroups are still examined. Items are full tree paths, added in tree order.
        /// </summary>
        void PopulateGroupCombo(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                Group group = node as Group;
                if (group != null)
                {
                    if (group.CanAddServers())
                    {
                        this.groupComboBox.Items.Add(group.FullPath);
                    }
                    PopulateGroupCombo(group.Nodes);
                }
            }
        }

        /// <summary>
        /// Handlers are attached here rather than in the constructor, so text set by SetDefaults or
        /// by callers before showing does not trigger the mirroring. The matching flag is taken
        /// from whatever text the boxes hold at this moment.
        /// </summary>
        public DialogResult ShowDialog(Form form)
        {
            this.serverNameTextBox.TextChanged += new EventHandler(this.OnServerNameChanged);
            this.displayNameTextBox.TextChanged += new EventHandler(this.CheckMatchingNames);
            ServerNameMatchesDisplayName = serverNameTextBox.Text.Equals(displayNameTextBox.Text);
            return base.ShowDialog(form);
        }
        /// <summary>
        /// The base receives null because there is no existing server. Defaults are applied after
        /// Init has filled the group list.
        /// </summary>
        public static ServerDialog NewAddDialog()
        {
            ServerDialog form = new ServerDialog(null);
            form.Init();
            form.SetDefaults();
            form.acceptButton.Text = "Add";
            form.Text = "Add Server";
            form.StartPosition = FormStartPosition.CenterParent;
            return form;
        }
        /// <summary>
        /// Unlike the add dialog, no defaults are applied and the start position is left unchanged.
        /// </summary>
        public static ServerDialog NewPropertiesDialog(Server server)
        {
            ServerDialog form = new ServerDialog(server);
            form.Init();
            form.acceptButton.Text = "OK";
            form.Text = "Server Properties";
            return form;
        }

        // A convenience -- enable the range text boxes only if the server field is a range
        void OnServerNameChanged(object sender, EventArgs e)
        {
            // The range boxes are toggled only when the caption is "Add Server", which
            // NewAddDialog sets. In the properties dialog they stay disabled, so IsValid skips the
            // range check there.
            if (this.Text.Equals("Add Server"))
            {
                if (serverNameTextBox.Text.IndexOf("#") != -1)
                {
                    rangeLowUpDown.Enabled = true;
                    rangeHighUpDown.Enabled = true;
                }
                else
                {
                    rangeLowUpDown.Enabled = false;
                    rangeHighUpDown.Enabled = false;
                }
            }

            // If the names matched before this edit, the server name is copied across. Setting the
            // display text fires CheckMatchingNames, which keeps the flag true. For example, with
            // both boxes holding "web", typing "1" makes the display name "web1". Otherwise the
            // flag is re-checked, so typing the server name until it equals the display name links
            // them again.
            if (ServerNameMatchesDisplayName)
                this.displayNameTextBox.Text = this.serverNameTextBox.Text;
            else
                CheckMatchingNames(sender, e);
        }

        // A convenience -- do the server and display names match?
        void CheckMatchingNames(object sender, EventArgs e)
        {
            ServerNameMatchesDisplayName = serverNameTextBox.Text.Equals(displayNameTextBox.Text);
        }

        /// <summary>
        /// Checks run in a fixed order. The first failure shows a message, moves focus to the
        /// offending control and returns false.
        /// </summary>
        protected override bool IsValid()
        {
            // Ensure the range low and high are sane
            if (this.rangeLowUpDown.Enabled)
            {
                decimal low = this.rangeLowUpDown.Value;
                decimal high = this.rangeHighUpDown.Value;
                // Equal bounds are accepted; low 3 with high 1 is rejected.
                if (low > high)
                {
                    MessageBox.Show("Range low must be less than\nor equal to range high",
                        "RDCMan");
                    this.rangeLowUpDown.Focus();
                    return false;
                }
            }
            
            // Ensure the server name is not empty
            string name = this.serverNameTextBox.Text;
            if (name.Length == 0)
            {
                MessageBox.Show("Please enter a server name",
                    "RDCMan");
                this.serverNameTextBox.Focus();
                return false;
            }

            // Ensure the server name has no spaces
            if (name.IndexOf(' ') != -1)
            {
                MessageBox.Show("Spaces not permitted in a server name",
                    "RDCMan");
                this.serverNameTextBox.Focus();
                return false;
            }

            // Ensure the server name has no forward or backslashes
            if (name.IndexOf('/') != -1 || name.IndexOf('\\') != -1)
            {
                MessageBox.Show("Slashes not permitted in a server name",
                    "RDCMan");
                this.serverNameTextBox.Focus();
                return false;
            }

            // Ensure at most one range in the server name
            int serverRange = name.IndexOf('#');
            bool serverIsNumbered = (serverRange != -1);
            if (serverIsNumbered)
            {
                // Move past consecutive #'s; they form a single range.
                while (serverRange < name.Length && name[serverRange] == '#')
                    ++serverRange;

                // The search resumes after the first run of '#'. For "web##-#", the first '#' is
                // at index 3, the scan stops at index 5, and the next '#' is found at index 6, so
                // the name is rejected. "web##" passes.
                serverRange = name.IndexOf('#', serverRange);
                if (serverRange != -1)
                {
                    MessageBox.Show("Only a single '#' range is permitted",
                        "RDCMan");
                    this.serverNameTextBox.Focus();
                    return false;
                }
            }

            // Make sure there is a display name
            string displayName = this.displayNameTextBox.Text;
            if (displayName.Length == 0)
            {
                MessageBox.Show("Please enter a display name",
                    "RDCMan");
                this.displayNameTextBox.Focus();
                return false;
            }

            // If the server name has a range then the display name should too and vice-versa
            bool displayIsNumbered = (displayName.IndexOf('#') != -1);
            // Only the presence of '#' in the display name is checked, not how many it contains.
            // Focus goes to whichever box lacks the range.
            if (serverIsNumbered != displayIsNumbered)
            {
                MessageBox.Show("Both server and display name should be ranged",
                    "RDCMan");
                if (!serverIsNumbered)
                {
                    this.serverNameTextBox.Focus();
                }
                else
                {
                    this.displayNameTextBox.Focus();
                }
                return false;
            }

            // The base-class checks run only after every check here has passed.
            return base.IsValid();
        }
    }
}
