/*
 * User control that keeps a user's groups, logins, properties and rights as lists in view state,
 * so they survive postbacks. Before rendering, it hides the connect-user checkbox row when the
 * license defines no connect users.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using DVBLL;
using DVWEB;
using System.Data.SqlClient;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Net.Mail;


public partial class SecureUserEditor : System.Web.UI.UserControl
{
  /// <summary>
  /// Like the other three lists, this returns null until assigned, and whatever is stored must be
  /// serializable for view state.
  /// </summary>
  public List<String> UserGroups
  {
    get
    {
      return (List<String>)ViewState["_UserGroups"];
    }
    set
    {
      ViewState["_UserGroups"] = value;
    }
  }

  public List<SecureDSLogin> UserLogins
  {
    get
    {
      return (List<SecureDSLogin>)ViewState["_UserLogins"];
    }
    set
    {
      ViewState["_UserLogins"] = value;
    }
  }

  public List<SecureProperty> UserProperties
  {
    get
    {
      return (List<SecureProperty>)ViewState["_UserProperties"];
    }
    set
    {
      ViewState["_UserProperties"] = value;
    }
  }

  public List<SecureRight> UserRights
  {
    get
    {
      return (List<SecureRight>)ViewState["_UserRights"];
    }
    set
    {
      ViewState["_UserRights"] = value;
    }
  }

  protected void Page_Load(object sender, EventArgs e)
  {
  }

  protected override void OnPreRender(EventArgs e)
  {
    base.OnPreRender(e);

    if (!DVBLL.DVLicense.IsConnectUsersDefined())
    {
      // Hiding through CSS instead of Visible=false keeps the row in the rendered page while
      // keeping it off screen.
      trChkConnectUser.Style.Add("display", "none");
    }
  }
}
