/*
 * User control for editing a group whose server code only keeps the group's user names in view
 * state. Its load and pre-render handlers add no behavior beyond the base class.
 */
using System;
using System.Collections.Generic;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using System.Web.Security;
using System.Security.Principal;

using Zalviro.Configuration;

using Zalviro.Secure.UserManagement;
using Zalviro.Secure.UserManagement.Security;

namespace DVWEB
{
	public class SecureGroupEditor : System.Web.UI.UserControl
	{
		protected ScriptManagerProxy ScriptManagerProxy1;

		protected Literal Literal1;

		protected Literal Literal2;

		protected Literal Literal3;

		protected Literal Literal4;

		protected Literal Literal5;

		protected Literal Literal6;

		/// <summary>
		/// Returns null until a list has been assigned, because it casts whatever view state holds
		/// under "_GroupUsers".
		/// </summary>
		public List<string> GroupUsers
		{
			get { return (List<string>)this.ViewState["_GroupUsers"]; }
			set { this.ViewState["_GroupUsers"] = value; }
		}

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
