/*
 * User control for editing a user that keeps the user's groups, logins, properties and rights as
 * lists in view state across postbacks. At pre-render it hides the connect-user row when the
 * licence defines no connect users.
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

using DVBLL;

namespace DVWEB
{
	public class SecureUserEditor : System.Web.UI.UserControl
	{
		protected ScriptManagerProxy ScriptManagerProxy1;

		protected HtmlTableRow trChkConnectUser;

		protected Literal Literal1;

		/// <summary>
		/// Each list reads null until set, and its items must be serializable to be kept in view
		/// state.
		/// </summary>
		public List<string> UserGroups
		{
			get { return (List<string>)this.ViewState["_UserGroups"]; }
			set { this.ViewState["_UserGroups"] = value; }
		}

		public List<SecureDSLogin> UserLogins
		{
			get { return (List<SecureDSLogin>)this.ViewState["_UserLogins"]; }
			set { this.ViewState["_UserLogins"] = value; }
		}

		public List<SecureProperty> UserProperties
		{
			get { return (List<SecureProperty>)this.ViewState["_UserProperties"]; }
			set { this.ViewState["_UserProperties"] = value; }
		}

		public List<SecureRight> UserRights
		{
			get { return (List<SecureRight>)this.ViewState["_UserRights"]; }
			set { this.ViewState["_UserRights"] = value; }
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
			// The row is hidden with CSS rather than Visible = false, so it is still rendered to
			// the page.
			if (!DVLicense.IsConnectUsersDefined())
			{
				trChkConnectUser.Style.Add("display", "none");
			}
		}
	}
}
