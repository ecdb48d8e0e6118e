using ZalviRo.Core.Forms;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Sap.MethodsViewer
{
	/// <summary>
	/// Picks the ERP functions (BAPIs/RFCs) a driver configuration exposes. The list starts with the
	/// functions the configuration holds, checked; Search adds the functions found through the
	/// helper, unchecked. OK hands the checked names back in SelectedBAPIs.
	/// </summary>
	public class FormBAPISelector : Form
	{
		IRFCExtractorHelper iRFCExtractorHelper;

		private TextBox textBoxFunctionMask;
		private TextBox textBoxGroupMask;
		private TextBox textBoxLanguage;
		private TextBox textBoxTextMask;
		private Button buttonSearch;
		private CheckedListBox checkedListBoxBAPIs;
		private Button IDOK;
		private Button IDCANCEL;

		public FormBAPISelector(IRFCExtractorHelper iRFCExtractorHelper)
		{
			InitializeComponent();
			this.iRFCExtractorHelper = iRFCExtractorHelper;
			SelectedBAPIs = new List<string>();
			IList<string> current = iRFCExtractorHelper.GetCurrentlySelectedBAPIs();
			if (current != null)
			{
				foreach (string name in current)
				{
					if (!checkedListBoxBAPIs.Items.Contains(name))
						checkedListBoxBAPIs.Items.Add(name, true);
				}
			}
		}

		/// <summary>
		/// The checked function names, set when the dialog is closed with OK.
		/// </summary>
		public IList<string> SelectedBAPIs { get; private set; }

		private void buttonSearch_Click(object sender, EventArgs e)
		{
			using (new WaitCursor(this))
			{
				try
				{
					var dt = new DataTable();
					dt.Columns.Add("FUNCNAME");
					dt.Columns.Add("GROUPNAME");
					dt.Columns.Add("STEXT");
					iRFCExtractorHelper.GetFunctionGroupAndText(dt, textBoxFunctionMask.Text.Trim(), textBoxGroupMask.Text.Trim(), textBoxLanguage.Text.Trim(), textBoxTextMask.Text.Trim());
					foreach (DataRow row in dt.Rows)
					{
						string name = row[0] as string;
						if (!string.IsNullOrEmpty(name) && !checkedListBoxBAPIs.Items.Contains(name))
							checkedListBoxBAPIs.Items.Add(name, false);
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}

		private void IDOK_Click(object sender, EventArgs e)
		{
			var lst = new List<string>();
			foreach (object item in checkedListBoxBAPIs.CheckedItems)
				lst.Add((string)item);
			SelectedBAPIs = lst;
			DialogResult = DialogResult.OK;
			Close();
		}

		private static TextBox addField(Control parent, string label, string value, int y)
		{
			parent.Controls.Add(new Label { Text = label, Location = new Point(8, y + 3), Size = new Size(110, 16) });
			var tb = new TextBox { Text = value, Location = new Point(120, y), Size = new Size(200, 20) };
			parent.Controls.Add(tb);
			return tb;
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			textBoxFunctionMask = addField(this, @"Function name", @"*", 8);
			textBoxGroupMask = addField(this, @"Function group", @"*", 32);
			textBoxLanguage = addField(this, @"Language", @"E", 56);
			textBoxTextMask = addField(this, @"Short text", @"*", 80);
			buttonSearch = new Button { Name = @"buttonSearch", Text = @"Search", Location = new Point(330, 78), Size = new Size(75, 23) };
			buttonSearch.Click += buttonSearch_Click;
			checkedListBoxBAPIs = new CheckedListBox { Name = @"checkedListBoxBAPIs", Location = new Point(8, 110), Size = new Size(397, 250), CheckOnClick = true, Sorted = true };
			IDOK = new Button { Name = @"IDOK", Text = @"OK", Location = new Point(249, 370), Size = new Size(75, 23) };
			IDOK.Click += IDOK_Click;
			IDCANCEL = new Button { Name = @"IDCANCEL", Text = @"Cancel", Location = new Point(330, 370), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
			Controls.Add(buttonSearch);
			Controls.Add(checkedListBoxBAPIs);
			Controls.Add(IDOK);
			Controls.Add(IDCANCEL);
			AcceptButton = IDOK;
			CancelButton = IDCANCEL;
			ClientSize = new Size(413, 401);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = @"FormBAPISelector";
			Text = @"Functions";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
