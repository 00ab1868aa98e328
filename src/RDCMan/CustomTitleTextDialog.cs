/*
 * Builds a fixed-size modal dialog with one labelled text box and OK and Cancel buttons, used to
 * edit a custom window title. The caller sets textBox.Text before ShowDialog and reads it back
 * after an OK result. The buttons set DialogResult themselves, so no click handlers are needed.
 */
using System.Windows.Forms;
using System.Drawing;

namespace RDCMan
{
    public class CustomTitleTextDialog : Form
    {
        private Label label;

        /// <summary>
        /// Public so callers can seed and read the text directly.
        /// </summary>
        public TextBox textBox;

        private Button acceptButton;

        private Button cancelButton;

        public CustomTitleTextDialog()
        {
            InitComp();
        }

        private void InitComp()
        {
            label = new Label();
            textBox = new TextBox();
            acceptButton = new Button();
            cancelButton = new Button();
            
            // Batches the property changes below; ResumeLayout(false) ends the batch without
            // forcing an immediate layout pass.
            SuspendLayout();

            //
            // label
            //
            label.Location = new Point(8,8);
            label.Size = new Size(40,23);
            label.TabIndex = 0;
            // The ampersand makes T the mnemonic. A label cannot take focus, so Alt+T moves focus
            // to the next control in tab order, the text box (TabIndex 1).
            label.Text = "&Text:";
            label.TextAlign = ContentAlignment.MiddleRight;
            
            //
            // textBox
            //
            textBox.Location = new Point(50,8);
            textBox.Size = new Size(238,20);
            textBox.TabIndex = 1;
            
            //
            // acceptButton
            //
            acceptButton.TabIndex = 6;
            acceptButton.Text = "OK";
            acceptButton.Location = new Point(72,40);
            acceptButton.DialogResult = DialogResult.OK;
            
            //
            // cancelButton
            //
            cancelButton.TabIndex = 7;
            cancelButton.Text = "Cancel";
            cancelButton.Location = new Point(160,40);
            cancelButton.DialogResult = DialogResult.Cancel;

            //
            // CustomTitleTextDialog
            //
            AcceptButton = acceptButton;
            AutoScaleBaseSize = new Size(5,13);
            CancelButton = cancelButton;
            ClientSize = new Size(300,78);
            Controls.Add(cancelButton);
            Controls.Add(acceptButton);
            Controls.Add(textBox);
            Controls.Add(label);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            SizeGripStyle = SizeGripStyle.Hide;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Custom Title Text";
            
            ResumeLayout(false);
        }
    }
}
