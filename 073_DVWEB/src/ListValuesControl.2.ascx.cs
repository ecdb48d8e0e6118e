/*
 * Shows a DVParam's list values in a list box, splitting each display value into fields and
 * padding them into aligned columns. It raises OkEvent or CancelEvent with the control number
 * taken from the ID. A single-select parameter posts back on selection and raises OkEvent at once.
 * Other parameters allow multiple selection and wait for the OK button. Items whose use value
 * appears in the parameter's current ValueToUse list start selected.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalviRo.RENRINO.Project;
using DVBLL;
using DVWEB;

public class ListValuesControl : System.Web.UI.UserControl
{
    protected System.Web.UI.WebControls.ListBox ListValues;
    protected System.Web.UI.WebControls.Button butOK;
    protected System.Web.UI.WebControls.Button butCancel;

    #region Public events

    public event ListValuesEventHandler OkEvent;
    public event ListValuesEventHandler CancelEvent;

    #endregion

    #region Protected methods

    protected void Page_Load(Object sender, EventArgs e)
    {
    }

    protected override void OnInit(EventArgs e)
    {
        ListValues.SelectedIndexChanged += ListValues_SelectedIndexChanged;
    }

    #endregion

    #region Public methods

    public void Initialize(DVParam Param, string Text)
    {
        // listbox protect against spaces
        if (Param.SelectionType == DVParamSelectionType.MUST_Select_AND_SELECT_ONLY_One_Value)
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
        // Only the first 10 fields of a value are measured and shown. Any fields beyond those are
        // left out of the item text.
        var iMax = 10;
        var iMaxs = new int[iMax];
        int i;
        int j;
        for (i = 0; i < iMaxs.Length; i++)
        {
            iMaxs[i] = 0;
        }
        ListValues.Items.Clear();
        int k;
        string valueToDisplay;
        string[] valueToDisplaySs;
        int m;
        int n;
        // The first pass finds the widest entry of each field across all values. Example: values
        // split into [ab, x] and [abcd, yz] give widths 4 and 2.
        for (k = 0; k < Param.ListValuesCount; k++)
        {
            valueToDisplay = DWParam.DV2Display(Param.GeValueToDisplay(k), Param.DataType, true);
            valueToDisplaySs = ZalviRoParameters.SplitValues(valueToDisplay);
            for (m = Math.Min(iMaxs.Length, valueToDisplaySs.Length), n = 0; n < m; n++)
            {
                iMaxs[n] = Math.Max(iMaxs[n], valueToDisplaySs[n].Length);
            }
        }
        var selectedItemsIndexes = new List<int>();
        var it = 0;
        for (j = 0; j < Param.ListValuesCount; j++)
        {
            string valueDisplay = DWParam.DV2Display(Param.GeValueToDisplay(j), Param.DataType, true);
            string valueToUse = Param.GetValueToUse(j);
            string[] valueDisplaySs = ZalviRoParameters.SplitValues(valueDisplay);

            m = Math.Min(iMaxs.Length, valueDisplaySs.Length);
            var valueDisplayPs = new string[m];
            int x;
            string format;
            for (x = 0; x < m; x++)
            {
                // This builds a format such as "{0,-4}", which left-aligns the field and pads it
                // with spaces to that width, so "ab" becomes "ab  ".
                format = string.Format("{{0,-{0}}}", iMaxs[x]);
                valueDisplayPs[x] = string.Format(format, valueDisplaySs[x]);
            }

            // HtmlDecode("&nbsp;") yields the non-breaking space character, which takes the place
            // of every ordinary space, padding included. The item's value is the use value, not
            // the display text.
            var li = new ListItem(ZalviRoParameters.BuildValues(valueDisplayPs).Replace(" ", System.Web.HttpUtility.HtmlDecode("&nbsp;")), valueToUse);
            ListValues.Items.Add(li);

            // Matches on the use value. Indices are collected now and applied after all items are
            // added.
            foreach (var ss in ZalviRoParameters.SplitList(Param.ValueToUse))
            {
                if ((valueToUse) == (ss))
                {
                    selectedItemsIndexes.Add(it);
                }
            }
            it++;
        }
        foreach (var i2 in selectedItemsIndexes)
        {
            ListValues.Items[i2].Selected = true;
        }
        if (ListValues.Items.Count == 0)
        {
            ListValues.Rows = 1; // minimize the scrollbar
        }
        else if (ListValues.Items.Count == 1)
        {
            // A one-item list also shows OK, including in single-select mode, where Initialize
            // otherwise hides it.
            ListValues.Rows = 2; // minimize the scrollbar
            butOK.Visible = true;
        }
        else
        {
            // Caps the visible height at Global.NbParamValuesToDisplay rows.
            ListValues.Rows = Math.Min(ListValues.Items.Count, Global.NbParamValuesToDisplay);
        }
    }

    #endregion

    #region OK();

    protected void OK_Click(Object eSender, EventArgs e)
    {
        // The selected indices follow the order of the parameter's list values, because items were
        // added in that order.
        var eListValuesEventArgs = new ListValuesEventArgs(Global.GetControlNum(ID), ListValues.GetSelectedIndices());
        OkEvent(this, eListValuesEventArgs);
    }

    #endregion

    #region Cancel();

    protected void Cancel_Click(Object eSender, EventArgs e)
    {
        // Cancel passes null in place of indices.
        var eListValuesEventArgs = new ListValuesEventArgs(Global.GetControlNum(ID), null);
        CancelEvent(this, eListValuesEventArgs);
    }

    #endregion

    #region Local events

    public void ListValues_SelectedIndexChanged(Object eSender, EventArgs e)
    {
        // Only single-select mode forwards a change as OK. In multiple mode AutoPostBack is off
        // and the OK button is used.
        if (ListValues.SelectionMode == ListSelectionMode.Single)
        {
            OK_Click(eSender, e);
        }
    }

    #endregion

}
