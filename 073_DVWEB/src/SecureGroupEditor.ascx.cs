/*
 * User control whose only server-side state is the GroupUsers list, which it keeps in view state
 * across postbacks. Its Page_Load and OnPreRender add no behavior of their own.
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
using System.Data.SqlClient;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Net.Mail;


public partial class SecureGroupEditor : System.Web.UI.UserControl
{
  /// <summary>
  /// Returns null until a list is assigned, and the stored value must be a List&lt;string&gt;.
  /// </summary>
  public List<String> GroupUsers
  {
    get
    {
      return (List<String>)ViewState["_GroupUsers"];
    }
    set
    {
      ViewState["_GroupUsers"] = value;
    }
  }


  protected void Page_Load(object sender, EventArgs e)
  {
  }

  protected override void OnPreRender(EventArgs e)
  {
    base.OnPreRender(e);
  }
}
