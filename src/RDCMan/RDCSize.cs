/*
 * Converts a width and height pair to and from text such as "1024 x 768". The one-string parser
 * splits on the separator and passes both halves to the two-string parser, which converts each
 * through the main form's format converter. It returns null when the separator is missing or a
 * conversion throws. ToString writes the same separator, so its output can be parsed back.
 */
namespace RDCMan {
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    
    public class RDCSize {
        private static string sepStr = " x ";
        public int Width;
        public int Height;

        public static RDCSize FromString(string dim) {
            // Only the spaced separator matches, so "1024x768" returns null.
            int index = dim.IndexOf(RDCSize.sepStr);
            if (index == -1) {
                return null;
            }
            // The separator is skipped: "1024 x 768" finds index 4 and splits into "1024" and
            // "768".
            return RDCSize.FromString(dim.Substring(0, index), dim.Substring(index + RDCSize.sepStr.Length));
        }
        
        public static RDCSize FromString(string widthStr, string heightStr) {
            int width;
            int height;
            try {
                width = MainForm.TheForm.FmtCvrt.ToInt32(widthStr);
                height = MainForm.TheForm.FmtCvrt.ToInt32(heightStr);
            }
            catch {
                return null;
            }
            return new RDCSize(width, height);
        }

        public RDCSize(int width, int height) {
            this.Width = width;
            this.Height = height;
        }

        public RDCSize(Size size) {
            this.Width = size.Width;
            this.Height = size.Height;
        }

        public override string ToString() {
            return this.Width.ToString() + RDCSize.sepStr + this.Height.ToString();
        }
    }
}
