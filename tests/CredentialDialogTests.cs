using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using ZalviRo.Ookii.Dialogs;

namespace Backend.Tests
{
    [Collection("Windows Forms")] // libgdiplus under Mono is not thread-safe: one window at a time
    public class CredentialDialogTests
    {
        [Fact]
        public void AnEntryNeverSavedGivesNoCredentialOrThrowsWhenAsked()
        {
            var entry = "/none-" + Guid.NewGuid().ToString("N");

            var result = PasswordsHelper.GetPasswordWithoutGUI(entry, "ZalviRo/RENRINO/Login/");

            Assert.Equal(string.Empty, result.UserName);
            Assert.Equal(0, result.SecurePassword.Length);
            Assert.Throws<KeyNotFoundException>(() => PasswordsHelper.GetPasswordWithoutGUI(entry, "ZalviRo/RENRINO/Login/", true));
        }

        [Fact]
        public void TheForcedUserNameIsTheOneTheDialogGives()
        {
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (var form in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToArray())
                        ((System.Windows.Forms.Button)form.AcceptButton).PerformClick();
                };
                timer.Start();

                var result = new ZalviRoCredentialDialog().GetCredential("/forced-" + Guid.NewGuid().ToString("N"), "ZalviRo/RENRINO/Login/", null, "jdoe");

                Assert.Equal("jdoe", result.UserName);
            }
        }

        [Fact]
        public void ASavedCredentialIsGivenWithoutTheDialogWhenTheConfigSaysSo()
        {
            var entry = "/saved-" + Guid.NewGuid().ToString("N");
            int shown = 0;
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) =>
                {
                    foreach (var form in System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().ToArray())
                    {
                        shown++;
                        foreach (var box in form.Controls.OfType<System.Windows.Forms.TextBox>()) box.Text = "jdoe";
                        form.Controls.OfType<System.Windows.Forms.CheckBox>().Single().Checked = true;
                        ((System.Windows.Forms.Button)form.AcceptButton).PerformClick();
                    }
                };
                timer.Start();
                var dialog = new ZalviRoCredentialDialog();
                dialog.GetCredential(new ZalviRoCredentialDialogConfig { Entry = entry, BaseTarget = "ZalviRo/RENRINO/Login/" });   // saved
                var result = dialog.GetCredential(new ZalviRoCredentialDialogConfig { Entry = entry, BaseTarget = "ZalviRo/RENRINO/Login/", ShowUIForSavedCredentials = false });

                Assert.Equal(1, shown);
                Assert.Equal("jdoe", result.UserName);
            }
        }
    }
}
