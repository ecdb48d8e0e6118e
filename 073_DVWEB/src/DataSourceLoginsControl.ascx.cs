/*
 * Lets the user list, add, edit and delete data source logins within one user control. A
 * ViewState-backed Mode chooses at pre-render between the grid and the add panel. The add path and
 * the row-update path both turn a BigQuery authorization code into a refresh token before saving.
 * Row editing copies the row's label values into ViewState, and the embedded edit control's Load
 * copies them back in once, so later edits by the user survive postbacks. Failures from insert,
 * update, delete and select are all shown HTML-encoded in labError instead of propagating.
 */
using ZalviRo.RENRINO.Project;
using ZalviRo.DataFormat.Converters;
using ZalviRo.Security.Cryptography;
using ZalviRo.Web.Protocol;
using DVBLL;
using DVWEB;
using Resources;
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public partial class DataSourceLoginsControl : System.Web.UI.UserControl
{
    #region Page Events
    protected void Page_Load(object sender, EventArgs e)
    {
        // Only postbacks go on to the session check; the first request returns straight away.
        if (!IsPostBack)
            return;

        // Manage new session from other browser handling
        DVWEB.Global.ManageNewSession(this.Session, this.Response);
        return;
    }

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);

        // Any Mode other than 0 or 1 leaves both controls with the visibility they already had.
        switch (this.Mode)
        {
            case 0: // Data source logins list

                this.panNewDataSourceLogin.Visible = false;
                this.gridDataSourceLogins.Visible = true;

                break;

            case 1: // New data source connection

                this.panNewDataSourceLogin.Visible = true;
                this.gridDataSourceLogins.Visible = false;
                break;
        }
    }
    #endregion // Page Events

    #region Properties
    /// <summary>
    /// 0 shows the logins grid and 1 shows the new-login panel. The value is kept in ViewState so
    /// it survives postbacks, and it reads as 0 when unset.
    /// </summary>
    public int Mode
    {
        get
        {
            if (this.ViewState["_Mode"] != null)
                return (int)this.ViewState["_Mode"];
            return 0;
        }
        set
        {
            this.ViewState["_Mode"] = value;
        }
    }
    #endregion // Properties

    #region Add data source login
    protected void NewDataSourceLoginsItem_Click(object sender, EventArgs e)
    {
        this.labError.Text = "";
        // The panel itself becomes visible at the next pre-render.
        this.Mode = 1;
    }

    protected void Add_Click(object sender, EventArgs e)
    {
        try
        {
            // Check if the data source uses ProjectId and RefreshToken
            string dataSource = this.DataSourceLoginItemControl1.DataSource;
            // For such sources, UserID carries the project id and the stored password is a refresh
            // token rather than the typed text.
            if (DVBLL.BigQuery.Helpers.IsBigQueryDataSourceUsingUserIdAndPasswordAsProjectIdAndRefreshToken(dataSource))
            {
                // A token the item control already holds is reused. Only when there is none is the
                // Password field treated as an authorization code and exchanged for a new token.
                string refreshToken = this.DataSourceLoginItemControl1.LastRefreshToken;
                if (String.IsNullOrWhiteSpace(refreshToken))
                {
                    if (String.IsNullOrWhiteSpace(DataSourceLoginItemControl1.Password))
                        throw new Exception("An authorization code is required.");

                    refreshToken = DataSourceLoginItemControl.GenerateBigQueryRefreshToken(dataSource, DataSourceLoginItemControl1.Password);
                }

                // InsertDataSourceLogin reports problems as a returned message; an empty string
                // means the insert succeeded.
                this.labError.Text = HttpUtility.HtmlEncode(DWDataSourceLoginItems.InsertDataSourceLogin(this.DataSourceLoginItemControl1.DataSource, this.DataSourceLoginItemControl1.UserID, refreshToken));
            }
            else
            {
                this.labError.Text = HttpUtility.HtmlEncode(DWDataSourceLoginItems.InsertDataSourceLogin(this.DataSourceLoginItemControl1.DataSource, this.DataSourceLoginItemControl1.UserID, this.DataSourceLoginItemControl1.Password));
            }

            // Only on success is the grid rebound and the view switched back to the list.
            // Otherwise the form stays open with the message shown.
            if (this.labError.Text == "")
            {
                this.gridDataSourceLogins.DataBind();
                this.Mode = 0;
            }
        }
        catch (Exception ex)
        {
            // Exceptions, including a missing authorization code, end here and leave Mode at 1, so
            // the add panel stays open.
            this.labError.Text = HttpUtility.HtmlEncode(ex.Message);
        }
    }

    protected void CancelAdd_Click(object sender, EventArgs e)
    {
        this.Mode = 0;
        this.labError.Text = "";
    }
    #endregion // Data source login

    #region DataGrid : Data Source Logins
    /// <summary>
    /// Parameters used to edit a line
    /// </summary>
    private bool _Initialized
    {
        get
        {
            // This is false from RowEditing until the edit control's first Load has copied the
            // captured values in.
            return (bool)this.ViewState["_Initialized"];
        }
        set
        {
            this.ViewState["_Initialized"] = value;
        }
    }

    private string _DataSource
    {
        get
        {
            return (string)this.ViewState["_DataSource"];
        }
        set
        {
            this.ViewState["_DataSource"] = value;
        }
    }

    private string _UserID
    {
        get
        {
            return (string)this.ViewState["_UserID"];
        }
        set
        {
            this.ViewState["_UserID"] = value;
        }
    }

    private string _Password
    {
        get
        {
            return (string)this.ViewState["_Password"];
        }
        set
        {
            this.ViewState["_Password"] = value;
        }
    }

    protected void gridDataSourceLogins_RowEditing(object sender, GridViewEditEventArgs e)
    {
        // e.NewEditIndex is the row about to enter edit mode; its labels still show the stored
        // values at this point.
        GridViewRow drEdited = this.gridDataSourceLogins.Rows[e.NewEditIndex];
        // Resetting the flag makes EditDataSourceLoginItemControl1_Load copy these three values
        // into the edit control on its next load.
        _Initialized = false;
        _DataSource = ((Label)drEdited.Cells[1].FindControl("labDataSource2")).Text;
        _UserID = ((Label)drEdited.Cells[1].FindControl("labUserID2")).Text;
        _Password = ((Label)drEdited.Cells[2].FindControl("labPassword2")).Text;
        this.labError.Text = string.Empty;
    }

	/// <summary>
	/// Copies the edit control's values into NewValues under DataSource2, UserID2 and Password2,
	/// and cancels the update if any is null. Password2 follows the same token rule as Add_Click; a
	/// missing code cancels the update and shows the localized message.
	/// </summary>
	protected void gridDataSourceLogins_RowUpdating(object sender, GridViewUpdateEventArgs e)
	{
	    var dataSourceLoginItemControl = (DataSourceLoginItemControl)this.gridDataSourceLogins.Rows[e.RowIndex].FindControl("EditDataSourceLoginItemControl1");
	    string dataSource = dataSourceLoginItemControl.DataSource;
		e.NewValues["DataSource2"] = dataSource;
		if (e.NewValues["DataSource2"] == null)
		{
			e.Cancel = true;
			return;
		}
		e.NewValues["UserID2"] = dataSourceLoginItemControl.UserID;
		if (e.NewValues["UserID2"] == null)
		{
			e.Cancel = true;
			return;
		}

		// Check if the data source uses ProjectId and RefreshToken
		if (DVBLL.BigQuery.Helpers.IsBigQueryDataSourceUsingUserIdAndPasswordAsProjectIdAndRefreshToken(dataSource))
        {
            string refreshToken = dataSourceLoginItemControl.LastRefreshToken;
            try
            {
                if (String.IsNullOrWhiteSpace(refreshToken))
                {
                    if (String.IsNullOrWhiteSpace(dataSourceLoginItemControl.Password))
                        throw new Exception(this.GetGlobalResourceObject("Resources", "BigQuery_AuthCodeRequired").ToString());

                    refreshToken = DataSourceLoginItemControl.GenerateBigQueryRefreshToken(dataSource, dataSourceLoginItemControl.Password);
                }
            }
            catch (Exception ex)
            {
                // Errors from token generation are treated like a missing code: the message is
                // shown and the data source update does not run.
                this.labError.Text = HttpUtility.HtmlEncode(ex.Message);
                e.Cancel = true;
                return;
            }
            e.NewValues["Password2"] = refreshToken;
        }
        else
        {
            e.NewValues["Password2"] = dataSourceLoginItemControl.Password;
        }
        
		if (e.NewValues["Password2"] == null)
		{
			e.Cancel = true;
			return;
		}
	}

	protected void gridDataSourceLogins_RowUpdated(object sender, GridViewUpdatedEventArgs e)
	{
		// Handling the exception and keeping edit mode leaves the user's input in the row, so it
		// can be corrected and sent again.
		if (e.Exception != null)
		{
			e.ExceptionHandled = true;
			e.KeepInEditMode = true;
			this.labError.Text = HttpUtility.HtmlEncode(e.Exception.InnerException.Message);
		}
		else
			this.labError.Text = string.Empty;
	}

    protected void gridDataSourceLogins_RowCancelingEdit(object sender, GridViewCancelEditEventArgs e)
    {
        this.labError.Text = string.Empty;
    }

    protected void gridDataSourceLogins_RowDeleted(object sender, GridViewDeletedEventArgs e)
    {
        // Marking the exception handled stops the grid from rethrowing it, and the message is
        // shown instead.
        if (e.Exception != null)
        {
            e.ExceptionHandled = true;
            this.labError.Text = HttpUtility.HtmlEncode(e.Exception.Message);
        }
        else
            this.labError.Text = string.Empty;
    }

    protected void gridDataSourceLogins_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        // Passes every bound row, whether or not it is in edit mode, to the shared grid helper
        // together with column 0.
        ZalviRo.Web.UI.Controls.GridView.MergeRowCellsOnEdit(sender as GridView, e.Row, 0);
    }

    protected void EditDataSourceLoginItemControl1_Load(object sender, EventArgs e)
    {
        DataSourceLoginItemControl dataSourceLoginItemControl = (DataSourceLoginItemControl)sender;
        // Runs on each load of the edit control. Only the first load after RowEditing overwrites
        // its fields; later loads keep what the user typed.
        if (!_Initialized)
        {
            _Initialized = true; // Mark as initialized
            dataSourceLoginItemControl.DataSource = _DataSource;
            dataSourceLoginItemControl.UserID = _UserID;
            dataSourceLoginItemControl.Password = _Password;
        }
    }

    protected void gridDataSourceLogins_RowCreated(object sender, GridViewRowEventArgs e)
    {
        // Read-only data rows get a browser confirm on the delete button, and returning false from
        // it stops the postback. Rows in edit mode are skipped.
        if (e.Row.RowType == DataControlRowType.DataRow && (e.Row.RowState & DataControlRowState.Edit) != DataControlRowState.Edit)
        {
            ((ImageButton)e.Row.Cells[0].FindControl("imaDelete")).OnClientClick = string.Format("return confirm('{0}');", Resources.Resources.ConfirmDeleteItem);
        }

        // The footer is collapsed into one cell. For example, with four columns, cells 1 to 3 are
        // hidden and emptied and cell 0 gets ColumnSpan 4.
        if (e.Row.RowType == DataControlRowType.Footer)
        {
            int colCount = e.Row.Cells.Count;
            for (int i = 1; i < colCount; ++i)
            {
                e.Row.Cells[i].Visible = false;
                e.Row.Cells[i].Controls.Clear();
            }
            e.Row.Cells[0].ColumnSpan = colCount;
        }
    }

    protected void dsDataSourceLogins_Selected(object sender, ObjectDataSourceStatusEventArgs e)
    {
        // Select failures are shown in the label and marked handled, so the exception does not
        // propagate out of the data source.
        if (e.Exception != null)
        {
            this.labError.Text = HttpUtility.HtmlEncode(e.Exception.Message);
            e.ExceptionHandled = true;
        }
    }
    #endregion // DataGrid : Data Source Logins
}
