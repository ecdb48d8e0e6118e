/*
 * Edits the parameters of the current menu execution item, which is fetched from DWState on each
 * use, through up to 30 pre-declared rows. Each row has a title, a value textbox, ignore and
 * recalc checkboxes, a list-of-values picker and a time picker. OnInit wires the picker events,
 * Page_Load clears ViewState on the first load only, and OnPreRender either hides every row or
 * shows the item and then validates the displayed values. Each postback handler finds its row by
 * comparing the sender with the control for each index, writes the new value into the parameter
 * and, in most cases, recalculates the formula defaults of later parameters. Which picker is open
 * for a row is kept in ViewState as a per-row state number.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using ZalviRo.RENRINO.Project;
using ZalviRo.Web.UI.Controls;


using DVWEB;

using DVBLL;
using System.Globalization;

public partial class ParamsControl : System.Web.UI.UserControl
{

  /// <summary>
  /// ViewState key prefix for a row's list picker, with the row index appended, e.g.
  /// "SelectParamValues3" for row 3. LoadValues_Click sets it to 1, and Show raises it to 2 after
  /// initializing the picker. A value of -1 leaves the row in normal display, and a missing key
  /// means no picker.
  /// </summary>
  private string _SelectParamValues = "SelectParamValues";
  /// <summary>
  /// ViewState key prefix for a row's time picker, used with the same 1-then-2 states as the list
  /// picker, but without the -1 case.
  /// </summary>
  private string _SelectParamTimePicker = "SelectParamTimePicker";
  /// <summary>
  /// When false, Show hides and disables every recalc checkbox, and Value_TextChanged does not
  /// touch them.
  /// </summary>
  private bool _RecalcParamEnabled = true;
  public bool RecalcParamEnabled
  {
    get { return _RecalcParamEnabled; }
    set { _RecalcParamEnabled = value; }
  }

  // gere le fait que le ParamsControl standard utilise WorkingBag mais celui de la masterpage utilise WorkingWebBag
  private bool _UseWithMasterPage;
  public bool UseWithMasterPage
  {
    get { return _UseWithMasterPage; }
    set { _UseWithMasterPage = value; }
  }

  public event StateBagEventHandler StateBagEvent;
  /// <summary>
  /// Reads the bag by raising StateBagEvent. A handler must be attached first, because with none
  /// the event field is null and the call throws.
  /// </summary>
  public StateBag WorkingBag
  {
    get { return this.StateBagEvent(this, null); }
  }

  //
  // Evenements de page
  //

  protected void Page_Load(object sender, System.EventArgs e)
  {
    // On postbacks ViewState is kept, so a picker opened on an earlier request stays open.
    if (IsPostBack)
      return;

    // uniquement sur le premier chargement (apres OnInit)

    ResetViewState();
  }

  protected override void OnInit(EventArgs e)
  {
    base.OnInit(e);

    // The 30 rows are fixed: markup must declare ListValuesControl0..29 and TimePicker0..29, or
    // FindControl returns null and the subscription fails. Wiring in OnInit puts the handlers in
    // place before postback events are raised.
    for (int i = 0; i < 30; i++)
    {
      ListValuesControl oListValuesControl = (ListValuesControl)this.FindControl("ListValuesControl" + i);
      oListValuesControl.OkEvent += new ListValuesEventHandler(ListValues_OkEvent);
      oListValuesControl.CancelEvent += new ListValuesEventHandler(ListValues_CancelEvent);

      TimePickerControl oTimePickerControl = (TimePickerControl)this.FindControl("TimePicker" + i);
      oTimePickerControl.OkEvent += new TimePickerEventHandler(TimePicker_OkEvent);
      oTimePickerControl.CancelEvent += new TimePickerEventHandler(TimePicker_CancelEvent);
    }
  }

  protected override void OnPreRender(EventArgs e)
  {
    base.OnPreRender(e);

    // With the master page, the menu states Init and Configure hide the whole control before any
    // item lookup.
    if (_UseWithMasterPage)
    {
      // js update donc menus dynamiques
      if (DWState.NavMenuState == DVNavMenuState.Init || DWState.NavMenuState == DVNavMenuState.Configure)
      {
        // le changement d'etat influe sur le resultat du load sur le content menu
        Hide();
        return;
      }
    }


    // No current item means there is nothing to edit, so every row is hidden.
    DVMenuExeItem oDVMenuExeItem = DWState.GetMenuExeItem(this.Context);
    if (oDVMenuExeItem == null)
    {
      Hide();
      return;
    }

    // Show begins with Hide, which hides every ParamError label. Validation therefore has to run
    // after Show for its error labels to reach the output.
    Show(oDVMenuExeItem);

    // Mise a jour des valeurs des params edites
    // oblige de le faire ici car il faut pouvoir recuperer les donnees et les controles tout en restant dans le cadre (sinon en OnLoad on ne peut plus retrouver de donnees mais encore des controles et en OnPreRender il faut recupere les donnees)
    PageValidate(oDVMenuExeItem);
  }

  public void ResetViewState()
  {
    // Clears only this control's ViewState, which drops every open picker state.
    ViewState.Clear(); // pour ce user control (pas encore le saveviewstate)
  }

  //
  // Param Displays
  //

  public void Hide()
  {
    // Resets all 30 rows, including unchecking the recalc boxes. The NotIgnore boxes are hidden
    // but keep their Checked value.
    for (int i = 0; i < 30; i++)
    {
      FindControl("trParams" + i).Visible = false;

      CheckBox oNotIgnoreCheckbox = (CheckBox)this.FindControl("NotIgnore" + i);
      oNotIgnoreCheckbox.Visible = false;

      FindControl("Title" + i).Visible = false;
      FindControl("Value" + i).Visible = false;

      FindControl("ListValuesControl" + i).Visible = false;
      FindControl("LoadValues" + i).Visible = false;
      FindControl("LoadTimePicker" + i).Visible = false;
      FindControl("TimePicker" + i).Visible = false;

      CheckBox oRecalcParamCheckbox = (CheckBox)this.FindControl("RecalcParam" + i);
      oRecalcParamCheckbox.Visible = false;
      oRecalcParamCheckbox.Checked = false;

      FindControl("ParamError" + i).Visible = false;
    }
  }

  public void Show(DVMenuExeItem dvMenuExeItem)
  {
    // Hiding everything first keeps rows at or past Params.Count hidden. More than 30 params would
    // make FindControl return null for the extra rows.
    Hide();

    for (int i = 0; i < dvMenuExeItem.Params.Count; i++)
    {
      // The row follows Param.Visible, while its title and textbox are still made visible inside
      // it.
      FindControl("trParams" + i).Visible = dvMenuExeItem.Params[i].Visible;

      Label oTitleLabel = (Label)this.FindControl("Title" + i);
      oTitleLabel.Visible = true;
      oTitleLabel.Text = dvMenuExeItem.Params[i].Title;

      TextBox oValueTextbox = (TextBox)this.FindControl("Value" + i);
      oValueTextbox.Visible = true;
      // The textbox shows the display form of ValueToDisplay, as converted by DWParam.DV2Display
      // for the param's data type.
      oValueTextbox.Text = DWParam.DV2Display(dvMenuExeItem.Params[i].ValueToDisplay, dvMenuExeItem.Params[i].DataType, false);

      CheckBox oNotIgnoreCheckbox = (CheckBox)this.FindControl("NotIgnore" + i);
      // The NotIgnore box appears only for params that allow IGNORE. It is checked when the
      // current value is not the ignore value.
      if (dvMenuExeItem.Params[i].Ignore)
      {
        oNotIgnoreCheckbox.Visible = true;
        if (dvMenuExeItem.Params[i].IsValueIgnore())
          oNotIgnoreCheckbox.Checked = false;
        else
          oNotIgnoreCheckbox.Checked = true;
      }
      else
      {
        oNotIgnoreCheckbox.Visible = false;
      }

      CheckBox oRecalcParamCheckbox = (CheckBox)this.FindControl("RecalcParam" + i);
      oRecalcParamCheckbox.ToolTip = Resources.Resources.Calculate;
      oRecalcParamCheckbox.Visible = _RecalcParamEnabled;
      // The recalc box is clickable only when recalc is enabled and the default value is a
      // formula.
      if (_RecalcParamEnabled)
      {
        if (dvMenuExeItem.Params[i].IsDefaultValueFormula)
          oRecalcParamCheckbox.Enabled = true;
        else
          oRecalcParamCheckbox.Enabled = false;
      }
      else
      {
        oRecalcParamCheckbox.Enabled = false;
      }
      // An automatic value checks the recalc box, even when that box is hidden, and locks both the
      // textbox and the ignore box.
      if (dvMenuExeItem.Params[i].IsValueAuto())
      {
        oRecalcParamCheckbox.Checked = true;
        oValueTextbox.Enabled = false;
        oNotIgnoreCheckbox.Enabled = false;
      }
      else
      {
        // The textbox follows Param.Edit when the ignore box is hidden or checked. An ignorable
        // param whose value is currently IGNORE gets a disabled textbox.
        if (!oNotIgnoreCheckbox.Visible == true || oNotIgnoreCheckbox.Checked == true)
          oValueTextbox.Enabled = dvMenuExeItem.Params[i].Edit;
        else
          oValueTextbox.Enabled = false;
      }

      ListValuesControl oListValuesControl = (ListValuesControl)this.FindControl("ListValuesControl" + i);
      oListValuesControl.Visible = false;

      TimePickerControl oTimePickerControl = (TimePickerControl)this.FindControl("TimePicker" + i);
      oTimePickerControl.Visible = false;

      ImageButton oLoadValuesButton = (ImageButton)this.FindControl("LoadValues" + i);
      oLoadValuesButton.Visible = false;

      ImageButton oLoadTimePickerButton = (ImageButton)this.FindControl("LoadTimePicker" + i);
      oLoadTimePickerButton.Visible = false;

      // The list button needs both a selection type other than None and a TypeUpdate of ListValues
      // or ListValuesAlways.
      if (dvMenuExeItem.Params[i].SelectionType != DVParamSelectionType.None)
      {
        if (dvMenuExeItem.Params[i].TypeUpdate == DVParamTypeUpdate.ListValues || dvMenuExeItem.Params[i].TypeUpdate == DVParamTypeUpdate.ListValuesAlways)
        {
          oLoadValuesButton.Visible = true;
        }
      }

      // The time picker button is offered only for the Date, Time and TimeStamp types.
      if (dvMenuExeItem.Params[i].DataType == DVParamDataType.Date || dvMenuExeItem.Params[i].DataType == DVParamDataType.Time || dvMenuExeItem.Params[i].DataType == DVParamDataType.TimeStamp)
      {
        oLoadTimePickerButton.Visible = true;
      }


      // pour les pickers (listvalues, timepicker)

      if (ViewState[_SelectParamValues + i] != null)
      {
        // For state 1 or 2 the picker replaces the textbox and both buttons, while -1 keeps the
        // normal row.
        if ((int)ViewState[_SelectParamValues + i] != -1)
        {
          oLoadValuesButton.Visible = false;
          oLoadTimePickerButton.Visible = false;
          oValueTextbox.Visible = false;

          oListValuesControl.Visible = true;

          // State 1 initializes the picker once from the current text, then moves to 2. Later
          // renders leave the user's choice in the picker untouched.
          if ((int)ViewState[_SelectParamValues + i] == 1)
          {
            ViewState[_SelectParamValues + i] = 2;

            oListValuesControl.Initialize(dvMenuExeItem.Params[i], oValueTextbox.Text);
          }
        } // else : erreur ou recherche avortee
      }
      else if (ViewState[_SelectParamTimePicker + i] != null)
      {
        oLoadValuesButton.Visible = false;
        oLoadTimePickerButton.Visible = false;
        oValueTextbox.Visible = false;

        oTimePickerControl.Visible = true;

        // Same once-only initialization for the time picker as for the list picker.
        if ((int)ViewState[_SelectParamTimePicker + i] == 1)
        {
          ViewState[_SelectParamTimePicker + i] = 2;

          DateTime dDate;
          // Any special display value, text invalid for the type, or parse failure starts the
          // picker at the current time.
          if (DWParam.IsDisplaySpecial(oValueTextbox.Text))
            dDate = DateTime.Now;
          else if (!DWParam.IsDisplayValid(oValueTextbox.Text, dvMenuExeItem.Params[i].DataType))
            dDate = DateTime.Now;
          else
          {
            try
            {
              // Display2DV yields the stored form, which is parsed with the invariant culture, not
              // the user's culture.
              dDate = DateTime.Parse(DWParam.Display2DV(oValueTextbox.Text, dvMenuExeItem.Params[i].DataType), CultureInfo.InvariantCulture);
            }
            catch
            {
              dDate = DateTime.Now;
            }
          }
          oTimePickerControl.Initialize(dDate, dvMenuExeItem.Params[i].DataType);
        }
      }
    }
  }

  /// <summary>
  /// Hides recalc boxes for the current item's rows. Show, called from OnPreRender, sets Visible
  /// again from RecalcParamEnabled.
  /// </summary>
  public void HideRecalcParamCheckbox()
  {
    DVMenuExeItem oDVMenuExeItem = DWState.GetMenuExeItem(this.Context);

    for (int i = 0; i < oDVMenuExeItem.Params.Count; i++) 
    {
      CheckBox oRecalcParamCheckbox = (CheckBox)this.FindControl("RecalcParam" + i);
      oRecalcParamCheckbox.Visible = false;
    }
}

  //
  // Param Events
  //

  protected void NotIgnore_CheckedChanged(object sender, EventArgs e)
  {
    // Shares the ignore-toggle cycle with the checkbox: a value that is not IGNORE becomes IGNORE.
    // An ignored value returns to the default unless the default is itself IGNORE, and in that
    // case it is cleared to empty.
    DVMenuExeItem oDVMenuExeItem = DWState.GetMenuExeItem(this.Context);

    for (int i = 0; i < oDVMenuExeItem.Params.Count; i++)
    {
      if (FindControl("NotIgnore" + i) == sender)
      {
        if (!oDVMenuExeItem.Params[i].IsValueIgnore())
          oDVMenuExeItem.Params[i].SetValue("IGNORE");
        else if (!oDVMenuExeItem.Params[i].IsDefaultValueIgnore())
          oDVMenuExeItem.Params[i].SetValueToDefaultValue();
        else
          oDVMenuExeItem.Params[i].SetValue(string.Empty);

        // Changing this value can change the formula defaults of every later parameter.
        RecalcDefaultFormulaParamValuesAbove(oDVMenuExeItem, i);

        return;
      }
    }
  }

  /// <summary>
  /// Sends back the paramater list with IGNORE values (if checked). 
  /// Does not take into account whether the IGNORE is allowed or not: we are just interested in checked boxes.
  /// </summary>
  public bool[] GetNotIgnoreCheckedStatus()
  {
      // Reports the Checked state of every row up to Params.Count, including boxes hidden in Show.
      DVBLL.DVMenuExeItem oDVMenuExeItem = DWState.GetMenuExeItem(this.Context);

      bool[] NotIgnoreChecked = new bool[oDVMenuExeItem.Params.Count];

      for (int i = 0; i < oDVMenuExeItem.Params.Count; i++)
      {
          CheckBox oNotIgnoreCheckbox = (CheckBox)this.FindControl("NotIgnore" + i);
          NotIgnoreChecked[i] = oNotIgnoreCheckbox.Checked;
      }

      return NotIgnoreChecked;
  }

  protected void RecalcParam_CheckedChanged(object sender, EventArgs e)
  {
    DVMenuExeItem oDVMenuExeItem = DWState.GetMenuExeItem(this.Context);

    for (int i = 0; i < oDVMenuExeItem.Params.Count; i++)
    {
      if (FindControl("RecalcParam" + i) == sender)
      {
        // Same three-way cycle as the ignore toggle, but with "#AUTO#". It makes no recalculation
        // of later parameters.
        if (!oDVMenuExeItem.Params[i].IsValueAuto())
          oDVMenuExeItem.Params[i].SetValue("#AUTO#");
        else if (!oDVMenuExeItem.Params[i].IsDefaultValueAuto())
          oDVMenuExeItem.Params[i].SetValueToDefaultValue();
        else
          oDVMenuExeItem.Params[i].SetValue(string.Empty);

        return;
      }
    }
  }
  
  //
  // Validated
  //
  
  public bool PageValidate(DVMenuExeItem dvMenuExeItem)
  {
    // Returns false with no item, so no error labels are set.
    if (dvMenuExeItem == null)
      return false;

    bool bValid = true;

    for (int i = 0; i < dvMenuExeItem.Params.Count; i++)
    {
      TextBox oValueTextbox = (TextBox)this.FindControl("Value" + i);
      // Textboxes hidden because a picker is open are skipped, and their rows raise no error.
      if (oValueTextbox.Visible)
      {
        string sErrorMessage = string.Empty;
        // FirstColumnListHidden is passed as bHideFirstColumn, which accepts any non-empty value
        // after the mandatory check.
        if (!ValueValidate(oValueTextbox.Text, dvMenuExeItem.Params[i], dvMenuExeItem.Params[i].FirstColumnListHidden, ref sErrorMessage))
        {
          bValid = false;

          HighlightLabel oDVErrorLabel = (HighlightLabel)this.FindControl("ParamError" + i);
          oDVErrorLabel.Visible = true;
          oDVErrorLabel.Text = sErrorMessage;
        }
      }
      
    }

    return bValid;
  }

  /// <summary>
  /// The order of checks decides the result. "#AUTO#" always passes, empty fails only for
  /// non-ignorable params, and then "NULL" in any case passes. "IGNORE" passes only when
  /// Param.Ignore is set, and only after these checks is the data type examined.
  /// </summary>
  private bool ValueValidate(string Value, DVBLL.DVParam Param, bool bHideFirstColumn, ref string ErrorMessage)
  {
    // "#AUTO#" peut etre non visible mais correct car c'est un valeur autorisee !
    if (Value == "#AUTO#")
      return true;

    if (Value == string.Empty && !Param.Ignore)
    {
      ErrorMessage = Resources.Resources.ParamMandatoryValue;
      return false;
    }

    if (bHideFirstColumn)
      return true;

    // NULL est une valeur valide (valeurs nulles renvoyees par les listes de valeurs)
    if (Value == string.Empty || Value.Equals("NULL", StringComparison.CurrentCultureIgnoreCase))
      return true;

    if (Value.Equals("IGNORE", StringComparison.CurrentCultureIgnoreCase))
    {
      if (!Param.Ignore)
      {
        ErrorMessage = Resources.Resources.ParamMandatoryValue;
        return false;
      }
      else
      {
        return true;
      }
    }

    bool bValid = true;
    switch (Param.DataType)
    {
      case DVBLL.DVParamDataType.Date:
        bValid = DWParam.IsDisplayValid(Value, DVBLL.DVParamDataType.Date);
        if (!bValid)
          ErrorMessage = Resources.Resources.DateErrorMessage;
        break;
      case DVBLL.DVParamDataType.Time:
        bValid = DWParam.IsDisplayValid(Value, DVBLL.DVParamDataType.Time);
        if (!bValid)
          ErrorMessage = Resources.Resources.TimeErrorMessage;
        break;
      case DVBLL.DVParamDataType.TimeStamp:
        bValid = DWParam.IsDisplayValid(Value, DVBLL.DVParamDataType.TimeStamp);
        if (!bValid)
          ErrorMessage = Resources.Resources.TimestampErrorMessage;
        break;
      case DVBLL.DVParamDataType.AlphaNumeric:
        bValid = true; //ne pas ajouter de .Trim() car on peut imposer un espace comme valeur pour dire UNKNOWN
        break;
      case DVBLL.DVParamDataType.Long:
        try
        {
          // Each item from SplitList must parse as a long in the current culture. The first
          // failure throws, and the catch reports the whole value as invalid.
          foreach (string sValue in ZalviRoParameters.SplitList(Value))
              // les separateurs de milliers peuvent etre des . comme des ,
              long.Parse(sValue, CultureInfo.CurrentCulture);

          bValid = true;
        }
        catch
        {
          ErrorMessage = Resources.Resources.LongErrorMessage;
          bValid = false;
        }
        break;
      case DVBLL.DVParamDataType.Double:
        try
        {
          // Same per-item rule as Long, using double parsing in the current culture.
          foreach (string sValue in ZalviRoParameters.SplitList(Value))
              // les separateurs de milliers peuvent etre des . comme des ,
              double.Parse(sValue, CultureInfo.CurrentCulture);

          bValid = true;
        }
        catch
        {
          ErrorMessage = Resources.Resources.DoubleErrorMessage;
          bValid = false;
        }
        break;
      // Bool and any unlisted type accept any text that reaches this point.
      case DVBLL.DVParamDataType.Bool:
        bValid = true;
        break;
      default:
        bValid = true;
        break;
    }

    return bValid;
  }

  //
  // Valeurs possibles
  //

  private void ResetViewState_SelectParamValues()
  {
    // Clears the list-picker state of all 30 rows, whatever the current item's param count.
    for (int i = 0; i < 30; i++)
    {
      ViewState.Remove(_SelectParamValues + i);
    }
  }

  protected void LoadValues_Click(object sender, EventArgs e)
  {
    DVUser oDVUser = DWState.DVUser;
    DVMenuExeItem oDVMenuExeItem = DWState.GetMenuExeItem(this.Context);

    // Clearing both kinds of state before opening a new one keeps at most one picker open.
    ResetViewState_SelectParamValues();
    ResetViewState_SelectParamTimePicker();

    // Clears any error left from an earlier load attempt.
    labError.Text = string.Empty;

    for (int i = 0; i < oDVMenuExeItem.Params.Count; i++)
    {
      ImageButton oLoadValuesImageButton = (ImageButton)this.FindControl("LoadValues" + i);
      if (oLoadValuesImageButton == sender)
      {
        // force le rechargement des valeurs possibles si on l'a demande
        if (oDVMenuExeItem.Params[i].TypeUpdate == DVParamTypeUpdate.ListValuesAlways || !oDVMenuExeItem.Params[i].ListValuesIsLoaded())
        {
          // Values are rebuilt when the param demands it every time or has none loaded yet. A
          // non-empty message is shown HTML-encoded, and the picker is not opened.
          string sErrorMessage = oDVMenuExeItem.BuildParamListValues(Global.GetVEMSubscriberID(Session.SessionID), oDVUser, DVSecurity.BuildDVPassword(Global.DWAuthMode, DWCookie.PWD), i);
          if (sErrorMessage.Length > 0)
          {
            labError.Text = Server.HtmlEncode(sErrorMessage);
            return;
          }
        }

        // State 1 asks Show, at prerender, to initialize and display the list picker.
        ViewState[_SelectParamValues + i] = 1;

        return;
      }
    }

    return;
  }

  public void ListValues_OkEvent(object sender, ListValuesEventArgs e)
  {
    DVMenuExeItem oDVMenuExeItem = DWState.GetMenuExeItem(this.Context);

    // The row is taken from e.ParamNum rather than by comparing senders.
    oDVMenuExeItem.Params[e.ParamNum].SetValueToListValues(e.SelectedIndices);

    RecalcDefaultFormulaParamValuesAbove(oDVMenuExeItem, e.ParamNum);
    
    // Closing every list picker returns the row to its textbox on this render.
    ResetViewState_SelectParamValues();
  }

  public void ListValues_CancelEvent(object sender, ListValuesEventArgs e)
  {
    ResetViewState_SelectParamValues();
  }

  //
  // Heures possibles
  //

  private void ResetViewState_SelectParamTimePicker()
  {
    for (int i = 0; i < 30; i++)
    {
      ViewState.Remove(_SelectParamTimePicker + i);
    }
  }

  protected void LoadTimePicker_Click(object sender, EventArgs e)
  {
    DVMenuExeItem oDVMenuExeItem = DWState.GetMenuExeItem(this.Context);

    ResetViewState_SelectParamValues();
    ResetViewState_SelectParamTimePicker();

    for (int i = 0; i < oDVMenuExeItem.Params.Count; i++)
    {
      ImageButton oLoadTimePickerImageButton = (ImageButton)this.FindControl("LoadTimePicker" + i);
      if (oLoadTimePickerImageButton == sender)
      {
        // The typed text is stored before the picker opens, so Show initializes the picker from
        // the current value.
        string sValueDisplay = ((TextBox)this.FindControl("Value" + i)).Text;
        oDVMenuExeItem.Params[i].SetValue(DWParam.Display2DV(sValueDisplay, oDVMenuExeItem.Params[i].DataType));

        // State 1 asks Show, at prerender, to initialize and display the time picker.
        ViewState[_SelectParamTimePicker + i] = 1;

        return;
      }
    }

    return;
  }

  public void TimePicker_OkEvent(object sender, TimePickerEventArgs e)
  {
    DVMenuExeItem oDVMenuExeItem = DWState.GetMenuExeItem(this.Context);

    for (int i = 0; i < oDVMenuExeItem.Params.Count; i++)
    {
      TimePickerControl oTimePickerControl = (TimePickerControl)this.FindControl("TimePicker" + i);
      if (oTimePickerControl == sender)
      {
        // e.D is a display string, converted to the stored form for the param's type.
        oDVMenuExeItem.Params[i].SetValue(DWParam.Display2DV(e.D, oDVMenuExeItem.Params[i].DataType));
        RecalcDefaultFormulaParamValuesAbove(oDVMenuExeItem, i);
        break;
      }
    }

    // Runs whether or not a row matched, closing the time picker.
    ResetViewState_SelectParamTimePicker();
  }

  public void TimePicker_CancelEvent(object sender, TimePickerEventArgs e)
  {
    ResetViewState_SelectParamTimePicker();
  }

  //
  // Modifie les parametres sur changement de la valeur du parametre
  //

  public void Value_TextChanged(object sender, System.EventArgs e)
  {
    // Writes an entry to the ASP.NET trace.
    this.Context.Trace.Write("class ParamsControl", "method Value_TextChanged");

    DVMenuExeItem oDVMenuExeItem = DWState.GetMenuExeItem(this.Context);

    for (int i = 0; i < oDVMenuExeItem.Params.Count; i++)
    {
      if (FindControl("Value" + i) == sender)
      {
        TextBox oValueTextbox = (TextBox)this.FindControl("Value" + i);

        // Typing IGNORE into an ignorable param unchecks its ignore box before the value is
        // stored.
        if (oValueTextbox.Text.Equals("IGNORE", StringComparison.CurrentCultureIgnoreCase))
        {
          if (oDVMenuExeItem.Params[i].Ignore)
          {
            CheckBox oNotIgnoreCheckbox = (CheckBox)this.FindControl("NotIgnore" + i);
            oNotIgnoreCheckbox.Checked = false;
          }
        }
        else if (oValueTextbox.Text == "#AUTO#")
        {
          // Typing "#AUTO#" unchecks the recalc box only when recalc is enabled and the default is
          // a formula.
          if(_RecalcParamEnabled && oDVMenuExeItem.Params[i].IsDefaultValueFormula)
          {
              CheckBox oRecalcParamCheckbox = (CheckBox)this.FindControl("RecalcParam" + i);
              oRecalcParamCheckbox.Checked = false;
          }
        }
        // Every path stores the converted text, including IGNORE and "#AUTO#".
        oDVMenuExeItem.Params[i].SetValue(DWParam.Display2DV(oValueTextbox.Text, oDVMenuExeItem.Params[i].DataType));

        RecalcDefaultFormulaParamValuesAbove(oDVMenuExeItem, i);

        break;
      }
    }
  }

  protected void RecalcDefaultFormulaParamValuesAbove(DVMenuExeItem dvMenuExeItem, int iParam)
  {
    // ne pas reajuster les valeurs au dessus si cela n'est pas utile

    this.Context.Trace.Write("class ParamsControl", "method RecalcDefaultFormulaParamValuesAbove");

    // Only params after iParam are examined. If none of them has a formula default, the server
    // call is skipped.
    bool bThereAreDefaultFormulas = false;
    for (int i = iParam + 1; i < dvMenuExeItem.Params.Count; i++)
    {
      if (dvMenuExeItem.Params[i].IsDefaultValueFormula)
      {
        bThereAreDefaultFormulas = true;
        break;
      }
    }

    if (bThereAreDefaultFormulas)
    {
      // The returned array holds one value per later param, starting at iParam + 1. For iParam 2
      // with 5 params, elements 0 and 1 go to params 3 and 4.
      string[] sValuesDisplayFormulaAbove = dvMenuExeItem.RecalcDefaultValueParams(Global.GetVEMSubscriberID(Session.SessionID), DWState.DVUser, DVSecurity.BuildDVPassword(Global.DWAuthMode, DWCookie.PWD), dvMenuExeItem.Params[iParam].ParamName);

      for (int i = iParam + 1; i < dvMenuExeItem.Params.Count; i++)
      {
        // Every later param is overwritten, including those whose default is not a formula.
        dvMenuExeItem.Params[i].SetValue(sValuesDisplayFormulaAbove[i - iParam - 1]);
      }
    }
  }
}
