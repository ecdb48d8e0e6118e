using System;
using System.Windows.Forms;
using ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi.Interfaces;

namespace ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi.UI.Config
{
    /// <summary>
    /// The configuration dialog of the Power BI driver: one field a setting of the model; each
    /// field goes to the controller when it is left, OK saves.
    /// </summary>
    internal class View : Form
    {
        private readonly IModelRO modelRO;
        private readonly IController controller;
        private readonly TableLayoutPanel table = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };

        internal readonly TextBox TenantId = new TextBox();
        internal readonly TextBox ClientId = new TextBox();
        internal readonly TextBox ClientSecret = new TextBox { UseSystemPasswordChar = true };
        internal readonly TextBox RedirectUri = new TextBox();
        internal readonly CheckBox ProxyEnabled = new CheckBox();
        internal readonly TextBox ProxyAddress = new TextBox();
        internal readonly NumericUpDown ProxyPort = new NumericUpDown { Minimum = 0, Maximum = 65535 };
        internal readonly TextBox DVWebSiteHostNameOrIpAddress = new TextBox();
        internal readonly Button OK = new Button { Text = "OK", DialogResult = DialogResult.OK };
        internal readonly Button Cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };

        public View(Model model)
        {
            modelRO = model;
            controller = new Controller(model);
            Text = "Power BI - " + modelRO.ConfigurationName;
            AutoSize = true;
            AcceptButton = OK;
            CancelButton = Cancel;
            Add("Tenant id", TenantId, () => controller.SetTenantId(TenantId.Text), () => TenantId.Text = modelRO.TenantId);
            Add("Client id", ClientId, () => controller.SetClientId(ClientId.Text), () => ClientId.Text = modelRO.ClientId);
            Add("Client secret", ClientSecret, () => controller.SetClientSecret(ClientSecret.Text), () => ClientSecret.Text = modelRO.ClientSecret);
            Add("Redirect URI", RedirectUri, () => controller.SetRedirectUri(RedirectUri.Text), () => RedirectUri.Text = modelRO.RedirectUri);
            Add("Use a web proxy", ProxyEnabled, () => controller.SetProxyEnabled(ProxyEnabled.Checked), () => ProxyEnabled.Checked = modelRO.ProxyEnabled);
            Add("Proxy address", ProxyAddress, () => controller.SetProxyAddress(ProxyAddress.Text), () => ProxyAddress.Text = modelRO.ProxyAddress);
            Add("Proxy port", ProxyPort, () => controller.SetProxyPort((int)ProxyPort.Value), () => ProxyPort.Value = Math.Max(0, Math.Min(65535, modelRO.ProxyPort)));
            Add("Web site host name or IP address", DVWebSiteHostNameOrIpAddress, () => controller.SetDVWebSiteHostNameOrIpAddress(DVWebSiteHostNameOrIpAddress.Text), () => DVWebSiteHostNameOrIpAddress.Text = modelRO.DVWebSiteHostNameOrIpAddress);
            table.Controls.Add(OK);
            table.Controls.Add(Cancel);
            Controls.Add(table);
            OK.Click += (s, e) => Save();
        }

        private event Action pushFields;

        private void Add(string label, Control field, Func<object> push, Action show)
        {
            field.Width = 280;
            table.Controls.Add(new Label { Text = label, AutoSize = true, Anchor = AnchorStyles.Left });
            table.Controls.Add(field);
            show();
            // what the controller made of the value (trimmed, a default for a blank) is shown back
            field.Validated += (s, e) => { push(); show(); };
            pushFields += () => push();
        }

        /// <summary>Hands every field to the controller, then saves the configuration (OK).</summary>
        internal void Save()
        {
            pushFields();
            controller.SaveConfig();
        }
    }
}
