/*
 * Lists stored data source logins in a grid and lets the user add, edit or delete them.
 * DataSourceLoginItemControl provides the input, both in the add panel and in the grid's edit row.
 * Mode, kept in view state, chooses what OnPreRender shows: 0 shows the grid and 1 shows the add
 * panel. For BigQuery data sources recognised by the helper, the value saved in the password slot
 * is a refresh token, taken from the item control's LastRefreshToken or generated from the
 * authorization code in its password box. Editing a row copies its values into view state so the
 * edit control can be filled once, and failures from insert, update, delete and select are shown
 * HTML-encoded in labError.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using DVWEB;

public class DataSourceLoginsControl : System.Web.UI.UserControl
{
    protected System.Web.UI.UpdatePanel upanDataSourceCnx;
    protected ZalviRo.Web.UI.Controls.HighlightLabel labError;
    protected System.Web.UI.WebControls.Panel panNewDataSourceLogin;
    protected System.Web.UI.WebControls.Label labAddNewDataSourceLogin;
    protected DataSourceLoginItemControl DataSourceLoginItemControl1;
    protected System.Web.UI.WebControls.ImageButton imaAdd;
    protected System.Web.UI.WebControls.ImageButton imaCancelAdd;
    protected ZalviRo.Web.UI.Controls.GridView gridDataSourceLogins;
    protected System.Web.UI.WebControls.ObjectDataSource dsDataSourceLogins;

    #region Properties

    /// <summary>
    /// An absent entry reads as 0, the grid view. Values other than 0 and 1 leave visibility
    /// unchanged in OnPreRender.
    /// </summary>
    public int Mode
    {
        get
        {
            if (ViewState["_Mode"] != null)
            {
                return (int)ViewState["_Mode"];
            }
            else
            {
                return 0;
            }
        }
        set
        {
            ViewState["_Mode"] = value;
        }
    }

    #endregion

    #region Protected methods

    protected void Page_Load(Object sender, EventArgs e)
    {
        if (IsPostBack)
        {
            Global.ManageNewSession(Session, Response);
        }
    }

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
        switch (Mode)
        {
            case 0:
                panNewDataSourceLogin.Visible = false;
                gridDataSourceLogins.Visible = true;
                break;
            case 1:
                panNewDataSourceLogin.Visible = true;
                gridDataSourceLogins.Visible = false;
                break;
        }
    }

    /// <summary>
    /// Opens the add panel with no earlier error shown.
    /// </summary>
    protected void NewDataSourceLoginsItem_Click(object sender, System.EventArgs e)
    {
        labError.Text = "";
        Mode = 1;
    }

    protected void Add_Click(object sender, System.EventArgs e)
    {
        try
        {
            string dataSource = DataSourceLoginItemControl1.DataSource;
            // For BigQuery data sources, the stored secret is a refresh token rather than the
            // typed text.
            if (DVBLL.BigQuery.Helpers.IsBigQueryDataSourceUsingUserIdAndPasswordAsProjectIdAndRefreshToken(dataSource))
            {
                string refreshToken = DataSourceLoginItemControl1.LastRefreshToken;
                // Example: after Get Projects has run, its token is reused. Otherwise the code in
                // the password box is exchanged, and an empty box raises the message that the
                // catch below shows.
                if (String.IsNullOrWhiteSpace(refreshToken))
                {
                    if (String.IsNullOrWhiteSpace(DataSourceLoginItemControl1.Password))
                        throw new Exception("An authorization code is required.");
                    refreshToken = DataSourceLoginItemControl.GenerateBigQueryRefreshToken(dataSource, DataSourceLoginItemControl1.Password);
                }
                // InsertDataSourceLogin returns message text. Its encoded form goes straight into
                // labError, and the check below treats an empty result as success.
                labError.Text = System.Web.HttpUtility.HtmlEncode(DVWEB.DWDataSourceLoginItems.InsertDataSourceLogin(DataSourceLoginItemControl1.DataSource, DataSourceLoginItemControl1.UserID, refreshToken));
            }
            else
            {
                labError.Text = System.Web.HttpUtility.HtmlEncode(DVWEB.DWDataSourceLoginItems.InsertDataSourceLogin(DataSourceLoginItemControl1.DataSource, DataSourceLoginItemControl1.UserID, DataSourceLoginItemControl1.Password));
            }
            // On success the grid is rebound and the view returns to the grid. On any message the
            // add panel stays open with the entered values.
            if (labError.Text == "")
            {
                gridDataSourceLogins.DataBind();
                Mode = 0;
            }
        }
        catch (Exception exception)
        {
            labError.Text = System.Web.HttpUtility.HtmlEncode(exception.Message);
        }
    }

    /// <summary>
    /// Returns to the grid and clears any message. The item control keeps what was typed.
    /// </summary>
    protected void CancelAdd_Click(object sender, System.EventArgs e)
    {
        Mode = 0;
        labError.Text = "";
    }

    #endregion

    #region Grid events

    /// <summary>
    /// RowEditing must set this before EditDataSourceLoginItemControl1_Load reads it, because the
    /// cast to bool throws when the entry is absent.
    /// </summary>
    private bool _Initialized
    {
        get { return (bool)ViewState["_Initialized"]; }
        set { ViewState["_Initialized"] = value; }
    }

    /// <summary>
    /// This and the next two properties carry the edited row's displayed values from RowEditing to
    /// the edit control's first Load.
    /// </summary>
    private string _DataSource
    {
        get { return (string)ViewState["_DataSource"]; }
        set { ViewState["_DataSource"] = value; }
    }

    private string _UserID
    {
        get { return (string)ViewState["_UserID"]; }
        set { ViewState["_UserID"] = value; }
    }

    private string _Password
    {
        get { return (string)ViewState["_Password"]; }
        set { ViewState["_Password"] = value; }
    }

    #region gridDataSourceLogins_RowEditing

    /// <summary>
    /// Reads from the row still in display mode, before the grid switches it to edit. Cell 1 holds
    /// the data source and user ID labels, and cell 2 holds the password label. Clearing
    /// _Initialized makes the edit control take these values on its next Load.
    /// </summary>
    protected void gridDataSourceLogins_RowEditing(object sender, GridViewEditEventArgs e)
    {

        GridViewRow row = gridDataSourceLogins.Rows[e.NewEditIndex];
        _Initialized = false;
        _DataSource = ((Label)row.Cells[1].FindControl("labDataSource2")).Text;
        _UserID = ((Label)row.Cells[1].FindControl("labUserID2")).Text;
        _Password = ((Label)row.Cells[2].FindControl("labPassword2")).Text;
        labError.Text = string.Empty;
    }

    #endregion

    #region gridDataSourceLogins_RowUpdating

    protected void gridDataSourceLogins_RowUpdating(object sender, GridViewUpdateEventArgs e)
    {
        GridViewRow row = gridDataSourceLogins.Rows[e.RowIndex];
        // The new values come from the item control in the edit row, not from grid cells. They are
        // written under the DataSource2, UserID2 and Password2 keys, and a null in any of them
        // cancels the update.
        var control = (DataSourceLoginItemControl)row.FindControl("EditDataSourceLoginItemControl1");
        string dataSource = control.DataSource;
        e.NewValues["DataSource2"] = dataSource;

        if (e.NewValues["DataSource2"] == null)
        {
            e.Cancel = true;
            return;
        }
        e.NewValues["UserID2"] = control.UserID;
        if (e.NewValues["UserID2"] == null)
        {
            e.Cancel = true;
            return;
        }
        // Same token rule as Add_Click. A missing authorization code cancels the update here,
        // before any update is attempted, and its message is shown in labError.
        if (DVBLL.BigQuery.Helpers.IsBigQueryDataSourceUsingUserIdAndPasswordAsProjectIdAndRefreshToken(dataSource))
        {

            var refreshToken = control.LastRefreshToken;
            try
            {
                if (String.IsNullOrWhiteSpace(refreshToken))
                {
                    if (String.IsNullOrWhiteSpace(control.Password))
                        throw new Exception(GetGlobalResourceObject("Resources", "BigQuery_AuthCodeRequired").ToString());
                    refreshToken = DataSourceLoginItemControl.GenerateBigQueryRefreshToken(dataSource, control.Password);
                }
            }
            catch (Exception exception)
            {
                // The message is shown and the update cancelled, so the row stays in edit mode
                // with its input.
                labError.Text = System.Web.HttpUtility.HtmlEncode(exception.Message);
                e.Cancel = true;
                return;
            }
            e.NewValues["Password2"] = refreshToken;
        }
        else
        {
            e.NewValues["Password2"] = control.Password;
        }
        if (e.NewValues["Password2"] == null)
        {
            e.Cancel = true;
            return;
        }
    }

    #endregion

    #region gridDataSourceLogins_RowUpdated

    /// <summary>
    /// On failure the row stays in edit mode and the inner exception's message is shown.
    /// </summary>
    protected void gridDataSourceLogins_RowUpdated(object sender, GridViewUpdatedEventArgs e)
    {
        if (e.Exception != null)
        {
            e.ExceptionHandled = true;
            e.KeepInEditMode = true;
            labError.Text = System.Web.HttpUtility.HtmlEncode(e.Exception.InnerException.Message);
            return;
        }
        labError.Text = string.Empty;
    }

    #endregion

    #region gridDataSourceLogins_RowCancelingEdit

    protected void gridDataSourceLogins_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
    {
        labError.Text = string.Empty;
    }

    #endregion

    #region gridDataSourceLogins_RowDeleted
    /// <summary>
    /// On failure the outer exception's message is shown and the grid does not raise it further.
    /// </summary>
    protected void gridDataSourceLogins_RowDeleted(object sender, GridViewDeletedEventArgs e)
    {
        if (e.Exception != null)
        {
            e.ExceptionHandled = true;
            labError.Text = System.Web.HttpUtility.HtmlEncode(e.Exception.Message);
            return;
        }
        labError.Text = string.Empty;
    }
    #endregion

    #region gridDataSourceLogins_RowDataBound

    protected void gridDataSourceLogins_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        var gv = sender as GridView;
        ZalviRo.Web.UI.Controls.GridView.MergeRowCellsOnEdit(gv, e.Row, 0);
    }

    #endregion

    #region EditDataSourceLoginItemControl1_Load

    /// <summary>
    /// Fills the edit control only on its first Load after RowEditing. Later postbacks in the same
    /// edit, such as Get Projects or a data source change, then keep the user's input. Setting
    /// DataSource adds the saved name to the combo and selects it.
    /// </summary>
    protected void EditDataSourceLoginItemControl1_Load(Object sender, EventArgs e)
    {
        var eDataSourceLoginItemControl1 = (DataSourceLoginItemControl)sender;

        if (!_Initialized)
        {
            _Initialized = true;
            eDataSourceLoginItemControl1.DataSource = _DataSource;
            eDataSourceLoginItemControl1.UserID = _UserID;
            eDataSourceLoginItemControl1.Password = _Password;
        }
    }

    #endregion

    #region gridDataSourceLogins_RowCreated

    protected void gridDataSourceLogins_RowCreated(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            // Rows in edit mode get no confirmation. The resource text is placed inside a
            // JavaScript string literal as it stands.
            if ((e.Row.RowState & DataControlRowState.Edit) != DataControlRowState.Edit)
            {
                var imaDelete = (ImageButton)e.Row.Cells[0].FindControl("imaDelete");
                imaDelete.OnClientClick = string.Format("return confirm('{0}');", Resources.Resources.ConfirmDeleteItem);
            }
        }
        // Collapses the footer to its first cell. Example: with 4 cells, cells 1 to 3 are hidden
        // and emptied, and cell 0 spans all 4 columns.
        if (e.Row.RowType == DataControlRowType.Footer)
        {
            int ncols = e.Row.Cells.Count;
            for (int i = 1; i < ncols; i++)
            {
                e.Row.Cells[i].Visible = false;
                e.Row.Cells[i].Controls.Clear();
            }
            e.Row.Cells[0].ColumnSpan = ncols;
        }
    }

    #endregion

    #region dsDataSourceLogins_Selected

    /// <summary>
    /// A failed select is shown in labError instead of ending the request with an unhandled error.
    /// </summary>
    protected void dsDataSourceLogins_Selected(object sender, ObjectDataSourceStatusEventArgs e)
    {
        if (e.Exception != null)
        {
            labError.Text = System.Web.HttpUtility.HtmlEncode(e.Exception.Message);
            e.ExceptionHandled = true;
        }
    }

    #endregion

    #endregion
}
