/*
 * Checks that a new main form shows the server tree holding the built-in Connected and Reconnect
 * groups, beneath a menu bar of File, Edit, Session and View, comparing menu texts with & mnemonic
 * markers removed.
 */
using System.Linq;
using System.Windows.Forms;
using RDCMan;
using Xunit;

namespace Tests
{
    public class MainFormTests
    {
        [Fact]
        public void StartShowsTreeWithBuiltinGroups()
        {
            UI.Run(() =>
            {
                MainForm form = UI.NewForm();
                Assert.Contains(form.ServerTree, form.Controls.Cast<Control>());
                Assert.Contains(Group.ConnectedGroup, form.ServerTree.Nodes.Cast<TreeNode>());
                Assert.Contains(Group.ReconnectGroup, form.ServerTree.Nodes.Cast<TreeNode>());
                Assert.Equal(new[] { "File", "Edit", "Session", "View" }, form.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text.Replace("&", "")));
            });
        }
    }
}
