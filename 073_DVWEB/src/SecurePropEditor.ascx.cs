/*
 * Code-behind that adds no server-side behavior: Page_Load is empty and OnPreRender only calls the
 * base implementation.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Security.AccessControl;
using System.Security.Principal;
using DVBLL;

public partial class SecurePropEditor : System.Web.UI.UserControl
{
  protected void Page_Load(object sender, EventArgs e)
  {
  }

  protected override void OnPreRender(EventArgs e)
  {
    base.OnPreRender(e);
  }
}
