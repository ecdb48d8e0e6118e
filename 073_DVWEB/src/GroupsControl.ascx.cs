/*
 * Lets the user pick groups either by typing a list into a text box or by ticking check boxes in a
 * paged list view. A ViewState state number _L switches between the views. The load button sets it
 * to 1, pre-render turns 1 into 2 and seeds the selection list _S from the text box, and OK or
 * Cancel return it to 0. _S is kept in ViewState, so ticks made on one list page survive paging,
 * and OK writes it back to the text box as a list.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Linq;
using System.Web.Security;
using ZalviRo.RENRINO.Project;
using DVBLL;
using DVWEB;

public partial class GroupsControl : System.Web.UI.UserControl
{
    #region Page Events
    protected void Page_Load(object sender, EventArgs e)
    {
        if (IsPostBack)
            return;
    }

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);

        switch (_L)
        {
            case 0: // Display txtGroups
                this.txtGroups.Visible = true;
                this.butLoadGroups.Visible = true;
                this.lvGroups.Visible = false;
                this.butOK.Visible = false;
                this.butCancel.Visible = false;
                break;

            case 1: // Load Groups
                _L = 2;
                this.txtGroups.Visible = false;
                this.butLoadGroups.Visible = false;
                this.lvGroups.Visible = true;
                this.butOK.Visible = true;
                this.butCancel.Visible = true;

				// An empty text box leaves _S as it was from an earlier visit instead of clearing
				// it.
				if (this.txtGroups.Text != string.Empty)
				{
					this._S.Clear();
					foreach (string s in ZalviRoParameters.SplitList(this.G))
						this._S.Add(s);
				}
                break;
        }
    }
    #endregion // Page Events

    #region Initialize
    public void Initialize(string groups)
    {
        this.txtGroups.Text = groups;
    }
    #endregion // Initialize

    #region Properties
    public bool Enabled
    {
        set
        {
            this.txtGroups.Enabled = value;
            this.butLoadGroups.Enabled = value;
            this.lvGroups.Enabled = value;
        }
    }

    public string G
    {
        get
        {
            return this.txtGroups.Text;
        }
    }

    private int _L
    { // = 0 : value contol; = 1 : load DataGrid; = 2 : display DataGrid
        get
        {
            if (this.ViewState["_L_" + this.ID] != null)
                return (int)this.ViewState["_L_" + this.ID];
            return 0;
        }
        set
        {
            this.ViewState["_L_" + this.ID] = value;
        }
    }

    /// <summary>
    /// The list is created on first read and stored in ViewState, so Add and Remove on the returned
    /// list change the stored selection.
    /// </summary>
    private List<string> _S
    { // _S = Groups Selected
        get
        {
            if (this.ViewState["_S_" + this.ID] == null)
                this.ViewState["_S_" + this.ID] = new List<string>();
            return (List<string>)this.ViewState["_S_" + this.ID];
        }
    }
    #endregion // Properties

    #region Event Handlers

    #region Groups
    protected void LoadGroups_Click(object sender, EventArgs e)
    {
        _L = 1;
    }

    protected void OK_Click(object sender, EventArgs e)
    {
        // The visible page's ticks must be merged before the list is rebuilt; otherwise changes on
        // that page would be lost.
        this.AddSelectedItems();
        this.txtGroups.Text = ZalviRoParameters.BuildList(_S.ToArray());
        _L = 0;
    }

    protected void Cancel_Click(object sender, EventArgs e)
    {
        // Cancel leaves the text box unchanged.
        _L = 0;
    }

	protected void lvGroups_ItemDataBound(Object sender, ListViewItemEventArgs e)
	{
		if (e.Item.ItemType == ListViewItemType.DataItem)
		{
			ListViewDataItem dvi = (ListViewDataItem)e.Item;
			CheckBox ck = (CheckBox)e.Item.FindControl("ckGroup");
			// Restores each box from _S, so a page revisited after paging shows the earlier ticks.
			ck.Checked = this._S.Contains(ck.Text);
		}
	}

	protected void lvGroups_PagePropertiesChanging(object sender, PagePropertiesChangingEventArgs e)
	{
		// This runs before the page changes, while the check boxes of the page being left are
		// still the list's items.
		this.AddSelectedItems();
	}
	#endregion // Groups

	#region private : List Operations
	/// <summary>
	/// Syncs _S with the check boxes of the current page only; groups on other pages are untouched.
	/// For example, with _S = {A, B}, a page showing B unticked and C ticked gives {A, C}.
	/// </summary>
	private void AddSelectedItems()
	{
		foreach (ListViewDataItem it in this.lvGroups.Items)
		{
			CheckBox ck = (CheckBox)it.FindControl("ckGroup");
			if (ck.Checked && !this._S.Contains(ck.Text))
				this._S.Add(ck.Text);
			else if (!ck.Checked && this._S.Contains(ck.Text))
				this._S.Remove(ck.Text);
		}
	}
	#endregion // private : List Operations
	#endregion // Event Handlers
}
