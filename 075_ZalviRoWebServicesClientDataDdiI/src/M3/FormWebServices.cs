using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ZalviRo.Core.Forms;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.UI.M3
{
	/// <summary>
	/// Picks the ERP's web services from the HTML page that lists them: Load reads the page (with
	/// the configuration's credentials when it has some) and lists each WSDL address it links to.
	/// The services of the current URL ('|'-separated) start the list, checked. OK hands the
	/// checked addresses back in SelectedWebServices.
	/// </summary>
	public class FormWebServices : Form
	{
		private ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Config config;
		private TextBox textBoxPage;
		private Button buttonLoad;
		private CheckedListBox checkedListBoxServices;
		private Button IDOK;
		private Button IDCANCEL;

		public FormWebServices(string htmlPage, ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Config config, string currentUrl)
		{
			this.config = config;
			InitializeComponent();
			textBoxPage.Text = htmlPage;
			SelectedWebServices = new List<string>();
			foreach (string url in (currentUrl ?? string.Empty).Split('|').Where(data => !string.IsNullOrWhiteSpace(data)))
				addService(url.Trim(), true);
		}

		public IList<string> SelectedWebServices { get; private set; }

		private void addService(string url, bool check)
		{
			if (!checkedListBoxServices.Items.Contains(url))
				checkedListBoxServices.Items.Add(url, check);
		}

		private void buttonLoad_Click(object sender, EventArgs e)
		{
			using (new WaitCursor(this))
			{
				try
				{
					var page = new Uri(textBoxPage.Text.Trim());
					string html;
					using (var client = new WebClient())
					{
						if (config.CredentialsType != ZalviRo.Web.Services.Client.CredentialsTypeEnum.None && !string.IsNullOrEmpty(config.WindowsUser))
							client.Credentials = new NetworkCredential(config.WindowsUser, config.WindowsPass, config.WindowsDomain);
						else
							client.UseDefaultCredentials = true;
						html = client.DownloadString(page);
					}
					foreach (Match m in Regex.Matches(html, "href\\s*=\\s*[\"']([^\"']*wsdl[^\"']*)[\"']", RegexOptions.IgnoreCase))
						addService(new Uri(page, System.Net.WebUtility.HtmlDecode(m.Groups[1].Value)).ToString(), false);
				}
				catch (Exception ex)
				{
					MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}

		private void IDOK_Click(object sender, EventArgs e)
		{
			SelectedWebServices = checkedListBoxServices.CheckedItems.Cast<string>().ToList();
			DialogResult = DialogResult.OK;
			Close();
		}

		private void InitializeComponent()
		{
			SuspendLayout();
			Controls.Add(new Label { Text = @"Services page", Location = new Point(8, 11), Size = new Size(90, 16) });
			textBoxPage = new TextBox { Name = @"textBoxPage", Location = new Point(100, 8), Size = new Size(380, 20) };
			buttonLoad = new Button { Name = @"buttonLoad", Text = @"Load", Location = new Point(487, 6), Size = new Size(75, 23) };
			buttonLoad.Click += buttonLoad_Click;
			checkedListBoxServices = new CheckedListBox { Name = @"checkedListBoxServices", Location = new Point(8, 36), Size = new Size(554, 280), CheckOnClick = true };
			IDOK = new Button { Name = @"IDOK", Text = @"OK", Location = new Point(406, 324), Size = new Size(75, 23) };
			IDOK.Click += IDOK_Click;
			IDCANCEL = new Button { Name = @"IDCANCEL", Text = @"Cancel", Location = new Point(487, 324), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
			Controls.Add(textBoxPage);
			Controls.Add(buttonLoad);
			Controls.Add(checkedListBoxServices);
			Controls.Add(IDOK);
			Controls.Add(IDCANCEL);
			CancelButton = IDCANCEL;
			ClientSize = new Size(570, 355);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterParent;
			Name = @"FormWebServices";
			Text = @"Web services";
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
