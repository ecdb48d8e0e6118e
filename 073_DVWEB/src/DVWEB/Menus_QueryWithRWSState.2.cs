/*
 * Uses the inherited query handling unchanged, but IRequiresSessionState gives its requests
 * read-write session access, and it adds no access notification.
 */
using System.Web;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.OleDb;

using DVWEB;
using DVBLL;

namespace DVWEB
{
	public class Menus_QueryWithRWSState : Menus_QueryImpl, IHttpAsyncHandler, IRequiresSessionState
	{
	}
}
