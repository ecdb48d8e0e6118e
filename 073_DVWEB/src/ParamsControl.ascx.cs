/*
 * Renders and edits the parameters of the current menu execution item in a fixed grid of 30 rows
 * (indexes 0 to 29), where each row's controls are found by a name prefix plus the row index.
 * Page_Load clears view state on the first request and records the task name, OnInit wires the
 * list and time picker events, and OnPreRender either hides every row or calls Show and then
 * PageValidate. Postback handlers write new values into the item's DVParam objects; most then
 * recompute later formula-defaulted parameters through RecalcDefaultFormulaParamValuesAbove.
 * Per-row view state keys record which row has an open list or time picker: 1 means it was just
 * opened and must be initialized, 2 means it is initialized, and a missing key means it is closed.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Resources;
using ZalviRo.Configuration;
using ZalviRo.Web.UI.Controls;
using DVBLL;
using DVWEB;

using System.Globalization;
using ZalviRo.RENRINO.Project;

public partial class ParamsControl : System.Web.UI.UserControl
{
    #region UserClasses
    /// <summary>
    /// WorkingBag raises this event, and the subscribed handler returns the StateBag, so a handler
    /// must be attached before WorkingBag is read.
    /// </summary>
    public event StateBagEventHandler StateBagEvent;

    /// <summary>
    /// Calls the handler on every read with this control as sender and null arguments; the bag is
    /// not cached here.
    /// </summary>
    public StateBag WorkingBag
    {
        get
        {
            return StateBagEvent(this, null);
        }
    }
    #endregion
    #region EnableRecalcParam

    /// <summary>
    /// Defaults to true; Show uses it for the visibility and enabled state of every RecalcParam
    /// checkbox, and Value_TextChanged checks it before unchecking one.
    /// </summary>
    private bool _RecalcParamEnabled = true;
    public bool RecalcParamEnabled
    {
        get
        {
            return _RecalcParamEnabled;
        }

        set
        {
            _RecalcParamEnabled = value;
        }
    }
    #endregion
    #region UseWithMasterPage

    /// <summary>
    /// When true, OnPreRender hides all rows while the navigation menu state is Init or Configure.
    /// </summary>
    private bool _UseWithMasterPage;
    public bool UseWithMasterPage
    {
        get
        {
            return _UseWithMasterPage;
        }

        set
        {
            _UseWithMasterPage = value;
        }
    }
    #endregion
    #region TaskName

    /// <summary>
    /// Stored in ViewState under "_Taskname" so postbacks can find the same item; it is set only on
    /// the first, non-postback load.
    /// </summary>
    private string TaskName
    {
        get { return (string)ViewState["_Taskname"]; }
        set { ViewState["_Taskname"] = value; }
    }

    /// <summary>
    /// With a task name, the item is looked up under "taskkey" plus the name and an exception is
    /// thrown if it is gone; without one, the default item from DWState is returned, and
    /// OnPreRender hides the grid when that is null.
    /// </summary>
    private DVMenuExeItem CurrentMenuExeItem
    {
        get
        {
            if (TaskName != null)
            {
                DVMenuExeItem dvMenuExeItem = DWState.GetMenuExeItem(this.Context, "taskkey" + TaskName);
                if (dvMenuExeItem == null)
                {
                    throw new Exception("The exported item is no longer available. Please reopen it and try again.");
                }

                return dvMenuExeItem;
            }
            else
            {
                return DWState.GetMenuExeItem(this.Context);
            }
        }
    }
    #endregion

    #region events

    /// <summary>
    /// The order matters: ResetViewState clears all of ViewState, so running it after the TaskName
    /// assignment would erase the task name just read from the query string.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            ResetViewState();
            TaskName = DVQS.GetTaskName(Request.QueryString);
        }
    }

    /// <summary>
    /// Event subscriptions are not kept across requests, so the OK and Cancel handlers of all 30
    /// rows are attached on every request; this lets a picker's postback reach this control.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);

        for (int i = 0; i < 30; ++i)
        {
            ListValuesControl lvc = (ListValuesControl)FindControl("ListValuesControl" + i.ToString());
            lvc.OkEvent += new ListValuesEventHandler(this.ListValues_OkEvent);
            lvc.CancelEvent += new ListValuesEventHandler(this.ListValues_CancelEvent);
            TimePickerControl tpc = (TimePickerControl)FindControl("TimePicker" + i.ToString());
            tpc.OkEvent += new TimePickerEventHandler(this.TimePicker_OkEvent);
            tpc.CancelEvent += new TimePickerEventHandler(this.TimePicker_CancelEvent);
        }
    }

    /// <summary>
    /// Runs after the postback event handlers, so Show renders the values and picker states they
    /// have just set.
    /// </summary>
    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);

        if (_UseWithMasterPage)
        {
            if (DWState.NavMenuState == DVNavMenuState.Init || DWState.NavMenuState == DVNavMenuState.Configure)
            {
                Hide();
                return;
            }
        }

        // Can throw when a task-keyed item is no longer in DWState.
        DVMenuExeItem dvMenuExeItem = CurrentMenuExeItem;

        if (dvMenuExeItem == null)
        {
            Hide();
            return;
        }

        // Show must come first: PageValidate checks only text boxes that Show left visible, so
        // rows with an open list or time picker are skipped.
        Show(dvMenuExeItem);
        PageValidate(dvMenuExeItem);
    }
    #endregion

    /// <summary>
    /// Clears the task name and every picker state key together.
    /// </summary>
    public void ResetViewState()
    {
        ViewState.Clear();
    }

    /// <summary>
    /// Resets all 30 rows, including unchecking RecalcParam, so Show can reveal only rows 0 to
    /// Params.Count - 1 and later rows stay hidden.
    /// </summary>
    public void Hide()
    {
        for (int i = 0; i < 30; ++i)
        {
            FindControl("trParams" + i.ToString()).Visible = false;
            ((CheckBox)FindControl("NotIgnore" + i.ToString())).Visible = false;
            FindControl("Title" + i.ToString()).Visible = false;
            FindControl("Value" + i.ToString()).Visible = false;
            FindControl("ListValuesControl" + i.ToString()).Visible = false;
            FindControl("LoadValues" + i.ToString()).Visible = false;
            FindControl("LoadTimePicker" + i.ToString()).Visible = false;
            FindControl("TimePicker" + i.ToString()).Visible = false;
            CheckBox cbRecalcParam = ((CheckBox)FindControl("RecalcParam" + i.ToString()));
            cbRecalcParam.Visible = false;
            cbRecalcParam.Checked = false;
            FindControl("ParamError" + i.ToString()).Visible = false;
        }
    }

    /// <summary>
    /// Starts from a fully hidden grid and then fills one row per parameter with its title, display
    /// text, the ignore and recalc checkboxes, the picker buttons, and any open list or time
    /// picker.
    /// </summary>
    public void Show(DVMenuExeItem dvMenuExeItem)
    {
        Hide();

        for (int i = 0; i < dvMenuExeItem.Params.Count; ++i)
        {
            // The row follows the parameter's Visible flag, but its controls are still filled so
            // that validation and postback handlers see the value.
            FindControl("trParams" + i.ToString()).Visible = dvMenuExeItem.Params[i].Visible;

            Label lTitle = (Label)FindControl("Title" + i.ToString());
            lTitle.Visible = true;
            lTitle.Text = dvMenuExeItem.Params[i].Title;

            TextBox Value = (TextBox)FindControl("Value" + i.ToString());
            Value.Visible = true;
            Value.Text = DWParam.DV2Display(dvMenuExeItem.Params[i].ValueToDisplay, dvMenuExeItem.Params[i].DataType, false);

            CheckBox NotIgnore = (CheckBox)FindControl("NotIgnore" + i.ToString());

            // The NotIgnore checkbox appears only for parameters that may be ignored; it is
            // checked unless the current value is the ignore value.
            if (dvMenuExeItem.Params[i].Ignore)
            {
                NotIgnore.Visible = true;
                if (dvMenuExeItem.Params[i].IsValueIgnore())
                {
                    NotIgnore.Checked = false;
                }
                else
                {
                    NotIgnore.Checked = true;
                }
            }
            else
            {
                NotIgnore.Visible = false;
            }

            CheckBox cbRecalcParam = ((CheckBox)FindControl("RecalcParam" + i.ToString()));
            cbRecalcParam.ToolTip = Resources.Resources.Calculate;

            cbRecalcParam.Visible = _RecalcParamEnabled;
            // The checkbox is shown whenever recalculation is enabled, but it can be clicked only
            // for parameters whose default is a formula.
            if (_RecalcParamEnabled && dvMenuExeItem.Params[i].IsDefaultValueFormula)
            {
                cbRecalcParam.Enabled = true;
            }
            else
            {
                cbRecalcParam.Enabled = false;
            }

            // An automatic value locks the text and the ignore checkbox; otherwise the text is
            // editable only when the parameter allows editing and is not ignored. Example: with
            // Ignore allowed and the value IGNORE, NotIgnore is unchecked and Value is disabled.
            if (dvMenuExeItem.Params[i].IsValueAuto())
            {
                cbRecalcParam.Checked = true;
                Value.Enabled = false;
                NotIgnore.Enabled = false;
            }
            else
            {
                if (NotIgnore.Visible == false || NotIgnore.Checked == true)
                {
                    Value.Enabled = dvMenuExeItem.Params[i].Edit;
                }
                else
                {
                    Value.Enabled = false;
                }
            }

            // Pickers and their buttons start hidden on every render; the view state checks below
            // reopen the one the user asked for.
            ListValuesControl lvc = (ListValuesControl)FindControl("ListValuesControl" + i.ToString());
            lvc.Visible = false;

            TimePickerControl tpc = (TimePickerControl)FindControl("TimePicker" + i.ToString());
            tpc.Visible = false;

            ImageButton LoadValues = (ImageButton)FindControl("LoadValues" + i.ToString());
            LoadValues.Visible = false;

            ImageButton LoadTimePicker = (ImageButton)FindControl("LoadTimePicker" + i.ToString());
            LoadTimePicker.Visible = false;

            // The list button appears only for parameters with a selection type whose values load
            // OnLoad or OnDemand.
            if (dvMenuExeItem.Params[i].SelectionType != DVParamSelectionType.None)
            {
                if (dvMenuExeItem.Params[i].TypeUpdate == DVParamTypeUpdate.OnLoad
                    || dvMenuExeItem.Params[i].TypeUpdate == DVParamTypeUpdate.OnDemand)
                {
                    LoadValues.Visible = true;
                }
            }

            // Date, time and timestamp parameters get the time picker button; a parameter can have
            // both buttons.
            if (dvMenuExeItem.Params[i].DataType == DVParamDataType.tDate
                || dvMenuExeItem.Params[i].DataType == DVParamDataType.tTime
                || dvMenuExeItem.Params[i].DataType == DVParamDataType.tTimestamp)
            {
                LoadTimePicker.Visible = true;
            }

            // A state other than -1 swaps the text box for the list. The state 1 set by
            // LoadValues_Click becomes 2 here, so Initialize runs once with the current text and
            // later postbacks keep the list's own selections.
            if (this.ViewState[_SelectParamValues + i.ToString()] != null)
            {
                if ((int)this.ViewState[_SelectParamValues + i.ToString()] != -1)
                {
                    LoadTimePicker.Visible = false;
                    LoadValues.Visible = false;
                    Value.Visible = false;
                    lvc.Visible = true;

                    if ((int)this.ViewState[_SelectParamValues + i.ToString()] == 1)
                    {
                        this.ViewState[_SelectParamValues + i.ToString()] = 2;
                        lvc.Initialize(dvMenuExeItem.Params[i], Value.Text);
                    }
                }
            }
            else if (this.ViewState[_SelectParamTimePicker + i.ToString()] != null)
            {
                LoadTimePicker.Visible = false;
                LoadValues.Visible = false;
                Value.Visible = false;
                tpc.Visible = true;

                // The same once-only initialization applies to the time picker. It starts at
                // DateTime.Now when the text is a special display value, invalid for the type, or
                // fails to parse; otherwise the display text is converted to the stored form and
                // parsed with the invariant culture.
                if ((int)this.ViewState[_SelectParamTimePicker + i.ToString()] == 1)
                {
                    this.ViewState[_SelectParamTimePicker + i.ToString()] = 2;
                    DateTime DT;

                    if (DWParam.IsDisplaySpecial(Value.Text))
                    {
                        DT = DateTime.Now;
                    }
                    else
                    {
                        if (DWParam.IsDisplayValid(Value.Text, dvMenuExeItem.Params[i].DataType) == false)
                        {
                            DT = DateTime.Now;
                        }
                        else
                        {
                            try
                            {
                                DT = DateTime.Parse(DWParam.Display2DV(Value.Text, dvMenuExeItem.Params[i].DataType), CultureInfo.InvariantCulture);
                            }
                            catch
                            {
                                DT = DateTime.Now;
                            }
                        }
                    }

                    tpc.Initialize(DT, dvMenuExeItem.Params[i].DataType);
                }
            }
        }
    }

    /// <summary>
    /// Hides the RecalcParam checkbox only for rows that have a parameter; Show sets that
    /// checkbox's visibility again from RecalcParamEnabled on each render.
    /// </summary>
    public void HideRecalcParamCheckbox()
    {
        DVMenuExeItem dvMenuExeItem = CurrentMenuExeItem;

        int ParamsCount = dvMenuExeItem.Params.Count;

        for (int i = 0; i < ParamsCount; ++i)
        {
            ((CheckBox)FindControl("RecalcParam" + i.ToString())).Visible = false;
        }
    }

    /// <summary>
    /// The row is found by comparing the sender with each row's checkbox. The new value depends on
    /// the parameter's current value, not on Checked: an ignored value goes back to the default, or
    /// to empty if the default is itself an ignore value, and any other value becomes "IGNORE".
    /// </summary>
    protected void NotIgnore_CheckedChanged(object sender, EventArgs e)
    {
        DVMenuExeItem dvMenuExeItem = CurrentMenuExeItem;

        for (int i = 0; i < dvMenuExeItem.Params.Count; ++i)
        {
            if (FindControl("NotIgnore" + i.ToString()) == sender)
            {
                if (dvMenuExeItem.Params[i].IsValueIgnore())
                {
                    if (!dvMenuExeItem.Params[i].IsDefaultValueIgnore())
                    {
                        dvMenuExeItem.Params[i].SetValueToDefaultValue();
                    }
                    else
                    {
                        dvMenuExeItem.Params[i].SetValue(String.Empty);
                    }
                }
                else
                {
                    dvMenuExeItem.Params[i].SetValue("IGNORE");
                }

                RecalcDefaultFormulaParamValuesAbove(dvMenuExeItem, i);
                break;
            }
        }
    }

    /// <summary>
    /// Returns one entry per current parameter, read from the checkboxes as posted or as last set.
    /// </summary>
    public bool[] GetNotIgnoreCheckedStatus()
    {
        DVMenuExeItem dvMenuExeItem = CurrentMenuExeItem;

        bool[] ReturnValue = new bool[dvMenuExeItem.Params.Count];

        for (int i = 0; i < dvMenuExeItem.Params.Count; ++i)
        {
            CheckBox NotIgnore = (CheckBox)FindControl("NotIgnore" + i.ToString());
            ReturnValue[i] = NotIgnore.Checked;
        }

        return ReturnValue;
    }

    /// <summary>
    /// Toggles the "#AUTO#" value in the same way as NotIgnore_CheckedChanged, restoring the
    /// default or empty when the value is already automatic; unlike the other handlers, it does not
    /// recompute later parameters.
    /// </summary>
    protected void RecalcParam_CheckedChanged(object sender, EventArgs e)
    {
        DVMenuExeItem dvMenuExeItem = CurrentMenuExeItem;

        for (int i = 0; i < dvMenuExeItem.Params.Count; ++i)
        {
            if (FindControl("RecalcParam" + i.ToString()) == sender)
            {
                if (dvMenuExeItem.Params[i].IsValueAuto())
                {
                    if (!dvMenuExeItem.Params[i].IsDefaultValueAuto())
                    {
                        dvMenuExeItem.Params[i].SetValueToDefaultValue();
                    }
                    else
                    {
                        dvMenuExeItem.Params[i].SetValue(String.Empty);
                    }
                }
                else
                {
                    dvMenuExeItem.Params[i].SetValue("#AUTO#");
                }

                break;
            }
        }
    }

    /// <summary>
    /// Returns false for a null item. Otherwise it validates each visible text box, shows the error
    /// text in that row's ParamError label, and returns false if any row fails. The labels were
    /// hidden earlier by Show.
    /// </summary>
    public bool PageValidate(DVMenuExeItem dvMenuExeItem)
    {
        if (dvMenuExeItem == null)
        {
            return false;
        }

        bool bResult = true; 
        for (int i = 0; i < dvMenuExeItem.Params.Count; ++i)
        {
            TextBox Value = (TextBox)FindControl("Value" + i.ToString());
            if (Value.Visible)
            {
                string ErrorMessage = String.Empty;
                if (!ValueValidate(Value.Text, dvMenuExeItem.Params[i], dvMenuExeItem.Params[i].FirstColumnListHidden, ref ErrorMessage))
                {
                    bResult = false;
                    HighlightLabel lbError = (HighlightLabel)FindControl("ParamError" + i.ToString());
                    lbError.Visible = true;
                    lbError.Text = ErrorMessage;
                }
            }
        }
        return bResult;
    }

    /// <summary>
    /// The checks run in order, and the first that decides wins: "#AUTO#" passes; empty text fails
    /// unless the parameter may be ignored; anything passes when the first list column is hidden;
    /// empty or NULL in any case passes; IGNORE passes only for ignorable parameters; then the data
    /// type decides. Example: empty text with Ignore allowed passes the second check and is
    /// accepted by the fourth.
    /// </summary>
    private bool ValueValidate(String Value, DVParam Param, bool bHideFirstColumn, ref string ErrorMessage)
    {
        if (Value == "#AUTO#")
        {
            return true;
        }

        if (Value == String.Empty && !Param.Ignore)
        {
            ErrorMessage = Resources.Resources.ParamMandatoryValue;
            return false;
        }

        if (bHideFirstColumn)
        {
            return true;
        }

        if ((Value == String.Empty) || Value.Equals("NULL", StringComparison.CurrentCultureIgnoreCase))
        {
            return true;
        }

        if (Value.Equals("IGNORE",StringComparison.CurrentCultureIgnoreCase))
        {
            if (!Param.Ignore)
            {
                ErrorMessage = Resources.Resources.ParamMandatoryValue;
                return false;
            }

            return true;
        }

        bool bResult = true;

        switch (Param.DataType)
        {
            case DVParamDataType.tDate:
                bResult = DWParam.IsDisplayValid(Value, DVParamDataType.tDate);
                if (!bResult) { ErrorMessage = Resources.Resources.DateErrorMessage; }
                break;

            case DVParamDataType.tTime:
                bResult = DWParam.IsDisplayValid(Value, DVParamDataType.tTime);
                if (!bResult) { ErrorMessage = Resources.Resources.TimeErrorMessage;}
                break;

            case DVParamDataType.tTimestamp:
                bResult = DWParam.IsDisplayValid(Value, DVParamDataType.tTimestamp);
                if (!bResult) { ErrorMessage = Resources.Resources.TimestampErrorMessage;}
                break;

            case DVParamDataType.tText:
                bResult = true;
                break;

            // Each item from SplitList must parse as Int64 in the current culture, and any failing
            // item rejects the whole value. Example: "12" passes, while "1.5" fails with the
            // integer message.
            case DVParamDataType.tInteger:
                try
                {
                    foreach (string s in ZalviRo.RENRINO.Project.ZalviRoParameters.SplitList(Value))
                    {
                        long l = Int64.Parse(s, System.Globalization.CultureInfo.CurrentCulture);//CurrentCulture
                    }   
                    bResult = true;
                }
                catch
                {
                    ErrorMessage = Resources.Resources.LongErrorMessage;
                    bResult = false;
                }
                break;

            // Each item from SplitList must parse as a Double in the current culture, so the
            // accepted decimal separator follows that culture.
            case DVParamDataType.tDouble:
                try
                {
                    foreach (string s in ZalviRo.RENRINO.Project.ZalviRoParameters.SplitList(Value))
                    {
                        double l = Double.Parse(s, System.Globalization.CultureInfo.CurrentCulture);//CurrentCulture
                    }   
                    bResult = true;
                }
                catch
                {
                    ErrorMessage = Resources.Resources.DoubleErrorMessage;
                    bResult = false;
                }
                break;

            case DVParamDataType.tBoolean:
                bResult = true;
                break;

            default:
                bResult = true;
                break;
        }

        return bResult;
    }

    #region LoadValues

    /// <summary>
    /// Prefix for the per-row list state keys; row 3 uses "SelectParamValues3".
    /// </summary>
    private String _SelectParamValues = "SelectParamValues";

    private void ResetViewState_SelectParamValues()
    {
        for (int i = 0; i < 30; ++i)
        {
            ViewState.Remove(_SelectParamValues + i.ToString());
        }
    }

    /// <summary>
    /// Closes any open list or time picker, clears the error, and finds the clicked row. Values are
    /// fetched when the parameter is OnDemand or its list is not loaded yet. On error the
    /// HTML-encoded message is shown and the handler returns with the state cleared, so no list
    /// opens; otherwise state 1 asks Show to initialize the list.
    /// </summary>
    protected void LoadValues_Click(object sender, EventArgs e)
    {
        DVUser dvUser = DWState.DVUser;
        DVMenuExeItem dvMenuExeItem = CurrentMenuExeItem;

        ResetViewState_SelectParamValues();
        ResetViewState_SelectParamTimePicker();
        labError.Text = String.Empty;

        for (int i = 0; i < dvMenuExeItem.Params.Count; ++i)
        {
            if (FindControl("LoadValues" + i.ToString()) == sender)
            {
                // Only load the values if it's OnDemand, or if they haven't already be loaded.
                if (dvMenuExeItem.Params[i].TypeUpdate == DVParamTypeUpdate.OnDemand
                    || (dvMenuExeItem.Params[i].ListValuesIsLoaded() == false))
                {
                    string Error = dvMenuExeItem.BuildParamListValues(
                        DVWEB.Global.GetVEMSubscriberID(System.Web.HttpContext.Current.Session.SessionID),
                        dvUser,
                        DVBLL.DVSecurity.BuildDVPassword(DVWEB.Global.DWAuthMode, DWCookie.PWD),
                        i
                    );
                    if (Error.Length > 0)
                    {
                        labError.Text = HttpUtility.HtmlEncode(Error);
                        return;
                    }
                }

                ViewState[_SelectParamValues + i.ToString()] = 1;
                break;
            }
        }
    }

    /// <summary>
    /// The row comes from e.ParamNum rather than from the sender. The chosen indices become the
    /// value, later parameters are recomputed, and all list states are cleared so the text box
    /// returns.
    /// </summary>
    public void ListValues_OkEvent(Object sender, ListValuesEventArgs e)
    {
        DVMenuExeItem dvMenuExeItem = CurrentMenuExeItem;
        dvMenuExeItem.Params[e.ParamNum].SetValueToListValues(e.SelectedIndices);

        RecalcDefaultFormulaParamValuesAbove(dvMenuExeItem, e.ParamNum);

        ResetViewState_SelectParamValues();
    }

    public void ListValues_CancelEvent(Object sender, ListValuesEventArgs e)
    {
        ResetViewState_SelectParamValues();
    }
    #endregion

    #region LoadTimePicker

    /// <summary>
    /// Prefix for the per-row time picker state keys, used in the same way as the list prefix.
    /// </summary>
    private String _SelectParamTimePicker = "SelectParamTimePicker";

    private void ResetViewState_SelectParamTimePicker()
    {
        for (int i = 0; i < 30; ++i)
        {
            ViewState.Remove(_SelectParamTimePicker + i.ToString());
        }
    }

    /// <summary>
    /// The typed text is first saved as the parameter value, converted to the stored form, so that
    /// Show's Value.Text, which is rebuilt from the parameter, seeds the picker with what the user
    /// typed.
    /// </summary>
    protected void LoadTimePicker_Click(object sender, EventArgs e)
    {
        DVMenuExeItem dvMenuExeItem = CurrentMenuExeItem;

        ResetViewState_SelectParamValues();
        ResetViewState_SelectParamTimePicker();

        for (int i = 0; i < dvMenuExeItem.Params.Count; ++i)
        {
            if (FindControl("LoadTimePicker" + i.ToString()) == sender)
            {
                TextBox Value = (TextBox)FindControl("Value" + i.ToString());
                String sDV = DWParam.Display2DV(Value.Text, dvMenuExeItem.Params[i].DataType);
                dvMenuExeItem.Params[i].SetValue(sDV);

                ViewState[_SelectParamTimePicker + i.ToString()] = 1;
                break;
            }
        }
    }

    /// <summary>
    /// Converts the picked display value e.D to the stored form for the sender's row, recomputes
    /// later parameters, and closes every time picker.
    /// </summary>
    public void TimePicker_OkEvent(Object sender, TimePickerEventArgs e)
    {
        DVMenuExeItem dvMenuExeItem = CurrentMenuExeItem;

        for (int i = 0; i < dvMenuExeItem.Params.Count; ++i)
        {
            if (FindControl("TimePicker" + i.ToString()) == sender)
            {
                dvMenuExeItem.Params[i].SetValue(DWParam.Display2DV(e.D, dvMenuExeItem.Params[i].DataType));

                RecalcDefaultFormulaParamValuesAbove(dvMenuExeItem, i);

                break;
            }
        }

        ResetViewState_SelectParamTimePicker();
    }

    public void TimePicker_CancelEvent(Object sender, TimePickerEventArgs e)
    {
        ResetViewState_SelectParamTimePicker();
    }
    #endregion

    /// <summary>
    /// Typing IGNORE into an ignorable parameter unchecks its NotIgnore box. Typing "#AUTO#"
    /// unchecks RecalcParam when it is enabled and the default is a formula. In every case the
    /// converted text becomes the value and later parameters are recomputed.
    /// </summary>
    public void Value_TextChanged(object sender, EventArgs e)
    {
        HttpContext.Current.Trace.Write("class ParamsControl", "method Value_TextChanged");

        DVMenuExeItem dvMenuExeItem = CurrentMenuExeItem;

        for (int i = 0; i < dvMenuExeItem.Params.Count; ++i)
        {
            if (FindControl("Value" + i.ToString()) == sender)
            {
                TextBox Value = (TextBox)FindControl("Value" + i.ToString());

                if (Value.Text.Equals("IGNORE", StringComparison.CurrentCultureIgnoreCase))
                {
                    if (dvMenuExeItem.Params[i].Ignore)
                    {
                        CheckBox NotIgnore = (CheckBox)FindControl("NotIgnore" + i.ToString());
                        NotIgnore.Checked = false;
                    }
                }
                else if ((Value.Text == "#AUTO#") && _RecalcParamEnabled && dvMenuExeItem.Params[i].IsDefaultValueFormula)
                {
                    CheckBox cbRecalcParam = ((CheckBox)FindControl("RecalcParam" + i.ToString()));
                    cbRecalcParam.Checked = false;
                }

                dvMenuExeItem.Params[i].SetValue(DWParam.Display2DV(Value.Text, dvMenuExeItem.Params[i].DataType));

                RecalcDefaultFormulaParamValuesAbove(dvMenuExeItem, i);

                break;
            }
        }
    }

    /// <summary>
    /// "Above" means higher indexes. The service is called only if some later parameter has a
    /// formula default, and then every later parameter, formula or not, is overwritten from the
    /// result.
    /// </summary>
    protected void RecalcDefaultFormulaParamValuesAbove(DVMenuExeItem dvMenuExeItem, int iParam)
    {
        HttpContext.Current.Trace.Write("class ParamsControl", "method RecalcDefaultFormulaParamValuesAbove");

        bool bExistsParamDefaultFormulaAbove = false;
        for (int i = iParam + 1; i < dvMenuExeItem.Params.Count; ++i)
        {
            if (dvMenuExeItem.Params[i].IsDefaultValueFormula)
            {
                bExistsParamDefaultFormulaAbove = true;
                break;
            }
        }

        if (bExistsParamDefaultFormulaAbove)
        {
            string[] DefValues = dvMenuExeItem.RecalcDefaultValueParams(
                DVWEB.Global.GetVEMSubscriberID(System.Web.HttpContext.Current.Session.SessionID),
                DWState.DVUser,
                DVBLL.DVSecurity.BuildDVPassword(DVWEB.Global.DWAuthMode, DWCookie.PWD),
                dvMenuExeItem.Params[iParam].ParamName
            );

            for (int i = iParam + 1; i < dvMenuExeItem.Params.Count; ++i)
            {
                // The result holds one value per later parameter. Example: with 5 parameters and
                // iParam 1, parameters 2, 3 and 4 get DefValues[0], [1] and [2].
                dvMenuExeItem.Params[i].SetValue(DefValues[i - iParam - 1]);
            }
        }
    }
}
