/*
 * Three ITemplate implementations each add one loading.gif image from the theme folder named by
 * DWCookie.Theme to the given container. They differ only in inline style: none, a 50% left
 * margin, or 25px left and top margins.
 */
namespace DVWEB
{
  using System.Web;
  using System.Web.UI.WebControls;
  using System.Web.UI.HtmlControls;

  public class DWProgressTemplate : System.Web.UI.ITemplate
  {
    #region ITemplate Members

    public void InstantiateIn(System.Web.UI.Control container)
    {
      Image img = new Image();
      // DWCookie.Theme is read each time the template is instantiated, and the "~" path is
      // resolved by the Image control when it renders.
      img.ImageUrl = string.Format(@"~/App_Themes/{0}/Images/loading.gif", DWCookie.Theme);

      container.Controls.Add(img);
    }

    #endregion
  }

  public class DWProgressTemplate2 : System.Web.UI.ITemplate
  {
    #region ITemplate Members

    public void InstantiateIn(System.Web.UI.Control container)
    {
      Image img = new Image();
      img.ImageUrl = string.Format(@"~/App_Themes/{0}/Images/loading.gif", DWCookie.Theme);
      img.Attributes.Add("style", "margin-left: 50%");

      container.Controls.Add(img);
    }

    #endregion
  }

  public class DWProgressTemplate3 : System.Web.UI.ITemplate
  {
    #region ITemplate Members

    public void InstantiateIn(System.Web.UI.Control container)
    {
      Image img = new Image();
      img.ImageUrl = string.Format(@"~/App_Themes/{0}/Images/loading.gif", DWCookie.Theme);
      img.Attributes.Add("style", "margin-left:25px;margin-top:25px;");

      container.Controls.Add(img);
    }

    #endregion
  }
}
