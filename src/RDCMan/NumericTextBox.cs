/*
 * A text box that takes only unmodified digit keys, Control or Alt shortcuts, and a fixed set of
 * editing and navigation keys. It swallows every other key by returning true from ProcessCmdKey.
 * Only keystrokes are filtered; Text set in code is not.
 */
using System.Windows.Forms;

namespace RDCMan
{
    public class NumericTextBox: TextBox
    {
        protected override bool ProcessCmdKey(ref Message m, Keys keyData)
        {
            // keyData must match exactly. Shift+D1, which types '!', carries Shift, so it fails
            // here and is blocked further down.
            if((keyData & Keys.Modifiers) == 0)
            {
                switch(keyData)
                {
                    case Keys.D0:
                    case Keys.D1:
                    case Keys.D2:
                    case Keys.D3:
                    case Keys.D4:
                    case Keys.D5:
                    case Keys.D6:
                    case Keys.D7:
                    case Keys.D8:
                    case Keys.D9:
                    case Keys.NumPad0:
                    case Keys.NumPad1:
                    case Keys.NumPad2:
                    case Keys.NumPad3:
                    case Keys.NumPad4:
                    case Keys.NumPad5:
                    case Keys.NumPad6:
                    case Keys.NumPad7:
                    case Keys.NumPad8:
                    case Keys.NumPad9:
                        return base.ProcessCmdKey(ref m, keyData);
                }
            }
                    
            // Combinations such as Ctrl+C, Ctrl+V or Alt+F4 pass untouched.
            if((keyData & (Keys.Control | Keys.Alt)) != 0)
            {
                return base.ProcessCmdKey(ref m, keyData);
            }
            
            // Masking with KeyCode drops Shift, so Shift+Left or Shift+End still pass and text can
            // be selected by keyboard.
            switch(keyData & Keys.KeyCode)
            {
                case Keys.Back:
                case Keys.Delete:
                case Keys.End:
                case Keys.Enter:
                case Keys.Escape:
                case Keys.Home:
                case Keys.Left:
                case Keys.Right:
                case Keys.Tab:
                    return base.ProcessCmdKey(ref m, keyData);                    
            }
            
            // True marks the key handled, so no character is typed.
            return true;
        }
    }
}
