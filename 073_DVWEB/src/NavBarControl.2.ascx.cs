/*
 * Renders a navigation bar whose public properties read and write straight through to its child
 * controls: the eyebrow repeater, insert panel, favourite and print buttons, previous/parent/next
 * links and current-user control. The control keeps no state of its own. On the first load it
 * emits a startup script that gives client code the localized button strings as _navBarResources.
 * Button tooltips are set at pre-render, and DataBind binds the eyebrow repeater from DataSource.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class NavBarControl : System.Web.UI.UserControl
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Postbacks return here, so the strings script is registered only on the initial request.
        if (IsPostBack) return;

        // Add message translations
        if (!this.Page.ClientScript.IsStartupScriptRegistered("NavBarResources"))
        {
            // JObject.ToString yields quoted, escaped JSON, which is also a valid JavaScript
            // object literal, e.g. {"OK": "...", "Cancel": "...", "MarkPage": "...", "AddOK":
            // "..."}.
            JObject data = new JObject();
            data.Add("OK", new JValue(Resources.Resources.OK));
            data.Add("Cancel", new JValue(Resources.Resources.Cancel));
            data.Add("MarkPage", new JValue(Resources.Parameters.FAVORITES_MarkPage));
            data.Add("AddOK", new JValue(Resources.Parameters.FAVORITES_AddOK));
            StringBuilder sb = new StringBuilder();
            sb.Append("<script type=\"text/javascript\"" + ">\n  var _navBarResources = ");
            sb.Append(data.ToString());
            sb.Append(";\n</script>");
            // Registered under the page's type and the key "NavBarResources"; ClientScriptManager
            // ignores a second registration with the same type and key.
            this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "NavBarResources", sb.ToString());
        }
    }

    #region Public Methods

    #region Public Properties

    public object DataSource
    {
        get { return rptEyebrow.DataSource; }
        set { rptEyebrow.DataSource = value; }
    }

    public bool ShowInsert
    {
        get { return panEyebrowInsert.Visible; }
        set { panEyebrowInsert.Visible = value; }
    }

    public bool ShowFavoriteButton
    {
        get { return btnFavorite.Visible; }
        set { btnFavorite.Visible = value; }
    }

    public string OnFavoriteClientClick
    {
        // Holds raw client-side script text, rendered as given into the button's onclick
        // attribute.
        get { return btnFavorite.Attributes["onclick"]; }
        set { btnFavorite.Attributes["onclick"] = value; }
    }

    public bool ShowPrintButton
    {
        get { return btnPrint.Visible; }
        set { btnPrint.Visible = value; }
    }

    public string OnPrintClientClick
    {
        get { return btnPrint.Attributes["onclick"]; }
        set { btnPrint.Attributes["onclick"] = value; }
    }

    public bool ShowNavigationButtons
    {
        // Only btnParent is read; the setter changes all three links together, so this value
        // stands for all of them unless one is changed on its own.
        get { return btnParent.Visible; }
        set
        {
            btnPrev.Visible = value;
            btnParent.Visible = value;
            btnNext.Visible = value;
        }
    }

    public string ParentNavigateUrl
    {
        get { return btnParent.NavigateUrl; }
        set { btnParent.NavigateUrl = value; }
    }

    public bool ParentEnabled
    {
        get { return btnParent.Enabled; }
        set { btnParent.Enabled = value; }
    }

    public string PreviousNavigateUrl
    {
        get { return btnPrev.NavigateUrl; }
        set { btnPrev.NavigateUrl = value; }
    }

    public bool PreviousEnabled
    {
        get { return btnPrev.Enabled; }
        set { btnPrev.Enabled = value; }
    }

    public string NextNavigateUrl
    {
        get { return btnNext.NavigateUrl; }
        set { btnNext.NavigateUrl = value; }
    }

    public bool NextEnabled
    {
        get { return btnNext.Enabled; }
        set { btnNext.Enabled = value; }
    }

    public bool ShowCurrentUserCtrl
    {
        get { return ctrlCurrentUser.Visible; }
        set { ctrlCurrentUser.Visible = value; }
    }

    #endregion

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);

        // Runs on every request, postbacks included, so the tooltips are rendered even when the
        // script block is not.
        btnFavorite.Attributes.Add("title", Resources.Parameters.FAVORITES_MarkPage + "...");
        btnPrint.Attributes.Add("title", Resources.Resources.Print + "...");
    }

    public override void DataBind()
    {
        // DataSource must be assigned before this call; the repeater is bound before the control's
        // own binding.
        rptEyebrow.DataBind();
        base.DataBind();
    }

    #endregion
}
