/*
 * User control for choosing an output format from a radio list, plus a drop-down of further
 * formats used when the radio choice is Others. Page_Load reads the posted choice into
 * SelectedFormat and SelectedLabel; the OutputFormatInfo setter binds both lists and restores a
 * saved choice, while its getter rebuilds a DWOutputFormatInfo from the current state. An extra
 * option string is kept in a hidden field, but only for the Others format with the pivot data
 * table label. SelectedIndexChanged refreshes the controls and raises FormatChanged.
 */
namespace DVWEB
{
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using System.Web;
	using System.Web.Security;
	using System.Web.UI;

	using System.Web.UI.WebControls;

	using System.Web.UI.WebControls.WebParts;

	using System.Web.UI.HtmlControls;

	using DVBLL;

	using DVWEB;

	public class OutputFormatControl : System.Web.UI.UserControl
	{
		protected Panel panOutputFormat;

		protected Label labOutputFormat;

		protected RadioButtonList radFormat;

		protected DropDownList ddlOthersFormat;

		protected Panel panRoambiOptions;

		protected Label labRoambiAllViews;

		protected CheckBox chkRoambiAllViews;

		protected Label labRoambiSheet;

		protected TextBox txtRoambiSheet;

		protected Label labRoambiCell;

		protected TextBox txtRoambiCell;

		protected Panel panPTDOptions;

		protected HiddenField hidPTDPresentation;

		/// <summary>
		/// Set from posted values in Page_Load, or by the OutputFormatInfo setter; None when no
		/// radio button is selected.
		/// </summary>
		public DWOutputFormat SelectedFormat { get; protected set; }
		public string SelectedLabel { get; protected set; }

		public DWOutputFormatInfo OutputFormatInfo
		{
			// Every radio item value must be a DWOutputFormat name, or Enum.Parse throws.
			get
			{
				DWOutputFormat selectedFormat = SelectedFormat;
				if (DWOutputFormat.Others == selectedFormat)
				{
					string selectedLabel = ddlOthersFormat.SelectedValue;
				}

				List<DWOutputItem> allItems = new List<DWOutputItem>();
				foreach (ListItem item in radFormat.Items)
				{
					allItems.Add(new DWOutputItem() { Format = (DWOutputFormat)Enum.Parse(typeof(DWOutputFormat), item.Value), Label = item.Text });
				}

				List<string> allOtherItems = new List<string>();
				foreach (ListItem item in ddlOthersFormat.Items)
				{
					allOtherItems.Add(item.Value);
				}

				return new DWOutputFormatInfo(SelectedFormat, SelectedLabel, GetOptions(), allItems, allOtherItems);
			}
			// The lists are bound before SelectedValue is set, and SelectedFormat and
			// SelectedLabel are set before SetOptions, because SetOptions reads both.
			set
			{
				radFormat.DataSource = value.AvailableFormats;
				radFormat.DataBind();

				// The drop-down is hidden entirely when there are no other formats.
				if (value.OtherFormats.Count() > 0)
				{
					ddlOthersFormat.Visible = true;
					ddlOthersFormat.DataSource = value.OtherFormats;
					ddlOthersFormat.DataBind();
				}
				else ddlOthersFormat.Visible = false;

				SelectedFormat = value.Format;
				SelectedLabel = value.FormatName;

				radFormat.SelectedValue = SelectedFormat.ToString();
				if (DWOutputFormat.Others == value.Format)
				{
					ddlOthersFormat.Enabled = true;
					ddlOthersFormat.SelectedValue = SelectedLabel;
				}
				else ddlOthersFormat.Enabled = false;

				SetOptions(value.FormatOptions);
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

		protected void Page_Load(object sender, System.EventArgs e)
		{
			SelectedFormat = string.IsNullOrEmpty(radFormat.SelectedValue) ? DWOutputFormat.None : (DWOutputFormat)Enum.Parse(typeof(DWOutputFormat), radFormat.SelectedValue);
			// The label is only taken from the drop-down when the format is Others; otherwise it
			// is null.
			SelectedLabel = DWOutputFormat.Others == SelectedFormat ? ddlOthersFormat.SelectedValue : null;
		}

		/// <summary>
		/// Runs after Page_Load, so SelectedFormat already holds the newly posted choice. The
		/// current option string is read and written back so the hidden panel's visibility matches
		/// the new format.
		/// </summary>
		protected void SelectedIndexChanged(object sender, EventArgs e)
		{
			ddlOthersFormat.Enabled = (DWOutputFormat.Others == SelectedFormat);

			SetOptions(GetOptions());
			if (FormatChanged != null) FormatChanged(this, e);
		}

		/// <summary>
		/// A null value leaves the control unchanged; a check box is ticked only by "1".
		/// </summary>
		protected void SetOptionValue(Control control, string value)
		{
			if (value != null)
			{
				if (control is TextBox) ((TextBox)control).Text = value;
				else if (control is CheckBox) ((CheckBox)control).Checked = (value == "1");
				else if (control is HiddenField) ((HiddenField)control).Value = value;
			}
		}

		/// <summary>
		/// Mirrors SetOptionValue: a check box gives "1" or "0"; other control types give null.
		/// </summary>
		protected string GetOptionValue(Control control)
		{
			if (control is TextBox) return ((TextBox)control).Text;
			else if (control is CheckBox) return (((CheckBox)control).Checked) ? "1" : "0";
			else if (control is HiddenField) return ((HiddenField)control).Value;

			return null;
		}

		/// <summary>
		/// The options panel is visible only for Others, and the value is written only when the
		/// label is the pivot data table.
		/// </summary>
		protected void SetOptions(string options)
		{
			panPTDOptions.Visible = (DWOutputFormat.Others == SelectedFormat);
			if (DWOutputFormat.Others == SelectedFormat)
			{
				if (DVOutputFormatInfo.PivotDataTable == SelectedLabel)
					SetOptionValue(hidPTDPresentation, options);
			}
		}

		protected string GetOptions()
		{
			if (DWOutputFormat.Others == SelectedFormat)
			{
				if (DVOutputFormatInfo.PivotDataTable == SelectedLabel)
					return GetOptionValue(hidPTDPresentation);
			}

			return null;
		}
	}
}
