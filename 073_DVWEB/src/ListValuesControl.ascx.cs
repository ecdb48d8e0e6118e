/*
 * Shows a parameter's allowed values in a list box, aligned into padded columns. It reports the
 * chosen indices through OkEvent, or a cancel through CancelEvent. Initialize must run before use:
 * it picks single or multiple selection, builds the items and preselects those matching the
 * parameter's current value. In single-selection mode, a selection change posts back and raises
 * OkEvent directly.
 */
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;
using ZalviRo.RENRINO.Project;
using DVBLL;
using DVWEB;
using System.Web;

/// <summary>
/// This is the signature of OkEvent and CancelEvent.
/// </summary>
public delegate void ListValuesEventHandler(object sender, ListValuesEventArgs e);


public partial class ListValuesControl : System.Web.UI.UserControl
{
    #region Page Events
    protected void Page_Load(object sender, EventArgs e)
    {
        if (IsPostBack)
            return;
    }

    protected override void OnInit(EventArgs e)
    {
        this.ListValues.SelectedIndexChanged += new EventHandler(this.ListValues_SelectedIndexChanged);    
    }
    #endregion // Page Events

    #region Controls Events
    #region ListValues
    public void Initialize(DVParam Param, string Text)
    {
        if (Param.SelectionType == DVParamSelectionType.SingleSelection)
        {
            ListValues.SelectionMode = ListSelectionMode.Single;
            ListValues.AutoPostBack = true;
            butOK.Visible = false;
        }
        else
        {
            ListValues.SelectionMode = ListSelectionMode.Multiple;
            ListValues.AutoPostBack = false;
            butOK.Visible = true;
        }

        // Widths are kept for up to ten display columns; any later columns are dropped from the
        // item text.
        int[] ColSize = new int[10];
        for (int i = 0; i < ColSize.Length; ++i)
            ColSize[i] = 0;

        ListValues.Items.Clear();
		// The first pass finds each column's widest text; for example, "ab" and "abcd" in column 0
		// give a width of 4.
		for (int i = 0; i < Param.ListValuesCount; ++i)
        {
            string[] ds = ZalviRoParameters.SplitValues(DWParam.DV2Display(Param.GeValueToDisplay(i), Param.DataType, true));
            int count = Math.Min(ColSize.Length, ds.Length);

            for (int j = 0; j < count; ++j)
                ColSize[j] = Math.Max(ColSize[j], ds[j].Length);
        }

        List<int> lstSel = new List<int>();
        int num = 0;
		for (int i = 0; i < Param.ListValuesCount; ++i)
		{
            string disp = DWParam.DV2Display(Param.GeValueToDisplay(i), Param.DataType, true);
            string value = Param.GetValueToUse(i);

			string[] ds = ZalviRoParameters.SplitValues(disp);
            int count = Math.Min(ColSize.Length, ds.Length);

            string[] val = new string[count];
            for (int j = 0; j < count; ++j)
            {
                // Builds a left-aligned format such as "{0,-4}", which pads "ab" with two trailing
                // spaces.
                string f = string.Format("{{0,-{0}}}", ColSize[j]);
                val[j] = string.Format(f, ds[j]);
            }
            // Spaces become non-breaking spaces so the browser does not collapse the padding and
            // the columns stay lined up.
            ListItem item = new ListItem(ZalviRoParameters.BuildValues(val).Replace(" ", HttpUtility.HtmlDecode("&nbsp;")), value);
            ListValues.Items.Add(item);

            // Every value listed in the parameter's ValueToUse is preselected; num always equals
            // the index of the item just added.
            foreach (string s in ZalviRoParameters.SplitList(Param.ValueToUse))
            {
                if (value == s)
                    lstSel.Add(num);
            }
            ++num;
        }

        foreach (int i in lstSel)
            ListValues.Items[i].Selected = true;

        // A single item gets two rows and a visible OK button, even in single-selection mode.
        if (ListValues.Items.Count == 0)
            ListValues.Rows = 1;
        else if (ListValues.Items.Count == 1)
        {
            ListValues.Rows = 2;
            butOK.Visible = true;
        }
        else
            ListValues.Rows = Math.Min(ListValues.Items.Count, Global.NbParamValuesToDisplay);
    }

    public void ListValues_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (ListValues.SelectionMode == ListSelectionMode.Single)
            OK_Click(sender, e);
    }
    #endregion // ListValues

    #region Events
    protected void OK_Click(object sender, EventArgs e)
    {
        // The control number comes from this control's ID; the indices are list positions, in the
        // same order as the parameter's values.
        ListValuesEventArgs el = new ListValuesEventArgs(
          Global.GetControlNum(this.ID), ListValues.GetSelectedIndices());

        OkEvent(this, el);
    }

    protected void Cancel_Click(object sender, EventArgs e)
    {
        // Cancel sends no indices.
        ListValuesEventArgs el = new ListValuesEventArgs(
          Global.GetControlNum(this.ID), null);

        CancelEvent(this, el);
    }
    #endregion // Events
    #endregion // Controls Events

    public event ListValuesEventHandler OkEvent;
    public event ListValuesEventHandler CancelEvent;
}
