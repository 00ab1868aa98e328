using System;
using System.Windows.Forms;

namespace RDCMan
{
    public class Program
    {
        /// <summary>
        /// An optional first argument names a .rdg file to open at start.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            MainForm form = new MainForm();
            if (args.Length > 0)
                form.OpenFile(args[0]);
            Application.Run(form);
        }
    }
}
