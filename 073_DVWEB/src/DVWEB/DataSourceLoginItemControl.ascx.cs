 /*
  * Login row for one data source: a dropdown of sources the user may use, plus user id and
  * password fields. Each prerender rebuilds the dropdown from the user's allowed sources, keeping
  * the prior choice if still present, and switches the layout. For BigQuery sources that use
  * project id and refresh token, the fields become project id and authorization code, with a link
  * to get the code and a button that exchanges it for a refresh token kept in view state and lists
  * projects to pick from. The chosen project and UserID are kept in sync.
  */
 using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using ZalviRo.Core.Strings;
using ZalviRo.Security.Cryptography;
using ZalviRo.OAuth2.Client.Google;
using ZalviRo.OAuth2.Client.Google.BigQuery;
using ZalviRo.OAuth2.Client.Google.BigQuery.Native;

namespace DVWEB
{
    public partial class DataSourceLoginItemControl : System.Web.UI.UserControl
    {
        /// <summary>
        /// Error text set by event handlers is held here and copied to labError in OnPreRender,
        /// which runs after postback events; a prerender exception overwrites it.
        /// </summary>
        string labErrorText = String.Empty;
        /// <summary>
        /// View-state key under which LastRefreshToken is stored; can be replaced through
        /// RefreshTokenViewStateKey.
        /// </summary>
        string refreshTokenViewStateKey = "RTKEY";

        #region Exposed properties
        /// <summary>
        /// Setting adds the value and selects it; OnPreRender later rebuilds the list and keeps
        /// this value only if the user's allowed sources contain it.
        /// </summary>
        public string DataSource
        {
            set
            {
                ddlDataSource.Items.Add(value);
                ddlDataSource.SelectedValue = value;
            }
            get
            {
                return ddlDataSource.Text;
            }
        }
        public string UserID
        {
            set { txtUserID.Text = value; }
            get { return txtUserID.Text; }
        }

        public string Password
        {
            set { txtPassword.Text = value; }
            get { return txtPassword.Text; }
        }

        public string SelectedProjectId
        {
            set { DropDownListBQProjectsId.Text = value; }
            get { return DropDownListBQProjectsId.Text; }
        }

        /// <summary>
        /// Attaches the change handlers for the source and project dropdowns; Page_Load calls it on
        /// the first request only.
        /// </summary>
        new private void InitializeComponent()
        {
            this.ddlDataSource.SelectedIndexChanged += new System.EventHandler(this.ddlDataSource_SelectedIndexChanged);

            this.DropDownListBQProjectsId.SelectedIndexChanged += new System.EventHandler(this.DropDownListBQProjectsId_SelectedIndexChanged);
        }
        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            if (IsPostBack) { return; }

            InitializeComponent();
        }

        protected override void OnPreRender(EventArgs ev)
        {
            base.OnPreRender(ev);
            labError.Text = labErrorText;

            try
            {
                String[] cnds=null;
                // Kerberos mode looks up allowed sources from the user's group domains; other
                // modes use a user object rebuilt from the name.
                if (Global.DWAuthMode == DVBLL.DVSecurity.AuthMode.Kerberos)
                {
                    cnds = DVBLL.DVSecurity.GetDDisFromUserDomains(DWState.DVUser.Groups, false);
                }
                else
                {
                    cnds = DVBLL.DVSecurity.GetDDisFromUser(DVBLL.DVSecurity.BuildDVUser(Global.DWAuthMode, DWState.DVUser.User), false);
                }

                // The choice is saved before clearing so it can be restored if the rebuilt list
                // still holds it; otherwise the dropdown's default selection applies.
                String download = ddlDataSource.SelectedValue;
                ddlDataSource.Items.Clear();

                if (cnds != null)
                {
                    for (int i = 0; i < cnds.Length; i++)
                        ddlDataSource.Items.Add(cnds[i]);
                }

                if (ddlDataSource.Items.FindByValue(download) != null)
                    ddlDataSource.SelectedValue = download;

                // Runs after the rebuild so the layout matches the source that ends up selected.
                ManageBigQueryDSNs();
            }
            catch (Exception err)
            {
                // The message is HTML-encoded because it goes straight into the label.
                labError.Text = HttpUtility.HtmlEncode(err.Message);
            }
        }

        /// <summary>
        /// A new source drops any refresh token from the previous one and shows the password row
        /// again.
        /// </summary>
        protected void ddlDataSource_SelectedIndexChanged(object sender, EventArgs e)
        {
            LastRefreshToken = String.Empty;
            trPassword.Style["display"] = "normal";
        }

        public string RefreshTokenViewStateKey
        {
            set { refreshTokenViewStateKey = value; }
            get { return refreshTokenViewStateKey; }
        }
        /// <summary>
        /// Gets or sets the last refresh token generated via GetProjects button.
        /// </summary>
        internal string LastRefreshToken
        {
            set { ViewState[RefreshTokenViewStateKey] = value; }
            // A missing entry reads as an empty string, never null.
            get { return (ViewState[RefreshTokenViewStateKey] ?? string.Empty).ToString(); }
        }



        /// <summary>
        /// Switches labels and sections by source type. For BigQuery, when the project list is
        /// still empty and UserID has a value, that value is bound as the only project so it shows
        /// as selected. For other sources, labels fall back to fixed English text if the resources
        /// can't be read, and the BigQuery sections are hidden.
        /// </summary>
        private void ManageBigQueryDSNs()
        {
            string dsn = DataSource;
            if (DVBLL.BigQuery.Helpers.IsBigQueryDataSourceUsingUserIdAndPasswordAsProjectIdAndRefreshToken(dsn))
            {
                // modify control appearance
                labUserID.Text = GetGlobalResourceObject("Resources", "BigQuery_ProjectID").ToString();
                labPassword.Text = GetGlobalResourceObject("Resources", "BigQuery_AuthCode").ToString();
                lnkGetBQAuthorizationCode.NavigateUrl = GetBigQueryAuthorizationRequestUrl(dsn);
                divGenerateRefreshToken.Style["display"] = "normal";
                divButtonGetProjects.Style["display"] = "normal";
                // only if ProjectId list is empty
                if (DropDownListBQProjectsId.Items.Count == 0 && !string.IsNullOrWhiteSpace(UserID))
                {
                    DropDownListBQProjectsId.DataSource = new List<string>() { UserID };
                    DropDownListBQProjectsId.DataBind();
                    DropDownListBQProjectsId.SelectedIndex = 0;
                }
            }
            else
            {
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
                txtUserID.Style["display"] = "normal";
                divGenerateRefreshToken.Style["display"] = "none";
                divButtonGetProjects.Style["display"] = "none";
                divComboProjectsId.Style["display"] = "none";
            }
        }

        private static string GetBigQueryAuthorizationRequestUrl(string dsn)
        {
            var helpers = new DVBLL.BigQuery.Helpers();
            return helpers.GetAuthorizationRequestUrlFromDSN(dsn).ToString(); ;
        }

        internal static string GenerateBigQueryRefreshToken(string dsn, string authCode)
        {
            // A pasted code may arrive as RTF; it is turned into plain trimmed text before the
            // exchange.
            if (authCode.StartsWithRtfMagicNumber())
            {
                authCode = authCode.RtfToPlainText().Trim();
            }

            var helpers = new DVBLL.BigQuery.Helpers();
            return helpers.GenerateRefreshToken(authCode, dsn);
        }

        /// <summary>
        /// Takes the first column of each returned row into a sorted list; no rows gives an empty
        /// list.
        /// </summary>
        private static List<string> GetProjects(string dsn, string refreshToken)
        {
            var helpers = new DVBLL.BigQuery.Helpers();

            // DataTable has 0 row or more. Each row has 1 column.
            var dt = helpers.GetProjects(refreshToken, dsn);

            // DataTable turned in List<string>
            var list = new List<string>();
            foreach (DataRow row in dt.Rows)
            {
                list.Add(row[0].ToString());
            }

            // sort for easier reading
            list.Sort();
            return list;
        }

        /// <summary>
        /// Reuses the stored refresh token if there is one; otherwise exchanges the code in the
        /// password field and stores the result, or asks for a code when the field is blank. Then
        /// the projects load: the current UserID stays selected if listed, else the first project
        /// is selected and copied into UserID. With projects, the dropdown replaces the user id box
        /// and password row; with none, the button and console link stay visible with an error.
        /// </summary>
        protected void ButtonGetProjects_Click(object sender, EventArgs e)
        {
            bool fromUserFirstName = false;
            labErrorText = string.Empty;
            try
            {
                if (string.IsNullOrWhiteSpace(LastRefreshToken))
                {
                    if (string.IsNullOrWhiteSpace(Password))
                    {
                        labErrorText = GetGlobalResourceObject("Resources", "BigQuery_ClickGenerateLink").ToString();
                        return;
                    }
                    LastRefreshToken = DataSourceLoginItemControl.GenerateBigQueryRefreshToken(DataSource, Password);
                }

                var targetUserId = UserID;// get init selected project
                var list = DataSourceLoginItemControl.GetProjects(DataSource, LastRefreshToken);


                DropDownListBQProjectsId.DataSource = list;
                DropDownListBQProjectsId.DataBind();

                if (list.Count > 0)
                {
                    if (list.Contains(targetUserId))
                    {
                        SelectedProjectId = targetUserId; // select first or init
                    }
                    else
                    {
                        DropDownListBQProjectsId.SelectedIndex = 0; // select first or init
                        UserID = SelectedProjectId; // UI projectId and  UserID stay in sync
                    }
                }
                else
                {
                    ButtonGetProjects.Style["display"] = "normal";
                    divGoogleConsole.Style["display"] = "normal";
                    labErrorText = GetGlobalResourceObject("Resources", "BigQuery_NoProjectFound").ToString();
                    return; // no project found
                }
                divComboProjectsId.Style["display"] = "normal";
                if (!fromUserFirstName)
                {
                    txtUserID.Style["display"] = "none";
                }
                divButtonGetProjects.Style["display"] = "none";
                ButtonGetProjects.Style["display"] = "none";
                divGoogleConsole.Style["display"] = "none";
                trPassword.Style["display"] = "none";
            }
            catch (Exception x)
            {
                // The button is shown again so the user can retry; the message reaches labError at
                // prerender.
                ButtonGetProjects.Style["display"] = "normal";
                labErrorText = x.Message;
            }
            finally
            {
                // The wait indicator is hidden on every exit path, the early returns included.
                divImgWait.Style["display"] = "none";
            }
        }

        protected void DropDownListBQProjectsId_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Update UI UserID with project selection
            UserID = SelectedProjectId;
        }
    }
}
