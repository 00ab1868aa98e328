/*
 * Shows a fixed-size modal form with a width box and a height box side by side and OK and Cancel
 * below. InitComp, which the constructor calls once, places every control by hand at absolute
 * positions.
 */
using System.Windows.Forms;
using System.Drawing;

namespace RDCMan
{
    /// <summary>
    /// The caller fills and reads the public width and height boxes, and uses them only after an OK
    /// result. The boxes take digits only.
    /// </summary>
    public class CustomSizeDialog : Form
    {
        private Label widthLabel;

        private Label heightLabel;

        /// <summary>
        /// Nothing here checks that a box is filled in or holds a usable size before OK closes the
        /// dialog; the caller converts and checks the text.
        /// </summary>
        public NumericTextBox widthTextBox;

        public NumericTextBox heightTextBox;

        private Button acceptButton;

        private Button cancelButton;

        public CustomSizeDialog()
        {
            InitComp();
        }

        private void InitComp()
        {
            widthLabel = new Label();
            heightLabel = new Label();
            widthTextBox = new NumericTextBox();
            heightTextBox = new NumericTextBox();
            acceptButton = new Button();
            cancelButton = new Button();

            // Layout is suspended while the controls are set up, and ResumeLayout(false) skips the
            // immediate layout pass, since nothing here is docked or anchored.
            SuspendLayout();

            widthLabel.Location = new Point(8,8);
            widthLabel.Size = new Size(50,23);
            widthLabel.TabIndex = 0;
            // The ampersand makes Alt+W an access key. A label takes no focus, so it passes focus
            // to the next control in tab order, widthTextBox with TabIndex 1.
            widthLabel.Text = "&Width:";
            widthLabel.TextAlign = ContentAlignment.MiddleRight;

            widthTextBox.Location = new Point(60,8);
            widthTextBox.Size = new Size(60,20);
            widthTextBox.TabIndex = 1;

            heightLabel.Location = new Point(130,8);
            heightLabel.Size = new Size(50,23);
            heightLabel.TabIndex = 2;
            heightLabel.Text = "&Height:";
            heightLabel.TextAlign = ContentAlignment.MiddleRight;

            heightTextBox.Location = new Point(182,8);
            heightTextBox.Size = new Size(60,20);
            heightTextBox.TabIndex = 3;

            acceptButton.TabIndex = 6;
            acceptButton.Text = "OK";
            acceptButton.Location = new Point(72,40);
            // A button with a DialogResult closes the modal form with that result when clicked.
            acceptButton.DialogResult = DialogResult.OK;

            cancelButton.TabIndex = 7;
            cancelButton.Text = "Cancel";
            cancelButton.Location = new Point(160,40);
            cancelButton.DialogResult = DialogResult.Cancel;

            // Enter presses OK and Esc presses Cancel from anywhere in the form.
            AcceptButton = acceptButton;
            AutoScaleBaseSize = new Size(5,13);
            CancelButton = cancelButton;
            ClientSize = new Size(300,78);
            Controls.Add(cancelButton);
            Controls.Add(acceptButton);
            Controls.Add(heightTextBox);
            Controls.Add(heightLabel);
            Controls.Add(widthTextBox);
            Controls.Add(widthLabel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            SizeGripStyle = SizeGripStyle.Hide;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Custom Size";

            ResumeLayout(false);
        }
    }
}
