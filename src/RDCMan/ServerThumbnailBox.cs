#region Imported Types

using System.Drawing;
using System.Windows.Forms;
#endregion

namespace RDCMan
{
#region ServerThumbnailBox
//
// ServerThumbnailBox, display a white canvas for a thumbnail
// marked server.
// 
public class ServerThumbnailBox : Label {

    /// <summary>
    /// Starts hidden and reading Disconnected. Server's connection handlers update Text.
    /// </summary>
    public ServerThumbnailBox( Server server ) {
        Text = "Disconnected";
        BackColor = Color.White;
        BorderStyle = BorderStyle.FixedSingle;
        TextAlign = ContentAlignment.MiddleCenter;
        Hide();
    }
}
#endregion

} // RDCMan
