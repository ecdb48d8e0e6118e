/*
 * User control for choosing an output format from a radio list, with a drop-down that names the
 * exact format when "Others" is picked. For the pivot data table format, it also keeps
 * presentation options in a hidden field. Setting OutputFormatInfo binds both lists and restores
 * the selection and options, and reading it rebuilds the same shape from the current items.
 * Page_Load copies the posted selection into SelectedFormat and SelectedLabel;
 * SelectedIndexChanged relies on those values and then raises FormatChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using System.Web.Services;
using System.Security.AccessControl;
using System.Security.Principal;
using DVBLL;
using DVWEB;

public partial class OutputFormatControl : System.Web.UI.UserControl
{
  public DWOutputFormat SelectedFormat
  {
    get;
    protected set;
  }

  public string SelectedLabel
  {
    get;
    protected set;
  }

  /// <summary>
  /// A null value leaves the control unchanged. A checkbox is checked only for "1", and other
  /// control types are ignored.
  /// </summary>
  protected void SetOptionValue(Control control, string value)
  {
    if (value != null)
    {
      if (control is TextBox)
        (control as TextBox).Text = value;
      else if (control is CheckBox)
        (control as CheckBox).Checked = value == "1";
      else if (control is HiddenField)
        (control as HiddenField).Value = value;
    }
  }

  /// <summary>
  /// Mirrors SetOptionValue: a checkbox reads as "1" or "0", and an unsupported control gives null.
  /// </summary>
  protected string GetOptionValue(Control control)
  {
    if (control is TextBox)
      return (control as TextBox).Text;
    if (control is CheckBox)
      return (control as CheckBox).Checked ? "1" : "0";
    if (control is HiddenField)
      return (control as HiddenField).Value;
    return null;
  }

  protected void SetOptions(string options)
  {
    // The pivot options panel is shown for any "Others" format, but options are written only for
    // the pivot data table label.
    panPTDOptions.Visible = DWOutputFormat.Others == this.SelectedFormat;

    if (DWOutputFormat.Others == this.SelectedFormat && DVOutputFormatInfo.PivotDataTable == this.SelectedLabel)
    {
      SetOptionValue(hidPTDPresentation, options);
    }
  }

  protected string GetOptions()
  {
    if (DWOutputFormat.Others == this.SelectedFormat && DVOutputFormatInfo.PivotDataTable == this.SelectedLabel)
    {
      return GetOptionValue(hidPTDPresentation);
    }
    return null;
  }

  public DWOutputFormatInfo OutputFormatInfo
  {
    get
    {
      List<DWOutputItem> availableFormats = new List<DWOutputItem>();
      // Each radio value must be a DWOutputFormat name, or Enum.Parse throws.
      foreach (var item in radFormat.Items)
      {
        ListItem listItem = item as ListItem;
        availableFormats.Add(new DWOutputItem()
        {
          Format = (DWOutputFormat)Enum.Parse(typeof(DWOutputFormat), listItem.Value),
          Label = listItem.Text
        });
      }
      List<string> otherFormats = new List<string>();
      foreach (var item in ddlOthersFormat.Items)
      {
        ListItem listItem = item as ListItem;
        otherFormats.Add(listItem.Value);
      }

      return new DWOutputFormatInfo(this.SelectedFormat, this.SelectedLabel, this.GetOptions(), availableFormats, otherFormats);
    }
    set
    {
      radFormat.DataSource = value.AvailableFormats;
      radFormat.DataBind();
      if (value.OtherFormats.Count() > 0)
      {
        ddlOthersFormat.Visible = true;
        ddlOthersFormat.DataSource = value.OtherFormats;
        ddlOthersFormat.DataBind();
      }
      else
        ddlOthersFormat.Visible = false;

      this.SelectedFormat = value.Format;
      this.SelectedLabel = value.FormatName;
      // Set after DataBind so the items the selection refers to already exist.
      radFormat.SelectedValue = this.SelectedFormat.ToString();
      if (DWOutputFormat.Others == value.Format)
      {
        ddlOthersFormat.Enabled = true;
        ddlOthersFormat.SelectedValue = this.SelectedLabel;
      }
      else
      {
        ddlOthersFormat.Enabled = false;
      }

      this.SetOptions(value.FormatOptions);
    }
  }

  public string CssClass
  {
    get { return panOutputFormat.CssClass; }
    set { panOutputFormat.CssClass = value; }
  }

  public string HeaderText
  {
    get { return labOutputFormat.Text; }
    set { labOutputFormat.Text = value; }
  }

  public event EventHandler FormatChanged;

  /// <summary>
  /// Runs before control events, so handlers see the posted choice. An empty radio selection maps
  /// to None, and SelectedLabel is filled only for "Others".
  /// </summary>
  protected void Page_Load(object sender, EventArgs e)
  {
    this.SelectedFormat = string.IsNullOrEmpty(radFormat.SelectedValue) ? DWOutputFormat.None : (DWOutputFormat)Enum.Parse(typeof(DWOutputFormat), radFormat.SelectedValue);
    this.SelectedLabel = (DWOutputFormat.Others == this.SelectedFormat) ? ddlOthersFormat.SelectedValue : null;
  }
  protected void SelectedIndexChanged(object sender, EventArgs e)
  {
    ddlOthersFormat.Enabled = DWOutputFormat.Others == this.SelectedFormat;
    // A round trip through the hidden field: the panel's visibility follows the new format, and
    // pivot options survive only if the pivot label is still selected.
    this.SetOptions(this.GetOptions());
    if (this.FormatChanged != null)
      this.FormatChanged(this, e);
  }
}
