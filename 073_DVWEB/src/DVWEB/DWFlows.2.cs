/*
 * Sets the icons of the first three nodes of the flows tree, in order, to images in the Images
 * folder of the theme stored in DWCookie.
 */
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using ZalviRo;

namespace DVWEB {
	public static class DWFlows {
		
		public static void Init(TreeView treeFlows) {
			
            System.Text.StringBuilder sb = new System.Text.StringBuilder("~/App_Themes/");
			sb.Append(DWCookie.Theme);
            sb.Append("/Images/");

            treeFlows.Nodes[0].ImageUrl = sb.ToString() + "rss.gif";
            treeFlows.Nodes[1].ImageUrl = sb.ToString() + "highlights.gif";
            treeFlows.Nodes[2].ImageUrl = sb.ToString() + "infos.gif";
        }

    }//class
	
}//namespace
