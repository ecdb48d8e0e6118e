using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Misc
{
	/// <summary>
	/// Edits the default array size of each method (-1: the service's default size). OK hands the
	/// edited sizes back in DefaultArraySizeByMethod.
	/// </summary>
	public class FormArraySize : Form
	{
		private DataGridView dataGridViewSizes;
		private Button IDOK;
		private Button IDCANCEL;

		public FormArraySize(DefaultArraySizeByMethod defaultArraySizeByMethod)
		{
			InitializeComponent();
			DefaultArraySizeByMethod = defaultArraySizeByMethod;
			foreach (var kvp in defaultArraySizeByMethod)
				dataGridViewSizes.Rows.Add(kvp.Key, kvp.Value);
		}

		public DefaultArraySizeByMethod DefaultArraySizeByMethod { get; private set; }

		private void IDOK_Click(object sender, EventArgs e)
		{
			var sizes = new DefaultArraySizeByMethod();
			try
			{
				foreach (DataGridViewRow row in dataGridViewSizes.Rows)
				{
					if (row.IsNewRow)
						continue;
					sizes[(string)row.Cells[0].Value] = Convert.ToInt32(row.Cells[1].Value);
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			DefaultArraySizeByMethod = sizes;
			DialogResult = DialogResult.OK;
			Close();
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			dataGridViewSizes = new DataGridView { Name = @"dataGridViewSizes", Location = new Point(8, 8), Size = new Size(360, 240), AllowUserToAddRows = false, AllowUserToDeleteRows = false };
			dataGridViewSizes.Columns.Add(new DataGridViewTextBoxColumn { Name = @"Method", HeaderText = @"Method", ReadOnly = true, Width = 200 });
			dataGridViewSizes.Columns.Add(new DataGridViewTextBoxColumn { Name = @"ArraySize", HeaderText = @"Array size", Width = 100 });
			IDOK = new Button { Name = @"IDOK", Text = @"OK", Location = new Point(212, 256), Size = new Size(75, 23) };
			IDOK.Click += IDOK_Click;
			IDCANCEL = new Button { Name = @"IDCANCEL", Text = @"Cancel", Location = new Point(293, 256), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
			Controls.Add(dataGridViewSizes);
			Controls.Add(IDOK);
			Controls.Add(IDCANCEL);
			CancelButton = IDCANCEL;
			ClientSize = new Size(376, 288);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = @"FormArraySize";
			Text = @"Array size by method";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
