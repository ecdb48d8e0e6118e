/*
 * User control for editing secure properties; its server code adds no behavior beyond the base
 * page lifecycle.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;

using Zalviro.Configuration;

using Zalviro.Secure.UserManagement;
using Zalviro.Secure.UserManagement.Security;

namespace DVWEB
{
	public class SecurePropEditor : System.Web.UI.UserControl
	{
		protected ScriptManagerProxy ScriptManagerProxy1;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{
			}
		}

		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
		}
	}
}
