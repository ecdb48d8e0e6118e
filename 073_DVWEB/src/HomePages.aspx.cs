/*
 * Drives the favorites editor. PreInit fills localized labels for three link targets. The first
 * GET builds the breadcrumb, injects localized dialog strings as a JSON object for client script,
 * and binds the favorites repeater and the target drop-down. Each bound favorite gets a thumbnail
 * panel class and, when a thumbnail URL exists, an image. Edits made in the browser come back
 * through the static page method, which hands the whole array to
 * DWHomePageItems.UpdateHomePageItems; postbacks only run session handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalviRo;
using DVBLL;
using DVWEB;
using DVWebService;
using Newtonsoft.Json.Linq;
using ZalviRo.Web.UI.Controls;

public partial class DVWEB_Parameters_HomePages : System.Web.UI.Page
{
	#region Attributes

	/// <summary>
	/// Maps link target values to localized labels; it is rebuilt in PreInit on every request and
	/// bound to ddlTargetList on first load.
	/// </summary>
	protected Dictionary<string, string> _TargetLabels = new Dictionary<string, string>();

	#endregion

	#region Page

	protected void Page_PreInit(Object sender, EventArgs e)
	{
		this.Page.Theme = DWCookie.Theme;

		_TargetLabels["_self"] = Resources.Parameters.FAVORITES_OpenCurrentFrame;
		_TargetLabels["_top"] = Resources.Parameters.FAVORITES_OpenTopWindow;
		_TargetLabels["_blank"] = Resources.Parameters.FAVORITES_OpenNewWindow;
	}

	protected override void InitializeCulture()
	{
		DWWebInfo.InitializeCulture();
		base.InitializeCulture();
	}

	private DWMenuItems.MenuLink GetCurrentPageLink()
	{
		return new DWMenuItems.MenuLink()
		{
			URL = Request.Url.AbsolutePath,
			Text = Resources.Resources.PARAMETERS_Favorites,
			target = "_self",
		};
	}

	#endregion

	#region Controls

	/// <summary>
	/// Exposed as a page method, enabled in Page_Load, so client script can send the favorites
	/// array as JSON. Being static, it has no access to the page's controls or instance fields.
	/// </summary>
	[System.Web.Services.WebMethod]
	public static void SaveFavorites(JSHomePageItem[] favorites)
	{
		DWHomePageItems.UpdateHomePageItems(favorites);
	}

	protected void rptFavorites_ItemDataBound(object sender, RepeaterItemEventArgs e)
	{
		// Only items bound from DataRowView rows get thumbnails; header, footer or separator items
		// fail this type test.
		if (e.Item.DataItem is System.Data.DataRowView)
		{
			System.Data.DataRowView drView = e.Item.DataItem as System.Data.DataRowView;
			WebControl panFavoriteThumbnail = (WebControl)e.Item.FindControl("panFavoriteThumbnail");
			if (panFavoriteThumbnail != null)
			{
				DVUser dvUser = DWState.DVUser;
				string dvSvc = Request.Url.Host;
				string strThumbnailUrl = DWHomePageItems.GetThumbnailUrl(drView.Row);
				// The returned class is appended to the panel's existing CssClass with no
				// separator added here; it depends on the user, the row and the request host name.
				panFavoriteThumbnail.CssClass += DWHomePageItems.GetThumbnailCssClass(dvUser, drView.Row, dvSvc);
				// An image is added only for a non-empty thumbnail URL, so a favorite without one
				// keeps just the styled panel.
				if (!string.IsNullOrEmpty(strThumbnailUrl))
				{
					Image imgThumbnail = new Image();
					imgThumbnail.ImageUrl = strThumbnailUrl;
					panFavoriteThumbnail.Controls.Add(imgThumbnail);
				}
			}
		}
	}

	protected void Page_Load(object sender, System.EventArgs e)
	{
		if (this.IsPostBack)
		{
			Global.ManageNewSession(this.Session, this.Response);
		}
		else
		{

			((ScriptManager)Master.FindControl("ScriptManager1")).EnablePageMethods = true;

			// Register JavaScript resources
			if (!Page.ClientScript.IsStartupScriptRegistered("FavoriteResources"))
			{
				// Builds a JSON object of localized strings; JObject.ToString escapes the text.
				// The startup script assigns it to the global zalviroFavoriteResources for the
				// favorites client code, and the key check registers it once per page.
				JObject zalviroFavoriteResources = new JObject();
				zalviroFavoriteResources.Add("OK", new JValue(Resources.Resources.OK));
				zalviroFavoriteResources.Add("Cancel", new JValue(Resources.Resources.Cancel));
				zalviroFavoriteResources.Add("Delete", new JValue(Resources.Resources.Delete));
				zalviroFavoriteResources.Add("DoNotDelete", new JValue(Resources.Resources.DoNotDelete));
				zalviroFavoriteResources.Add("Warning", new JValue(Resources.Resources.Warning));
				zalviroFavoriteResources.Add("WarningUnsaved", new JValue(Resources.Resources.WarningUnsaved));
				zalviroFavoriteResources.Add("Properties", new JValue(Resources.Parameters.FAVORITES_Properties));
				zalviroFavoriteResources.Add("ImagePlaceHolder", new JValue(Resources.Parameters.FAVORITES_ImagePlaceHolder));
				zalviroFavoriteResources.Add("ErrorTitleEmpty", new JValue(Resources.Parameters.FAVORITES_ErrorTitleEmpty));
				zalviroFavoriteResources.Add("ErrorURLEmpty", new JValue(Resources.Parameters.FAVORITES_ErrorURLEmpty));
				zalviroFavoriteResources.Add("ErrorDuplicate", new JValue(Resources.Parameters.FAVORITES_ErrorDuplicate));
				StringBuilder sb = new StringBuilder();
				sb.Append("<script type=\"text/javascript\"");
				sb.Append(">\n  zalviroFavoriteResources = ");
				sb.Append(zalviroFavoriteResources.ToString());
				sb.Append(";\n</script>");
				Page.ClientScript.RegisterStartupScript(Page.GetType(), "FavoriteResources", sb.ToString());
			}


			DWState.NavMenuState = DVNavMenuState.Configure;

			List<DWMenuItems.MenuLink> linkPath = new List<DWMenuItems.MenuLink>();
			linkPath.Add(DWState.GetHomeRootLink(String.Empty));
			linkPath.Add(DWState.GetCurrentNavMenuSectionLink(String.Empty));
			linkPath.Add(GetCurrentPageLink());

			var path = from lnk in linkPath select new { lnk.Text, lnk.URL, lnk.target };
			ctrlNavBar.DataSource = path;
			ctrlNavBar.DataBind();

			this.Page.Title = DWDisplay.BuildPageTitle(path.Last().Text);

			// The repeater and the drop-down are bound only on the first GET; postbacks re-bind
			// neither.
			rptFavorites.DataSource = DWHomePageItems.GetHomePageItems();
			rptFavorites.DataBind();

			ddlTargetList.DataSource = _TargetLabels;
			ddlTargetList.DataBind();


		}


	}

	#endregion
}
