/*
 * Builds a fixed-size modal settings form for a tree node around one tab control. Subclasses add
 * the Logon, Remote Desktop Size and Local Resources pages by calling the Create...TabPage
 * methods, passing each returned tab page index to the next call, and then call InitButtons to
 * place OK and Cancel under the tabs. Each page begins with an InheritControls block whose Create
 * call returns the tab index that the page's own inputs continue from. UpdateSettings copies a
 * node's values into the controls and SetDefaults fills in starting values; both touch controls on
 * all three pages, so every page must exist first. Pressing OK runs IsValid, which subclasses may
 * extend, and the form closes with DialogResult.OK only when it passes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace RDCMan
{
	public abstract class SettingsDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Width given to the Logon Settings page when it is resized to fit its controls; the
		/// constructor sets it to 320.
		/// </summary>
		protected int GroupBoxWidth;
		/// <summary>
		/// Node the dialog edits; it is used only by IsValid, which hands it to each inherit
		/// block's check.
		/// </summary>
		private RDCTreeNode AssociatedNode;

		// Logon settings
		protected System.Windows.Forms.Label userNameLabel;
		public TextBox domainTextBox;
		private System.Windows.Forms.Label domainLabel;
		public NumericUpDown portUpDown;
		private System.Windows.Forms.Label portLabel;
		private System.Windows.Forms.Label portDefaultLabel;
		public TextBox passwordTextBox;
		private System.Windows.Forms.Label passwordLabel;
		public TextBox userNameTextBox;
		public CheckBox connectToConsoleCheckBox;
		/// <summary>
		/// Inherit-from-parent block at the top of the Logon page; UpdateSettings loads it from the
		/// node's InheritLogonSettings and SetDefaults checks its FromParentCheck.
		/// </summary>
		public InheritControls InheritLogonSettings;

		// Remote desktop
		public RadioButton rdsCustomRadio;
		/// <summary>
		/// The six size radios share the Remote Desktop page, so checking one clears the others;
		/// UpdateSettings picks a fixed size only on an exact width and height match.
		/// </summary>
		public RadioButton rds1280x1024radio;
		public RadioButton rds1024x768radio;
		public RadioButton rds800x600radio;
		public RadioButton rds640x480radio;
		public RadioButton rdsSameAsCARadio;
		public Button rdsCustomButton;
		public InheritControls InheritRemoteDesktop;

		// Local resources
		public Label AudioRedirectionModeLabel;
		public System.Windows.Forms.ComboBox AudioRedirectionModeComboBox;
		public Label KeyboardHookModeLabel;
		public System.Windows.Forms.ComboBox KeyboardHookModeComboBox;
		public CheckBox RedirectDrivesCheckBox;
		public CheckBox RedirectPortsCheckBox;
		public CheckBox RedirectPrintersCheckBox;
		public CheckBox RedirectSmartCardsCheckBox;
		public InheritControls InheritLocalResources;

		// Dialog
		public TabControl TabControl;
		public TabPage LogonSettingsTabPage;
		public TabPage RemoteDesktopTabPage;
		public TabPage LocalResourcesTabPage;
		protected Button acceptButton, cancelButton;

		/// <summary>
		/// Creates only the empty tab control; pages and buttons are added later by the subclass,
		/// so fields such as portUpDown stay null until the matching Create method runs.
		/// </summary>
		protected SettingsDialog( RDCTreeNode associatedNode )
		{
			AssociatedNode = associatedNode;

			this.GroupBoxWidth = 320;

			// AutoScale with a 5x13 base font size lets the fixed pixel layout below scale when
			// the system font differs.
			this.AutoScaleBaseSize = new Size(5, 13);
			this.AutoScale = true;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.StartPosition = FormStartPosition.CenterParent;

			this.TabControl = new TabControl();
			this.TabControl.Location = new Point( 8, 8 );
			this.TabControl.Name = "TabControl";
			this.TabControl.SelectedIndex = 0;
			this.TabControl.Size = new Size( 370, 272 );
			this.TabControl.TabIndex = 0;
			this.TabControl.Appearance = TabAppearance.Normal;
			this.TabControl.Multiline = true;

			this.Controls.Add( this.TabControl );
		}

		/// <summary>
		/// Builds the Logon Settings page and appends it to the tab control. It returns
		/// tabPageIndex + 1 for the next page; for example, a subclass passing 0 here gets 1 back
		/// to pass to CreateRemoteDesktopTabPage.
		/// </summary>
		protected int CreateLogonSettingsTabPage( int tabPageIndex )
		{
			// Tab order is counted per page and starts again at 0 on each one.
			int tabIndex = 0;

			// Logon settings

			this.LogonSettingsTabPage = new System.Windows.Forms.TabPage();
			this.LogonSettingsTabPage.BackColor = System.Drawing.SystemColors.Control;
			this.LogonSettingsTabPage.Location = FormTools.TopLeftLocation();
			this.LogonSettingsTabPage.Name = "LogonSettingsTabPage";
			this.LogonSettingsTabPage.Size = new System.Drawing.Size( 344, 246 );
			this.LogonSettingsTabPage.TabIndex = tabPageIndex;
			this.LogonSettingsTabPage.Text = "Logon Settings";

			this.InheritLogonSettings = new InheritControls();
			// The inherit block takes the first tab stops on the page, and Create returns the
			// index that the page's own inputs continue from.
			tabIndex = this.InheritLogonSettings.Create( this.LogonSettingsTabPage, tabIndex );

			this.userNameLabel = new System.Windows.Forms.Label();
			this.passwordLabel = new System.Windows.Forms.Label();
			this.domainLabel = new System.Windows.Forms.Label();
			this.domainTextBox = new System.Windows.Forms.TextBox();
			this.portLabel = new System.Windows.Forms.Label();
			this.portDefaultLabel = new System.Windows.Forms.Label();
			this.portUpDown = new System.Windows.Forms.NumericUpDown();
            this.connectToConsoleCheckBox = new System.Windows.Forms.CheckBox();
			this.passwordTextBox = new System.Windows.Forms.TextBox();
			this.userNameTextBox = new System.Windows.Forms.TextBox();

			// 
			// userNameLabel
			// 
			this.userNameLabel.Location = FormTools.NewLocation( 0, tabIndex );
			this.userNameLabel.Size = new System.Drawing.Size(120, 20);
			this.userNameLabel.TabStop = false;
			this.userNameLabel.Text = "&User name:";
			this.userNameLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// userNameTextBox
			// 
			this.userNameTextBox.CausesValidation = false;
			this.userNameTextBox.Enabled = false;
			this.userNameTextBox.Location = FormTools.NewLocation( 1, tabIndex );
			this.userNameTextBox.Size = new System.Drawing.Size(180, 20);
			this.userNameTextBox.TabIndex = tabIndex++;
			// 
			// passwordLabel
			// 
			this.passwordLabel.Location = FormTools.NewLocation( 0, tabIndex );
			this.passwordLabel.Size = new System.Drawing.Size(120, 20);
			this.passwordLabel.TabStop = false;
			this.passwordLabel.Text = "&Password:";
			this.passwordLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// passwordTextBox
			// 
			this.passwordTextBox.CausesValidation = false;
			this.passwordTextBox.Enabled = false;
			this.passwordTextBox.Location = FormTools.NewLocation( 1, tabIndex );
			// Shows one bullet per typed character instead of the text.
			this.passwordTextBox.PasswordChar = '●';
			this.passwordTextBox.Size = new System.Drawing.Size(180, 20);
			this.passwordTextBox.TabIndex = tabIndex++;
			// 
			// domainLabel
			// 
			this.domainLabel.Location = FormTools.NewLocation( 0, tabIndex );
			this.domainLabel.Size = new System.Drawing.Size(120, 20);
			this.domainLabel.TabStop = false;
			this.domainLabel.Text = "&Domain:";
			this.domainLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// domainTextBox
			// 
			this.domainTextBox.CausesValidation = false;
			this.domainTextBox.Enabled = false;
			this.domainTextBox.Location = FormTools.NewLocation( 1, tabIndex );
			this.domainTextBox.Size = new System.Drawing.Size(180, 20);
			this.domainTextBox.TabIndex = tabIndex++;
			// 
			// portLabel
			// 
			this.portLabel.Location = FormTools.NewLocation( 0, tabIndex );
			this.portLabel.Size = new System.Drawing.Size(120, 20);
			this.portLabel.TabStop = false;
			this.portLabel.Text = "Por&t:";
			this.portLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// portUpDown
			// 
			this.portUpDown = new System.Windows.Forms.NumericUpDown();
			((System.ComponentModel.ISupportInitialize)(this.portUpDown)).BeginInit();
			this.portUpDown.CausesValidation = false;
			this.portUpDown.Enabled = false;
			this.portUpDown.Location = FormTools.NewLocation( 1, tabIndex );
            this.portUpDown.Size = new System.Drawing.Size(80, 20);
			// The range 1..65535 covers the valid TCP port numbers, so 0 and larger values cannot
			// be entered as Value.
			this.portUpDown.Minimum = new Decimal(1);
			this.portUpDown.Maximum = new Decimal(65535);
			// Both key presses and value changes refresh the "(default)" hint next to the box.
			this.portUpDown.KeyUp += new KeyEventHandler(this.PortKeyUp);
			this.portUpDown.ValueChanged += new EventHandler(this.PortValueChanged);
			this.portUpDown.TabIndex = tabIndex++;
			((System.ComponentModel.ISupportInitialize)(this.portUpDown)).EndInit();

			// 
			// portDefaultLabel
			// 
			this.portDefaultLabel.Location = new Point( this.portUpDown.Location.X + this.portUpDown.Width, this.portUpDown.Location.Y );
			this.portDefaultLabel.Size = new System.Drawing.Size(120, 20);
			this.portDefaultLabel.TabStop = false;
			this.portDefaultLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// connectToConsoleCheckBox
			// 
			this.connectToConsoleCheckBox.Enabled = false;
			// The console check box sits in column 1 with no label beside it.
			this.connectToConsoleCheckBox.Location = FormTools.NewLocation( 1, tabIndex );
			this.connectToConsoleCheckBox.Size = new System.Drawing.Size(180, 20);
			this.connectToConsoleCheckBox.TabIndex = tabIndex++;
			this.connectToConsoleCheckBox.Text = "&Connect to console";

			// 
			// LogonSettingsTabPage
			// 
			this.LogonSettingsTabPage.Controls.Add(this.userNameLabel);
			this.LogonSettingsTabPage.Controls.Add(this.userNameTextBox);
			this.LogonSettingsTabPage.Controls.Add(this.passwordTextBox);
			this.LogonSettingsTabPage.Controls.Add(this.passwordLabel);
			this.LogonSettingsTabPage.Controls.Add(this.domainLabel);
			this.LogonSettingsTabPage.Controls.Add(this.domainTextBox);
			this.LogonSettingsTabPage.Controls.Add(this.portLabel);
			this.LogonSettingsTabPage.Controls.Add(this.portUpDown);
			this.LogonSettingsTabPage.Controls.Add(this.portDefaultLabel);
			this.LogonSettingsTabPage.Controls.Add(this.connectToConsoleCheckBox);

			// The page height fits its last control plus a 16-pixel margin, and its width comes
			// from GroupBoxWidth (320).
			this.LogonSettingsTabPage.Size = new System.Drawing.Size(
				this.GroupBoxWidth, 
				this.connectToConsoleCheckBox.Location.Y + 
				this.connectToConsoleCheckBox.Height + 16 );

			this.LogonSettingsTabPage.TabIndex = tabIndex++;
			this.LogonSettingsTabPage.TabStop = false;
			this.LogonSettingsTabPage.Text = "Logon Settings";
			this.LogonSettingsTabPage.ResumeLayout();

			this.TabControl.Controls.Add( this.LogonSettingsTabPage );

			return tabPageIndex+1;
		}


		/// <summary>
		/// Builds the Remote Desktop page, using the same per-page tab order and index chaining as
		/// the Logon page.
		/// </summary>
		protected int CreateRemoteDesktopTabPage(int tabPageIndex)
		{
			int tabIndex = 0;

			this.RemoteDesktopTabPage = new TabPage();
			this.RemoteDesktopTabPage.BackColor = System.Drawing.SystemColors.Control;
			this.RemoteDesktopTabPage.Location = FormTools.TopLeftLocation();
			this.RemoteDesktopTabPage.Name = "RemoteDesktopTabPage";
			this.RemoteDesktopTabPage.Size = new System.Drawing.Size(344, 246);
			this.RemoteDesktopTabPage.TabIndex = tabPageIndex;
			this.RemoteDesktopTabPage.Text = "Remote Desktop";

			this.InheritRemoteDesktop = new InheritControls();
			tabIndex = this.InheritRemoteDesktop.Create( this.RemoteDesktopTabPage, tabIndex );

			this.rdsCustomButton = new Button();
			this.rdsSameAsCARadio = new RadioButton();
			this.rdsCustomRadio = new RadioButton();
			this.rds1280x1024radio = new RadioButton();
			this.rds1024x768radio = new RadioButton();
			this.rds800x600radio = new RadioButton();
			this.rds640x480radio = new RadioButton();

			// 
			// rdsSameAsCARadio
			// 
			this.rdsSameAsCARadio.Location = FormTools.NewLocation( 1, tabIndex );
			this.rdsSameAsCARadio.Name = "rdsSameAsCARadio";
			this.rdsSameAsCARadio.Size = new System.Drawing.Size(136, 24);
			this.rdsSameAsCARadio.TabIndex = tabIndex++;
			this.rdsSameAsCARadio.TabStop = true;
			this.rdsSameAsCARadio.Text = "&Same As Client Area";
			// 
			// rds640x480radio
			// 
			this.rds640x480radio.Location = FormTools.NewLocation( 1, tabIndex );
			this.rds640x480radio.Name = "rds640x480radio";
			this.rds640x480radio.TabIndex = tabIndex++;
			this.rds640x480radio.TabStop = true;
			this.rds640x480radio.Text = "&640 x 480";
			// 
			// rds800x600radio
			// 
			this.rds800x600radio.Location = FormTools.NewLocation( 1, tabIndex );
			this.rds800x600radio.Name = "rds800x600radio";
			this.rds800x600radio.TabIndex = tabIndex++;
			this.rds800x600radio.TabStop = true;
			this.rds800x600radio.Text = "&800 x 600";
			// 
			// rds1024x768radio
			// 
			this.rds1024x768radio.Location = FormTools.NewLocation( 1, tabIndex );
			this.rds1024x768radio.Name = "rds1024x768radio";
			this.rds1024x768radio.TabIndex = tabIndex++;
			this.rds1024x768radio.TabStop = true;
			this.rds1024x768radio.Text = "&1024 x 768";
			// 
			// rds1280x1024radio
			// 
			this.rds1280x1024radio.Location = FormTools.NewLocation( 1, tabIndex );
			this.rds1280x1024radio.Name = "rds1280x1024radio";
			this.rds1280x1024radio.TabIndex = tabIndex++;
			this.rds1280x1024radio.TabStop = true;
			this.rds1280x1024radio.Text = "1&280 x 1024";
			// 
			// rdsCustomRadio
			// 
			this.rdsCustomRadio.Location = FormTools.NewLocation( 1, tabIndex );
			this.rdsCustomRadio.Name = "rdsCustomRadio";
			this.rdsCustomRadio.Size = new System.Drawing.Size(72, 24);
			this.rdsCustomRadio.TabIndex = tabIndex++;
			this.rdsCustomRadio.TabStop = true;
			this.rdsCustomRadio.Text = "&Custom";
			// 
			// rdsCustomButton
			// 
			this.rdsCustomButton.Location = new Point( this.rdsCustomRadio.Location.X + this.rdsCustomRadio.Size.Width, this.rdsCustomRadio.Location.Y );
			this.rdsCustomButton.Name = "rdsCustomButton";
			this.rdsCustomButton.TabIndex = tabIndex++;
			this.rdsCustomButton.Click += new EventHandler(this.customSizeClick);

			this.RemoteDesktopTabPage.Controls.Add( this.rdsSameAsCARadio );
			this.RemoteDesktopTabPage.Controls.Add( this.rds640x480radio );
			this.RemoteDesktopTabPage.Controls.Add( this.rds800x600radio );
			this.RemoteDesktopTabPage.Controls.Add( this.rds1024x768radio );
			this.RemoteDesktopTabPage.Controls.Add( this.rds1280x1024radio );
			this.RemoteDesktopTabPage.Controls.Add( this.rdsCustomRadio );
			this.RemoteDesktopTabPage.Controls.Add( this.rdsCustomButton );
			this.RemoteDesktopTabPage.Size = new System.Drawing.Size(344, 246);
			this.RemoteDesktopTabPage.TabStop = false;
			this.RemoteDesktopTabPage.Text = "Remote Desktop Size";
			this.RemoteDesktopTabPage.ResumeLayout();

			this.TabControl.Controls.Add( this.RemoteDesktopTabPage );

			return tabPageIndex + 1;
		}


		/// <summary>
		/// Builds the Local Resources page with the same row layout and index chaining: two
		/// labelled combo boxes, then four check boxes in column 1.
		/// </summary>
		protected int CreateLocalResourcesTabPage( int tabPageIndex )
		{
			int tabIndex = 0;

			this.LocalResourcesTabPage = new TabPage();
			this.LocalResourcesTabPage.BackColor = System.Drawing.SystemColors.Control;
			this.LocalResourcesTabPage.Location = FormTools.TopLeftLocation();
			this.LocalResourcesTabPage.Name = "LocalResourcesTabPage";
			this.LocalResourcesTabPage.Size = new System.Drawing.Size(344, 246);
			this.LocalResourcesTabPage.TabIndex = tabPageIndex;
			this.LocalResourcesTabPage.Text = "Local Resources";

			this.InheritLocalResources = new InheritControls();
			tabIndex = this.InheritLocalResources.Create( this.LocalResourcesTabPage, tabIndex );

			this.AudioRedirectionModeLabel = new Label();
			this.AudioRedirectionModeLabel.Location = FormTools.NewLocation( 0, tabIndex );
			this.AudioRedirectionModeLabel.Size = new System.Drawing.Size(120, 20);
			this.AudioRedirectionModeLabel.TabStop = false;
			this.AudioRedirectionModeLabel.Text = "Remote &sound";
			this.AudioRedirectionModeLabel.TextAlign = ContentAlignment.MiddleLeft;
			this.AudioRedirectionModeComboBox = new ComboBox();
			this.AudioRedirectionModeComboBox.Location = FormTools.NewLocation( 1, tabIndex );
			this.AudioRedirectionModeComboBox.Size = new System.Drawing.Size(180, 20);
			this.AudioRedirectionModeComboBox.TabIndex = tabIndex++;
			// DropDownList lets the user pick only the listed items and not type free text.
			this.AudioRedirectionModeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			// Items are added for mode values 0, 1 and 2 in that order, so an item's index equals
			// the integer value of its Client.AudioRedirectionMode.
			for( int i=0; i<3; ++i )
			{
				this.AudioRedirectionModeComboBox.Items.Add( Client.GetAudioRedirectionText( (Client.AudioRedirectionMode)i ) );
			}

			this.KeyboardHookModeLabel = new Label();
			this.KeyboardHookModeLabel.Location = FormTools.NewLocation( 0, tabIndex );
			this.KeyboardHookModeLabel.Size = new System.Drawing.Size(120, 20);
			this.KeyboardHookModeLabel.TabStop = false;
			this.KeyboardHookModeLabel.Text = "&Windows key combos";
			this.KeyboardHookModeLabel.TextAlign = ContentAlignment.MiddleLeft;
			this.KeyboardHookModeComboBox = new ComboBox();
			this.KeyboardHookModeComboBox.Location = FormTools.NewLocation( 1, tabIndex );
			this.KeyboardHookModeComboBox.Size = new System.Drawing.Size(180, 20);
			this.KeyboardHookModeComboBox.TabIndex = tabIndex++;
			this.KeyboardHookModeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			// The same ordering holds here: item index i is the text for Client.KeyboardHookMode
			// value i.
			for( int i=0; i<3; ++i )
			{
				this.KeyboardHookModeComboBox.Items.Add( Client.GetKeyboardHookText( (Client.KeyboardHookMode)i ) );
			}

			this.RedirectDrivesCheckBox = new CheckBox();
			this.RedirectDrivesCheckBox.Location = FormTools.NewLocation( 1, tabIndex );
			this.RedirectDrivesCheckBox.Size = new System.Drawing.Size(180, 20);
			this.RedirectDrivesCheckBox.TabIndex = tabIndex++;
			this.RedirectDrivesCheckBox.Text = "Redirect &drives";
			this.RedirectPortsCheckBox = new CheckBox();
			this.RedirectPortsCheckBox.Location = FormTools.NewLocation( 1, tabIndex );
			this.RedirectPortsCheckBox.Size = new System.Drawing.Size(180, 20);
			this.RedirectPortsCheckBox.TabIndex = tabIndex++;
			this.RedirectPortsCheckBox.Text = "Redirect p&orts";
			this.RedirectPrintersCheckBox = new CheckBox();
			this.RedirectPrintersCheckBox.Location = FormTools.NewLocation( 1, tabIndex );
			this.RedirectPrintersCheckBox.Size = new System.Drawing.Size(180, 20);
			this.RedirectPrintersCheckBox.TabIndex = tabIndex++;
			this.RedirectPrintersCheckBox.Text = "Redirect &printers";
			this.RedirectSmartCardsCheckBox = new CheckBox();
			this.RedirectSmartCardsCheckBox.Location = FormTools.NewLocation( 1, tabIndex );
			this.RedirectSmartCardsCheckBox.Size = new System.Drawing.Size(180, 20);
			this.RedirectSmartCardsCheckBox.TabIndex = tabIndex++;
			this.RedirectSmartCardsCheckBox.Text = "Redirect smart &cards";

			this.LocalResourcesTabPage.Controls.Add( this.AudioRedirectionModeLabel );
			this.LocalResourcesTabPage.Controls.Add( this.AudioRedirectionModeComboBox );
			this.LocalResourcesTabPage.Controls.Add( this.KeyboardHookModeLabel );
			this.LocalResourcesTabPage.Controls.Add( this.KeyboardHookModeComboBox );
			this.LocalResourcesTabPage.Controls.Add( this.RedirectDrivesCheckBox );
			this.LocalResourcesTabPage.Controls.Add( this.RedirectPortsCheckBox );
			this.LocalResourcesTabPage.Controls.Add( this.RedirectPrintersCheckBox );
			this.LocalResourcesTabPage.Controls.Add( this.RedirectSmartCardsCheckBox );
			this.LocalResourcesTabPage.Size = new System.Drawing.Size(344, 246);
			this.LocalResourcesTabPage.TabStop = false;
			this.LocalResourcesTabPage.Text = "Local Resources";
			this.LocalResourcesTabPage.ResumeLayout();

			this.TabControl.Controls.Add( this.LocalResourcesTabPage );

			return tabPageIndex + 1;
		}


		/// <summary>
		/// Adds Cancel and OK below the tab control, right-aligned, and sizes the form around them.
		/// With the constructor's 370x272 control at (8, 8) and default 75x23 buttons, the width is
		/// 390, Cancel sits at (304, 296), OK at (219, 296), and the client area becomes 390 x 335.
		/// </summary>
		protected void InitButtons( Control lastControl, int tabIndex )
		{
			lastControl = this.TabControl;
			int width = lastControl.Width + 10 + 10;
			int bottom = lastControl.Location.Y + lastControl.Height;

			this.acceptButton = new Button();
			this.cancelButton = new Button();

			// Cancel closes the form through its DialogResult alone, with no validation.
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.TabIndex = tabIndex + 1;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Location = new Point( width - this.cancelButton.Width - 10 - 1, bottom + 16);
			// OK gets tabIndex and Cancel tabIndex + 1, so OK comes first in tab order.
			this.acceptButton.TabIndex = tabIndex;
			this.acceptButton.Location = new Point( this.cancelButton.Location.X - this.acceptButton.Width - 10, this.cancelButton.Location.Y );
			// OK has no DialogResult of its own, so the form stays open unless AcceptIfValid sets
			// one; as the form's AcceptButton, Enter goes through the same check.
			this.acceptButton.Click += new EventHandler(this.AcceptIfValid);

			this.AcceptButton = this.acceptButton;
			this.CancelButton = this.cancelButton;

			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.acceptButton);

			this.ClientSize = new System.Drawing.Size(width, this.acceptButton.Location.Y + this.acceptButton.Height + 16 );
		}


		/// <summary>
		/// Checks the Custom radio and lets the user edit the custom size. GetNextControl with
		/// forward set to false returns the control before the button in tab order, which is
		/// rdsCustomRadio because the button's tab index is one past the radio's.
		/// </summary>
		private void customSizeClick( object sender, EventArgs e )
		{
			Button button = sender as Button;
			RadioButton radio = button.Parent.GetNextControl( button, false ) as RadioButton;
			radio.Checked = true;

			CustomSizeDialog dialog = new CustomSizeDialog();
			// The button caption holds the current custom size. UpdateSettings and SetDefaults
			// write it with RDCSize.ToString, and the OK branch below writes it as "W x H".
			// RDCSize.FromString must be able to read both forms back.
			RDCSize size = RDCSize.FromString( button.Text );
			dialog.widthTextBox.Text = size.Width.ToString();
			dialog.heightTextBox.Text = size.Height.ToString();
			// On OK, the typed width and height are stored in the caption as they were entered,
			// e.g. "1600 x 900". Cancel leaves the caption unchanged, and the dialog is disposed
			// either way.
			if( dialog.ShowDialog(this) == DialogResult.OK )
			{
				button.Text = dialog.widthTextBox.Text + " x " + dialog.heightTextBox.Text;
			}
			dialog.Dispose();
		}


		/// <summary>
		/// OK click handler: it closes with DialogResult.OK only when IsValid passes; otherwise the
		/// form stays open with the user's edits.
		/// </summary>
		private void AcceptIfValid( object sender, EventArgs e )
		{
			if( this.IsValid() )
			{
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}


		private void PortValueChanged(object sender, EventArgs e)
		{
			this.UpdatePortDefaultLabel();
		}


		private void PortKeyUp(object sender, KeyEventArgs e)
		{
			this.UpdatePortDefaultLabel();
		}


		/// <summary>
		/// Compares the box's Value with the default port and sets or clears the hint label beside
		/// it.
		/// </summary>
		private void UpdatePortDefaultLabel()
		{
			// The default port is the one SetDefaults assigns. The hint appears only for that exact
			// value.
			if( this.portUpDown.Value == RDCTreeNode.DefaultRDPPort )
			{
				this.portDefaultLabel.Text = "(default)";
			}
			else
			{
				this.portDefaultLabel.Text = "";
			}
		}


		/// <summary>
		/// Loads a node's stored values into every page, so all three pages must already exist.
		/// Each inherit block gets the node's flag plus its ParentPath.
		/// </summary>
		public void UpdateSettings( RDCTreeNode settings )
		{
			this.InheritLogonSettings.UpdateSettings( settings.InheritLogonSettings, settings.ParentPath );
			this.userNameTextBox.Text = settings.userName;
			// The stored password is not copied into the box; a fixed ten-character placeholder
			// shows that one exists, and a null or empty password leaves the box empty.
			if( settings.clearTextPassword != null && settings.clearTextPassword.Length > 0 )
			{
				this.passwordTextBox.Text = "1234567890";
			}
			else
			{
				this.passwordTextBox.Text = "";
			}
			this.domainTextBox.Text = settings.domain;
			// The port is loaded through the box's Text, not its Value.
			this.portUpDown.Text = settings.port.ToString();
			this.connectToConsoleCheckBox.Checked = settings.connectToConsole;

			this.InheritRemoteDesktop.UpdateSettings( settings.InheritRemoteDesktop, settings.ParentPath );
			
			this.rdsSameAsCARadio.Checked = settings.RemoteDesktopSizeSameAsClientAreaSize;
			RDCSize s = settings.RemoteDesktopSize;
			// A node without a stored size is shown as 1024 x 768.
			if( s == null ) s = new RDCSize( 1024, 768 );
			// When Same As Client Area is set, the size radios are left as they are. Otherwise an
			// exact width and height match checks a fixed-size radio, and any other pair, such as
			// 1280 x 960, checks Custom.
			if( !settings.RemoteDesktopSizeSameAsClientAreaSize )
			{
				int width = s.Width;
				int height = s.Height;
				if(width == 640 && height == 480 )
				{
					this.rds640x480radio.Checked = true;
				}
				else if(width == 800 && height == 600 )
				{
					this.rds800x600radio.Checked = true;
				}
				else if(width == 1024 && height == 768 )
				{
					this.rds1024x768radio.Checked = true;
				}
				else if(width == 1280 && height == 1024 )
				{
					this.rds1280x1024radio.Checked = true;
				}
				else
				{
					this.rdsCustomRadio.Checked = true;
				}
			}
			// The custom button shows the resolved size even when a fixed radio or Same As Client
			// Area is chosen, so the custom dialog opens with that size.
			this.rdsCustomButton.Text = s.ToString();

			this.InheritLocalResources.UpdateSettings( settings.InheritLocalResources, settings.ParentPath );

			// Assigning Text on a DropDownList combo selects the item that has that text.
			this.AudioRedirectionModeComboBox.Text = Client.GetAudioRedirectionText( settings.AudioRedirectionMode );
			this.KeyboardHookModeComboBox.Text = Client.GetKeyboardHookText( settings.KeyboardHookMode );
			this.RedirectDrivesCheckBox.Checked = settings.RedirectDrives;
			this.RedirectPortsCheckBox.Checked = settings.RedirectPorts;
			this.RedirectPrintersCheckBox.Checked = settings.RedirectPrinters;
			this.RedirectSmartCardsCheckBox.Checked = settings.RedirectSmartCards;
		}


		/// <summary>
		/// Fills the controls with starting values for a new node: inherit from parent on every
		/// page, the current user and domain from the USERNAME and USERDOMAIN environment
		/// variables, the default RDP port, and every redirection off. Subclasses may override it.
		/// </summary>
		protected virtual void SetDefaults()
		{
			// Logon settings
			this.InheritLogonSettings.FromParentCheck.Checked = true;
			this.userNameTextBox.Text = System.Environment.GetEnvironmentVariable("USERNAME");
			this.domainTextBox.Text = System.Environment.GetEnvironmentVariable("USERDOMAIN");
			// If this changes Value, ValueChanged fires and refreshes the "(default)" hint.
			this.portUpDown.Value = RDCTreeNode.DefaultRDPPort;

			// Remote desktop
			this.InheritRemoteDesktop.FromParentCheck.Checked = true;
			// The radios share a container, so checking rdsSameAsCARadio next clears
			// rds1024x768radio. Only Same As Client Area stays checked, while the custom button
			// still starts at 1024 x 768.
			this.rds1024x768radio.Checked = true;
			this.rdsSameAsCARadio.Checked = true;
			this.rdsCustomButton.Text = new RDCSize( 1024, 768 ).ToString();

			// Local resources
			this.InheritLocalResources.FromParentCheck.Checked = true;
			this.AudioRedirectionModeComboBox.Text = Client.GetAudioRedirectionText( Client.AudioRedirectionMode.Client );
			this.KeyboardHookModeComboBox.Text =  Client.GetKeyboardHookText( Client.KeyboardHookMode.FullScreenClient );
			this.RedirectDrivesCheckBox.Checked = false;
			this.RedirectPortsCheckBox.Checked = false;
			this.RedirectPrintersCheckBox.Checked = false;
			this.RedirectSmartCardsCheckBox.Checked = false;
		}


		/// <summary>
		/// Forwards to Form.ShowDialog with the given form as owner.
		/// </summary>
		public DialogResult ShowDialog( Form form )
		{
			return base.ShowDialog(form);
		}


		/// <summary>
		/// Checks the three inherit blocks in page order and stops at the first failure; each check
		/// gets its page title and the associated node. Overrides can add checks, and AcceptIfValid
		/// closes the form only when this returns true.
		/// </summary>
		protected virtual bool IsValid()
		{
			if( !this.InheritLogonSettings.IsValid( "Logon Settings", this.AssociatedNode ) ) return false;
			if( !this.InheritRemoteDesktop.IsValid( "Remote Desktop", this.AssociatedNode ) ) return false;
			if( !this.InheritLocalResources.IsValid( "Local Resources", this.AssociatedNode ) ) return false;

			return true;
		}
	}
}
