using System.Linq;
using System.Text;

using System.Web.UI.WebControls;

namespace DVWEB
{
    /// <summary>
    /// Static class for generating dynamically flows tree (left menu)
    /// </summary>
    public static class DWFlows
    {
        /// <summary>
        /// Map the child for each tree nodes
        /// </summary>
        /// <param name="treeFlows">TreeView item</param>
        public static void Init(TreeView treeFlows)
        {
            // Image paths are built from the current theme: "~/App_Themes/<theme>/Images/".
            StringBuilder sb = new StringBuilder("~/App_Themes/");
            sb.Append(DWCookie.Theme);
            sb.Append("/Images/");

            // The tree must have at least three nodes in this fixed order: feeds, highlights,
            // infos. Fewer nodes throw.
            treeFlows.Nodes[0].ImageUrl = sb.ToString() + "rss.gif";
            treeFlows.Nodes[1].ImageUrl = sb.ToString() + "highlights.gif";
            treeFlows.Nodes[2].ImageUrl = sb.ToString() + "infos.gif";
        }
    }
}
