/*
 * Renders a page's navigation bar: a repeater fed through DataSource, previous, parent and next
 * links, print and favorite buttons, and a current-user control. All of these are toggled through
 * pass-through properties. On the first request it also registers a startup script that defines
 * the JavaScript object _navBarResources, which holds localized button and message texts for
 * client code. Pre-render sets the print and favorite tooltips on every request.
 */
using ZalviRo.Web.Protocol;
using DVWEB;
using Newtonsoft.Json.Linq;
using Resources;
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class NavBarControl : System.Web.UI.UserControl
{
    #region Page Events
    protected void Page_Load(object sender, EventArgs e)
    {
        if (IsPostBack)
            return;

        // Registration is skipped when a startup script is already registered under this key.
        if (!Page.ClientScript.IsStartupScriptRegistered("NavBarResources"))
        {
            JObject j = new JObject();
            j.Add("OK", new JValue(Resources.Resources.OK));
            j.Add("Cancel", new JValue(Resources.Resources.Cancel));
            j.Add("MarkPage", new JValue(Resources.Parameters.FAVORITES_MarkPage));
            j.Add("AddOK", new JValue(Resources.Parameters.FAVORITES_AddOK));

            StringBuilder script = new StringBuilder();
            script.Append("<script type=\"text/javascript\"");
            script.Append(">\n  var _navBarResources = ");
            // JObject.ToString serializes the texts as JSON, which quotes and escapes them, so the
            // result is a valid JavaScript object literal.
            script.Append(j.ToString());
            script.Append(";\n</script>");

            Page.ClientScript.RegisterStartupScript(Page.GetType(), "NavBarResources", script.ToString());
        }
    }
    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);

        // The tooltips are read from the resources on each request, so they follow the current
        // culture.
        this.btnFavorite.Attributes.Add("title", Resources.Parameters.FAVORITES_MarkPage + "...");
        this.btnPrint.Attributes.Add("title", Resources.Resources.Print + "...");
   }

    public override void DataBind()
    {
        // The repeater is bound first, so DataSource must be set before DataBind is called.
        this.rptEyebrow.DataBind();
        base.DataBind();
    }
    #endregion // Page Events

    #region Properties
    /// <summary>
    /// Passes straight through to the repeater; nothing is bound until DataBind runs.
    /// </summary>
    public object DataSource
    {
        get
        {
            return this.rptEyebrow.DataSource;
        }
        set
        {
            this.rptEyebrow.DataSource = value;
        }
    }

    public bool ShowInsert
    {
        get
        {
            return this.panEyebrowInsert.Visible;
        }
        set
        {
            this.panEyebrowInsert.Visible = value;
        }
    }

    public bool ShowFavoriteButton
    {
        get
        {
            return this.btnFavorite.Visible;
        }
        set
        {
            this.btnFavorite.Visible = value;
        }
    }

    /// <summary>
    /// Holds raw client-side script for the favorite button's onclick attribute; setting it
    /// replaces any earlier handler.
    /// </summary>
    public string OnFavoriteClientClick
    {
        get
        {
            return this.btnFavorite.Attributes["onclick"];
        }
        set
        {
            this.btnFavorite.Attributes["onclick"] = value;
        }
    }

    public bool ShowPrintButton
    {
        get
        {
            return btnPrint.Visible;
        }
        set
        {
            btnPrint.Visible = value;
        }
    }

    public string OnPrintClientClick
    {
        get
        {
            return btnPrint.Attributes["onclick"];
        }
        set
        {
            btnPrint.Attributes["onclick"] = value;
        }
    }

    /// <summary>
    /// The getter reflects only the parent link, while the setter shows or hides all three links
    /// together.
    /// </summary>
    public bool ShowNavigationButtons
    {
        get
        {
            return this.btnParent.Visible;
        }
        set
        {
            this.btnPrev.Visible = value;
            this.btnParent.Visible = value;
            this.btnNext.Visible = value;
        }
    }

    public string ParentNavigateUrl
    {
        get
        {
            return btnParent.NavigateUrl;
        }
        set
        {
            btnParent.NavigateUrl = value;
        }
    }

    /// <summary>
    /// Disables only the parent link, which stays visible.
    /// </summary>
    public bool ParentEnabled
    {
        get
        {
            return btnParent.Enabled;
        }
        set
        {
            btnParent.Enabled = value;
        }
    }

    public string PreviousNavigateUrl
    {
        get
        {
            return btnPrev.NavigateUrl;
        }
        set
        {
            btnPrev.NavigateUrl = value;
        }
    }

    public bool PreviousEnabled
    {
        get
        {
            return btnPrev.Enabled;
        }
        set
        {
            btnPrev.Enabled = value;
        }
    }

    public string NextNavigateUrl
    {
        get
        {
            return btnNext.NavigateUrl;
        }
        set
        {
            btnNext.NavigateUrl = value;
        }
    }

    public bool NextEnabled
    {
        get
        {
            return btnNext.Enabled;
        }
        set
        {
            btnNext.Enabled = value;
        }
    }

    /// <summary>
    /// Shows or hides the embedded current-user control.
    /// </summary>
    public bool ShowCurrentUserCtrl
    {
        get
        {
            return ctrlCurrentUser.Visible;
        }
        set
        {
            ctrlCurrentUser.Visible = value;
        }
    }
    #endregion // Properties
}
