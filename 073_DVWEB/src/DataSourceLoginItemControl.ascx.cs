/*
 * Lets a user pick a data source from the names allowed for the current user and enter a user ID
 * and password, with a separate BigQuery flow for data sources the helper recognises. OnPreRender
 * rebuilds the data source list on every request, keeps the earlier selection when it is still
 * offered, and then relabels and shows or hides the BigQuery parts for that selection. In the
 * BigQuery flow the password box takes an authorization code. ButtonGetProjects_Click turns that
 * code into a refresh token kept in view state, fills a second combo with the sorted project IDs
 * and copies the chosen ID into the user ID. Changing the data source clears the stored token, and
 * errors caught in the click are held in labErrorText until OnPreRender shows them.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using ZalviRo.RENRINO.Project;
using ZalviRo.Core.Strings;
using DVWEB;

public class DataSourceLoginItemControl : System.Web.UI.UserControl
{
    protected System.Web.UI.ScriptManagerProxy ScriptManagerProxy1;
    protected System.Web.UI.WebControls.Label labDataSource;
    protected System.Web.UI.WebControls.DropDownList ddlDataSource;
    protected System.Web.UI.WebControls.Label labUserID;
    protected System.Web.UI.WebControls.TextBox txtUserID;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divButtonGetProjects;
    protected System.Web.UI.WebControls.Button ButtonGetProjects;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divGoogleConsole;
    protected System.Web.UI.WebControls.HyperLink lnkGoogleConsole;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divImgWait;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divComboProjectsId;
    protected System.Web.UI.WebControls.DropDownList DropDownListBQProjectsId;
    protected System.Web.UI.HtmlControls.HtmlTableRow trPassword;
    protected System.Web.UI.WebControls.Label labPassword;
    protected System.Web.UI.WebControls.TextBox txtPassword;
    protected System.Web.UI.HtmlControls.HtmlGenericControl divGenerateRefreshToken;
    protected System.Web.UI.WebControls.HyperLink lnkGetBQAuthorizationCode;
    protected ZalviRo.Web.UI.Controls.HighlightLabel labError;

    #region Public properties
    /// <summary>
    /// The setter adds the value as a new item before selecting it, so setting a value already
    /// listed gives a duplicate entry. If the value is not among the allowed names, the rebuild in
    /// OnPreRender drops it and does not restore the selection.
    /// </summary>
    public string DataSource
    {
        get { return ddlDataSource.Text; }
        set
        {
            ddlDataSource.Items.Add(value);
            ddlDataSource.SelectedValue = value;
        }
    }

    public string UserID
    {
        get { return txtUserID.Text; }
        set { txtUserID.Text = value; }
    }

    public string Password
    {
        get { return txtPassword.Text; }
        set { txtPassword.Text = value; }
    }
    #endregion

    #region Protected methods

    /// <summary>
    /// Hooks the selection-changed handlers of both combos. Page_Load calls this only on the first,
    /// non-postback request.
    /// </summary>
    private void InitializeComponent()
    {
        ddlDataSource.SelectedIndexChanged += ddlDataSource_SelectedIndexChanged;
        DropDownListBQProjectsId.SelectedIndexChanged += DropDownListBQProjectsId_SelectedIndexChanged;
    }

    protected void Page_Load(Object sender, EventArgs e)
    {
        if (IsPostBack)
        {
            return;
        }

        InitializeComponent();
    }

    protected override void OnPreRender(EventArgs ev)
    {
        // This fills the combo box list.
        base.OnPreRender(ev);
        // Set before the try, so an exception caught below replaces any message left by
        // ButtonGetProjects_Click.
        labError.Text = labErrorText;
        try
        {
            string[] dsns;
            // In Windows mode the allowed names come from the user's domain groups. In any other
            // mode they come from a user object built from the auth mode and the user name.
            if (Global.DWAuthMode == DVBLL.DVSecurity.AuthMode.Windows)
            {
                dsns = DVBLL.DVSecurity.GetDDisFromUserDomains(DWState.DVUser.Groups, false);
            }
            else
            {
                dsns = DVBLL.DVSecurity.GetDDisFromUser(DVBLL.DVSecurity.BuildDVUser(Global.DWAuthMode, DWState.DVUser.User), false);
            }
            // Read before Items.Clear because clearing loses the selection. Example: with "A"
            // selected, a new list [B, A] keeps A selected, while a new list [B] leaves it
            // unrestored.
            string dsn = ddlDataSource.SelectedValue;
            ddlDataSource.Items.Clear();
            // A null result leaves the combo empty.
            if (dsns != null)
            {
                for (int i = 0; i < dsns.Length; i++)
                {
                    ddlDataSource.Items.Add(dsns[i]);
                }
            }
            if (ddlDataSource.Items.FindByValue(dsn) != null)
            {
                ddlDataSource.SelectedValue = dsn;
            }

            // Runs after the selection is restored, so the labels and visible parts match the name
            // that will actually render.
            ManageBigQueryDSNs();
        }
        catch (Exception e)
        {
            // The message is HTML-encoded before it goes into the label.
            labError.Text = System.Web.HttpUtility.HtmlEncode(e.Message);
        }
    }
    #endregion
    #region GetProject controls

    #region ddlDataSource Paging();

    protected void ddlDataSource_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        // A stored token belongs to the previous data source. Clearing it makes the next Get
        // Projects, Add or row update generate a fresh token from the password box. The password
        // row is shown again because a successful project fetch hides it.
        LastRefreshToken = string.Empty;
        trPassword.Style["display"] = "normal";
    }
    #endregion

    #region Pending Access Token for BigQuery Navigation On Server
    /// <summary>
    /// Gives the view state key for LastRefreshToken. It starts as the value of
    /// refreshTokenViewStateKey.
    /// </summary>
    public string RefreshTokenViewStateKey
    {
        get { return refreshTokenViewStateKey; }
        set { refreshTokenViewStateKey = value; }
    }

    internal string LastRefreshToken
    {
        // A missing entry reads as an empty string, never null, so callers test it only with
        // IsNullOrWhiteSpace.
        get { return (ViewState[RefreshTokenViewStateKey] ?? String.Empty).ToString(); }
        set { ViewState[RefreshTokenViewStateKey] = value; }
    }
    #endregion


    /// <summary>
    /// This method puts the translations in the Label objects and sets styles according to the currently selected DSN.
    /// </summary>
    private void ManageBigQueryDSNs()
    {
        string dsn = DataSource;
        if (DVBLL.BigQuery.Helpers.IsBigQueryDataSourceUsingUserIdAndPasswordAsProjectIdAndRefreshToken(dsn))
        {
            labUserID.Text = GetGlobalResourceObject("Resources", "BigQuery_ProjectID").ToString();
            labPassword.Text = GetGlobalResourceObject("Resources", "BigQuery_AuthCode").ToString();
            // The authorization link is rebuilt from the selected data source on each render.
            lnkGetBQAuthorizationCode.NavigateUrl = GetBigQueryAuthorizationRequestUrl(dsn);
            divGenerateRefreshToken.Style["display"] = "normal";

            divButtonGetProjects.Style["display"] = "normal";
            // While the list is empty (no projects fetched yet; a fetched list is kept in view
            // state), an already known project ID is shown as the only entry, so the combo has a
            // selection.
            if (DropDownListBQProjectsId.Items.Count == 0 && !string.IsNullOrWhiteSpace(UserID))
            {
                DropDownListBQProjectsId.DataSource = new List<string> { UserID };
                DropDownListBQProjectsId.DataBind();
                DropDownListBQProjectsId.SelectedIndex = 0;
            }
        }
        else
        {
            // If either resource lookup throws, fixed English labels are used instead.
            try
            {
                labUserID.Text = GetGlobalResourceObject("Resources", "UserID").ToString();
                labPassword.Text = GetGlobalResourceObject("Resources", "Password").ToString();
            }
            catch (Exception)
            {
                labUserID.Text = "USER ID";
                labPassword.Text = "PASSWORD";
            }
            // Shows the text box again, since a successful project fetch in the BigQuery flow
            // hides it.
            txtUserID.Style["display"] = "normal";
            divGenerateRefreshToken.Style["display"] = "none";

            divButtonGetProjects.Style["display"] = "none";
            divComboProjectsId.Style["display"] = "none";
        }
    }

    private static string GetBigQueryAuthorizationRequestUrl(string dsn)
    {
        var bigQueryHelpers = new DVBLL.BigQuery.Helpers();
        var authorizationRequestUrl = bigQueryHelpers.GetAuthorizationRequestUrlFromDSN(dsn);
        return authorizationRequestUrl.ToString();
    }

    /// <summary>
    /// Converts an authorization code into a refresh token.
    /// </summary>
    internal static string GenerateBigQueryRefreshToken(string dsn, string authCode)
    {

        // When the code begins with the RTF signature tested by StartsWithRtfMagicNumber, it is
        // converted with RtfToPlainText and trimmed before it is exchanged.
        if (authCode.StartsWithRtfMagicNumber())
        {
            authCode = authCode.RtfToPlainText().Trim();
        }

        var bigQueryHelpers = new DVBLL.BigQuery.Helpers();
        return bigQueryHelpers.GenerateRefreshToken(authCode, dsn);
    }

    /// <summary>
    /// Takes the first column of each returned row and sorts the IDs with the default string
    /// comparer. An empty table gives an empty list.
    /// </summary>
    private static List<string> GetProjects(string dsn, string refreshToken)
    {
        var bigQueryHelpers = new DVBLL.BigQuery.Helpers();
        var dataTable = bigQueryHelpers.GetProjects(refreshToken, dsn);
        var projectIds = new List<string>();
        foreach (System.Data.DataRow dataRow in dataTable.Rows)
        {
            projectIds.Add(dataRow[0].ToString());
        }
        projectIds.Sort();
        return projectIds;
    }

    protected void ButtonGetProjects_Click(object sender, EventArgs e)
    {
        string dsn = DataSource;
        bool enableProjectIdInput = false;
        labErrorText = string.Empty;
        try
        {
            // An existing token is reused. Only without one is the authorization code in the
            // password box needed.
            if (string.IsNullOrWhiteSpace(LastRefreshToken))
            {
                // With no token and no code, the handler shows a hint to use the generate link and
                // returns. The finally block still hides the wait image.
                if (string.IsNullOrWhiteSpace(Password))
                {
                    labErrorText = GetGlobalResourceObject("Resources", "BigQuery_ClickGenerateLink").ToString();
                    return;
                }
                LastRefreshToken = GenerateBigQueryRefreshToken(dsn, Password);
            }
            // Kept so the entered project ID can be matched against the fetched list.
            var userId = UserID;

            var projectIds = GetProjects(dsn, LastRefreshToken);

            DropDownListBQProjectsId.DataSource = projectIds;
            DropDownListBQProjectsId.DataBind();

            if (projectIds.Count > 0)
            {
                // Example: fetched [a, b] with UserID "b" selects b. With UserID "c" it selects a,
                // and UserID becomes "a".
                if (projectIds.Contains(userId))
                {
                    SelectedProjectId = userId;
                }
                else
                {
                    DropDownListBQProjectsId.SelectedIndex = 0;
                    UserID = SelectedProjectId;
                }
            }
            else
            {
                // With no projects, the button and the console link stay visible and no combo is
                // shown.
                ButtonGetProjects.Style["display"] = "normal";
                divGoogleConsole.Style["display"] = "normal";
                labErrorText = GetGlobalResourceObject("Resources", "BigQuery_NoProjectFound").ToString();
                return;
            }

            divComboProjectsId.Style["display"] = "normal";
            // enableProjectIdInput is false throughout this method, so the user ID box is hidden
            // and the combo becomes the only input.
            if (false == enableProjectIdInput)
            {
                txtUserID.Style["display"] = "none";
            }
            divButtonGetProjects.Style["display"] = "none";
            ButtonGetProjects.Style["display"] = "none";
            divGoogleConsole.Style["display"] = "none";
            // The password row stays hidden until the data source changes.
            trPassword.Style["display"] = "none";
        }
        catch (Exception exception)
        {
            ButtonGetProjects.Style["display"] = "normal";
            // Shown later by OnPreRender. Unlike other errors in this file, this message is not
            // encoded at this point.
            labErrorText = exception.Message;
            // labError.Text set in OnPreRender

        }
        finally
        {
            // Runs on every path, including both early returns.
            divImgWait.Style["display"] = "none";
        }
    }

    protected void DropDownListBQProjectsId_SelectedIndexChanged(object sender, EventArgs e)
    {
        // Keeps UserID in step with the combo, because Add_Click and the row update read UserID
        // rather than the combo.
        UserID = SelectedProjectId;
    }

    public string SelectedProjectId
    {
        // Reads and writes the combo's Text, which is its selected value.
        get { return DropDownListBQProjectsId.Text; }
        set { DropDownListBQProjectsId.Text = value; }
    }
    #endregion GetProject controls

    #region Local vars
    /// <summary>
    /// A plain field, not view state, so a message lasts only for the request that set it. Each
    /// click resets it.
    /// </summary>
    private string labErrorText = string.Empty;
    private string refreshTokenViewStateKey = "RTKEY";
    #endregion Local vars

}
