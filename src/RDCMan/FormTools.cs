using System.Drawing;

namespace RDCMan
{
    /// <summary>
    /// Places the dialogs' controls on a grid: column 0 holds 120 px labels, column 1 the inputs,
    /// one row every 24 px.
    /// </summary>
    public class FormTools
    {
        public static Point NewLocation(int column, int row)
        {
            return new Point(8 + column * 128, 8 + row * 24);
        }

        /// <summary>
        /// Where a tab page starts inside its TabControl.
        /// </summary>
        public static Point TopLeftLocation()
        {
            return new Point(4, 22);
        }
    }
}
