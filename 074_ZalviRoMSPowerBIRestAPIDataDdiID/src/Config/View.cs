using System;
using System.Windows.Forms;
using ZalviRo.Core.Forms;
using ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi.Interfaces;

namespace ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi.UI.Config
{
    /// <summary>
    /// The configuration dialog of the Power BI driver: one field a setting of the model; each
    /// field goes to the controller when it is left (what it made of the value, trimmed or a
    /// default for a blank, is shown back), OK saves.
    /// </summary>
    internal class View : SettingsDialog
    {
        private readonly IModelRO modelRO;
        private readonly IController controller;

        internal readonly TextBox TenantId = new TextBox();
        internal readonly TextBox ClientId = new TextBox();
        internal readonly TextBox ClientSecret = new TextBox { UseSystemPasswordChar = true };
        internal readonly TextBox RedirectUri = new TextBox();
        internal readonly CheckBox ProxyEnabled = new CheckBox();
        internal readonly TextBox ProxyAddress = new TextBox();
        internal readonly NumericUpDown ProxyPort = new NumericUpDown { Minimum = 0, Maximum = 65535 };
        internal readonly TextBox DVWebSiteHostNameOrIpAddress = new TextBox();

        public View(Model model) : base(280)
        {
            modelRO = model;
            controller = new Controller(model);
            Text = "Power BI - " + modelRO.ConfigurationName;
            Add("Tenant id", TenantId, () => controller.SetTenantId(TenantId.Text), () => TenantId.Text = modelRO.TenantId);
            Add("Client id", ClientId, () => controller.SetClientId(ClientId.Text), () => ClientId.Text = modelRO.ClientId);
            Add("Client secret", ClientSecret, () => controller.SetClientSecret(ClientSecret.Text), () => ClientSecret.Text = modelRO.ClientSecret);
            Add("Redirect URI", RedirectUri, () => controller.SetRedirectUri(RedirectUri.Text), () => RedirectUri.Text = modelRO.RedirectUri);
            Add("Use a web proxy", ProxyEnabled, () => controller.SetProxyEnabled(ProxyEnabled.Checked), () => ProxyEnabled.Checked = modelRO.ProxyEnabled);
            Add("Proxy address", ProxyAddress, () => controller.SetProxyAddress(ProxyAddress.Text), () => ProxyAddress.Text = modelRO.ProxyAddress);
            Add("Proxy port", ProxyPort, () => controller.SetProxyPort((int)ProxyPort.Value), () => ProxyPort.Value = Math.Max(0, Math.Min(65535, modelRO.ProxyPort)));
            Add("Web site host name or IP address", DVWebSiteHostNameOrIpAddress, () => controller.SetDVWebSiteHostNameOrIpAddress(DVWebSiteHostNameOrIpAddress.Text), () => DVWebSiteHostNameOrIpAddress.Text = modelRO.DVWebSiteHostNameOrIpAddress);
            AddButtons();
        }

        protected override void SaveConfig()
        {
            controller.SaveConfig();
        }
    }
}
