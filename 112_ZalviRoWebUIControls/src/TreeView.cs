/*
 * Makes the tree view create nodes as the custom subclass, so they get its div wrapper.
 */
using System.Web.UI.WebControls;

namespace ZalviRo.Web.UI.Controls
{
    public class TreeView : System.Web.UI.WebControls.TreeView
    {
        protected override System.Web.UI.WebControls.TreeNode CreateNode()
        {
            return (new ZalviRo.Web.UI.Controls.TreeNode());
        }

        public TreeView()
        {
        }
    }
}
