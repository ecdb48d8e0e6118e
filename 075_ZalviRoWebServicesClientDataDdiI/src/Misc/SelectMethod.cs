using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.Misc
{
	/// <summary>
	/// Picks one of the services' methods by name; OK hands it back in SelectedMethod.
	/// </summary>
	public class SelectMethod : Form
	{
		private ListBox listBoxMethods;
		private Button IDOK;
		private Button IDCANCEL;

		public SelectMethod(List<ZalviRo.Web.Services.Client.OneMethodInfoXO> methods)
		{
			InitializeComponent();
			listBoxMethods.Items.AddRange(methods.Select(data => (object)data.Name).ToArray());
			SelectedMethod = string.Empty;
		}

		public string SelectedMethod { get; private set; }

		private void IDOK_Click(object sender, EventArgs e)
		{
			if (listBoxMethods.SelectedItem == null)
				return;
			SelectedMethod = (string)listBoxMethods.SelectedItem;
			DialogResult = DialogResult.OK;
			Close();
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			listBoxMethods = new ListBox { Name = @"listBoxMethods", Location = new Point(8, 8), Size = new Size(300, 240), Sorted = true };
			listBoxMethods.DoubleClick += IDOK_Click;
			IDOK = new Button { Name = @"IDOK", Text = @"OK", Location = new Point(152, 256), Size = new Size(75, 23) };
			IDOK.Click += IDOK_Click;
			IDCANCEL = new Button { Name = @"IDCANCEL", Text = @"Cancel", Location = new Point(233, 256), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
			Controls.Add(listBoxMethods);
			Controls.Add(IDOK);
			Controls.Add(IDCANCEL);
			AcceptButton = IDOK;
			CancelButton = IDCANCEL;
			ClientSize = new Size(316, 288);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = @"SelectMethod";
			Text = @"Method";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
