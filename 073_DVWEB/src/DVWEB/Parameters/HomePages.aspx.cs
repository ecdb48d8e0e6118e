/*
 * Page for editing the user's favorites shown on the home page. PreInit sets the theme and fills
 * the link-target labels that later feed the target drop-down. First load enables page methods on
 * the master's ScriptManager so client script can call the static SaveFavorites, emits the
 * localized client messages once as a script global, builds the breadcrumbs and binds the
 * favorites repeater and target list. Each bound favorite gets extra thumbnail CSS classes and,
 * when it has a thumbnail URL, an image. OAuth2ClientIDDesc is a read-only snapshot of OAuth2
 * client credentials.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;

using ZalviRo;
using DVBLL;
using Res = Resources;

namespace DVWEB.Parameters
{
  public partial class HomePages : System.Web.UI.Page
  {
    /// <summary>
    /// Keys are HTML link target values, values their localized labels; filled in PreInit so they
    /// exist before Page_Load binds them.
    /// </summary>
    protected Dictionary<string, string> _TargetLabels = new Dictionary<string, string>();

    protected void Page_PreInit(object sender, EventArgs e)
    {
      Page.Theme = DWCookie.Theme;

      // List of target values
      _TargetLabels["_self"]  = Res.Parameters.FAVORITES_OpenCurrentFrame;
      _TargetLabels["_top"]   = Res.Parameters.FAVORITES_OpenTopWindow;
      _TargetLabels["_blank"] = Res.Parameters.FAVORITES_OpenNewWindow;
    }

    protected override void InitializeCulture()
    {
      DWWebInfo.InitializeCulture();
      base.InitializeCulture();
    }

    private DWMenuItems.MenuLink GetCurrentPageLink()
    {
      // User parameters menu item, in parameters menu
      return new DWMenuItems.MenuLink { URL = Request.Url.AbsolutePath, Text = Res.Resources.PARAMETERS_Favorites, target = "_self" };
    }

    /// <summary>
    /// Saving favorites list
    /// </summary>
    [WebMethod]
    public static void SaveFavorites(JSHomePageItem[] favorites)
    {
      // A static page method runs without a page instance, so it sees no controls or view state,
      // only the posted favorites.
      DWHomePageItems.UpdateHomePageItems(favorites);
    }

    protected void rptFavorites_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
      // Items whose data is not a DataRowView are skipped.
      DataRowView rowView = e.Item.DataItem as DataRowView;
      if (rowView != null)
      {
        var favPanel = (WebControl)e.Item.FindControl("panFavoriteThumbnail");
        if (favPanel != null)
        {
          DVBLL.DVUser dvUser = DWState.DVUser;
          string host = Request.Url.Host;
          string imageurl = DWHomePageItems.GetThumbnailUrl(rowView.Row);

          // Appended so the panel keeps the classes it already has.
          favPanel.CssClass += DWHomePageItems.GetThumbnailCssClass(dvUser, rowView.Row, host);

          // Without a thumbnail URL the panel stays without an image.
          if (!String.IsNullOrEmpty(imageurl))
          {
            // Bind an image
            var image = new System.Web.UI.WebControls.Image();
            image.ImageUrl = imageurl;
            favPanel.Controls.Add(image);
          }
        }
      }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
      // Is this a new authentication request (if SSO authentication is enabled)
      if (IsPostBack)
      {
        Global.ManageNewSession(Session, Response);
        return;
      }

      // The master page must contain a ScriptManager with id ScriptManager1, otherwise this line
      // throws.
      ScriptManager sm = (ScriptManager)Master.FindControl("ScriptManager1");
      sm.EnablePageMethods = true;

      // Register localized messages
      if (!ClientScript.IsStartupScriptRegistered("FavoriteResources"))
      {
        // Building a JObject lets its serializer escape the resource strings inside the script.
        Newtonsoft.Json.Linq.JObject jsObj = new Newtonsoft.Json.Linq.JObject();
        jsObj.Add("OK", new Newtonsoft.Json.Linq.JValue(Res.Resources.OK));
        jsObj.Add("Cancel", new Newtonsoft.Json.Linq.JValue(Res.Resources.Cancel));
        jsObj.Add("Delete", new Newtonsoft.Json.Linq.JValue(Res.Resources.Delete));
        jsObj.Add("DoNotDelete", new Newtonsoft.Json.Linq.JValue(Res.Resources.DoNotDelete));
        jsObj.Add("Warning", new Newtonsoft.Json.Linq.JValue(Res.Resources.Warning));
        jsObj.Add("WarningUnsaved", new Newtonsoft.Json.Linq.JValue(Res.Resources.WarningUnsaved));
        jsObj.Add("Properties", new Newtonsoft.Json.Linq.JValue(Res.Parameters.FAVORITES_Properties));
        jsObj.Add("ImagePlaceHolder", new Newtonsoft.Json.Linq.JValue(Res.Parameters.FAVORITES_ImagePlaceHolder));
        jsObj.Add("ErrorTitleEmpty", new Newtonsoft.Json.Linq.JValue(Res.Parameters.FAVORITES_ErrorTitleEmpty));
        jsObj.Add("ErrorURLEmpty", new Newtonsoft.Json.Linq.JValue(Res.Parameters.FAVORITES_ErrorURLEmpty));
        jsObj.Add("ErrorDuplicate", new Newtonsoft.Json.Linq.JValue(Res.Parameters.FAVORITES_ErrorDuplicate));

        // Emits a global, for example: zalviroFavoriteResources = {"OK": "OK", ...};
        StringBuilder builder = new StringBuilder();
        builder.Append("<script type=\"text/javascript\"");
        builder.Append(">\n  zalviroFavoriteResources = ");
        builder.Append(jsObj.ToString());
        builder.Append(";\n</script>");
        // The key matches the check above, so the script is registered once per page.
        ClientScript.RegisterStartupScript(Page.GetType(), "FavoriteResources", builder.ToString());
      }

      DWState.NavMenuState = DVNavMenuState.Configure;
      var pLinks = new[] { DWState.GetHomeRootLink(), 
                           DWState.GetCurrentNavMenuSectionLink(),
                           GetCurrentPageLink() }
                  .Select(lnk => new { lnk.Text, lnk.URL, lnk.target });
      ctrlNavBar.DataSource = pLinks;
      ctrlNavBar.DataBind();

      Page.Title = DWDisplay.BuildPageTitle(pLinks.Last().Text);

      // Render page

      // Favorites
      rptFavorites.DataSource = DWHomePageItems.GetHomePageItems();
      // The repeater binds the stored favorites; ItemDataBound then decorates each row.
      rptFavorites.DataBind();

      // ddlTargetList
      ddlTargetList.DataSource = _TargetLabels;
      // The drop-down binds the label dictionary filled in PreInit.
      ddlTargetList.DataBind();
    }
  }

  /// <summary>
  /// Holds the name, client id, creation date and authorized redirect URIs of one OAuth2 client,
  /// read-only after construction.
  /// </summary>
  public class OAuth2ClientIDDesc
  {
    private string _ClientName;
    private string _ClientID;
    private DateTime _CreationDate;
    private List<string> _AuthorizedRedirectURIs;

    public OAuth2ClientIDDesc(ZalviRo.Driver.WCF.OAuth2.OAuth2ClientCredentials clientCredentials)
    {
      this._ClientName = clientCredentials.Name;
      this._ClientID = clientCredentials.ClientID;
      this._CreationDate = clientCredentials.CreationDate;
      // Copies the URI list, so later changes to the credentials' list do not reach this object; a
      // null list throws here.
      this._AuthorizedRedirectURIs = clientCredentials.AuthorizedRedirectURIs.Select(x => x).ToList();
    }

    public string ClientName
    {
      get { return this._ClientName; }
    }

    public string ClientID
    {
      get { return this._ClientID; }
    }

    public DateTime CreationDate
    {
      get { return this._CreationDate; }
    }

    public List<string> AuthorizedRedirectURIs
    {
      get { return this._AuthorizedRedirectURIs; }
    }
  }
}
