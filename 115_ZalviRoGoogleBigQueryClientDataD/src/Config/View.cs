using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Windows.Forms;
using Microsoft.Win32;
using ZalviRo.Core.Forms;
using ZalviRo.dordelix.Strings;

namespace ZalviRo.Google.BigQuery.Client.Data.Ddi.IDdi.UI.Config {
    /// <summary>
    /// The configuration dialog of the BigQuery driver: one field a setting of the model (the
    /// service-account fields only where the configuration shows its certificate tab); each field
    /// goes to the controller when it is left, OK saves. Lists are comma-separated.
    /// </summary>
    public class View : SettingsDialog {
        private readonly IModelRO modelRO;
        private readonly IController controller;

        internal readonly TextBox ProjectId = new TextBox();
        internal readonly TextBox ExtraProjectIds = new TextBox();
        internal readonly TextBox ClientId = new TextBox();
        internal readonly TextBox ClientSecret = new TextBox { UseSystemPasswordChar = true };
        internal readonly CheckBox EnableRefreshToken = new CheckBox();
        internal readonly CheckBox UseDefaultWebBrowserForGuiAuthorization = new CheckBox();
        internal readonly TextBox GuiEnabledProcesses = new TextBox();
        internal readonly CheckBox UseUserAndPasswordAsProjectIdAndRefreshToken = new CheckBox();
        internal readonly CheckBox AlwaysGetTableDetails = new CheckBox();
        internal readonly TextBox CertificateFilePath = new TextBox();
        internal readonly TextBox DefaultEmail = new TextBox();
        internal readonly TextBox DefaultPass = new TextBox { UseSystemPasswordChar = true };

        public View(Model model) : base(320) {
            modelRO = model;
            controller = new Controller(model);
            Text = "BigQuery - " + modelRO.ConfigurationName;
            Add("Project id", ProjectId, () => controller.SetProjectId(ProjectId.Text), () => ProjectId.Text = modelRO.ProjectId);
            Add("Extra project ids", ExtraProjectIds, () => controller.SetExtraProjectIds(ExtraProjectIds.Text.Split(',')), () => ExtraProjectIds.Text = String.Join(",", modelRO.ExtraProjectIds));
            Add("Client id", ClientId, () => controller.SetClientId(ClientId.Text), () => ClientId.Text = modelRO.ClientId);
            Add("Client secret", ClientSecret, () => controller.SetClientSecret(ClientSecret.Text.ToSecureString()), () => ClientSecret.Text = modelRO.ClientSecret == null ? String.Empty : modelRO.ClientSecret.ToNonSecureString());
            Add("Keep a refresh token", EnableRefreshToken, () => controller.SetEnableRefreshToken(EnableRefreshToken.Checked), () => EnableRefreshToken.Checked = !modelRO.DisableRefreshToken);
            Add("Sign in with the default web browser", UseDefaultWebBrowserForGuiAuthorization, () => controller.SetUseDefaultWebBrowserForGuiAuthorization(UseDefaultWebBrowserForGuiAuthorization.Checked), () => UseDefaultWebBrowserForGuiAuthorization.Checked = modelRO.UseDefaultWebBrowserForGuiAuthorization);
            Add("Programs that may show the sign-in", GuiEnabledProcesses, () => controller.SetGuiEnabledProcesses(GuiEnabledProcesses.Text.Split(',')), () => GuiEnabledProcesses.Text = String.Join(",", modelRO.GuiEnabledProcesses));
            Add("User and password are project id and refresh token", UseUserAndPasswordAsProjectIdAndRefreshToken, () => controller.SetUseUserAndPasswordAsProjectIdAndRefreshToken(UseUserAndPasswordAsProjectIdAndRefreshToken.Checked), () => UseUserAndPasswordAsProjectIdAndRefreshToken.Checked = modelRO.UseUserAndPasswordAsProjectIdAndRefreshToken);
            Add("Always get table details", AlwaysGetTableDetails, () => controller.SetAlwaysGetTableDetails(AlwaysGetTableDetails.Checked), () => AlwaysGetTableDetails.Checked = modelRO.AlwaysGetTableDetails);
            if (modelRO.DisplayCertificateTabInConfig) {
                Add("Service account key file (p12)", CertificateFilePath, setCertificateFilePath, () => CertificateFilePath.Text = modelRO.CertificateFilePath);
                Add("Service account e-mail", DefaultEmail, () => controller.SetDefaultEmail(DefaultEmail.Text), () => DefaultEmail.Text = modelRO.DefaultEmail);
                Add("Key password", DefaultPass, () => controller.SetDefaultPass(DefaultPass.Text.ToSecureString()), () => DefaultPass.Text = modelRO.DefaultPass == null ? String.Empty : modelRO.DefaultPass.ToNonSecureString());
            }
            AddButtons();
        }

        /// <summary>A key file that does not exist is refused (the controller's check); the model keeps its path.</summary>
        private object setCertificateFilePath() {
            try {
                return controller.SetCertificateFilePath(CertificateFilePath.Text);
            } catch (FileNotFoundException e) {
                MessageBox.Show(this, "File not found: " + e.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
        }

        protected override void SaveConfig() {
            controller.SaveConfig();
        }

        /// <summary>
        /// The SID of the account the upload service (021, "ZalviRo Bigquery Upload Service") runs as,
        /// from its service entry; LocalSystem where the entry names none.
        /// </summary>
        public static string GetZalviRoBigqueryUploadServiceUserSID() {
            string account = null;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\ZalviRo Bigquery Upload Service"))
                if (key != null)
                    account = key.GetValue("ObjectName") as string;
            if (String.IsNullOrEmpty(account) || account.Split('\\').Last().Equals("LocalSystem", StringComparison.OrdinalIgnoreCase))
                return new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null).ToString();
            return new NTAccount(account).Translate(typeof(SecurityIdentifier)).ToString();
        }
    }
}
