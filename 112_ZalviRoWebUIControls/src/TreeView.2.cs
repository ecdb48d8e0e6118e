/*
 * Makes the tree build ZalviRo TreeNode instances whenever it creates nodes itself, so they get
 * the cssClass rendering.
 */
using System.Web.UI.WebControls;
using System.Web.UI;



namespace ZalviRo.Web.UI.Controls
{
    public class TreeView : System.Web.UI.WebControls.TreeView
    {
        protected override System.Web.UI.WebControls.TreeNode CreateNode()
        {
            return new ZalviRo.Web.UI.Controls.TreeNode();
        }
    }
}
