/*
 * Provides a group-list field that shows the groups either as text or as a paged list of check
 * boxes bound from dsGroups with OK and Cancel buttons. _L, kept in view state, steps through the
 * states: 0 is the text view, the load button sets 1, OnPreRender turns 1 into 2 and seeds the
 * selection set _S from the text, and OK or Cancel return to 0. _S, also in view state, keeps
 * checked names across pages. Check boxes are read into it before a page change and on OK, and
 * each bound item is checked from it. OK writes _S back to the text with
 * ZalviRoParameters.BuildList.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalviRo.RENRINO.Project;

public class GroupsControl : System.Web.UI.UserControl
{
    protected System.Web.UI.WebControls.Panel panGroup;
    protected System.Web.UI.WebControls.TextBox txtGroups;
    protected System.Web.UI.WebControls.ListView lvGroups;
    protected System.Web.UI.WebControls.ObjectDataSource dsGroups;
    protected System.Web.UI.WebControls.ImageButton butLoadGroups;
    protected System.Web.UI.WebControls.ImageButton butOK;
    protected System.Web.UI.WebControls.ImageButton butCancel;
    protected ZalviRo.Web.UI.Controls.HighlightLabel labError;

    #region Public properties

    /// <summary>
    /// Write-only. It sets all three inputs together.
    /// </summary>
    public bool Enabled
    {
        set
        {
            txtGroups.Enabled = value;
            butLoadGroups.Enabled = value;
            lvGroups.Enabled = value;
        }
    }

    public string G
    {
        get
        {
            return txtGroups.Text;
        }
    }

    #endregion

    #region Properties

    private int _L
    {
        get
        {
            if (ViewState["_L_" + ID] != null)
            {
                return (int)ViewState["_L_" + ID];
            }
            else
            {
                return 0; // invisible
            }
        }
        set { ViewState["_L_" + ID] = value; }
    }

    /// <summary>
    /// Created on first read, so callers never see null.
    /// </summary>
    private List<string> _S
    {
        get
        {
            if (ViewState["_S_" + ID] == null)
            {
                ViewState["_S_" + ID] = new List<string>();
            }
            return (List<string>)ViewState["_S_" + ID];
        }
    }

    #endregion

    #region Protected methods

    protected void Page_Load(Object sender, EventArgs e)
    {
    }

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
        if (_L == 0)
        {
            txtGroups.Visible = true;
            butLoadGroups.Visible = true;
            lvGroups.Visible = false;
            butOK.Visible = false;
            butCancel.Visible = false;
        }
        else if (_L == 1)
        {
            _L = 2;
            txtGroups.Visible = false;
            butLoadGroups.Visible = false;
            lvGroups.Visible = true;
            butOK.Visible = true;
            butCancel.Visible = true;
            // When the text is empty, _S is not cleared, so names left from an earlier opening
            // stay checked.
            if (txtGroups.Text != string.Empty)
            {
                _S.Clear();
                var sl = ZalviRoParameters.SplitList(G);
                foreach (string s in sl)
                {
                    _S.Add(s);
                }
            }
        }
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Sets only the text. _S is reseeded from it the next time the list opens.
    /// </summary>
    public void Initialize(string groups)
    {
        txtGroups.Text = groups;
    }

    #endregion

    #region LoadGroups();

    protected void LoadGroups_Click(object sender, EventArgs e)
    {
        _L = 1;
    }

    #endregion

    #region OK();

    protected void OK_Click(object sender, EventArgs e)
    {
        // Reads the current page first, so its check boxes count in the result.
        AddSelectedItems();
        txtGroups.Text = ZalviRoParameters.BuildList(_S.ToArray());
        _L = 0; // invisible
    }

    #endregion

    #region Cancel();

    protected void Cancel_Click(object sender, EventArgs e)
    {
        // Leaves the text unchanged. Changes made to _S remain until the next opening reseeds it
        // from non-empty text.
        _L = 0; // invisible
    }

    #endregion

    #region lvGroups_ItemDataBound

    protected void lvGroups_ItemDataBound(object sender, ListViewItemEventArgs e)
    {
        if (e.Item.ItemType == ListViewItemType.DataItem)
        {
            var dataItem = (ListViewDataItem)e.Item;
            var ckGroup = (CheckBox)e.Item.FindControl("ckGroup");
            // Each check box's own text is the group name matched against _S.
            ckGroup.Checked = _S.Contains(ckGroup.Text);
        }
    }

    #endregion

    #region lvGroups_PagePropertiesChanging

    protected void lvGroups_PagePropertiesChanging(object sender, PagePropertiesChangingEventArgs e)
    {
        // Saves the current page's state before its items are replaced by the next page.
        AddSelectedItems();
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Only items on the current page are compared, so names checked on other pages are kept.
    /// Example: with _S [a, b] and a page showing b unchecked and c checked, _S becomes [a, c].
    /// </summary>
    private void AddSelectedItems()
    {
        CheckBox ckGroup;
        foreach (ListViewDataItem dataItem in lvGroups.Items)
        {
            ckGroup = (CheckBox)dataItem.FindControl("ckGroup");
            if (ckGroup.Checked && !_S.Contains(ckGroup.Text))
            {
                _S.Add(ckGroup.Text);
            }
            else if (!ckGroup.Checked && _S.Contains(ckGroup.Text))
            {
                _S.Remove(ckGroup.Text);
            }
        }
    }

    #endregion

}
