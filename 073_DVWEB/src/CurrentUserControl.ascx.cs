/*
 * Shows the current user, optionally with authentication details. Page_Load reads these from
 * DWState.DVUser into viewData, and CViewData.ToString formats them for the markup.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DVBLL;
using DVWEB;

public class CurrentUserControl : System.Web.UI.UserControl
{
	protected System.Web.UI.HtmlControls.HtmlAnchor A1;
	protected HyperLink HyperLink1;

	public string CssClass { get; set; }

	private CurrentUserControl.CViewData viewData = new CurrentUserControl.CViewData();

	protected CurrentUserControl.CViewData ViewData
	{
		get { return this.viewData; }
	}

	protected void Page_Load(object sender, EventArgs e)
	{
		DVSecurity.AuthMode authMode;
		string authenticationType;
		bool isKerberos;
		string dvuser = getCurrentUser( out authMode, out authenticationType, out isKerberos );

		this.viewData.UserName = dvuser;
		this.viewData.AuthMode = authMode;
		this.viewData.AuthenticationType = authenticationType;
		this.viewData.IsKerberos = isKerberos;
	}

	/// <summary>
	/// If any member access throws, including a null DWState.DVUser, "N/A" is returned. Out values
	/// assigned before the failure keep their values; the rest stay at None, null and false.
	/// </summary>
	private string getCurrentUser(out DVSecurity.AuthMode authMode, out string authenticationType, out bool isKerberos)
	{
		authMode = DVSecurity.AuthMode.None;
		authenticationType = null;
		isKerberos = false;
		try
		{
			DVUser dvUser = DWState.DVUser;
			authMode = dvUser.AuthMode;
			authenticationType = dvUser.AuthenticationType;
			isKerberos = dvUser.IsKerberos;
			return dvUser.User;
		}
		catch (Exception)
		{
			return "N/A";
		}
	}

	public class CViewData
	{
		public string UserName { get; set; }
		public DVSecurity.AuthMode AuthMode { get; set; }
		public string AuthenticationType { get; set; }
		public bool IsKerberos { get; set; }

		/// <summary>
		/// With the Global flag off, only UserName is returned. With it on, for example user1,
		/// Windows, "Negotiate" and IsKerberos true give "user1, Windows, Negotiate, Kerberos".
		/// Blank authentication types are skipped, and non-Windows modes get no Kerberos/NTLM
		/// suffix.
		/// </summary>
		public override string ToString()
		{
			string s = this.UserName;

			if (Global.ShowAuthenticationInfoInCurrentUserControl)
			{
				s += ", ";

				s += this.AuthMode.ToString();

				if (false == string.IsNullOrWhiteSpace(this.AuthenticationType))
				{
					s += ", ";
					s += this.AuthenticationType;
				}

				if (this.AuthMode == DVSecurity.AuthMode.Windows)
				{
					s += ", ";

					if (true == this.IsKerberos)
					{
						s += "Kerberos";
					}
					else
					{
						s += "NTLM";
					}
				}
			}

			return s;
		}
	}
}
