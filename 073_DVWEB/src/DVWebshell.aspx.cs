/*
 * HTTP handler that answers each request with a fresh check-code JPEG from
 * DWSecurity.GenerateSecurityCode. It requires session state and reports itself reusable because
 * it keeps no fields.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using DVBLL;

using DVWEB;

using Zalviro;
using Zalviro.Configuration;

using Zalviro.Secure.UserManagement;
using Zalviro.Secure.UserManagement.Security;

using ZalviroConfiguration=Zalviro.Configuration;

public class CheckCode : IHttpHandler, System.Web.SessionState.IRequiresSessionState
{
	#region IHttpHandler Membres

	public void ProcessRequest(HttpContext context)
	{
		DWSecurity.GenerateSecurityCode(context.Response);
	}

	public bool IsReusable
	{
		get { return true; }
	}

	#endregion
}
